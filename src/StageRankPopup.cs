/*
 * Bottom popup showing the friends leaderboard for one stage, or a native ad in its place on a
 * first attempt at a newer stage. initPopup must run first. It creates the rank list, picks the
 * Facebook-connect panel or the scroll view by login state, and subscribes to Facebook
 * notifications that OnDestroy removes. setStageIndex then loads ranks from the per-stage cache or
 * from the server. Both paths make sure the player appears with the local best score before
 * initItem builds the sorted rows. A failed ad load falls back to the same ranking load.
 */
using UnityEngine;
using System.Collections.Generic;
using AudienceNetwork;

public class StageRankPopup : PopupBottomAppear {

	public UISprite popupBg;
    public UILabel buttonLabel;
    public UIGrid grid;
    public GameObject rankItem;

    public GameObject objectFacebook;
    public GameObject objectScrollview;

	/// <summary>
	/// Stage whose ranks are shown; -1 until setStageIndex runs.
	/// </summary>
	private int _stage = -1;
    /// <summary>
    /// Created only in initPopup, so every load path needs initPopup to have run before it.
    /// </summary>
    List<Buddy> _listRank;
    public GameObject loadObject;
    public GameObject objectNoFriends;

    public bool isAtStartPopup;

    public GameObject nativeAdObject;
    public GameObject rankingObject;

    private NativeAd nativeAd;
    public UIButton nativeAdCallToAction;

    public UITexture nativeAdIconTexture;

    public UILabel nativeAdCallToActionText;
    public UILabel nativeAdTitleLabel;
    public UILabel nativeAdDescLabel;
    public UILabel nativeAdSponsoredLabel;

	public void setStageIndex(int stage, bool atStartPopup)
	{
		_stage = stage;
        isAtStartPopup = atStartPopup;

        // The ad is chosen only from the stage-start popup, and only when the stage has no
        // tracking data and no best score. Returning early skips the ranking load, which the ad's
        // failure handler performs later.
        if(isAtStartPopup) {
            // 29는 old stage 라 제외한다
            TrackerStageData playerHistory = DataTracker.Instance.GetStageTrackingData(stage);
            if(playerHistory == null && UserDataManager.Instance.maxScore(stage) == 0 && stage > 29) {
                // native ad start here
                ConfigureNativeAd();
                return;
            }    
        }
        
        LoadStageRankData();
	}

    protected void LoadStageRankData() {
        // Nothing loads while logged out, so the connect panel set up in initPopup stays shown.
        if(FBManager.sharedManager.IsLogin()) {
            // 캐시가 있는 경우
            List<Buddy> bCache = UserDataManager.Instance.getStageRankCache(_stage);
            if(bCache != null) {
                Buddy me = BuddyManager.Instance.Me();
                bool bFindMe = false;

                // Buddy is a class, so setting the player's score here also changes the entry held
                // in the cache.
                foreach(Buddy b in bCache) {
                    if(me != null && me.id.Equals(b.id)) {
                        int score = UserDataManager.Instance.maxScore(_stage);
                        b.total_star_count = score;
                        bFindMe = true;
                    }

                    _listRank.Add(b);
                }

                // If the cached ranks lack the player, a fresh entry with the local best score is
                // appended to the shown list only, not to the cache.
                if(!bFindMe && me != null) {
                    int songpyeonScore = UserDataManager.Instance.maxScore(_stage);
                    Buddy meBuddy = new Buddy(me.buddy_type, me.id, me.name, me.photo_url, me.photo_texture, songpyeonScore, -1, true, 0);
                    _listRank.Add(meBuddy);
                }
                initItem();
            }
            // 캐시가 없어서 서버에서 데이터를 받아오는 경우
            else {
                // The spinner stays on until handleParseSelectStageScores hides it.
                loadObject.gameObject.SetActive(true);

                if(FBManager.sharedManager.IsLogin()) {
                    NetworkHandlerEx.Instance.selectStageScores(_stage, delegate(NetworkResult t) 
                    { 
                        handleParseSelectStageScores(t); 
                    });
                }
            }
        }
    }

	protected override void initPopup ()
	{
        _listRank = new List<Buddy>();

        if(rankingObject != null) {
            rankingObject.SetActive(true);
        }

        if(nativeAdObject != null) {
            nativeAdObject.SetActive(false);
        }
        
        if(FBManager.sharedManager.IsLogin()) {
            objectFacebook.SetActive(false);
            objectScrollview.SetActive(true);
            objectNoFriends.SetActive(false);
        } else {
            objectFacebook.SetActive(true);
            objectScrollview.SetActive(false);
            objectNoFriends.SetActive(false);
        }

        popupHeight = 180;
        playAppearSound = false;

		base.initPopup ();

        NotificationCenter.Instance.AddObserver(OnFacebookConnected, Message.FacebookConnected);
        NotificationCenter.Instance.AddObserver(OnFacebookMyInfoLoaded, Message.FacebookMyInfoLoaded);
        NotificationCenter.Instance.AddObserver(OnFacebookDisconnected, Message.FacebookDisconnected);
	}

	void OnDestroy () {
        // Cleared so a server response arriving after destruction skips hiding the spinner in
        // handleParseSelectStageScores.
        loadObject = null;
        if(NotificationCenter.Instance != null) {
            NotificationCenter.Instance.RemoveObserver(OnFacebookConnected);
            NotificationCenter.Instance.RemoveObserver(OnFacebookMyInfoLoaded);
            NotificationCenter.Instance.RemoveObserver(OnFacebookDisconnected);
        }

        // Disposes the ad created by ConfigureNativeAd; the field is null when the ranking was
        // shown directly.
        if(nativeAd != null) {
            nativeAd.Dispose();
        }
	}

	public void okButtonClicked()
	{
		moveOut (true);
	}

	public void closeButtonClicked()
	{
		moveOut (true);
	}

    private void initItem()
    {
        if(grid == null)
        {
            CGLog.Warning("grid object is not assign.");
            return;
        }

        // Rows are numbered in the order this score sort leaves them.
        _listRank.Sort(new IBuddySort.Sort_Buddy_Score());

        int i = 1;
        foreach(Buddy buddy in _listRank)
        {
            // 캐시가 있는 경우
            if(FBManager.sharedManager.getCacheData(buddy.id) != null ||
                buddy.id.Equals(FBManager.sharedManager.fb_id)) {

                GameObject obj = Instantiate(rankItem, new Vector3(0.0f, 0.0f, 1.0f), Quaternion.identity) as GameObject;
                obj.transform.parent = grid.transform;
                // Position and scale are reset after parenting so the grid controls the layout.
                obj.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
                obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                StageRankItemCell item = obj.GetComponent<StageRankItemCell>();
                item.initItem(i++, buddy.photo_texture, buddy.photo_url, buddy.name, buddy.total_star_count, buddy.id);

                item.isAtStartPopup = isAtStartPopup;
            }
        }

        grid.Reposition();

        // The no-friends panel follows the list size, not the number of rows created.
        if(_listRank.Count == 0)
        {
            objectNoFriends.SetActive(true);
        }
        else
        {
            objectNoFriends.SetActive(false);
        }
    }

    public void facebookButtonClicked()
    {
        if(FBManager.sharedManager.IsLogin()) {
            FBManager.sharedManager.Logout();
        } else {
            FBManager.sharedManager.Login();
        }
    }

    protected void OnFacebookConnected(Notification notification)
    {
        bool ret = (bool)notification.userInfo["result"];
        if(ret)
        {
            buttonLabel.text = "Disconnect";
            objectFacebook.SetActive(false);
            objectScrollview.SetActive(true);
        }
    }

    protected void OnFacebookMyInfoLoaded(Notification notification)
    {
        bool ret = (bool)notification.userInfo["result"];
        // After the player's info loads, ranks are fetched from the server, bypassing the cache.
        if(ret && FBManager.sharedManager.IsLogin()) 
        {
            Debug.Log("StageRankPopup : stage = " + _stage);

            loadObject.gameObject.SetActive(true);

            if(FBManager.sharedManager.IsLogin())
            {
                NetworkHandlerEx.Instance.selectStageScores(_stage, delegate(NetworkResult t) { handleParseSelectStageScores(t); });
            }
        }
    }

    protected void OnFacebookDisconnected(Notification notification)
    {
        buttonLabel.text = "Connect";
        
        // Only the rows are destroyed; _listRank and the panel visibility are left unchanged.
        foreach(Transform child in grid.GetChildList())
        {
            grid.RemoveChild(child);
            NGUITools.Destroy(child.gameObject);
        }
    }


    private void handleParseSelectStageScores(NetworkResult t)
    {
        List<Buddy> friends = NetworkHandlerCallback.onSelectStageScores(t);

        // The server result replaces the list, and the same friends list is stored as the stage
        // cache for later cache reads.
        _listRank.Clear();
        _listRank.AddRange( friends );

        UserDataManager.Instance.setStageRankCache(_stage, friends);

        Buddy me = BuddyManager.Instance.Me();
        bool bFindMe = false;
        // Stops at the player's own entry after overwriting its score with the local best; that
        // Buddy object is shared with the cache.
        foreach(Buddy b in friends) {
            if(me != null && me.id.Equals(b.id)) {
                int score = UserDataManager.Instance.maxScore(_stage);
                b.total_star_count = score;
                bFindMe = true;
                break;
            }
        }

        // The appended entry goes into _listRank only, because AddRange copied the friends into a
        // separate list.
        if(!bFindMe && me != null) {
            int songpyeonScore = UserDataManager.Instance.maxScore(_stage);
            Buddy meBuddy = new Buddy(me.buddy_type, me.id, me.name, me.photo_url, me.photo_texture, songpyeonScore, -1, true, 0);
            _listRank.Add(meBuddy);
        }

        initItem();
        
        if(loadObject != null) {
            loadObject.gameObject.SetActive(false);
        }
    }

    public void ConfigureNativeAd() {
        nativeAd = new NativeAd("YOUR_PLACEMENT_ID");

        Camera cachedMainCamera = GameObject.FindObjectOfType<Camera>();
        // Registers this popup and its call-to-action button for impression and click tracking,
        // using the first Camera found in the scene.
        nativeAd.RegisterGameObjectWithUIButtonForImpression(
            gameObject,
            new[] { nativeAdCallToAction },
            cachedMainCamera
        );

        // On load the ad panel replaces the ranking, the icon is fetched asynchronously and the
        // texts are filled from the ad.
        nativeAd.NativeAdDidLoad = delegate() {
            nativeAdObject.SetActive(true);
            rankingObject.SetActive(false);

            Debug.Log("Native ad loaded.");
            Debug.Log("Loading images...");
            
            SetNativeAdIcon(nativeAd.IconImageURL);

            nativeAdTitleLabel.text = nativeAd.Title;
            nativeAdDescLabel.text = nativeAd.Body;
            nativeAdCallToActionText.text = nativeAd.CallToAction;
        };

        // On failure the ranking panel is restored and loaded as if no ad had been chosen.
        nativeAd.NativeAdDidFailWithError = delegate(string error) {
            Debug.Log("Native ad failed to load with error: " + error);
            nativeAdObject.SetActive(false);
            rankingObject.SetActive(true);
            LoadStageRankData();
        };

        nativeAd.NativeAdWillLogImpression = delegate() {
            Debug.Log("Native ad logged impression.");
        };

        nativeAd.NativeAdDidClick = delegate() {
            Debug.Log("Native ad clicked.");
        };

        // Loading is asynchronous; nothing changes on screen until one of the callbacks above
        // runs.
        nativeAd.LoadAd();
    }

    public void SetNativeAdIcon(string uri)
    {
        // An empty icon address leaves the icon texture unchanged.
        if (!string.IsNullOrEmpty(uri))
        {
            WebTextureCacheManager.Instance.getTexture(uri, new WebTextureCacheCallback(OnDownloadNativeAdIcon));
        }
    }

    protected void OnDownloadNativeAdIcon(Texture2D texture)
    {
        nativeAdIconTexture.mainTexture = texture;
    }

    /// <summary>
    /// Opens the ad-choices page in the system browser.
    /// </summary>
    public void OnNativeAdClickAdChoice() {
        string uri = "https://m.facebook.com/ads/ad_choices";
        Application.OpenURL(uri);
    }
}
