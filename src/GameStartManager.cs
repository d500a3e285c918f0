/*
 * Runs one-time startup work when the game has just launched and drives the Facebook login chain
 * that follows. Start sets up Google Play Games or Amazon GameCircle, Facebook, the language and
 * font, push notifications and a server version check; the rest of its body runs on every start.
 * Login is driven by notifications: Awake registers three observers, the Facebook profile handler
 * calls the server access API, and its success posts the login-completed message. That handler
 * loads user data and requests the friend list, and the friends handler takes it from there. Each
 * step writes numbered progress to the loading panel and hides the panel on failure.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using Facebook.Unity;

public class GameStartManager : MonoBehaviour {
	public UIFont fontJapanese;
	public UIFont fontKorean;
	public UIFont fontDefault;

	void Awake(){
		// Registered in Awake, before Start runs, and removed in OnDestroy so the notification
		// center keeps no handler of a destroyed object.
		SceneSingleton<NotificationCenter>.Instance.AddObserver(this.OnFacebookMyInfoLoaded, Message.FacebookMyInfoLoaded);
		SceneSingleton<NotificationCenter>.Instance.AddObserver(this.OnFacebookFriendsLoaded, Message.FacebookFriendsLoaded);
		SceneSingleton<NotificationCenter>.Instance.AddObserver(this.OnNetworkHandler_LoginCompleted, Message.NetworkHandler_LoginCompleted);
	}

	// Use this for initialization
	void Start () {
		// When isGameJustStarted is false this block is skipped, and only the data translation,
		// analytics start and sleep setting below run.
		if (ProcessSaveManager.sharedManager.isGameJustStarted) {
			UserDataManager.Instance.CancelScheduleHeartPushNotification();

			EventLogManager.sharedManager.startLog();
			// Any build not flagged as Google Play takes the Amazon GameCircle path.
			if(Utility.ANDROID_GOOGLE_PLAY) {
				initGooglePlayGameService();
			} else {
				initAmazon();
			}
			
			initFacebook();


			// Japanese and Korean get their own fonts and the listed European languages share
			// fontDefault. Every other system language falls back to English, with fontLocalized
			// set to null.
			if ( Application.systemLanguage == SystemLanguage.Japanese )
			{
				LocalizeFontContainer.Instance.fontLocalized = fontJapanese;
				Localization.language = "Japanese";
			}
			else if ( Application.systemLanguage == SystemLanguage.Korean )
			{
				LocalizeFontContainer.Instance.fontLocalized = fontKorean;
				Localization.language = "Korean";
			}
			else if ( Application.systemLanguage == SystemLanguage.Czech )
			{
				LocalizeFontContainer.Instance.fontLocalized = fontDefault;
				Localization.language = "Czech";
			}
			else if ( Application.systemLanguage == SystemLanguage.German )
			{
				LocalizeFontContainer.Instance.fontLocalized = fontDefault;
				Localization.language = "German";
			}
			else if ( Application.systemLanguage == SystemLanguage.French )
			{
				LocalizeFontContainer.Instance.fontLocalized = fontDefault;
				Localization.language = "French";
			}
			else if ( Application.systemLanguage == SystemLanguage.Dutch )
			{
				LocalizeFontContainer.Instance.fontLocalized = fontDefault;
				Localization.language = "Dutch";
			}
			else if ( Application.systemLanguage == SystemLanguage.Greek )
			{
				LocalizeFontContainer.Instance.fontLocalized = fontDefault;
				Localization.language = "Greek";
			}
			else if ( Application.systemLanguage == SystemLanguage.Hungarian )
			{
				LocalizeFontContainer.Instance.fontLocalized = fontDefault;
				Localization.language = "Hungarian";
			}
			else if ( Application.systemLanguage == SystemLanguage.Italian )
			{
				LocalizeFontContainer.Instance.fontLocalized = fontDefault;
				Localization.language = "Italian";
			}
			else if ( Application.systemLanguage == SystemLanguage.Polish )
			{
				LocalizeFontContainer.Instance.fontLocalized = fontDefault;
				Localization.language = "Polish";
			}
			else if ( Application.systemLanguage == SystemLanguage.Portuguese )
			{
				LocalizeFontContainer.Instance.fontLocalized = fontDefault;
				Localization.language = "Portuguese";
			}
			else if ( Application.systemLanguage == SystemLanguage.Romanian )
			{
				LocalizeFontContainer.Instance.fontLocalized = fontDefault;
				Localization.language = "Romanian";
			}
			else if ( Application.systemLanguage == SystemLanguage.Spanish )
			{
				LocalizeFontContainer.Instance.fontLocalized = fontDefault;
				Localization.language = "Spanish";
			}
			else if ( Application.systemLanguage == SystemLanguage.Turkish )
			{
				LocalizeFontContainer.Instance.fontLocalized = fontDefault;
				Localization.language = "Turkish";
			}
			else
			{
				LocalizeFontContainer.Instance.fontLocalized = null;
				Localization.language = "English";
			}

			UserDataManager.Instance.scheduleRetentionPushNotification();

			// NetworkHandlerCallback.onVersion parses the reply and reports through its out flag.
			// When the flag is set, a native dialog offers the update, and its close event goes to
			// onAndroidUpdadteAlertDialogClose.
			SceneSingleton<NetworkHandlerEx>.Instance.version( (NetworkResult result) => {
				bool newVersionIsAvailable = false ;
				NetworkHandlerCallback.onVersion(result, out newVersionIsAvailable);

				if(newVersionIsAvailable){
					Debug.Log("New version is available for update.");

					AndroidDialog dialog = AndroidDialog.Create("Wicked Snow White", "New version is available for update.", "Go update", "Later");
					dialog.ActionComplete += new Action<AndroidDialogResult> (onAndroidUpdadteAlertDialogClose);
				}
			} );
		}


		// Translation runs on every start, not only the first, whenever game data is loaded from
		// resources.
		if(GameDataManager.Instance.gameDataLoadingType == EGameDataLoadingType.InResource){
			GameDataManager.Instance.translateAllData();
		}

		FlurryLogManager.sharedManager.startFlurry();
		// Keeps the device screen from dimming while the game runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
	
	private void initAmazon() {
		// Handlers are attached before Init so they are in place whenever Init raises either
		// event; OnDestroy detaches them on Amazon builds.
		AGSClient.ServiceReadyEvent += serviceReadyHandler;
		AGSClient.ServiceNotReadyEvent += serviceNotReadyHandler;
		AGSClient.Init(true,true,true);
	}

	private void initGooglePlayGameService() {
		// Activate makes Google Play Games the active Social platform, so the Social.localUser and
		// Social.LoadScores calls in this class go to it.
		PlayGamesPlatform.Activate();
		Social.localUser.Authenticate((bool success) => {
			if (success) {
				// On sign-in the local user is added as its own buddy, marked as the player's
				// account and scored with the total star count. The leaderboard load follows after
				// 0.5 s. A failed sign-in does nothing further.
				BuddyManager.Instance.addBuddyForGameCenter(Buddy.BuddyType.TYPE_GAMECENTER ,Social.localUser.id, Social.localUser.userName, Social.localUser.image, UserDataManager.Instance.totalStarCount, -1, true);
				Invoke("loadGooglePlayGameScoreList", 0.5f);
			}
		});
	}
	
	private void initFacebook() {
		FBManager.sharedManager.Init();
	}

	/// <summary>
	/// Android in-app purchase product identifiers; a new array is built on every read.
	/// </summary>
	private String[] allIAPItemAndroid {
		get { 
			string[] data = new string[] {"item.currency.currency4", "item.currency.currency3", "item.currency.currency5", "item.ingame.pickaxe", "item.ingame.infiniterange", "item.aftergame.movecount3", "item.aftergame.time3", "item.aftergame.time2", "item.refill.stamina", "item.aftergame.movecount2", "item.beforegame.removecolor", "item.aftergame.time", "item.aftergame.movecount", "item.beforegame.9combo", "item.currency.currency1", "item.currency.currency2", "item.currency.currency0", "item.aftergame.1timebomb", "item.aftergame.2timebomb", "item.aftergame.3timebomb", "item.aftergame.1movecountspecial", "item.aftergame.1timespecial", "item.aftergame.1timebombspecial" };
			return data; 
		}
	}

	#region GameCircle
	private void serviceReadyHandler() {
		// Subsystem clients initialize only on a fresh launch, matching the guard in Start.
		CGLog.Normal("AGSClient Load Complete: GameCircle READY! / "+ProcessSaveManager.sharedManager.isGameJustStarted);
		if(ProcessSaveManager.sharedManager.isGameJustStarted) {
			AGSPlayerClient.Initialize(); 
			AGSLeaderboardsClient.Initialize();
			AGSAchievementsClient.Initialize();
			AGSWhispersyncClient.Initialize();
		}
	}

    
	
	private void serviceNotReadyHandler(string _error) {
		CGLog.Normal("GameCircle FAILED! / "+_error);
	}
	
	private void loadGooglePlayGameScoreList() {
		// Request Friends
		Social.LoadScores("CgkI2tK1y_YHEAIQBw", RetrieveScoreCallback);
		GooglePlayManager.instance.LoadPlayerCenteredScores("CgkI2tK1y_YHEAIQBw", GPBoardTimeSpan.ALL_TIME, GPCollectionType.FRIENDS, 100);
	}
	
	/// <summary>
	/// Turns leaderboard entries into buddies, skipping null entries and the local player, who was
	/// added at sign-in. int.TryParse leaves 0 when parsing fails, so a formatted value such as
	/// "1,234" becomes a score of 0. Buddies start without name or image. The collected ids then go
	/// to Social.LoadUsers so RetrieveUserCallback can fill those in, and no lookup is made when no
	/// entry qualifies.
	/// </summary>
	private void RetrieveScoreCallback(IScore[] scores) {
		if (scores != null) {
			List<string> userIds = new List<string>();
			foreach (IScore score in scores) {
				if (score != null) {
					if (score.userID.Equals(Social.localUser.id)) {
						continue;
					}
					int scoreValue = 0;
					int.TryParse(score.formattedValue, out scoreValue);
					BuddyManager.Instance.addBuddyForGameCenter(Buddy.BuddyType.TYPE_GAMECENTER, score.userID, string.Empty, null, scoreValue, -1, false);
					userIds.Add(score.userID);
				}
			}
			if(userIds.Count > 0) {
				Social.LoadUsers(userIds.ToArray(), RetrieveUserCallback);
			}
		}
	}
	
	/// <summary>
	/// A known id only gets its name and image updated. An unknown id is added as a new buddy with
	/// score 0, except the local player, who is marked as the account owner and scored with the
	/// total star count.
	/// </summary>
	private void RetrieveUserCallback(IUserProfile[] users) {
		if (users != null) {
			foreach (IUserProfile user in users) {
				if (user != null) {
					if(BuddyManager.Instance.findBuddy(user.id) != null) {
						BuddyManager.Instance.updateBuddy(user.id, user.userName, user.image, string.Empty, -1);
					} else  {
						int scoreValue = 0;
						Buddy.BuddyType buddyType = Buddy.BuddyType.TYPE_GAMECENTER;
						bool isMyAccount = false;
						if (user.id.Equals(Social.localUser.id)) {
							isMyAccount = true;
							scoreValue = UserDataManager.Instance.totalStarCount;
						}

						BuddyManager.Instance.addBuddyForGameCenter(buddyType, user.id, user.userName, user.image, scoreValue, -1, isMyAccount);

						Debug.Log("BuddyManager.sharedManager.addBuddy / "+user.id);
					}
				}
			}
		}
	}
	#endregion

	
	void OnDestroy() {
		// GameCircle events are unsubscribed only when the Amazon flag is set; the Google Play
		// branch has nothing to release.
		if(Utility.ANDROID_AMAZON) {
			AGSClient.ServiceReadyEvent -= serviceReadyHandler;
			AGSClient.ServiceNotReadyEvent -= serviceNotReadyHandler;
		} else if(Utility.ANDROID_GOOGLE_PLAY) {
		}
		
        // Covers the case where the notification center singleton is no longer available at
        // teardown.
        if(SceneSingleton<NotificationCenter>.Instance != null) {
            SceneSingleton<NotificationCenter>.Instance.RemoveObserver(this.OnFacebookMyInfoLoaded);
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(this.OnFacebookFriendsLoaded);
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(this.OnNetworkHandler_LoginCompleted);
        }
	}

    protected void OnFacebookMyInfoLoaded(Notification notification)
    {
        // The payload carries the outcome of the Facebook profile load under "result". It is
        // unboxed directly, so the key must be present and hold a bool.
        bool result = (bool)notification.userInfo["result"];
        if (result)
        {
			LoadingPanel.Status(Localization.Get("success_load_fbuser") + "(1/9)");

			Buddy me = SceneSingleton<BuddyManager>.Instance.Me();
			// When no Me buddy exists, the method ends with the loading panel still at step 1 and
			// no failure status shown.
			if (me != null)
			{
				LoadingPanel.Status(Localization.Get("connect_server") + "(2/9)");

				SceneSingleton<NetworkHandlerEx>.Instance.access(FBManager.sharedManager.fb_accessToken, FBManager.sharedManager.fb_id, 
				                                 FBManager.sharedManager.fb_name, FBManager.sharedManager.fb_photo_url, (NetworkResult parseResult) => {
					Debug.Log("access callback");
					Debug.Log(parseResult.code);
					
					// A successful access posts the login-completed message after 0.01 s, which
					// continues the chain in OnNetworkHandler_LoginCompleted. Failure ends the
					// chain and hides the loading panel.
					bool access = NetworkHandlerCallback.onAccess( parseResult );
					if(access) {
						Notification loginNotification = new Notification();
						loginNotification.message = Message.NetworkHandler_LoginCompleted;
						SceneSingleton<NotificationCenter>.Instance.PostNotification(loginNotification, 0.01f);
					} else {
						LoadingPanel.Status(Localization.Get("fail_load_user"));
						LoadingPanel.Hide();
					}
				});
			}
        }
        else
        {
			LoadingPanel.Status(Localization.Get("fail_load_fbuser"));
			LoadingPanel.Hide();
        }
    }

    protected void OnFacebookFriendsLoaded(Notification notification)
    {
		bool result = (bool)notification.userInfo["result"];
		// Proceeds only when the load succeeded and a "list" entry exists. The as-cast gives null
		// if that entry is not a List<Buddy>, and that null is still passed to selectFriends.
		if(result && notification.userInfo.Contains("list"))
		{
			List<Buddy> list = notification.userInfo["list"] as List<Buddy>;
			LoadingPanel.Status(Localization.Get("load_friends") + "(8/9)");
			// Only a failed friend selection is handled here; on success this handler leaves the
			// loading panel untouched.
			NetworkHandlerEx.Instance.selectFriends(list, (NetworkResult t) => {
				if(!NetworkHandlerCallback.onSelectFriends(t)){
					LoadingPanel.Status(Localization.Get("fail_load_friends"));
					LoadingPanel.Hide();
				}
			});
		}
		else
		{
			LoadingPanel.Status(Localization.Get("fail_load_fbfriends"));
			LoadingPanel.Hide();
		}
    }
    

	/// <summary>
	/// Compares the server's version with GameDataManager.GAME_VERSION and reads the ad limit and
	/// network priority from op_data/ad_data. A failed result or null data changes nothing.
	/// </summary>
	protected void networkHandlerOnVersion(NetworkResult result){
		Debug.Log("networkHandlerOnVersion : " + result.response);
		if(result.success){
			Dictionary<string, object> data = result.data;
			if(data == null){
				return;
			}

			string newVersion = string.Empty;
			string newMessage = string.Empty;

			if (data.ContainsKey("version")) {
				newVersion = data["version"] as string;
			}
			if (data.ContainsKey("message")) {
				newMessage = data["message"] as string;
			}
			// Strings are compared first, then as System.Version so parts compare as numbers. For
			// server "1.2.10" against local "1.2.9", the strings differ and 10 > 9, so the dialog
			// shows; an older server version shows nothing. new Version throws for strings that
			// are not dot-separated numbers.
			if (!string.IsNullOrEmpty(newVersion) && !newVersion.Equals(GameDataManager.GAME_VERSION)) {
				Version currentVersion = new Version(GameDataManager.GAME_VERSION);
				Version otherVersion = new Version(newVersion);
	
				if(otherVersion > currentVersion) {
					Debug.Log("New version is available for update.");

					AndroidDialog dialog = AndroidDialog.Create("Wicked Snow White", "New version is available for update.", "Go update", "Later");
					dialog.ActionComplete += new Action<AndroidDialogResult> (onAndroidUpdadteAlertDialogClose);
				}
			}

			Dictionary<string, object> opData = null;
			Dictionary<string, object> adData = null;
			if (data.ContainsKey("op_data")) {
				opData = data["op_data"] as Dictionary<string, object>;
				if (opData .ContainsKey("ad_data")) {
					adData = opData["ad_data"] as Dictionary<string, object>;
				}
			}

			if (adData != null) {
				string maxCountString = "5";
				if (adData.ContainsKey("max_count")) {
					maxCountString = adData["max_count"] as string;
				}
				int maxCount = 5;
				// int.TryParse writes 0 when parsing fails. A missing max_count keeps 5, but a
				// present value that is not a numeric string sets the limit to 0.
				int.TryParse(maxCountString, out maxCount);
				ADManager.Instance.MAX_ONEDAY_LIMIT = maxCount;

				List<object> priorityList = null;
				if (adData.ContainsKey("priority")) {
					priorityList = adData["priority"] as List<object>;
				}

				// The priority list replaces the ad manager's list only when present as a
				// List<object>; otherwise the existing order is kept.
				if ( priorityList != null ) {
					ADManager.Instance.listADCompanyPriority = priorityList;
				}
			}
		}
	}

	private void onAndroidUpdadteAlertDialogClose(AndroidDialogResult result) {
		switch(result) {
		case AndroidDialogResult.YES:
			// YES opens the store page after 0.1 s through Invoke, which calls goAppStore by name;
			// NO closes without action.
			Invoke("goAppStore", 0.1f);
			break;
		case AndroidDialogResult.NO:
			break;
		}
	}

	public void goAppStore() {
		string uri = string.Empty;
		// The store URI depends on the build flag; with neither flag set the URI stays empty.
		if(Utility.ANDROID_GOOGLE_PLAY) {
			uri = "market://details?id=com.pribezo.snowwhite";
		} else if(Utility.ANDROID_AMAZON) {
			uri = "amzn://apps/android?p=com.renlavio.marble";
		}
		Application.OpenURL(uri);
	}

	protected void OnNetworkHandler_LoginCompleted(Notification notification) {
		// Step 4 loads the player's saved data, through selectUserData on the canvas build and
		// selectUserDataForMobile elsewhere. Both paths request the Facebook friend list on
		// success and hide the loading panel on failure.
		if ( Utility.IS_CANVAS_VERSION ) {
			LoadingPanel.Status(Localization.Get("connect_server2").Replace("/", "\n") + "\n(4/9)");
			SceneSingleton<NetworkHandlerEx>.Instance.selectUserData((NetworkResult result) => {
				Debug.Log("selectUserData callback");
				Debug.Log(result.code);
				
				bool selectUserData = NetworkHandlerCallback.onSelectUserData(result);
				if(selectUserData) {
					FBManager.sharedManager.RequestFBFriends();
				} else {
					LoadingPanel.Status(Localization.Get("fail_load_user"));
					LoadingPanel.Hide();
				}
			});
		} else {
			LoadingPanel.Status(Localization.Get("connect_server2").Replace("/", "\n") + "\n(4/9)");
			SceneSingleton<NetworkHandlerEx>.Instance.selectUserDataForMobile( (NetworkResult result) => {
				Debug.Log("selectUserData callback");
				Debug.Log(result.code);
				
				bool selectUserData = NetworkHandlerCallback.onSelectUserDataForMobile(result);
				if(selectUserData) {
					FBManager.sharedManager.RequestFBFriends();
				} else {
					LoadingPanel.Status(Localization.Get("fail_load_user"));
					LoadingPanel.Hide();
				}
			});
		}
	}
}
