/// <summary>
/// An ad network's unit id for one placement, and the kind of ad it serves.
/// </summary>
public class AdZoneIdType
{
    public string zoneId = string.Empty;
    public EAdsType adType = EAdsType.RewardedVideo;

    public AdZoneIdType(string newZoneId, EAdsType newAdType)
    {
        zoneId = newZoneId;
        adType = newAdType;
    }
}
