/*
 * Shows a friends leaderboard popup: it labels the platform button for Google Play or Amazon,
 * fills a grid with one row per buddy ranked by score, and rebuilds that grid whenever a Facebook
 * logout or buddy-list update notification arrives. The first fill runs 0.1 seconds after setup
 * through Invoke. The three observers added in initPopup are removed in OnDestroy. The platform
 * button opens the Google Play leaderboard UI, signing in first if needed, or the Amazon overlay.
 */
using UnityEngine;

public class OptionLeaderBoardPopup : PopupNormalBig {
	public UIGrid grid;
	public GameObject rankItem;

	public UISprite spriteGameCenter;
	public UILabel labelGameCenter;
	
	protected override void initPopup() { 
		base.initPopup();

		string title = "Google Play and Facebook\nFriends appear when\nyou're logged into the services";

		// Utility.ANDROID_GOOGLE_PLAY picks the icon and the localized description. Every other
		// build is treated as Amazon.
		if( Utility.ANDROID_GOOGLE_PLAY ) {
			spriteGameCenter.spriteName = "icon_google";

			// play Services
			title = Localization.Get( "leaderboard_popup_desc_google" );
			this.labelGameCenter.text = title;
		}
		else {
			spriteGameCenter.spriteName = "amazon_game_circle";

			// Amazon Game Service
			title = Localization.Get( "leaderboard_popup_desc_amazon" );
			this.labelGameCenter.text = title;
		}

		Invoke("initItem", 0.1f);

		SceneSingleton<NotificationCenter>.Instance.AddObserver( new NotificationCenter.Observer( OnFacebookConnected ), Message.FacebookConnected, null );
		SceneSingleton<NotificationCenter>.Instance.AddObserver( new NotificationCenter.Observer( OnFacebookDisconnected), Message.FacebookDisconnected , null );
		SceneSingleton<NotificationCenter>.Instance.AddObserver( new NotificationCenter.Observer( OnBuddyListUpdated ), Message.BuddyListUpdated, null );
	}

	void OnDestroy() {
		SceneSingleton<NotificationCenter>.Instance.RemoveObserver( new NotificationCenter.Observer( OnFacebookConnected ) );
		SceneSingleton<NotificationCenter>.Instance.RemoveObserver( new NotificationCenter.Observer( OnFacebookDisconnected ) );
		SceneSingleton<NotificationCenter>.Instance.RemoveObserver( new NotificationCenter.Observer( OnBuddyListUpdated ) ); 
	}

	public void okButtonClicked() {
		moveOut (true);
	}
	
	public void closeButtonClicked() {
		moveOut (true);
	}

	/// <summary>
	/// Builds one RankItemCell per shown buddy, in BuddyManager's score order, and then has the
	/// grid lay out the rows. Callers that rebuild must clear the grid first, or rows pile up.
	/// </summary>
	void initItem() {
		if( grid == null ) {
			CGLog.Warning("grid object is not assign.");
			return;
		}

		Debug.Log( "BuddyManager buddy count is" + SceneSingleton<BuddyManager>.Instance.buddyCount );

		Buddy meData = SceneSingleton<BuddyManager>.Instance.Me();
		if( meData != null ) {
			// Copies the local star total into the player's own entry before sorting, so the
			// player's place reflects current progress.
			meData.total_star_count = UserDataManager.Instance.totalStarCount;
		}

		SceneSingleton<BuddyManager>.Instance.sort( BuddyManager.SortType.Type_Score );

		// Ranks count only shown rows. A Facebook friend skipped while logged out does not use up
		// a number. With buddies A, B(Facebook), C and no login, the ranks are A=1 and C=2.
		int rank = 1;
		for (int i = 0; i < SceneSingleton<BuddyManager>.Instance.buddyCount; i++) {
			Buddy buddy = SceneSingleton<BuddyManager>.Instance.getBuddy( i );

            // Hides Facebook friends while not logged in. The player's own entry always stays.
            if ((FBManager.sharedManager.IsLogin() == false) && (buddy.buddy_type == Buddy.BuddyType.TYPE_FACEBOOK) && (!buddy.isMe))
            {
                continue;
            }

			// create item
			GameObject newObject = (GameObject)Instantiate(rankItem, new Vector3(0f, 0f, 1f), Quaternion.identity);
			newObject.transform.parent = grid.transform;
			newObject.transform.position = new Vector3(0f, 0f, 0);
			newObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			
			RankItemCell rankCell = newObject.GetComponent<RankItemCell>();

			int starCount = buddy.total_star_count;
			if( buddy.isMe ) {
				starCount = UserDataManager.Instance.totalStarCount;
			}

			// rank++ passes the current rank, then advances it for the next shown buddy.
			rankCell.initItem( rank++, buddy.photo_texture, buddy.photo_url, buddy.name, buddy.total_star_count, buddy.id );
		}

		// Reposition lays the new children out in the grid's arrangement.
		grid.Reposition();
	}
	
	protected void OnFacebookConnected( Notification notification )
	{
		bool result = (bool)notification.userInfo[ "result" ];
		if ( result )
		{
		}
	}
	
	protected void OnFacebookDisconnected( Notification notification )
	{
        // delete the rank list because facebook api calling time is ended when logged out.

        foreach( Transform item in grid.GetChildList() ) {
			grid.RemoveChild(item);
			NGUITools.Destroy(item.gameObject);
		}

		initItem();
	}

	protected void OnBuddyListUpdated( Notification notification )
	{
		// 새로 add하지 말고 초기화 해서 다시 붙이기.
		foreach( Transform item in grid.GetChildList() ) {
			grid.RemoveChild(item);
			NGUITools.Destroy(item.gameObject);
		}
		
		initItem();
	}

	#region GAMECENTER delegate
	////////////////////////// GAME CENTER

	public void gameCenterButtonClicked() {
		// On Google Play the leaderboard needs an authenticated local user. The UI is shown right
		// away if already signed in, or only after a successful Authenticate callback.
		if( Utility.ANDROID_GOOGLE_PLAY ) {
			// 본래 로그인부터 해야한다!
			if(Social.localUser.authenticated == false)
				Social.localUser.Authenticate(delegate(bool success) {
					if(success)
						Social.ShowLeaderboardUI();
				});
			else
				Social.ShowLeaderboardUI();	// play service
		}
		else {
			AGSLeaderboardsClient.ShowLeaderboardsOverlay();	//amazon game service
		}
	}
	#endregion
}
