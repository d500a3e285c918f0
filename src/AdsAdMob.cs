/*
 * Adapts AdMob rewarded videos and interstitials to the IAdsPlatform interface that AdsManager
 * drives. On Awake it registers with the AdsManager on the same GameObject, starts the SDK, hooks
 * each ad event to one shared set of handlers, and creates and loads an InterstitialAd for each
 * Interstitial zone in the manager's "admob" table. Ids found in the interstitial dictionary go to
 * their own InterstitialAd; any other id goes to the single reward-video object. The handlers
 * report loads, failures, rewards and closes back to the manager, which decides what to post and
 * what to reload.
 */
using UnityEngine;
using DG.Tweening;
using GoogleMobileAds.Api;
using System;
using System.Collections.Generic;

public class AdsAdMob : MonoBehaviour, IAdsPlatform
{
    /// <summary>
    /// Key under which the manager registers this platform and looks up its zone table; it must
    /// match the "admob" key used in AdsManager.InitPlacement and in its priority list.
    /// </summary>
    public string Name { get { return "admob"; } }

    /// <summary>
    /// Write-only; Awake sets it from the AdsManager component on the same GameObject.
    /// </summary>
    public AdsManager AdsManager { set { manager = value; } }

    private AdsManager manager;

    /// <summary>
    /// Shared reward-video object; it holds one video at a time, so lastLoadedRewardVideoZoneId
    /// records which ad unit the loaded one belongs to.
    /// </summary>
    private RewardBasedVideoAd rewardBasedVideoAd;
    private string lastLoadedRewardVideoZoneId;

    /// <summary>
    /// Ad unit id to its InterstitialAd; membership here decides whether an id is treated as an
    /// interstitial or as a reward video in IsReady, Show and Load.
    /// </summary>
    private Dictionary<string, InterstitialAd> interstitialAdDict;

    string appId = "YOUR_ADMOB_APP_ID";

    /// <summary>
    /// Copies the values of the manager's zone table for Name into an array, or returns null when
    /// the manager has no table under that key.
    /// </summary>
    private AdZoneIdType[] GetZoneIdTypes()
    {
        if( !manager.zoneIdDictByAdsPlatform.ContainsKey( Name ))
        {
            Debug.LogWarning("adcolony zoneid not exist!!");
            return null;
        }

        Dictionary<string, AdZoneIdType> zoneDict = manager.zoneIdDictByAdsPlatform[Name];
        AdZoneIdType[] zoneIdTypeArr = new AdZoneIdType[zoneDict.Count];
        int index = 0;
        foreach (var zoneIdType in zoneDict.Values)
        {
            zoneIdTypeArr[index] = zoneIdType;
            ++index;
        }

        return zoneIdTypeArr;
    }

    /// <summary>
    /// Runs when AdsManager.Awake adds this component, which happens after InitPlacement has filled
    /// the zone table that GetZoneIdTypes reads.
    /// </summary>
    void Awake()
    { 
        this.AdsManager = GetComponent<AdsManager>();

        // Registration comes before any load, because AdsManager.LoadAd only calls platforms it
        // finds in adsPlatformDict.
        manager.AdsPlatformInitialized(this);

        MobileAds.Initialize(appId);
        AdZoneIdType[] zoneIdTypeArr = GetZoneIdTypes();

        // Get singleton reward based video ad reference.
        this.rewardBasedVideoAd = RewardBasedVideoAd.Instance;

        this.interstitialAdDict = new Dictionary<string, InterstitialAd>();

        // The same handlers serve both ad kinds and tell them apart by the sender's type.
        this.rewardBasedVideoAd.OnAdLoaded += this.HandleOnAdLoaded;
        this.rewardBasedVideoAd.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
        this.rewardBasedVideoAd.OnAdOpening += this.HandleOnAdOpening;
        this.rewardBasedVideoAd.OnAdStarted += this.HandleOnAdStarted;
        this.rewardBasedVideoAd.OnAdRewarded += this.HandleOnAdRewarded;
        this.rewardBasedVideoAd.OnAdLeavingApplication += this.HandleOnAdLeavingApplication;
        this.rewardBasedVideoAd.OnAdClosed += this.HandleOnAdClosed;

        for (int i = 0; i < zoneIdTypeArr.Length; ++i)
        {
            AdZoneIdType zoneIdType = zoneIdTypeArr[i];
            // In the tables InitPlacement builds, every entry is RewardedVideo, so no interstitial
            // is created and every zone takes the reward-video path.
            if( zoneIdType.adType == EAdsType.Interstitial )
            {
                InterstitialAd interstitial = new InterstitialAd(zoneIdType.zoneId);
		        interstitial.OnAdLoaded += this.HandleOnAdLoaded;
                interstitial.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
                interstitial.OnAdOpening += this.HandleOnAdOpening;
                interstitial.OnAdClosed += this.HandleOnAdClosed;
                interstitial.OnAdLeavingApplication += this.HandleOnAdLeavingApplication;

                // Dictionary.Add throws if two interstitial entries share one ad unit id.
                this.interstitialAdDict.Add(zoneIdType.zoneId, interstitial);
                LoadInterstitialAd( zoneIdType.zoneId );
            }
        }

    }

    /// <summary>
    /// Loads into the shared reward-video object; HandleOnAdLoaded records which ad unit it ends up
    /// holding.
    /// </summary>
    private void LoadVideoAd( string placementId )
    {
        Debug.Log("AdsAbMob::LoadVideoAd(" + placementId + ")");
        // Create an empty ad request.
		AdRequest request = new AdRequest.Builder().Build();

		this.rewardBasedVideoAd.LoadAd(request, placementId);
    }

    /// <summary>
    /// Ids not in interstitialAdDict are ignored apart from the log line.
    /// </summary>
    private void LoadInterstitialAd(string placementId)
    {
        Debug.Log("AdsAbMob::LoadInterstitialAd(" + placementId + ")");
        AdRequest request = new AdRequest.Builder().Build();

        if (this.interstitialAdDict.ContainsKey(placementId))
        {
            InterstitialAd interstitial = this.interstitialAdDict[placementId];
            interstitial.LoadAd(request);
        }
    }

    /// <summary>
    /// AdMob needs an ad unit id; returning false makes AdsManager.IsReady treat this platform as
    /// not ready for a zone it cannot map.
    /// </summary>
    public bool IsReady()
    {
        Debug.LogWarning("AdMob not support this method [IsReady()]. you must use zoneId!!");
        return false;
    }

    /// <summary>
    /// Interstitial ids answer from their own ad; any other id is ready only when the shared video
    /// is loaded and was loaded for this exact id. Example: every placement in InitPlacement shares
    /// one ad unit id, so a video loaded for FreeHeart also reads ready for WickedStage.
    /// </summary>
    public bool IsReady( string placementId )
    {
        Debug.Log("AdsAdMob::IsReady(" + placementId + ")");
        if( interstitialAdDict.ContainsKey( placementId ))
        {
            InterstitialAd interstitialAd = interstitialAdDict[placementId];
            if( interstitialAd != null )
            {
                Debug.Log("AdsAdMob::IsReady return " + interstitialAd.IsLoaded());
                return interstitialAd.IsLoaded();
            }
        }
        else
        {
            if (rewardBasedVideoAd.IsLoaded() && placementId.Equals(lastLoadedRewardVideoZoneId))
                return true;
        }
 
        return false;
    }


    public void Show()
    {
        Debug.LogWarning("AdMob not support this method [Show()]. you must use zoneId!!");
    }

    /// <summary>
    /// The reward-video branch ignores placement and shows whatever the shared object holds, so
    /// IsReady(placement) is the check to make first.
    /// </summary>
    public void Show(string placement)
    {
        Debug.Log("AdsAbMob::Show(" + placement + ")");

        if (this.interstitialAdDict.ContainsKey(placement))
        {
            InterstitialAd interstitialAd = interstitialAdDict[placement];
            if (interstitialAd != null)
            {
                Debug.Log("AdsAbmob interstitialAd - Show() :" + placement);
                interstitialAd.Show();
            }
        }
        else
        {
            Debug.Log("AdsAbmob rewardBasedVideoAd - Show() :" + placement);
            this.rewardBasedVideoAd.Show();
        }


    }

    /// <summary>
    /// Dispatches on the same interstitial-dictionary test as IsReady and Show.
    /// </summary>
    public void Load(string placementId)
    {
        if (interstitialAdDict.ContainsKey(placementId))
        {
            LoadInterstitialAd(placementId);
        }
        else
        {
            LoadVideoAd(placementId);
        }
    }


    /// <summary>
    /// Both kinds report success to the manager the same way; only the reward video stores its ad
    /// unit id, which IsReady compares against.
    /// </summary>
    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        if (sender is RewardBasedVideoAd)
        {
            RewardBasedVideoAd ad = (RewardBasedVideoAd)sender;

            print("RewardVideo ad loaded.:" + ad.adUnitId);
            this.lastLoadedRewardVideoZoneId = ad.adUnitId;
        }
        else // InterstitialAd
        {
            InterstitialAd ad = (InterstitialAd)sender;
            print("InterstitialAd ad loaded." + ad.adUnitId );
        }

        manager.AdsLoadComplete(this);
    }

    /// <summary>
    /// A failure of either kind removes the whole platform from the manager's loaded set, so
    /// AdsManager.IsReady skips it until a later load completes.
    /// </summary>
    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("RewardVideo Failed to load: " + args.Message);

        manager.AdsLoadFail(this);
    }

    /// <summary>
    /// Opening, starting and leaving the app each flag the manager as out of focus for an ad.
    /// </summary>
    public void HandleOnAdOpening(object sender, EventArgs args)
    {
        print("RewardVideo ad opening.");

        this.manager.isOutOfFocusForAds = true;
    }

    public void HandleOnAdStarted(object sender, EventArgs args)
    {
        print("RewardVideo ad started playing.");

        this.manager.isOutOfFocusForAds = true;
    }

    /// <summary>
    /// Reports Finished, which makes the manager mark the video rewarded so the close that follows
    /// is not posted as a cancel.
    /// </summary>
    public void HandleOnAdRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        print("User rewarded with: " + amount.ToString() + " " + type);

        this.manager.AdsCallbackhandler(EAdsResult.Finished);
    }

    public void HandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        print("RewardVideo ad LeavingApplication.");

        this.manager.isOutOfFocusForAds = true;
    }

    /// <summary>
    /// An interstitial is reloaded for its own unit at once; either kind then reports Skipped,
    /// which the manager posts as a cancel only when no reward came first, and after which it loads
    /// the current zone again.
    /// </summary>
    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        print("RewardVideo ad did closed.");

        if (!(sender is RewardBasedVideoAd))
        {
            InterstitialAd ad = (InterstitialAd)sender;

            LoadInterstitialAd(ad.adUnitId);
        }

        this.manager.AdsCallbackhandler(EAdsResult.Skipped);
    }
}
