/*
 * Pairs an ad video zone id with the reward type it grants; the field defaults are replaced by the
 * constructor arguments.
 */
using UnityEngine;

public class AdVideoZoneData
{
    public string zoneId = string.Empty;
    public EAdRewardType videoRewardType = EAdRewardType.Invalid;
    
    public AdVideoZoneData(string newZoneId, EAdRewardType _videoRewardType)
    {
        zoneId = newZoneId;
        videoRewardType = _videoRewardType;
    }
}
