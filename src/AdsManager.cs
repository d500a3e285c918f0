/*
 * Central ad controller kept across scenes: it builds the placement-to-ad-unit table, adds the
 * AdMob platform, and routes readiness checks, loads and shows from game reward types to the
 * platforms in priority order. A call goes from reward type to placement name (FreeHeart,
 * ItemRecommend, FreeRoulette, WickedStage) to the platform's ad unit id. IsReady stores the first
 * ready platform in readyAdsPlatform and ShowAds uses it, so a readiness check must come before
 * each show. Platform callbacks update loadedAdsDict and post ready, finished and canceled
 * notifications carrying currentZoneId, while per-day reward counts are saved to enforce daily
 * limits.
 */
#define USE_AD

using System.Collections.Generic;
using UnityEngine;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// Daily cap for each reward type except Item_BeforeGame (5) and Item_Roulette (2), which
    /// exceedLimitCount and getAvailableCount set in code.
    /// </summary>
    public int MAX_ONEDAY_LIMIT = 5;

    /// <summary>
    /// Per-day reward counts keyed by the local date in yyyyMMdd form followed by the ad index;
    /// loaded in Awake and saved by addAdRewardHistroy.
    /// </summary>
    private Dictionary<string, int> dicUserAccceptReward;
    private string accecptRewardHistoryFile = "useraccecptrewardfilename1";
    /// <summary>
    /// Order in which IsReady and LoadAd try platforms; a name here does nothing until a platform
    /// with that Name registers.
    /// </summary>
    private string[] priority = new string[] { "admob" };
    /// <summary>
    /// Platforms whose latest load succeeded; filled by AdsLoadComplete, cleared per platform by
    /// AdsLoadFail, and the only set IsReady consults.
    /// </summary>
    private Dictionary<string, IAdsPlatform> loadedAdsDict = new Dictionary<string, IAdsPlatform>();
    /// <summary>
    /// Registered platforms, loaded or not; LoadAd uses this set, so a platform can be asked to
    /// load before it has ever been ready.
    /// </summary>
    private Dictionary<string, IAdsPlatform> adsPlatformDict = new Dictionary<string, IAdsPlatform>();
    /// <summary>
    /// Chosen by the last IsReady(string) call and used by ShowAds; null after a check that found
    /// nothing ready.
    /// </summary>
    private IAdsPlatform readyAdsPlatform;
    /// <summary>
    /// Platform name to placement name to zone entry; AdsAdMob reads its own table from here during
    /// its Awake.
    /// </summary>
    public Dictionary<string, Dictionary<string, AdZoneIdType>> zoneIdDictByAdsPlatform = new Dictionary<string, Dictionary<string, AdZoneIdType>>();

    public static int SHOW_CONDITION_MAX_MONEY = 0;

    /// <summary>
    /// Placement name, not ad unit id, last passed to IsReady, LoadAd or ShowAds; sent with each
    /// notification and reloaded after a close.
    /// </summary>
    string currentZoneId = null;

    private Dictionary<string, int> adsWatchCountDict = null;

    /// <summary>
    /// Set true by the platform when an ad opens, starts or leaves the app.
    /// </summary>
    public bool isOutOfFocusForAds = false;

    /// <summary>
    /// Reward type of the last ShowVideoAd, so the watch listeners can tell whose video finished.
    /// </summary>
    public EAdRewardType currentAdRewardType = EAdRewardType.Invalid;

    /// <summary>
    /// Ad network order sent by the server, kept as given; the platforms are tried in the order of
    /// priority above.
    /// </summary>
    public List<object> listADCompanyPriority = null;

    /// <summary>
    /// Set by the reward of the video on screen, so the close that follows is not posted as a cancel.
    /// </summary>
    private bool currentVideoRewarded = false;

    private static AdsManager __instance = null;

    /// <summary>
    /// Looks for an existing manager before creating a GameObject for one, and keeps the result
    /// across scene loads.
    /// </summary>
    public static AdsManager Instance
    {
        get
        {
            if (__instance == null)
            {
                __instance = FindObjectOfType<AdsManager>();

                if (__instance == null)
                {
                    GameObject go = new GameObject("AdsManager");
                    __instance = go.AddComponent<ADManager>();
                }

                DontDestroyOnLoad(__instance.gameObject);
            }

            return __instance;
        }
    }

    /// <summary>
    /// A manager arriving with a later scene finds more than one and destroys its own GameObject
    /// before building anything, so the earlier one keeps its tables and platform.
    /// </summary>
    private void Awake()
    {
        AdsManager[] objects = FindObjectsOfType<AdsManager>();
        if (objects.Length > 1)
        {
            DestroyImmediate(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        // Must run before the platform is added, because AdsAdMob.Awake reads the zone table at
        // once.
        InitPlacement();

        gameObject.AddComponent<AdsAdMob>();
        
        // If this load yields null, exceedLimitCount reports each index as at its limit,
        // getAvailableCount returns -1 and addAdRewardHistroy records nothing.
        dicUserAccceptReward = Utility.loadDictionary<string, int>(accecptRewardHistoryFile);
    }

    void Start()
    {
        // The first video is loaded at once, so the ad buttons find it ready.
        LoadAd(EAdRewardType.FreeHeart);
    }

    /// <summary>
    /// Clears the static reference so Instance searches again instead of returning a destroyed
    /// object.
    /// </summary>
    void OnDestroy()
    {
        if (__instance != null && __instance == this)
            __instance = null;
    }

    /// <summary>
    /// Money, Heart and Stamina have no placement of their own and play the FreeHeart video.
    /// </summary>
    private EAdRewardType placementRewardType(EAdRewardType type)
    {
        if (type == EAdRewardType.Money || type == EAdRewardType.Heart || type == EAdRewardType.Stamina)
            return EAdRewardType.FreeHeart;
        return type;
    }

    /// <summary>
    /// Also sets readyAdsPlatform and currentZoneId, which ShowVideoAd relies on.
    /// </summary>
    public bool IsVideoAdAvailable(EAdRewardType type)
    {
        return IsReady(placementRewardType(type));
    }

    /// <summary>
    /// Shows through readyAdsPlatform as left by the last IsReady, so call IsVideoAdAvailable for
    /// the same type first; with no ready platform ShowAds only logs a warning.
    /// </summary>
    public void ShowVideoAd(EAdRewardType type)
    {
        currentAdRewardType = type;
        ShowAds(placementRewardType(type));
    }

    /// <summary>
    /// Loads the type's video unless one is ready; named after the ad network the callers had before.
    /// </summary>
    public void AudienceNetworkInterstitialAdLoadAd(EAdRewardType type)
    {
        if (IsReady(placementRewardType(type)) == false)
            LoadAd(placementRewardType(type));
    }

    /// <summary>
    /// Every placement is registered under the single "admob" key; on Amazon builds the Amazon ids
    /// replace the default table, and on iOS the iOS ids replace it.
    /// </summary>
    void InitPlacement()
    {
        // Keys are AdsPlacementType names; within each table all four placements point at one ad
        // unit id.
        Dictionary<string, AdZoneIdType> zoneIdDictByAdmob = new Dictionary<string, AdZoneIdType>();
        zoneIdDictByAdmob.Add(AdsPlacementType.ItemRecommend.ToString(), new AdZoneIdType("YOUR_ADMOB_REWARDED_ID_ANDROID", EAdsType.RewardedVideo));
        zoneIdDictByAdmob.Add(AdsPlacementType.FreeHeart.ToString(), new AdZoneIdType("YOUR_ADMOB_REWARDED_ID_ANDROID", EAdsType.RewardedVideo));
        zoneIdDictByAdmob.Add(AdsPlacementType.FreeRoulette.ToString(), new AdZoneIdType("YOUR_ADMOB_REWARDED_ID_ANDROID", EAdsType.RewardedVideo));
        zoneIdDictByAdmob.Add(AdsPlacementType.WickedStage.ToString(), new AdZoneIdType("YOUR_ADMOB_REWARDED_ID_ANDROID", EAdsType.RewardedVideo));

        Dictionary<string, AdZoneIdType> zoneIdDictByAmazon = new Dictionary<string, AdZoneIdType>();
        zoneIdDictByAmazon.Add(AdsPlacementType.ItemRecommend.ToString(), new AdZoneIdType("YOUR_ADMOB_REWARDED_ID_AMAZON", EAdsType.RewardedVideo));
        zoneIdDictByAmazon.Add(AdsPlacementType.FreeHeart.ToString(), new AdZoneIdType("YOUR_ADMOB_REWARDED_ID_AMAZON", EAdsType.RewardedVideo));
        zoneIdDictByAmazon.Add(AdsPlacementType.FreeRoulette.ToString(), new AdZoneIdType("YOUR_ADMOB_REWARDED_ID_AMAZON", EAdsType.RewardedVideo));
        zoneIdDictByAmazon.Add(AdsPlacementType.WickedStage.ToString(), new AdZoneIdType("YOUR_ADMOB_REWARDED_ID_AMAZON", EAdsType.RewardedVideo));

        Dictionary<string, AdZoneIdType> zoneIdDictByIos = new Dictionary<string, AdZoneIdType>();
        zoneIdDictByIos.Add(AdsPlacementType.ItemRecommend.ToString(), new AdZoneIdType("YOUR_ADMOB_REWARDED_ID_IOS", EAdsType.RewardedVideo));
        zoneIdDictByIos.Add(AdsPlacementType.FreeHeart.ToString(), new AdZoneIdType("YOUR_ADMOB_REWARDED_ID_IOS", EAdsType.RewardedVideo));
        zoneIdDictByIos.Add(AdsPlacementType.FreeRoulette.ToString(), new AdZoneIdType("YOUR_ADMOB_REWARDED_ID_IOS", EAdsType.RewardedVideo));
        zoneIdDictByIos.Add(AdsPlacementType.WickedStage.ToString(), new AdZoneIdType("YOUR_ADMOB_REWARDED_ID_IOS", EAdsType.RewardedVideo));

        // The Amazon flag is tested before the runtime platform, so it takes precedence over the
        // iOS table.
        if (Utility.ANDROID_AMAZON)
        {
            zoneIdDictByAdsPlatform.Add("admob", zoneIdDictByAmazon);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            zoneIdDictByAdsPlatform.Add("admob", zoneIdDictByIos);
        }
        else
        {
            zoneIdDictByAdsPlatform.Add("admob", zoneIdDictByAdmob);
        }
    }

    /// <summary>
    /// Maps a reward type to its placement name, e.g. Item_InGame to "ItemRecommend"; Money, Heart,
    /// Stamina and other unlisted types return false without touching readyAdsPlatform, which is
    /// why callers go through placementRewardType.
    /// </summary>
    public bool IsReady(EAdRewardType type)
    {
        string zoneId = string.Empty;
        if (type == EAdRewardType.FreeHeart)
        {
            zoneId = AdsPlacementType.FreeHeart.ToString();
        }
        else if (type == EAdRewardType.Item_BeforeGame || type == EAdRewardType.Item_InGame)
        {
            zoneId = AdsPlacementType.ItemRecommend.ToString();
        }
        else if (type == EAdRewardType.Item_Roulette)
        {
            zoneId = AdsPlacementType.FreeRoulette.ToString();
        }
        else if (type == EAdRewardType.WickedStage)
        {
            zoneId = AdsPlacementType.WickedStage.ToString();
        }
        else
        {
            return false;
        }

        return IsReady(zoneId);
    }

    /// <summary>
    /// Walks priority, asking each loaded platform with the zone's ad unit id, or with no id when
    /// the zone is not in its table; the first ready platform is kept, and no ready platform leaves
    /// readyAdsPlatform null.
    /// </summary>
    public bool IsReady(string zoneId)
    {
        for (int i = 0; i < priority.Length; ++i)
        {
            string platformName = priority[i];
            Debug.Log("ads platform check = " + platformName);
            if (loadedAdsDict.ContainsKey(platformName))
            {
                IAdsPlatform platform = loadedAdsDict[platformName];

                if (zoneId != null &&
                    zoneIdDictByAdsPlatform.ContainsKey(platformName) &&
                    zoneIdDictByAdsPlatform[platformName].ContainsKey(zoneId))
                {
                    // Set even when the platform then proves not ready, so a later load
                    // notification carries this zone.
                    currentZoneId = zoneId;

                    AdZoneIdType adZoneIdType = zoneIdDictByAdsPlatform[platformName][zoneId];
                    string adZoneId = adZoneIdType.zoneId;
                    if (platform.IsReady(adZoneId))
                    {
                        readyAdsPlatform = platform;
                        Debug.Log(string.Format("ready platform {0}", platform.Name));
                        return true;
                    }
                    Debug.Log(string.Format("not ready platform {0}", platform));
                }
                else
                {
                    if (platform.IsReady())
                    {
                        readyAdsPlatform = platform;
                        Debug.Log(string.Format("ready platform {0}", platform.Name));
                        return true;
                    }
                    Debug.Log(string.Format("not ready platform {0}", platform));

                }
            }
            else
            {
                Debug.LogWarning("not exist platform name : " + platformName);
            }
        }
        readyAdsPlatform = null;
        return false;
    }

    /// <summary>
    /// Same mapping as IsReady; unlisted types load nothing.
    /// </summary>
    public void LoadAd(EAdRewardType type)
    {
        string zoneId = string.Empty;
        if (type == EAdRewardType.FreeHeart)
        {
            zoneId = AdsPlacementType.FreeHeart.ToString();
        }
        else if (type == EAdRewardType.Item_BeforeGame || type == EAdRewardType.Item_InGame)
        {
            zoneId = AdsPlacementType.ItemRecommend.ToString();
        }
        else if (type == EAdRewardType.Item_Roulette)
        {
            zoneId = AdsPlacementType.FreeRoulette.ToString();
        }
        else if (type == EAdRewardType.WickedStage)
        {
            zoneId = AdsPlacementType.WickedStage.ToString();
        }
        else
        {
            return;
        }

        LoadAd(zoneId);
    }

    public void LoadAd(string zoneId)
    {
        Debug.Log("AdsManager::LoadAd :" + zoneId);
        for (int i = 0; i < priority.Length; ++i)
        {
            string platformName = priority[i];
            Debug.Log("ads platform check = " + platformName);
            if (adsPlatformDict.ContainsKey(platformName))
            {
                IAdsPlatform platform = adsPlatformDict[platformName];
                currentZoneId = zoneId;

                // zoneId must be a key in the platform's table; the indexer throws
                // KeyNotFoundException otherwise.
                AdZoneIdType adZoneIdType = zoneIdDictByAdsPlatform[platformName][zoneId];
                string adZoneId = adZoneIdType.zoneId;
                platform.Load(adZoneId);
            }
            else
            {
                Debug.LogWarning("not exist platform name : " + platformName);
            }
        }
    }

    /// <summary>
    /// Conditional drops calls to this method wherever USE_AD is not defined at the call site; the
    /// #define above covers only this file.
    /// </summary>
    [Conditional("USE_AD")]
    public void ShowAds()
    {
        // Shows without a zone; the AdMob platform only logs a warning for this.
        if (readyAdsPlatform != null)
        {
            readyAdsPlatform.Show();
        }
    }

    [Conditional("USE_AD")]
    public void ShowAds(EAdRewardType type)
    {
        // Unlisted types, including Money, Heart and Stamina, show nothing; ShowVideoAd maps them
        // first.
        string zoneId = string.Empty;
        if (type == EAdRewardType.FreeHeart)
        {
            zoneId = AdsPlacementType.FreeHeart.ToString();
        }
        else if (type == EAdRewardType.Item_BeforeGame || type == EAdRewardType.Item_InGame)
        {
            zoneId = AdsPlacementType.ItemRecommend.ToString();
        }
        else if (type == EAdRewardType.Item_Roulette)
        {
            zoneId = AdsPlacementType.FreeRoulette.ToString();
        }
        else if (type == EAdRewardType.WickedStage)
        {
            zoneId = AdsPlacementType.WickedStage.ToString();
        }
        else
        {
            return;
        }

        ShowAds(zoneId);
    }

    [Conditional("USE_AD")]
    public void ShowAds(string zoneId)
    {
        Debug.Log("AdsManager :: ShowAds : " + zoneId);
        // Translates the placement name to the ready platform's ad unit id; when the platform has
        // no table or no entry for the name, the name itself is passed on as the id.
        if (readyAdsPlatform != null)
        {
            string platformName = readyAdsPlatform.Name;
            Debug.Log("AdsManager :: ShowAds : 1 " + platformName );

            if (zoneIdDictByAdsPlatform.ContainsKey(platformName))
            {
                Debug.Log("AdsManager :: ShowAds : 2 " + platformName);

                Dictionary<string, AdZoneIdType> zoneDict = zoneIdDictByAdsPlatform[platformName];
                if (zoneDict.ContainsKey(zoneId))
                {
                    Debug.Log("AdsManager :: ShowAds : 3 " + zoneId);

                    currentZoneId = zoneId;
                    string adZoneId = zoneDict[zoneId].zoneId;
                    readyAdsPlatform.Show(adZoneId);
                }
                else
                {
                    Debug.Log("AdsManager :: ShowAds : 4 " + zoneId);

                    currentZoneId = zoneId;
                    readyAdsPlatform.Show(zoneId);
                }
            }
            else
            {
                Debug.Log("AdsManager :: ShowAds : 2 -1 " + platformName);

                currentZoneId = zoneId;
                readyAdsPlatform.Show(zoneId);
            }
        }
        else
        {
            Debug.LogWarning("AdPlatformNotReady");
        }
    }

    [Conditional("USE_AD")]
    public void AdsPlatformInitialized(IAdsPlatform platform)
    {
        // Registering again under the same Name replaces the earlier platform.
        adsPlatformDict[platform.Name] = platform;
    }

    [Conditional("USE_AD")]
    public void AdsLoadComplete(IAdsPlatform platform)
    {
        // A null platform is ignored, and the notification is skipped when no NotificationCenter
        // exists in the scene.
        if (platform == null)
            return;

        loadedAdsDict[platform.Name] = platform;

        if (SceneSingleton<NotificationCenter>.Instance != null)
        {
            var dict = new Dictionary<string, object>();
            dict.Add("state", EAdsReadyState.Ready);
            dict.Add("zoneId", currentZoneId);
            SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.ADAvailableStautsChanged, dict, 0.1f);
        }
    }

    [Conditional("USE_AD")]
    public void AdsLoadFail(IAdsPlatform platform)
    {
        // Removes the whole platform, not one zone, so one failed load makes IsReady report each
        // zone not ready until the next success.
        if (loadedAdsDict.ContainsKey(platform.Name))
            loadedAdsDict.Remove(platform.Name);

        var dict = new Dictionary<string, object>();
        dict.Add("state", EAdsReadyState.NotReady );
        dict.Add("zoneId", currentZoneId);
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.ADAvailableStautsChanged, dict, 0.1f);
    }

    [Conditional("USE_AD")]
    public void AdsCallbackhandler(EAdsResult result)
    {
        // Logs, then posts ADVideoFinished for a watched video and ADVideoCanceled for one closed
        // before its reward; the close after a reward is no cancel, and it loads the next video.
        switch (result)
        {
            case EAdsResult.Finished:
                Debug.Log("AdsManager :: Ad Finished. Rewarding player...");
                break;
            case EAdsResult.Skipped:
                Debug.Log("AdsManager :: Ad skipped. Son, I am dissapointed in you");
                break;
            case EAdsResult.Failed:
                Debug.Log("AdsManager :: I swear this has never happened to me before");
                break;
        }

        var dict = new Dictionary<string, object>();
        dict.Add("result", result);
        dict.Add("zoneId", currentZoneId);
        dict.Add("watchCountDict", adsWatchCountDict);

        // The flag set here is cleared at the next close, so each video starts unrewarded; Failed
        // takes the same close path as Skipped.
        if (result == EAdsResult.Finished)
        {
            currentVideoRewarded = true;
            SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.ADVideoFinished, dict);
            return;
        }

        if (currentVideoRewarded == false)
            SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.ADVideoCanceled, dict);
        currentVideoRewarded = false;
        LoadAd(currentZoneId);
    }

    /// <summary>
    /// True means the index has used up today's shows. Checks run in order: no history gives true,
    /// no entry today gives false, no reward data gives true, maxCount 0 gives false, otherwise
    /// today's count is compared with the type's cap. Example: Item_Roulette with count 2 gives 2
    /// &gt;= 2, so true.
    /// </summary>
    public bool exceedLimitCount(int adIndex)
    {
        if (dicUserAccceptReward == null) return true;

        // Local date, so counts roll over at the device's local midnight.
        string key = DateTime.Now.ToString("yyyyMMdd") + adIndex;

            if (dicUserAccceptReward.ContainsKey(key) == false)
            {
                return false;
            }

            int count = dicUserAccceptReward[key];

            AdRewardData adRewardData = GameDataManager.Instance.getAdRewardData(adIndex);
            if (adRewardData == null)
                return true;

        if (adRewardData.maxCount == 0)
            return false;

        int availableCount = MAX_ONEDAY_LIMIT;
        if( adRewardData.type == EAdRewardType.Item_BeforeGame)
        {
            availableCount = 5;
        }
        else if(adRewardData.type == EAdRewardType.Item_Roulette )
        {
            availableCount = 2;
        }
        else
        {
            availableCount = MAX_ONEDAY_LIMIT;
        }

            if (count >= availableCount)
            {
                return true;
            }

        return false;
    }

    /// <summary>
    /// Remaining shows today, or -1 when reward data or history is missing; maxCount is not
    /// consulted here. Example: Item_BeforeGame with count 3 gives 5 - 3 = 2, and count 7 clamps to
    /// 0.
    /// </summary>
    public int getAvailableCount(int adIndex)
    {
        AdRewardData adRewardData = GameDataManager.Instance.getAdRewardData(adIndex);
        if (adRewardData == null)
            return -1;

        if (dicUserAccceptReward == null)
            return -1;

        int availableCount = MAX_ONEDAY_LIMIT;
        if (adRewardData.type == EAdRewardType.Item_BeforeGame)
        {
            availableCount = 5;
        }
        else if (adRewardData.type == EAdRewardType.Item_Roulette)
        {
            availableCount = 2;
        }
        else
        {
            availableCount = MAX_ONEDAY_LIMIT;
        }

        string key = System.DateTime.Now.ToString("yyyyMMdd") + adIndex;

        if (dicUserAccceptReward.ContainsKey(key) == false)
        {
            return availableCount;
        }

        int count = dicUserAccceptReward[key];

        int availableCnt = availableCount - count;
        if (availableCnt < 0)
            availableCnt = 0;

        return availableCnt;
    }

    /// <summary>
    /// Adds one to today's count for the index and saves the whole dictionary.
    /// </summary>
    public void addAdRewardHistroy(int adIndex)
    {
        if (dicUserAccceptReward == null)
            return;

        string key = System.DateTime.Now.ToString("yyyyMMdd") + adIndex;
        int count = 0;
        if (dicUserAccceptReward.ContainsKey(key))
        {
            count = dicUserAccceptReward[key];
        }

        ++count;
        // Entries from earlier days are dropped from the saved file; today's counts for every
        // index are kept.
        string today = System.DateTime.Now.ToString("yyyyMMdd");
        // Iterates a copy of the keys, because removing from a dictionary while enumerating it
        // throws.
        foreach (string oldKey in new List<string>(dicUserAccceptReward.Keys))
        {
            if (!oldKey.StartsWith(today))
                dicUserAccceptReward.Remove(oldKey);
        }
        dicUserAccceptReward[key] = count;

        Utility.saveDictionary<string, int>(accecptRewardHistoryFile, dicUserAccceptReward);
    }



}
