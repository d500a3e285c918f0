/*
 * Wraps the Facebook Unity SDK behind one shared instance that is created on first use. Init
 * starts the SDK and, once it is ready, resumes a logged-in session and logs retention events.
 * Login and the Graph API requests run asynchronously. Each callback parses the JSON reply and
 * updates the player's profile fields, the friend lists, the friend cache or BuddyManager, then
 * posts a NotificationCenter message with a boolean "result" in userInfo. Friend requests follow
 * paging by issuing the next request from inside the callback, and post only after the last page.
 * Init must run first, since it creates the friend cache that the friends requests clear and fill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using Facebook.MiniJSON;

public class FBManager
{
	/// <summary>
	/// Friends returned by me/friends, accumulated across pages and cleared only by
	/// RequestFBFriends. FacebookFriendsList and the FacebookFriendsLoaded notification both hand
	/// out this same instance.
	/// </summary>
	private List<Buddy> _listFbFriend = new List<Buddy>();
	/// <summary>
	/// Invitable friends, accumulated across cursor pages by CallbackInvitableFriends.
	/// </summary>
	private List<Buddy> _listInvitableFbFriend = new List<Buddy>();
	public List<string> _listSelectedFbFriendId = new List<string>();
	/// <summary>
	/// Profile of the logged-in player, filled by cbFBUserData. A non-empty _fb_id is what IsLogin
	/// needs on top of the SDK login. Logout leaves these values in place.
	/// </summary>
	private string _fb_name;
	private string _fb_photo_url;
	private string _fb_id;
	/// <summary>
	/// Copied from the SDK's current token after a resumed session, a login or a permission grant.
	/// </summary>
	private string _fb_accessToken;
	/// <summary>
	/// Maps each friend id to its cached name and photo, and is rebuilt together with
	/// _listFbFriend. It stays null until Init creates it.
	/// </summary>
	private Dictionary<string,FacebookUserDataForCache> caches;
	
	/// <summary>
	/// Share arguments kept while ShareLink waits for the publish permission;
	/// PermissionAuthCallback reads them back.
	/// </summary>
	private string _og_action;
	private string _og_object;
	private string _title, _desc, _image_url;
	
	
#region Singleton pattern
	
	private static FBManager singletonInstance;

	public FBManager() { }
	static FBManager() { }
	
	/// <summary>
	/// Created on first access and reused afterwards. The constructor does no setup, so Init still
	/// has to be called.
	/// </summary>
	public static FBManager sharedManager
	{
		get {
			if (singletonInstance == null)
			{
				singletonInstance = new FBManager();
				if (singletonInstance == null)
				{
					CGLog.Error("Failed to make FBManager");
				}
			}
			return singletonInstance;
		}	
	}
	
#endregion
	
	/// <summary>
	/// Creates a new friend cache on every call, dropping earlier entries. If the SDK is not yet
	/// initialized, OnInitComplete does the follow-up work. Otherwise only ActivateApp runs, and
	/// the session and retention logic is not repeated.
	/// </summary>
	public void Init()
	{
		Debug.Log("FBManager::Init");
		caches = new Dictionary<string,FacebookUserDataForCache>();
		
		if (!FB.IsInitialized)
		{
			Debug.Log("FBManager:: FB.IsInitialized is false");
			
			// Initialize the Facebook SDK
			FB.Init(OnInitComplete, null, null);	
		}
		else
		{
			FB.ActivateApp();
			Debug.Log("FBManager:: FB.IsInitialized is true");
		}
	}
	
	/// <summary>
	/// Runs after FB.Init. For a session that is already logged in, it shows the loading panel and
	/// requests the profile, the same path a fresh login takes in AuthCallback.
	/// </summary>
	private void OnInitComplete()
	{
		Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
		
		if (FB.IsInitialized)
		{
			FB.ActivateApp();

			if (FB.IsLoggedIn)
			{
				LoadingPanel.Show();
				_fb_accessToken = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
				RequestFBUserData();
			}
			
			DateTime installDate = SceneSingleton<DataTracker>.Instance.GetInstallDate();
			TimeSpan elapsedTime = DateTime.Now - installDate;
			
			// Day windows since install, with both bounds excluded: 36 hours gives 1.5 and logs
			// D1, while exactly 2.0 days matches nothing. Every Init completion that falls inside
			// a window logs the event again.
			if (elapsedTime.TotalDays > 1 && elapsedTime.TotalDays < 2)
			{
				Dictionary<string, object> logParams = new Dictionary<string, object>();
				// Reports the next stage to play: a MaxReachedStageNumber of 4 sends "Stage 5".
				logParams.Add("stage", "Stage "+(GameDataManager.Instance.MaxReachedStageNumber+1));	
					
				FB.LogAppEvent("D1", 1, logParams);
			}
			else if (elapsedTime.TotalDays > 3 && elapsedTime.TotalDays < 4)
			{
				Dictionary<string, object> logParams = new Dictionary<string, object>();
				logParams.Add("stage", "Stage "+(GameDataManager.Instance.MaxReachedStageNumber+1));	
					
				FB.LogAppEvent("D3", 1, logParams);
			}
			else if (elapsedTime.TotalDays > 7 && elapsedTime.TotalDays < 8)
			{
				Dictionary<string, object> logParams = new Dictionary<string, object>();
				logParams.Add("stage", "Stage "+(GameDataManager.Instance.MaxReachedStageNumber+1));	
					
				FB.LogAppEvent("D7", 1, logParams);
			}
		}
	}
	
	
	//////////////////////////////////////////////////////
	// Login
	//////////////////////////////////////////////////////
	public bool IsLogin()
	{
		// True only when the SDK reports a login and the profile request has stored an id. Right
		// after login this stays false until cbFBUserData succeeds.
		if (FB.IsLoggedIn == false)
		{
			return false;	
		}
		if (String.IsNullOrEmpty(_fb_id))
		{
			return false;	
		}
		
		return true;
	}
	
	/// <summary>
	/// Returns false only when the SDK is not initialized. When already logged in, it returns true
	/// without starting a login, so AuthCallback does not run and no FacebookConnected notification
	/// is posted.
	/// </summary>
	public bool Login()
	{
		if (!FB.IsInitialized)
		{
			Debug.Log("Facebook is not initialized");
			return false;
		}
		if (!FB.IsLoggedIn)
		{
			List<string> permissions = new List<string>();
			permissions.Add("public_profile");
			permissions.Add("email");
			permissions.Add("user_friends");
			
			FB.LogInWithReadPermissions(permissions, AuthCallback);	
		}
		return true;
	}

	/// <summary>
	/// Every branch puts a boolean "result" into the notification, which FacebookButton casts
	/// directly. Success needs both a non-empty raw reply and FB.IsLoggedIn; a reply without a
	/// login is treated as a cancel.
	/// </summary>
	private void AuthCallback(ILoginResult result)
	{
		Notification notification = Pool<Notification>.Instantiate();
		notification.message = Message.FacebookConnected;
		if (result == null)
		{
			notification.userInfo.Add("result", false);
			Debug.Log("[FB] Null Response");
		}
		else if (!String.IsNullOrEmpty(result.Error))
		{
			notification.userInfo.Add("result", false);
			Debug.Log("[FB] Error Response:" + result.Error);
		}
		else if (result.Cancelled)
		{
			notification.userInfo.Add("result", false);
			Debug.Log("[FB] Cancelled Response:" + result.RawResult);
		}
		else if (!String.IsNullOrEmpty(result.RawResult))
		{
			if (FB.IsLoggedIn)
			{
				Debug.Log("[FB] Login was successful!");
				notification.userInfo.Add("result", true);
				
				_fb_accessToken = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
				
			    // Starts the profile fetch, which posts its own FacebookMyInfoLoaded message when
			    // its reply arrives, independently of the FacebookConnected message below.
			    RequestFBUserData();
			}
			else
			{
				Debug.Log("[FB] User cancelled login");
				notification.userInfo.Add("result", false);
			}
		}
		else
		{
			notification.userInfo.Add("result", false);
			Debug.Log("[FB] Empty Response");
		}
		
		// Posted with a 0.1 delay argument, for success and failure alike.
		SceneSingleton<NotificationCenter>.Instance.PostNotification(notification, 0.1f);
	}
	
	
	//////////////////////////////////////////////////////
	// Logout
	//////////////////////////////////////////////////////
	public void Logout()
	{
		// Returns before anything else when the SDK is not initialized, so no FacebookDisconnected
		// message is posted in that case.
		if (!FB.IsInitialized)
		{
			Debug.Log("Facebook is not initialized");
			return;
		}
		
		FB.LogOut();
		
		// Drops every Facebook-type buddy from BuddyManager, including the player's own entry
		// added by cbFBUserData.
		SceneSingleton<BuddyManager>.Instance.removeBuddys(Buddy.BuddyType.TYPE_FACEBOOK);
		
		SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.FacebookDisconnected);
	}
	
	
	//////////////////////////////////////////////////////
	// User Profle and Friends
	//////////////////////////////////////////////////////
	
	public void RequestFBUserData()
	{
		// Progress label for step 1 of 9.
		LoadingPanel.Status(Localization.Get("request_fbuser")+"(1/9)");
		
		FB.API("me?fields=name,id,picture", HttpMethod.GET, cbFBUserData);
	}
	
	protected void cbFBUserData(IGraphResult result)
	{
		Notification notification = Pool<Notification>.Instantiate();
		notification.message = Message.FacebookMyInfoLoaded;
		if (!String.IsNullOrEmpty(result.Error))
		{
			Debug.Log("Error Response:\n" + result.Error);
			notification.userInfo.Add("result", false);
		}
		else if (!String.IsNullOrEmpty(result.RawResult))
		{
			// The reply must carry name, id and picture keys, since indexing a missing key throws.
			// A null picture value leaves photo_url empty.
			var list = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
			string name = (string)list["name"];
			string uid = (string)list["id"];
			string photo_url = string.Empty;
			
			Debug.Log("name : "+name);
			Debug.Log("id : "+uid);
			
			var picture = list["picture"] as Dictionary<string, object>;
			if (picture != null)
			{
				var pictureData = picture["data"] as Dictionary<string, object>;
				photo_url = (string)pictureData["url"];
			}
			
			_fb_id = uid;
			_fb_name = name;
			_fb_photo_url = photo_url;
			
			// Adds the player as a Facebook buddy with the current total star count, or refreshes
			// the existing entry with the new name, photo and star count.
			if (SceneSingleton<BuddyManager>.Instance.findBuddy(uid) == null)
			{
				SceneSingleton<BuddyManager>.Instance.addBuddy(Buddy.BuddyType.TYPE_FACEBOOK,
					uid,
					name,
					photo_url,
					UserDataManager.Instance.totalStarCount,
					0,
					true,
					0
					);
			}
			else
			{
				SceneSingleton<BuddyManager>.Instance.updateBuddy(uid, name, null, photo_url, UserDataManager.Instance.totalStarCount);	
			}
				
			notification.userInfo.Add("result", true);
		}
		else
		{
			Debug.Log("Empty Response\n");
			notification.userInfo.Add("result", false);
		}
		
		SceneSingleton<NotificationCenter>.Instance.PostNotification(notification);
	}
	
	
	//////////////////////////////////////////////////////
	// Friends with Play
	//////////////////////////////////////////////////////
	
	public void RequestFBFriends()
	{
		LoadingPanel.Status(Localization.Get("request_fbfriends")+"(6/9)");
		
		// Starts a fresh fetch: the list and the cache are both emptied here and refilled page by
		// page, so Init must have created caches.
		_listFbFriend.Clear();
		caches.Clear();
		
		FB.API("me/friends?fields=name,id,picture", HttpMethod.GET, CallbackFriends);
	}
	
	public void RequestFBFriendsNext(int offset)
	{
		// Offset-based follow-up page of up to 50 friends, where offset is the number of friends
		// already stored.
		FB.API("me/friends?fields=name,id,picture&limit=50&offset="+offset, HttpMethod.GET, CallbackFriends);
	}
	
	/// <summary>
	/// Called once per page. Each friend becomes a Buddy in _listFbFriend and an entry in caches.
	/// An id already present in caches makes Dictionary.Add throw.
	/// </summary>
	protected void CallbackFriends(IGraphResult result)
	{
		Notification notification = Pool<Notification>.Instantiate();
		notification.message = Message.FacebookFriendsLoaded;
		if (!String.IsNullOrEmpty(result.Error))
		{
			Debug.Log("Error Response:\n" + result.Error);
			notification.userInfo.Add("result", false);
		}
		else if (!String.IsNullOrEmpty(result.RawResult))
		{
			LoadingPanel.Status(Localization.Get("loading_fbfriends")+"(7/9)");
			Debug.Log("Success Response:\n" + result.RawResult);
			var list = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
			
			List<object> userDataList = list["data"] as List<object>;
			foreach(object userData in userDataList)
			{
				Dictionary<string, object> dict = (Dictionary<string, object>)userData;
				
				string name = (string)(dict["name"]);
				string id = (string)(dict["id"]);
				string photo_url = string.Empty;
				
				Dictionary<string, object> picture = dict["picture"] as Dictionary<string, object>;
				if (picture != null)
				{
					var pictureData = picture["data"] as Dictionary<string, object>;
					photo_url = (string)pictureData["url"];
				}
				
				_listFbFriend.Add(new Buddy(Buddy.BuddyType.TYPE_FACEBOOK, id, name, photo_url, null, -1, -1, false, 0));
				
				caches.Add(id, new FacebookUserDataForCache(id, name, photo_url));
			}

			if (list.ContainsKey("paging"))
			{
				Dictionary<string, object> paging = list["paging"] as Dictionary<string, object>;
				if (paging != null)
				{
					// When more pages exist, it requests again with an offset equal to the friends
					// stored so far (a first page of 25 gives offset 25) and returns without
					// posting. Only the final page posts the notification, and it carries the
					// whole list.
					if (paging.ContainsKey("next"))
					{
						RequestFBFriendsNext(_listFbFriend.Count);
						return;
					}
					else
					{
						notification.userInfo.Add("result", true);
						notification.userInfo.Add("list", _listFbFriend);
					}
				}
				else
				{
					notification.userInfo.Add("result", true);
					notification.userInfo.Add("list", _listFbFriend);	
				}
			}
			else
			{
				notification.userInfo.Add("result", true);
				notification.userInfo.Add("list", _listFbFriend);	
			}
		}
		else
		{
			Debug.Log("Empty Response\n");
			notification.userInfo.Add("result", false);
		}
		
		SceneSingleton<NotificationCenter>.Instance.PostNotification(notification);
	}
	
	/// <summary>
	/// Passes the caller's callback straight to the SDK; FacebookFriendInviteButton reads the
	/// picture from result.Texture.
	/// </summary>
	public void RequestUserPicture(string fbid, FacebookDelegate<IGraphResult> callback)
	{
		FB.API(fbid+"/picture?", HttpMethod.GET, callback);	
	}
	
	//////////////////////////////////////////////////////
	// Facebook Friends to Invite
	//////////////////////////////////////////////////////
	int MAX_INVITABLE_FB_FRIEND_COUNT = 200;
	/// <summary>
	/// Clears the list and asks for up to 1000 invitable friends. Later pages come through
	/// CallbackInvitableFriends.
	/// </summary>
	public void RequestInvitableFBFriends()
	{
		_listInvitableFbFriend.Clear();
		
		FB.API("me/invitable_friends?limit=1000", HttpMethod.GET, CallbackInvitableFriends);
	}
	
	/// <summary>
	/// Cursor-based follow-up, where after is the cursor taken from the previous reply.
	/// </summary>
	public void RequestInvitableFBFriendsNext(string after)
	{
		FB.API("me/invitable_friends?pretty=0&limit=1000&after="+after, HttpMethod.GET, CallbackInvitableFriends);
	}
	
	/// <summary>
	/// Same page loop as CallbackFriends, but it pages by cursor and does not fill caches.
	/// </summary>
	protected void CallbackInvitableFriends(IGraphResult result)
	{
		Notification notification = Pool<Notification>.Instantiate();
		notification.message = Message.FacebookInvitableFriendsLoaded; 
		if (!String.IsNullOrEmpty(result.Error))
		{
			Debug.Log("[CallbackInvitableFriends] Error Response:\n" + result.Error);
			notification.userInfo.Add("result", false);
		}
		else if (!String.IsNullOrEmpty(result.RawResult))
		{
			var list = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
			
			List<object> userDataList = list["data"] as List<object>;
			foreach(object userData in userDataList)
			{
				Dictionary<string, object> dict = (Dictionary<string, object>)userData;
				
				string name = (string)(dict["name"]);
				string id = (string)(dict["id"]);
				string photo_url = string.Empty;
				
				Dictionary<string, object> picture = dict["picture"] as Dictionary<string, object>;
				if (picture != null)
				{
					var pictureData = picture["data"] as Dictionary<string, object>;
					
					photo_url = (string)pictureData["url"];	
				}
				
				_listInvitableFbFriend.Add(new Buddy(Buddy.BuddyType.TYPE_FACEBOOK, id, name, photo_url, null, -1, -1, false, 0));
			}
			
			if (list.ContainsKey("paging"))
			{
				Dictionary<string, object> paging = list["paging"] as Dictionary<string, object>;
				if (paging != null)
				{
					// A next page that comes with an after cursor triggers another request and
					// returns. If either is missing, the loop ends and the list gathered so far is
					// posted as a success.
					if (paging.ContainsKey("next"))
					{
						Dictionary<string, object> cusors = paging["cursors"] as Dictionary<string, object>;
						if (cusors.ContainsKey("after"))
						{
							string after = (string)cusors["after"];
							RequestInvitableFBFriendsNext(after);
							return;
						}
					}
				}
			}
			
			notification.userInfo.Add("result", true);
			notification.userInfo.Add("list", _listInvitableFbFriend);	
		}
		else
		{
			Debug.Log("Empty Response\n");
			notification.userInfo.Add("result", false);
		}
		SceneSingleton<NotificationCenter>.Instance.PostNotification(notification);
	}
	
	
	//////////////////////////////////////////////////////
	// Facebook Open Graph (Share Link)
	//////////////////////////////////////////////////////

	public void ShareLink(string og_action, string og_object, string title, string desc, string image_url)
	{
		// Does nothing when not logged in; no callback or notification follows.
		if (!FB.IsLoggedIn)
		{
			return;
		}
		
		// The check is a substring test on the comma-separated list of granted permissions.
		string grantedPermissions = Facebook.Unity.Utilities.ToCommaSeparateList(Facebook.Unity.AccessToken.CurrentAccessToken.Permissions);
		if (grantedPermissions.Contains("publish_actions") == false)
		{
			// Without publish_actions, the arguments are kept in fields and the share is retried
			// from PermissionAuthCallback once the permission login returns.
			_og_action = og_action;
			_og_object = og_object;
			_title = title;
			_desc = desc;
			_image_url = image_url;
			
			List<string> permissions = new List<string>();
			permissions.Add("publish_actions");
			FB.LogInWithPublishPermissions(permissions, PermissionAuthCallback);
		}
		else
		{
			// Builds the Open Graph object as JSON and sends it as a string under a form key named
			// by og_object, then posts it to the og_action endpoint. PermissionAuthCallback builds
			// the same request from the stored fields, so both copies must change together.
			Dictionary<string, string> originJson = new Dictionary<string, string>();
			originJson.Add("og:url", "https://apps.facebook.com/wickedsw");
			originJson.Add("og:title", title);
			originJson.Add("og:type", "wickedsw:" + og_object);
			originJson.Add("og:image", image_url);
			originJson.Add("og:description", desc);
			originJson.Add("fb:app_id", Facebook.Unity.FB.AppId);
			string jsonStr = Json.Serialize(originJson);
			
			Dictionary<string, string> formData = new Dictionary<string, string>();
			formData.Add(og_object, jsonStr);
			formData.Add("fb:explicitly_shared", "true");
			FB.API("me/wickedsw:" + og_action + "?", HttpMethod.POST, ShareCallback, formData);
		}
	}
	
	/// <summary>
	/// Only logs the outcome; callers of ShareLink get no notification.
	/// </summary>
	protected void ShareCallback(IGraphResult result)
	{
		if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
		{
			Debug.Log("ShareLink Error: " + result.Error);
		}
		else
		{
			Debug.Log("ShareLink success!" + result.RawResult);	
		}
	}
	
	
	/// <summary>
	/// Retries the stored share only if the login succeeded and publish_actions now appears in the
	/// granted list. Every other outcome is logged and the share is dropped.
	/// </summary>
	private void PermissionAuthCallback(ILoginResult result)
	{
		if (result == null)
		{
			Debug.Log("[FB] Null Response");
		}
		else if (!String.IsNullOrEmpty(result.Error))
		{
			Debug.Log("[FB] Error Response:" + result.Error);
		}
		else if (result.Cancelled)
		{
			Debug.Log("[FB] Cancelled Response:" + result.RawResult);
		}
		else if (!String.IsNullOrEmpty(result.RawResult))
		{
			Debug.Log("[FB] OK!!! Response:" + result.RawResult);
			if (FB.IsLoggedIn)
			{
				// Takes the token again after the permission login.
				_fb_accessToken = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
				
				string grantedPermissions = Facebook.Unity.Utilities.ToCommaSeparateList(Facebook.Unity.AccessToken.CurrentAccessToken.Permissions);
				if (grantedPermissions.Contains("publish_actions"))
				{
					Dictionary<string, string> originJson = new Dictionary<string, string>();
					originJson.Add("og:url", "https://apps.facebook.com/wickedsw");
					originJson.Add("og:title", _title);
					originJson.Add("og:type", "wickedsw:" + _og_object);
					originJson.Add("og:image", _image_url);
					originJson.Add("og:description", _desc);
					originJson.Add("fb:app_id", Facebook.Unity.FB.AppId);
					string jsonStr = Json.Serialize(originJson);
					
					Dictionary<string, string> formData = new Dictionary<string, string>();
					formData.Add(_og_object, jsonStr);
					formData.Add("fb:explicitly_shared", "true");
					FB.API("me/wickedsw:" + _og_action + "?", HttpMethod.POST, ShareCallback, formData);
				}
			}
			else
			{
				Debug.Log("[FB] User cancelled login");
			}
		}
		else
		{
			Debug.Log("[FB] Empty Response");
		}
	}
	
	public string fb_id
	{
		get {
			return _fb_id;
		}
	}
	
	public string fb_name
	{
		get {
			return _fb_name;
		}
	}
	
	public string fb_photo_url
	{
		get {
			return _fb_photo_url;
		}
	}

	public string fb_accessToken
	{
		get {
			return _fb_accessToken;
		}
	}
	
	/// <summary>
	/// Returns null for ids not seen by the last friends fetch, because entries come only from
	/// CallbackFriends.
	/// </summary>
	public FacebookUserDataForCache getCacheData(string fbid)
	{
		if (caches.ContainsKey(fbid))
		{
			return caches[fbid];
		}
		return null;
	}
	
	/// <summary>
	/// Returns the live list, not a copy, so it changes while a fetch is running.
	/// </summary>
	public List<Buddy> InvitableFacebookFriendsList
	{
		get {
			return _listInvitableFbFriend;
		}
	}
	
	public List<Buddy> FacebookFriendsList
	{
		get {
			return _listFbFriend;
		}
	}
	
	/// <summary>
	/// Returns a new list of the cached friend ids, so callers can modify it without touching the
	/// cache.
	/// </summary>
	public List<string> getCacheFriendFbids()
	{
		return new List<string>(caches.Keys);	
	}
}
