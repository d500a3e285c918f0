/*
 * Static handlers that each take a finished server call's NetworkResult and, only when its success
 * flag is set, read values from the result.data dictionary and write them into the game's
 * managers: UserDataManager, GameDataManager, AchievementExManager, BuddyManager,
 * MessageBoxManager, ServerTimeManager, ADManager and others. Most handlers return true once the
 * payload has been applied. They return false when the call failed, when data is null or when a
 * key they check for is absent. onSelectStageScores and onSelectIapList instead return a list,
 * which is empty on failure. Server timestamps arrive in milliseconds and are divided by 1000 into
 * seconds before they are stored or compared with ServerTimeManager.serverTime. Keys read with the
 * indexer and no ContainsKey check are required, so a response without one throws
 * KeyNotFoundException instead of returning false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///서버 api call(web request) 후의 callback 작업들
/// </summary>
public class NetworkHandlerCallback
{
    private static OnNetworkResult alm;

    /// <summary>
    /// Version
    /// </summary>
    public static bool onVersion(NetworkResult result, out bool existNewVersion)
    {
        // Applies ad settings from op_data.ad_data when present and passes the response to
        // ServerTimeManager. It then reports through existNewVersion whether the server's version
        // string is newer than GameDataManager.GAME_VERSION. The return value only mirrors
        // result.success.
        Debug.Log("NetworkHandlerCallback::onVersion");
        if (result.success)
        {
            Dictionary<string, object> ad_data = null;

            // 광고 정보 업데이트
            if (result.data.ContainsKey("op_data"))
            {
                var op_data = result.data["op_data"] as Dictionary<string, object>;

                // ad_data stays null when op_data or its ad_data key is absent; the whole ad block
                // below is then skipped and ADManager keeps its current values.
                if (op_data.ContainsKey("ad_data"))
                {
                    ad_data = op_data["ad_data"] as Dictionary<string, object>;
                }
            }

            if (ad_data != null)
            {
                // max_count arrives as a string. When the key is absent, the string "5" is parsed,
                // giving a daily limit of 5. If the value is not a string, the as cast yields null
                // and TryParse fails, which writes 0 into ad_count whatever its initializer was.
                string ad_str = "5";
                if (ad_data.ContainsKey("max_count"))
                {
                    ad_str = ad_data["max_count"] as string;
                }

                int ad_count = 5;
                int.TryParse(ad_str, out ad_count);
                SceneSingleton<ADManager>.Instance.MAX_ONEDAY_LIMIT = ad_count;

                // 광고 nw 우선순위
                List<System.Object> ad_priority = null;
                if( ad_data.ContainsKey("priority") )
                {
                    ad_priority = ad_data["priority"] as List<System.Object>;

                }

                // ADManager's priority list is replaced only when the key exists and holds a
                // List<object>; otherwise the previous ordering stays as it was.
                if( ad_priority != null )
                {
                    SceneSingleton<ADManager>.Instance.listADCompanyPriority = ad_priority;
                }
            }

            // version and time are required keys, and the indexer throws if either is missing.
            object version = result.data["version"];
            object time = result.data["time"];

            // setServerTime receives the whole data dictionary rather than a single value.
            Singleton<ServerTimeManager>.Instance.setServerTime(result.data);

            // 버전을 대조하여 최신인지 판단한다
            System.Version new_version = new System.Version(GameDataManager.GAME_VERSION);
            // System.Version compares numerically, component by component. A server "1.2.10" is
            // therefore newer than a local "1.2.9", even though it sorts lower as text, and equal
            // versions give false. The constructor throws on a null or malformed string, such as a
            // version value that isn't a string.
            System.Version server_version = new System.Version(version as string);
            if (server_version > new_version)
            {
                existNewVersion = true;
            }
            else
            {
                existNewVersion = false;
            }

            return true;
        }
        else
        {
            // The out parameter must be assigned on every path, so a failed call reports no new
            // version.
            existNewVersion = false;
            return false;
        }
    }

    /// <summary>
    /// Access
    /// </summary>
    public static bool onAccess(NetworkResult result)
    {
        // Stores the session token from a successful access call in UserDataManager. It returns
        // true only when data exists and contains session_token. A token value that isn't a string
        // is stored as null because of the as cast.
        Debug.Log("onAccess : " + result.code + ":::" + result.success);

        if (result.success)
        {
            Dictionary<string, object> _data = result.data;
            if (_data == null)
                return false;

            if (_data.ContainsKey("session_token"))
            {
                string sessionToken = _data["session_token"] as string;
                UserDataManager.Instance.sessionToken = sessionToken;
            }
            else
                return false;


            return true;
        }

        return false;
    }

    /// <summary>
    /// SelecetUserData
    /// </summary>
    public static bool onSelectUserData(NetworkResult result)
    {
        // Performs the full load of the player's saved state. Stage scores and map position are
        // reset and rebuilt. Then coins, lives, tickets, roulette time, inventory, life recovery,
        // daily bonus, achievements, messages, unlimited life, balance tier and chapter fail
        // counts are copied in. Unlike onSelectUserDataForMobile, local scores are discarded
        // rather than merged. profile, stages, inventory and every profile field read without
        // ContainsKey are required.
        Debug.Log("onSelectUserData : " + result.code + ":::" + result.success);

        if (result.success)
        {
			// Updates the loading screen text with this step's position in the load sequence, step
			// 5 of 9.
			LoadingPanel.Status(Localization.Get("connect_server2") + "(5/9)");
            Dictionary<string, object> _data = result.data;
            if (_data == null)
                return false;

            
            Dictionary<string, object> profile = _data["profile"] as Dictionary<string, object>;
            string fbId = profile["fbid"] as string;

            // 유저 ID가 바뀌였다면 캐시를 비워준다.
            // 안그러면 친구 프로필이 가져와지지 않는다.
            string currentUid = UserDataManager.Instance.uid;
            // The cache is cleared only when a different, non-empty uid was stored before; on a
            // first login currentUid is empty and nothing is cleared. uid is overwritten in both
            // cases.
            if (string.IsNullOrEmpty(currentUid) == false && currentUid.Equals(fbId) == false)
            {
                UserDataManager.Instance.clearFbFriendCache();
            }
            UserDataManager.Instance.uid = fbId;
            int stage = Convert.ToInt32(profile["stage"]);
            int clearStage = Convert.ToInt32(profile["clearstage"]);

			// user game info
			// -----------------------------------------------------------------
			List<Score> tmpScores = new List<Score>();

			// Every stage entry is parsed into tmpScores before resetSavedMap and resetScore run,
			// so a malformed entry throws while the previous local scores and map are still
			// intact. chapter is always 0 here; only the stage number and score come from the
			// server.
			List<System.Object> stages = _data["stages"] as List<System.Object>;
			foreach (Dictionary<string, object> _stage in stages)
			{
				int chapter = 0;
				int number = Convert.ToInt32(_stage["stage"]);
				int highscore = Convert.ToInt32(_stage["score"]);

				tmpScores.Add(new Score(number, chapter, highscore));
			}
			
			GameDataManager.Instance.resetSavedMap();

			UserDataManager.Instance.resetScore();
			foreach (Score score in tmpScores) {
				UserDataManager.Instance.saveScore(score.stage, score.score, false);
			}

            // The server's stage and clearstage are applied as they are, with no comparison
            // against local progress.
            GameDataManager.Instance.setUserMapIndexFromServer(stage, clearStage);
            // -----------------------------------------------------------------

            UserDataManager.Instance.money = Convert.ToInt32(profile["coin"]);
            UserDataManager.Instance.currentHeart = Convert.ToInt32(profile["life"]);

            int curChapter = Convert.ToInt32(profile["chapter"]);
            ProcessSaveManager.sharedManager.setCurrentTicketFromServer(curChapter, clearStage);
            // coinpurchased set to 1 makes the flag true. Any other value, or a missing key, sets
            // it to false.
            if (profile.ContainsKey("coinpurchased"))
            {
                int coinpurchased = Convert.ToInt32(profile["coinpurchased"]);

                UserDataManager.Instance.coinPurchasedUser = (coinpurchased == 1 ? true : false);
            }
            else
            {
                UserDataManager.Instance.coinPurchasedUser = false;
            }

            if (profile.ContainsKey("lastroulettetime"))
            {
                // lastroulettetime is in milliseconds and is divided by 1000 into seconds:
                // 1500000000000 becomes 1500000000. A missing key stores -1 in lastRouletteTime.
                long unixEpoch = Convert.ToInt64(profile["lastroulettetime"]);
                UserDataManager.Instance.lastRouletteTime = unixEpoch / 1000.0f;
            }
            else
            {
                UserDataManager.Instance.lastRouletteTime = -1.0d;
            }

            List<System.Object> inventory = _data["inventory"] as List<System.Object>;
            UserDataManager.Instance.setInventoryFromServer(inventory);


            // liferecoverref is divided as a long, so milliseconds are truncated to whole seconds
            // before the conversion to double: 1500000000999 gives 1500000000.
            double lifeRecoveryRef = (Convert.ToInt64(profile["liferecoverref"]) / 1000);
            UserDataManager.Instance.setLifeRecoveryRefFromServer(lifeRecoveryRef);


            // Runs before the unlimited-life check below, which reads
            // ServerTimeManager.serverTime.
            Singleton<ServerTimeManager>.Instance.setServerTime(_data);

            UserDataManager.Instance.loadDailyBonusRelatedDataFromServer(profile);

            // achievementLog and messages are optional. When they are absent, the achievement
            // phases and the message box keep whatever they held before.
            if (_data.ContainsKey("achievementLog"))
            {
                List<System.Object> achivPhases = _data["achievementLog"] as List<System.Object>;
                AchievementExManager.sharedManager.setAchievementPhaseFromServer(achivPhases);
            }

            if( _data.ContainsKey("messages"))
            {
                List<System.Object> messages = _data["messages"] as List<System.Object>;
                SceneSingleton<MessageBoxManager>.Instance.setMessageBoxItemsFromServer(messages);
            }

            // -----------------------------------------------------------------
            // achivment value를 셋팅한다.
            if (profile.ContainsKey("dwarf"))
            {
                // Each achievement counter is optional and is written with setValue, replacing the
                // local value. A missing key leaves that category untouched, and every category
                // below follows the same pattern.
                int dwarf = Convert.ToInt32(profile["dwarf"]);
                AchievementExManager.sharedManager.setValue(AchievementExManager.ACHIV_CATEGORY_DWARF, dwarf);
            }

            if (profile.ContainsKey("decay"))
            {
                int decay = Convert.ToInt32(profile["decay"]);
                AchievementExManager.sharedManager.setValue(AchievementExManager.ACHIV_CATEGORY_DECAY, decay);
            }

            if (profile.ContainsKey("star"))
            {
                int star = Convert.ToInt32(profile["star"]);
                AchievementExManager.sharedManager.setValue(AchievementExManager.ACHIV_CATEGORY_STAR, star);
            }

            if (profile.ContainsKey("cauldron"))
            {
                int cauldron = Convert.ToInt32(profile["cauldron"]);
                AchievementExManager.sharedManager.setValue(AchievementExManager.ACHIV_CATEGORY_CAULDRON, cauldron);
            }

            if (profile.ContainsKey("rock"))
            {
                int rock = Convert.ToInt32(profile["rock"]);
                AchievementExManager.sharedManager.setValue(AchievementExManager.ACHIV_CATEGORY_ROCK, rock);
            }

            if (profile.ContainsKey("virus"))
            {
                int virus = Convert.ToInt32(profile["virus"]);
                AchievementExManager.sharedManager.setValue(AchievementExManager.ACHIV_CATEGORY_VIRUS, virus);
            }

            if (profile.ContainsKey("swamp"))
            {
                int swamp = Convert.ToInt32(profile["swamp"]);
                AchievementExManager.sharedManager.setValue(AchievementExManager.ACHIV_CATEGORY_SWAMP, swamp);
            }

            if (profile.ContainsKey("roulette"))
            {
                int roulette = Convert.ToInt32(profile["roulette"]);
                AchievementExManager.sharedManager.setValue(AchievementExManager.ACHIV_CATEGORY_ROULETTE, roulette);
            }

            if (profile.ContainsKey("itembuycount"))
            {
                int itembuycount = Convert.ToInt32(profile["itembuycount"]);
                AchievementExManager.sharedManager.setValue(AchievementExManager.ACHIV_CATEGORY_ITEM, itembuycount);
            }

            if (profile.ContainsKey("dailybonus"))
            {
                int dailybonus = Convert.ToInt32(profile["dailybonus"]);
                AchievementExManager.sharedManager.setValue(AchievementExManager.ACHIV_CATEGORY_LOGIN, dailybonus);
            }

            if (profile.ContainsKey("wickedstage"))
            {
                int wickedstage = Convert.ToInt32(profile["wickedstage"]);
                // wickedstage is the one key in this block that is not an achievement counter; it
                // goes to GameDataManager instead.
                GameDataManager.Instance.SaveWickedStageIndexKey(wickedstage, true);
            }

            if (profile.ContainsKey("wickedcount"))
            {
                int wickedcount = Convert.ToInt32(profile["wickedcount"]);
                AchievementExManager.sharedManager.setValue(AchievementExManager.ACHIV_CATEGORY_WICKED, wickedcount);
            }

            // -----------------------------------------------------------------


            if (profile.ContainsKey("unlimitedLifeExpiredAt"))
            {
                // The expiry arrives in milliseconds and is cut to whole seconds, then compared
                // with the server time. An expiry 1000 seconds later than serverTime leaves 1000
                // remaining, which turns unlimited life on and stores the expiry as a DateTime.
                // Zero or less turns it off. If the key is missing, useUnlimitedLife and the
                // stored expiry are left as they were.
                long unlimitedExpired = Convert.ToInt64(profile["unlimitedLifeExpiredAt"]) / 1000;
                double remainingUnlimitedTime = unlimitedExpired - Singleton<ServerTimeManager>.Instance.serverTime;
                if (remainingUnlimitedTime > 0.0d)
                {
                    DateTime expiredDate = ServerTimeManager.FromUnixTime(unlimitedExpired);
                    UserDataManager.Instance.unlimitedLifeExpiredAt = expiredDate;
                    UserDataManager.Instance.useUnlimitedLife = true;
                }
                else
                {
                    UserDataManager.Instance.useUnlimitedLife = false;
                }
            }
            
            // A missing balancetier sets tier 2 rather than keeping the previous tier.
            if (profile.ContainsKey("balancetier"))
            {
                int currentBalancingTier = Convert.ToInt32(profile["balancetier"]);
                SceneSingleton<BalanceAutomationManager>.Instance.SetTier(currentBalancingTier);
            }
            else
            {
                SceneSingleton<BalanceAutomationManager>.Instance.SetTier(2);
            }

            if (_data.ContainsKey("chapterFailLog"))
            {
                List<System.Object> chapterFailLog = _data["chapterFailLog"] as List<System.Object>;



                // Each fail-log entry sets the count for its own chapter. This loop does not touch
                // chapters that are not listed.
                foreach (Dictionary<string, object> failItem in chapterFailLog)
                {
                    int chapter = Convert.ToInt32(failItem["chapter"]);
                    int failCount = Convert.ToInt32(failItem["count"]);

                    SceneSingleton<BalanceAutomationManager>.Instance.SetFailCount(chapter, failCount);
                }

            }

            // me buddy에 total star를 셋팅해준다.
            Buddy me = SceneSingleton<BuddyManager>.Instance.Me();
            // When Me() returns null, the star total is not copied.
            if (me != null)
            {
                me.total_star_count = UserDataManager.Instance.totalStarCount;
            }
            
            return true;
        }

        return false;
    }

    /// <summary>
    /// SelecetFriends
    /// </summary>
    public static bool onSelectFriends(NetworkResult result)
    {
        // Adds the server's friend list to BuddyManager as step 9 of 9 of the loading sequence,
        // then posts BuddyListUpdated. Friends already known to BuddyManager are skipped, so their
        // star, stage and life-send time are not refreshed here. onSendMail is where last_send_dt
        // of existing buddies is updated.
        if (result.success)
        {
			// Slashes in the localized text are turned into line breaks for the loading panel.
			LoadingPanel.Status(Localization.Get("save_friends").Replace("/", "\n") + "\n(9/9)");
            Dictionary<string, object> _data = result.data;
            if (_data == null)
                return false;

            if (_data.ContainsKey("friends"))
            {
                List<System.Object> friends = _data["friends"] as List<System.Object>;

                Buddy me = SceneSingleton<BuddyManager>.Instance.Me();

                foreach (Dictionary<string, object> _s in friends)
                {
                    string friendfbid = _s["friendfbid"] as string;

                    string friendfbname = string.Empty;
                    string friendfbphoto = string.Empty;
                    // Name and photo come only from the cached Facebook data, so an uncached
                    // friend is added with empty strings for both.
                    FacebookUserDataForCache cacheData = FBManager.sharedManager.getCacheData(friendfbid);
                    if (cacheData != null)
                    {
                        friendfbname = cacheData.fbname;
                        friendfbphoto = cacheData.fbphoto;
                    }

                    int friendstage = Convert.ToInt32(_s["friendstage"]);
                    int friendstar = Convert.ToInt32(_s["friendstar"]); // total star
                    // lifesenddt is read as a double, so the later division by 1000 keeps the
                    // fraction: 1500000000500 milliseconds gives 1500000000.5 seconds.
                    double lastLifeSendDateTime = Convert.ToDouble(_s["lifesenddt"]);

                    // 동료 정보에 내 정보가 들어 있다. 이 경우 무시한다.
                    if (me != null && me.id.Equals(friendfbid))
                        continue;

                    Buddy final = SceneSingleton<BuddyManager>.Instance.findBuddy(friendfbid);
                    if (final == null)
                    {
                        SceneSingleton<BuddyManager>.Instance.addBuddy(Buddy.BuddyType.TYPE_FACEBOOK, friendfbid, friendfbname, friendfbphoto, friendstar, friendstage, false, lastLifeSendDateTime / 1000);
                    }
                }
            }

            // The notification is posted whenever the call succeeded with data, even when there is
            // no friends key.
            Notification n = new Notification();

            n.message = Message.BuddyListUpdated;
            SceneSingleton<NotificationCenter>.Instance.PostNotification(n, 0.1f);

            return true;
        }

        return false;
    }

	/// <summary>
	/// Dailybonus
	/// </summary>
	public static bool onDailybonus(NetworkResult result)
	{
		// Applies the coin balance and the daily-bonus data from the returned profile; profile and
		// its coin field are required.
		Debug.Log("onDailybonus : " + result.code + ":::" + result.success);

		if (result.success)
		{
            Dictionary<string, object> _data = result.data;
            if (_data == null)
                return false;
            
            Dictionary<string, object> profile = _data["profile"] as Dictionary<string, object>;
            UserDataManager.Instance.money = Convert.ToInt32(profile["coin"]);
            UserDataManager.Instance.loadDailyBonusRelatedDataFromServer(profile);

            return true;
		}

		return false;
	}

	/// <summary>
	/// LifeBeforePlay
	/// </summary>
	public static bool onBeforePlay(NetworkResult result)
	{
		// Returns true only when the response carries a gametoken, which is then stored in
		// UserDataManager. Life recovery and server time are applied first whenever present, so
		// they still take effect on a response that returns false for lacking a token.
		Debug.Log("onBeforePlay : " + result.code + ":::" + result.success);

		if (result.success)
		{
			Dictionary<string, object> _data = result.data;
			if (_data == null)
				return false;


            if( _data.ContainsKey("liferecoverytime"))
            {
                // Integer division truncates milliseconds to whole seconds, the same as in
                // onSelectUserData.
                double lifeRecoveryRef = (Convert.ToInt64(_data["liferecoverytime"]) / 1000);
                UserDataManager.Instance.setLifeRecoveryRefFromServer(lifeRecoveryRef);
            }

            if (_data.ContainsKey("servertime"))
            {
                Singleton<ServerTimeManager>.Instance.setServerTime(_data);
            }

            if (_data.ContainsKey("gametoken"))
            {
                string gameToken = _data["gametoken"] as string;
                UserDataManager.Instance.gametoken = gameToken;

                return true;
            }

		}

		return false;
	}

	/// <summary>
	/// LifeAfterPlay
	/// </summary>
	public static bool onAfterPlay(NetworkResult result)
	{
		Debug.Log("onAfterPlay : " + result.code + ":::" + result.value);

		if (result.success)
		{
			Dictionary<string, object> _data = result.data;
			if (_data == null)
				return false;

			// coin and life are required keys; liferecoverytime and servertime are optional.
			int coin = Convert.ToInt32(_data["coin"]);
			int life = Convert.ToInt32(_data["life"]);

            if (_data.ContainsKey("liferecoverytime"))
            {
                double lifeRecoveryRef = (Convert.ToInt64(_data["liferecoverytime"]) / 1000);
                UserDataManager.Instance.setLifeRecoveryRefFromServer(lifeRecoveryRef);
            }

            if (_data.ContainsKey("servertime"))
            {
                Singleton<ServerTimeManager>.Instance.setServerTime(_data);
            }

            UserDataManager.Instance.currentHeart = life;
			// The recovery reference is zeroed after the server's value was applied above, so a
			// full life count overrides any recovery time in the response. With maxHeart 5 and
			// life 5 the reference ends at zero; with life 4 it keeps the server value.
			if( life == UserDataManager.Instance.maxHeart )
			{
				UserDataManager.Instance.setLifeRecoveryRef2Zero();
			}
			UserDataManager.Instance.money = coin;


			return true;
		}

		return false;
	}

	/// <summary>
	/// SelectStageScores
	/// </summary>
	public static List<Buddy> onSelectStageScores(NetworkResult result)
	{
		// Builds a ranking list of Buddy entries for one stage from the server's stages array, in
		// the order the server sends them. A row is kept only when its fbid is in the Facebook
		// cache or equals the signed-in user's fb_id; any other row is dropped. On failure or null
		// data the empty list is returned.
		List<Buddy> resultList = new List<Buddy>();

		Debug.Log("onSelectStageScore : " + result.code + ":::" + result.success);
		if (result.success)
		{
			Dictionary<string, object> _data = result.data;
			if (_data == null)
				return resultList;

			if (_data.ContainsKey("stages"))
			{
				List<System.Object> stages = _data["stages"] as List<System.Object>;
				foreach (Dictionary<string, object> _s in stages)
				{
					string fbid = _s["fbid"] as string;
					Debug.Log(fbid + ":" + Convert.ToInt32(_s["score"]));

					FacebookUserDataForCache cacheUserData = FBManager.sharedManager.getCacheData(fbid);
					// Cached data is checked first. If the player's own fbid is cached, the cached
					// name and photo are used instead of FBManager's fb_name and fb_photo_url.
					if (cacheUserData != null)
					{
						string fbname = cacheUserData.fbname;
						string fbphoto = cacheUserData.fbphoto;
						int score = Convert.ToInt32(_s["score"]);
						
						Buddy user = new Buddy(Buddy.BuddyType.TYPE_FACEBOOK, fbid, fbname, fbphoto, null, score, -1, false, 0d);
						
						resultList.Add(user);
					}
					else if (fbid == FBManager.sharedManager.fb_id) {
						// 내 스코어가 있을 경우... 랭킹 리스트에서 보여준다.
						int score = Convert.ToInt32(_s["score"]);
						
						Buddy user = new Buddy(Buddy.BuddyType.TYPE_FACEBOOK, fbid, FBManager.sharedManager.fb_name, FBManager.sharedManager.fb_photo_url, null, score, -1, false, 0d);
						
						resultList.Add(user);
					}
				}
			}
		}

		return resultList;
	}

	/// <summary>
	/// UnlockChapter
	/// </summary>
	public static bool onUnlockChapter(NetworkResult result)
	{
		// Updates coins and marks a chapter ticket unlocked, both taken from the returned profile.
		Debug.Log("onUnlock Chapter : " + result.code + ":::" + result.success);

		if (result.success)
		{
			Dictionary<string, object> _data = result.data;
			if (_data == null)
				return false;
			
			
			Dictionary<string, object> profile = _data["profile"] as Dictionary<string, object>;

			UserDataManager.Instance.money = Convert.ToInt32(profile["coin"]);
			
			// The profile's chapter is passed minus one, so a chapter value of 3 unlocks ticket
			// index 2.
			ProcessSaveManager.sharedManager.setTicketUnlocked(Convert.ToInt32(profile["chapter"]) - 1);
            
            return true;
		}

		return false;
	}

	/// <summary>
	/// BuyItem
	/// </summary>
	public static bool onBuyItem(NetworkResult result)
	{
		// Applies lives, unlimited life, coins and inventory after a purchase. It then counts the
		// purchase toward the item achievement and sends the updated achievement status to the
		// server. It returns true as soon as that request is issued, and the follow-up call's
		// outcome is only logged.
		Debug.Log("onBuyItem : " + result.code + ":::" + result.success);

		if (result.success)
		{
			Dictionary<string, object> _data = result.data;
			if (_data == null)
				return false;


			Dictionary<string, object> profile = _data["profile"] as Dictionary<string, object>;


			UserDataManager.Instance.currentHeart = Convert.ToInt32(profile["life"]);

            if (profile.ContainsKey("unlimitedLifeExpiredAt"))
            {
                long unlimitedExpired = Convert.ToInt64(profile["unlimitedLifeExpiredAt"]) / 1000;
                // No server time is set in this handler, so remaining time is measured against the
                // serverTime kept from an earlier response.
                double remainingUnlimitedTime = unlimitedExpired - Singleton<ServerTimeManager>.Instance.serverTime;
                if (remainingUnlimitedTime > 0.0d)
                {
                    DateTime expiredDate = ServerTimeManager.FromUnixTime(unlimitedExpired);
                    UserDataManager.Instance.unlimitedLifeExpiredAt = expiredDate;
                    UserDataManager.Instance.useUnlimitedLife = true;
                }
                else
                {
                    UserDataManager.Instance.useUnlimitedLife = false;
                }
            }

			UserDataManager.Instance.money = Convert.ToInt32(profile["coin"]);



			List<System.Object> inventory = _data["inventory"] as List<System.Object>;
			UserDataManager.Instance.setInventoryFromServer(inventory);

            // buy item의 경우 achievement 값을 수정해야 한다.
            AchievementExManager.sharedManager.addValue(AchievementExManager.ACHIV_CATEGORY_ITEM, 1);


            // 서버에 업데이트 한다.
            string json = AchievementExManager.sharedManager.GetStatusJson();
            // A null status string skips the upload, but the local achievement count has already
            // been increased.
            if (json != null)
            {
                NetworkHandlerEx nhe = SceneSingleton<NetworkHandlerEx>.Instance;
                // The callback runs when the update request finishes. onUpdateAchievement only
                // validates that response and does not apply the returned log.
                nhe.updateAchievement(json, (t2) => {
                    bool success = onUpdateAchievement(t2);
                    if (success)
                    {
                        Debug.Log("updateAchievement");
                    }
                });
                
            }

            return true;
		}


		return false;
	}

	/// <summary>
	/// UseItem
	/// </summary>
	public static bool onUseItem(NetworkResult result)
	{
		// Replaces the inventory from the response, then checks for an error entry.
		Debug.Log("onUseItem : " + result.code + ":::" + result.value);

		if (result.success)
		{
			Dictionary<string, object> _data = result.data;
			if (_data == null)
				return false;


			List<System.Object> inventory = _data["inventory"] as List<System.Object>;

			
			// Inventory is applied before the error check, so a response carrying both an
			// inventory and an error still updates the inventory and then returns false.
			UserDataManager.Instance.setInventoryFromServer(inventory);

            if( _data.ContainsKey("error") )
            {
                // The error dictionary must contain code and message keys; both are only logged.
                Dictionary<string, object> dictError = _data["error"] as Dictionary<string, object>;
                Debug.Log( dictError["code"] );
                Debug.Log( dictError["message"]);

                return false;
            }
            
			return true;
		}


		return false;
	}

	/// <summary>
	/// InAppPurchase
	/// </summary>
	public static List<IAPItem> onSelectIapList(NetworkResult result)
	{
		// Converts the server's iaplist into IAPItem objects in server order. The list is empty
		// when the call failed, when data is null or when iaplist is absent.
		List<IAPItem> listItem = new List<IAPItem>();

		Debug.Log("onSelectIapList : " + result.code + ":::" + result.success);
		if (result.success)
		{
			Dictionary<string, object> _data = result.data;
			if (_data == null)
				return listItem;

			if (_data.ContainsKey("iaplist"))
			{
				List<System.Object> iaplist = _data["iaplist"] as List<System.Object>;

				foreach (Dictionary<string, object> _i in iaplist)
				{
                    string title = _i["title"] as string;
                    string desc = _i["desc"] as string;
                    string skuid = _i["skuid"] as string;
                    string price = _i["price"] as string;
                    string currency = _i["currency"] as string;
                    int value = Convert.ToInt32(_i["value"]);
                    int extraValue = Convert.ToInt32(_i["extravalue"]);
                    string salePrice = _i["saleprice"] as string;


                    // The display price joins currency and price with a space, so "USD" and "0.99"
                    // give "USD 0.99"; the numeric price is parsed from the same price string.
                    IAPItem item = new IAPItem( desc, currency + " " + price, skuid, title, (float)Convert.ToDouble(price), currency );

                    listItem.Add(item);
				}
			}
		}

		return listItem;
	}

	/// <summary>
	/// PurchaseCashItem
	/// </summary>
	public static bool onPurchaseCashItem(NetworkResult result)
	{
		// Applies coins, the coin-purchase flag, lives, unlimited life and inventory after a cash
		// purchase. The coinpurchased flag changes only when the key is present, whereas
		// onSelectUserData resets it to false when it is absent.
		Debug.Log("onPurchaseCashItem : " + result.code + ":::" + result.success);

		if (result.success)
		{
			Dictionary<string, object> _data = result.data;
			if (_data == null)
				return false;


			Dictionary<string, object> profile = _data["profile"] as Dictionary<string, object>;
			
			UserDataManager.Instance.money = Convert.ToInt32(profile["coin"]);

			Debug.Log("after coin : " + UserDataManager.Instance.money);


			if (profile.ContainsKey("coinpurchased"))
			{
				int coinpurchased = Convert.ToInt32(profile["coinpurchased"]);

				UserDataManager.Instance.coinPurchasedUser = (coinpurchased == 1 ? true : false);
			}

			UserDataManager.Instance.currentHeart = Convert.ToInt32(profile["life"]);
            // The expiry check uses the serverTime kept from an earlier response, as in onBuyItem.
            if (profile.ContainsKey("unlimitedLifeExpiredAt"))
            {
                long unlimitedExpired = Convert.ToInt64(profile["unlimitedLifeExpiredAt"]) / 1000;
                double remainingUnlimitedTime = unlimitedExpired - Singleton<ServerTimeManager>.Instance.serverTime;
                if (remainingUnlimitedTime > 0.0d)
                {
                    DateTime expiredDate = ServerTimeManager.FromUnixTime(unlimitedExpired);
                    UserDataManager.Instance.unlimitedLifeExpiredAt = expiredDate;
                    UserDataManager.Instance.useUnlimitedLife = true;
                }
                else
                {
                    UserDataManager.Instance.useUnlimitedLife = false;
                }
            }

            List<System.Object> inventory = _data["inventory"] as List<System.Object>;
			UserDataManager.Instance.setInventoryFromServer(inventory);
            

            return true;
		}


		return false;
	}

	/// <summary>
	/// SelectMailBox
	/// </summary>
	public static bool onSelectMailBox(NetworkResult result)
	{
		// Returns true for any successful call, even when data is null or has no mailbox; only a
		// present mailbox replaces the message box items.
		Debug.Log("onSelectMailBox : " + result.code + ":::" + result.success);

		if (result.success)
		{
			Dictionary<string, object> _data = result.data;

			if( _data != null && _data.ContainsKey("mailbox") )
			{
				List<System.Object> mailbox = _data["mailbox"] as List<System.Object>;

                SceneSingleton<MessageBoxManager>.Instance.setMessageBoxItemsFromServer(mailbox);
			}

            return true;
		}


		return false;
	}

	/// <summary>
	/// ReceiveMail
	/// </summary>
	public static bool onReceiveMail(NetworkResult result)
	{
		// Both profile and inventory are optional here. Whichever is present is applied, and the
		// call still returns true when neither is.
		Debug.Log("onReceiveMail : " + result.code + ":::" + result.success);

		if (result.success)
		{
			Dictionary<string, object> _data = result.data;
			if (_data == null)
				return false;

            if (_data.ContainsKey("profile"))
            {
                Dictionary<string, object> profile = _data["profile"] as Dictionary<string, object>;

                UserDataManager.Instance.money = Convert.ToInt32(profile["coin"]);

                Debug.Log("after coin : " + UserDataManager.Instance.money);

                UserDataManager.Instance.currentHeart = Convert.ToInt32(profile["life"]);
            }

            if (_data.ContainsKey("inventory"))
            {
                List<System.Object> inventory = _data["inventory"] as List<System.Object>;
                UserDataManager.Instance.setInventoryFromServer(inventory);
            }
            
            return true;
		}


		return false;
	}

	/// <summary>
	/// SendMail
	/// </summary>

	public static bool onSendMail(NetworkResult result)
	{
		// Updates the last life-send time of known buddies from the returned friends list. Unknown
		// friends are not added, and the player's own entry is skipped.
		Debug.Log("onSendMail : " + result.code + ":::" + result.success);

		if (result.success)
		{
			Dictionary<string, object> _data = result.data;
			if (_data == null)
				return false;

			if (_data.ContainsKey("messageid"))
			{
				string messageid = _data["messageid"] as string;
			}

			if (_data.ContainsKey("messagetype"))
			{
				string messagetype = _data["messagetype"] as string;
			}

			if (_data.ContainsKey("targetfbid"))
			{
				List<string> targetfbid = _data["targetfbid"] as List<string>;
			}

			if (_data.ContainsKey("friends"))
			{
				List<System.Object> friends = _data["friends"] as List<System.Object>;

				Buddy me = SceneSingleton<BuddyManager>.Instance.Me();

				foreach (Dictionary<string, object> _s in friends)
				{
					string friendfbid = _s["friendfbid"] as string;

                    string friendfbname = string.Empty;
                    string friendfbphoto = string.Empty;
                    FacebookUserDataForCache cacheData = FBManager.sharedManager.getCacheData(friendfbid);
                    if (cacheData != null)
                    {
                        friendfbname = cacheData.fbname;
                        friendfbphoto = cacheData.fbphoto;
                    }

                    // lifesenddt is read as a long, so the division below is integer division:
                    // 1500000000999 milliseconds becomes 1500000000 seconds. onSelectFriends keeps
                    // the fraction that is dropped here.
                    long lastLifeSendDateTime = Convert.ToInt64(_s["lifesenddt"]);

					if (me != null && me.id.Equals(friendfbid))
						continue;

					Buddy final = SceneSingleton<BuddyManager>.Instance.findBuddy(friendfbid);
					if (final != null)
					{
						final.last_send_dt = lastLifeSendDateTime / 1000;
					}
				}
			}

            return true;
		}


		return false;
	}

	/// <summary>
	/// GetRouletteItem
	/// </summary>

	public static bool onGetRouletteItem(NetworkResult result)
	{
		// Records the time of the latest roulette spin from profile.lastroulettetime, converted to
		// seconds as in onSelectUserData, or stores -1 when the profile lacks the key. profile
		// itself is required.
		Debug.Log("onGetRouletteItem : " + result.code + ":::" + result.success);

		if (result.success)
		{
			Dictionary<string, object> _data = result.data;
			if (_data == null)
				return false;

			Dictionary<string, object> profile = _data["profile"] as Dictionary<string, object>;

			if (profile.ContainsKey("lastroulettetime"))
			{
				long unixEpoch = Convert.ToInt64(profile["lastroulettetime"]);
				UserDataManager.Instance.lastRouletteTime = unixEpoch / 1000.0f;
			}
			else
			{
				UserDataManager.Instance.lastRouletteTime = -1.0d;
			}

            return true;
		}


		return false;
	}

	/// <summary>
	/// ResetRoulette
	/// </summary>
	public static bool onResetRoulette(NetworkResult result)
	{
		// Performs the same update as onGetRouletteItem: the reset response's profile supplies the
		// new last roulette time, and its absence stores -1.
		Debug.Log("onResetRoulette : " + result.code + ":::" + result.success);

		if (result.success)
		{
			Dictionary<string, object> _data = result.data;
			if (_data == null)
				return false;

			Dictionary<string, object> profile = _data["profile"] as Dictionary<string, object>;


			if (profile.ContainsKey("lastroulettetime"))
			{
				long unixEpoch = Convert.ToInt64(profile["lastroulettetime"]);
				UserDataManager.Instance.lastRouletteTime = unixEpoch / 1000.0f;
			}
			else
			{
				UserDataManager.Instance.lastRouletteTime = -1.0d;
			}

            return true;
		}


		return false;
	}

	/// <summary>
	/// onSelectChapterTicket
	/// </summary>
	public static bool onSelectChapterTicket(NetworkResult result)
	{
		// Only reports success; nothing from the response is applied.
		Debug.Log("onSelectChapterTicket : " + result.code + ":::" + result.success);

		if (result.success)
		{

            return true;
		}


		return false;
	}

    public static bool onSelectUserDataForMobile(NetworkResult result)
    {
        // Loads user data but merges server progress into local progress instead of replacing it.
        // Stage scores go through MergeStageScore, and map position takes the larger of the server
        // and local values. Coins, lives, inventory, achievements and the other profile fields
        // handled by onSelectUserData are not touched here; only messages are applied when
        // present.
        Debug.Log("onSelectUserDataForMobile : " + result.code + ":::" + result.success);

        if (result.success)
        {
			// Unlike onSelectUserData, slashes in the status text become line breaks and the step
			// count sits on its own line.
			LoadingPanel.Status(Localization.Get("connect_server2").Replace("/", "\n") + "\n(5/9)");
            Dictionary<string, object> _data = result.data;
            if (_data == null)
                return false;


            Dictionary<string, object> profile = _data["profile"] as Dictionary<string, object>;
            string fbId = profile["fbid"] as string;

            // 유저 ID가 바뀌였다면 캐시를 비워준다.
            // 안그러면 친구 프로필이 가져와지지 않는다.
            string currentUid = UserDataManager.Instance.uid;
            // Clears the friend cache on an account switch under the same rule as
            // onSelectUserData.
            if (string.IsNullOrEmpty(currentUid) == false && currentUid.Equals(fbId) == false)
            {
                UserDataManager.Instance.clearFbFriendCache();
            }
            UserDataManager.Instance.uid = fbId;



            List<Score> tmpScores = new List<Score>();
            List<System.Object> stages = _data["stages"] as List<System.Object>;
            foreach (Dictionary<string, object> _stage in stages)
            {
                int chapter = 0;
                int number = Convert.ToInt32(_stage["stage"]);
                int highscore = Convert.ToInt32(_stage["score"]);

                tmpScores.Add(new Score(number, chapter, highscore));
            }

            UserDataManager.Instance.MergeStageScore(tmpScores);


            int stage = Convert.ToInt32(profile["stage"]);
            int clearStage = Convert.ToInt32(profile["clearstage"]);
            int curChapter = Convert.ToInt32(profile["chapter"]);
            
            // Local stage numbers are reduced by one before being compared with the server's stage
            // and clearstage, which are used without adjustment. A local LastPlayedStageNumber of
            // 12 gives 11, so against a server stage of 10 the map index uses 11, and against 20
            // it uses 20.
            int currentLastPlayedStageNum = GameDataManager.Instance.LastPlayedStageNumber - 1;
            int currentMaxReachedStageNumer = GameDataManager.Instance.MaxReachedStageNumber - 1;
            UserDataManager.Instance.MergeUnlockTickData(curChapter, clearStage);
            int lastPlayedStageNumber = Math.Max(stage, currentLastPlayedStageNum);
            int maxReachedStageNumber = Math.Max(clearStage, currentMaxReachedStageNumer);
            GameDataManager.Instance.setUserMapIndexFromServer(lastPlayedStageNumber, maxReachedStageNumber);

            if (_data.ContainsKey("messages"))
            {
                List<System.Object> messages = _data["messages"] as List<System.Object>;
                SceneSingleton<MessageBoxManager>.Instance.setMessageBoxItemsFromServer(messages);
            }


            return true;
        }

        return false;
    }

    // NW = Native Web
    // 서버에서 캐릭터 관련 db 업데이트를 수행한다.
    public static bool onUpdateCharactersForMobile(NetworkResult result)
    {
        // Acknowledgement only: true when the call succeeded with non-null data, and nothing from
        // the response is stored. The three handlers that follow have the same shape.
        Debug.Log("onUpdateCharactersForMobile : " + result.code + ":::" + result.success);

        if (result.success)
        {
            Dictionary<string, object> _data = result.data;
            if (_data == null)
                return false;
            
            return true;
        }

        return false;
    }
    
    // NW = Native Web
    // 서버에서 스테이지 스코어를 업데이트 한다.
    public static bool onUpdateStageScoreForMobile(NetworkResult result)
    {
        // A successful call with a null data dictionary still reports false.
        Debug.Log("onUpdateStageScoreForMobile : " + result.code + ":::" + result.success);

        if (result.success)
        {
            Dictionary<string, object> _data = result.data;
            if (_data == null)
                return false;

            return true;
        }

        return false;
    }

    // NW = Native Web
    // 서버에서 스테이지 progress를 업데이트 한다.
    public static bool onUpdateStageProgressForMobile(NetworkResult result)
    {
        Debug.Log("onUpdateStageProgressForMobile : " + result.code + ":::" + result.success);

        if (result.success)
        {
            Dictionary<string, object> _data = result.data;
            if (_data == null)
                return false;

            return true;
        }

        return false;
    }
    
    // NW = Native Web
    // 서버에서 userprofile를 업데이트 한다.
    public static bool onUpdatePropertyForMobile(NetworkResult result)
    {
        Debug.Log("onUpdatePropertyForMobile : " + result.code + ":::" + result.success);

        if (result.success)
        {
            Dictionary<string, object> _data = result.data;
            if (_data == null)
                return false;

            return true;
        }

        return false;
    }


    // NW = Native Web
    // 최신 업적 내역을 가져온다.
    public static bool onSelectAchievement(NetworkResult result)
	{
		// achievementLog is read with the indexer, so its absence throws. The null check catches a
		// value that is present but not a list, returning false without touching
		// AchievementExManager.
		Debug.Log("onSelectAchievement : " + result.code + ":::" + result.success);

        if (result.success)
        {
            Dictionary<string, object> _data = result.data;
            if (_data == null)
                return false;

            List<System.Object> achivment_phases = _data["achievementLog"] as List<System.Object>;
            if (achivment_phases == null)
                return false;

            AchievementExManager.sharedManager.setAchievementPhaseFromServer(achivment_phases);

            return true;
        }

        return false;
    }

    // NW = Native Web
    // 보상을 수령한다.
    public static bool onCollectAchievement(NetworkResult result)
	{
		// After a reward is collected, coins, inventory and achievement phases are replaced from
		// the response. Then a MT_RECV_MASTER_GIFT message is added locally and
		// UpdateNotificationAlert is posted. profile, inventory and achievementLog are read with
		// the indexer and are all required.
		Debug.Log("onCollectAchievement : " + result.code + ":::" + result.success);

        if (result.success)
        {
            Dictionary<string, object> _data = result.data;
            if (_data == null)
                return false;


            

            Dictionary<string, object> profile = _data["profile"] as Dictionary<string, object>;

            UserDataManager.Instance.money = Convert.ToInt32(profile["coin"]);

            List<System.Object> inventory = _data["inventory"] as List<System.Object>;
            UserDataManager.Instance.setInventoryFromServer(inventory);
            
            List<System.Object> achivment_phases = _data["achievementLog"] as List<System.Object>;
            AchievementExManager.sharedManager.setAchievementPhaseFromServer(achivment_phases);

            


            // This message is built on the client from fixed literal values, not from response
            // data.
            SceneSingleton<MessageBoxManager>.Instance.addMessage(MessageItem.MessageType.MT_RECV_MASTER_GIFT, "dummy", "user_id", "user_name", "user_photo", 0, string.Empty);

            SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.UpdateNotificationAlert);

            return true;
        }

        return false;
    }
    
    // NW = Native Web
    // 최신 업적 내역을 가져온다.
    public static bool onUpdateAchievement(NetworkResult result)
	{
		// Checks that the response carries an achievementLog list but does not pass it to
		// AchievementExManager, unlike onSelectAchievement. onBuyItem uses only the true or false
		// result, for logging.
		Debug.Log("onUpdateAchievement : " + result.code + ":::" + result.success);

        if (result.success)
        {
            Dictionary<string, object> _data = result.data;
            if (_data == null)
                return false;

            // Update 결과로 업적 내역을 받아온다.
            List<System.Object> achivment_phases = _data["achievementLog"] as List<System.Object>;
            if (achivment_phases == null)
                return false;

            return true;
        }

        return false;
    }
    
    // NW = Native Web
    // 메일을 수령한다.
    public static bool onReceiveMailForMobile(NetworkResult result)
    {
        // Acknowledgement only, like the other mobile update handlers: true for a successful call
        // with non-null data.
        Debug.Log("onReceiveMailForMobile : " + result.code + ":::" + result.success);

        if (result.success)
        {
            Dictionary<string, object> _data = result.data;
            if (_data == null)
                return false;


            return true;
        }

        return false;
    }
}
