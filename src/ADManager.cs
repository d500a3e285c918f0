/// <summary>
/// AdsManager's other name: the ad buttons and popups reach the ad manager through
/// SceneSingleton&lt;ADManager&gt; and ADManager.Instance.
/// </summary>
public class ADManager : AdsManager
{
}
