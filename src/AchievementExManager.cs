/*
 * Tracks a counter per achievement category and two sets of achievement indices: those cleared and
 * those whose reward was accepted. Each set is loaded from a storage key in the constructor and
 * saved again through Utility after it changes. Progress comes in through addValue, setValue or
 * setAchievementPhaseFromServer. setValue compares the counter with each achievement definition
 * GameDataManager holds for that category, marks reached ones as cleared and reports progress to
 * Google Play or Amazon. acceptReward grants the coin, life or item reward, records the index and
 * posts AchievementAcceptReward. GetStatusJson writes out the same category, value and rewardcount
 * fields that setAchievementPhaseFromServer reads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook.Unity;

public class AchievementExManager
{
	private static AchievementExManager singletonInstance;
	/// <summary>
	/// Created on first access, so the first caller pays for loading all three stores from saved
	/// data.
	/// </summary>
	public static AchievementExManager sharedManager {
		get {
		    if(singletonInstance == null) {
				singletonInstance = new AchievementExManager();
			    
				if(singletonInstance == null) {
					CGLog.Normal("AchievementExManager make FAIL.");
			    }
		    }
			
		    return singletonInstance;
		}
	}
	
	/// <summary>
	/// Each store is bound to a fixed key that is used for loading, saving and
	/// resetAchievementCache alike.
	/// </summary>
	public AchievementExManager()
	{
		this.storeDataPath = "23u4o2[3u4oeir8772324erejhwr";
		this.storeDataDic = Utility.loadDictionary<string, int>(storeDataPath);
		
		this.clearedAchievementPath = "3246fgyhdg7786yh345s3dfds";
		this.clearedAchieveIndexList = Utility.loadList<int>(clearedAchievementPath);
		
		this.acceptRewardAchievementPath = "46tegfdsg8989234323rfsgh34323";
		this.acceptRewardAchieveIndexList = Utility.loadList<int>(acceptRewardAchievementPath);
	}
	
	/// <summary>
	/// A counter is stored under whatever category string is passed to addValue or setValue, and
	/// definitions are looked up by that same string.
	/// </summary>
	public static string ACHIV_CATEGORY_DECAY = "decay";
	public static string ACHIV_CATEGORY_STAR = "star";
	public static string ACHIV_CATEGORY_DWARF = "dwarf";
	public static string ACHIV_CATEGORY_TUTORIAL = "tutorial";
	public static string ACHIV_CATEGORY_CAULDRON = "cauldron";
	public static string ACHIV_CATEGORY_VIRUS = "virus";
	public static string ACHIV_CATEGORY_ROCK = "rock";
	public static string ACHIV_CATEGORY_SWAMP = "swamp";
	public static string ACHIV_CATEGORY_ROULETTE = "roulette";
	public static string ACHIV_CATEGORY_LOGIN = "login";
	public static string ACHIV_CATEGORY_WICKED = "wicked";	
	public static string ACHIV_CATEGORY_ITEM = "item";
	
	private bool isGameCenterLoaded {
		get {
			if(Application.platform != RuntimePlatform.IPhonePlayer
			   && false) {
				return true;
			}
			
			return false;
		}
	}
	
	/// <summary>
	/// After a successful authentication, this turns on the built-in banner shown when an
	/// achievement completes.
	/// </summary>
	private void processGameCenterAuth(bool _isSucceeded) {
		if(_isSucceeded) {
			UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
		}
	}
	
	/// <summary>
	/// On Google Play builds the UI opens only after authentication succeeds, and a failed sign-in
	/// shows nothing. All other builds open the Amazon overlay.
	/// </summary>
	public void showAchievementsUI() {
		if(Utility.ANDROID_GOOGLE_PLAY) {
			if(UnityEngine.Social.localUser.authenticated == true) {
				UnityEngine.Social.ShowAchievementsUI();
			}
			else {
				// Authenticate
				UnityEngine.Social.localUser.Authenticate((bool success) => {
					if (success) {
						UnityEngine.Social.ShowAchievementsUI();
					}
				});
			}
		}
		else {
			// AMAZON
			AGSAchievementsClient.ShowAchievementsOverlay();
		}
	}
	
	/// <summary>
	/// Maps each category to its current counter.
	/// </summary>
	private Dictionary<string, int> storeDataDic;
	private string storeDataPath;
	
	/// <summary>
	/// Grows only in setValue and is emptied only by resetAchievementCache.
	/// </summary>
	private List<int> clearedAchieveIndexList;
	private string clearedAchievementPath;
	
	private List<int> acceptRewardAchieveIndexList;
	private string acceptRewardAchievementPath;
	
	/// <summary>
	/// A category with no counter yet starts from 0. For example, a stored 3 plus _value 2 calls
	/// setValue(category, 5), and the result says whether that call newly cleared any achievement.
	/// </summary>
	public bool addValue(string _category, int _value) {
		int targetValue = _value;
		
		if(storeDataDic.ContainsKey(_category)) {
			targetValue = storeDataDic[_category] + _value;
		}
		
		return this.setValue(_category, targetValue);
	}
	
	/// <summary>
	/// Returns 0 for a category that has never been set.
	/// </summary>
	public int getValue(string _category) {
		if(!storeDataDic.ContainsKey(_category)) {
			return 0;
		}
		
		return storeDataDic[_category];
	}
	
	/// <summary>
	/// Overwrites the counter, so it can also lower it, and saves it before checking definitions.
	/// Returns true only if this call clears at least one achievement that was not already cleared.
	/// </summary>
	public bool setValue(string _category, int _value) {
		bool result = false;
		
		if(!storeDataDic.ContainsKey(_category)) {
			storeDataDic.Add(_category, _value);
		}
		else {
			storeDataDic[_category] = _value;
		}
		
		Utility.saveDictionary<string, int>(this.storeDataPath, this.storeDataDic);
		
		List<AchievementExData> datas = GameDataManager.Instance.getAchievementExDataList(_category);
		
		if(datas.Count > 0) {
			foreach(AchievementExData data in datas) {
				// Achievements cleared earlier are skipped, so they are never added twice or
				// reported again.
				if(clearedAchieveIndexList.Contains(data.index)) {
					continue;
				}
				
				// With targets 10 and 30 and _value 12, only the first is cleared. The second
				// still reaches processAchievement below.
				if(_value >= data.value) {
					this.clearedAchieveIndexList.Add(data.index);
					// Saved at each new clear, not once after the loop.
					Utility.saveList<int>(clearedAchievementPath, clearedAchieveIndexList);
					result = true;
				}
				
				// Runs for every definition that was not cleared before this call, reached or not,
				// so Amazon also gets partial progress.
				processAchievement(data, _value);
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// The removal stays in memory until the next setValue saves the whole dictionary.
	/// </summary>
	public void resetValue(string _category) {
		if(storeDataDic.ContainsKey(_category)) {
			storeDataDic.Remove(_category);
		}
	}
	
	/// <summary>
	/// An unknown index does nothing. processReward runs on every call, but the index is recorded
	/// only once.
	/// </summary>
	public void acceptReward(int _index, Vector3 localPosition) {
		AchievementExData data = GameDataManager.Instance.getAchievementExData(_index);
		if(data != null) {
			processReward(data, localPosition);
			if(!acceptRewardAchieveIndexList.Contains(_index)) {
				acceptRewardAchieveIndexList.Add(_index);
				Utility.saveList<int>(acceptRewardAchievementPath, acceptRewardAchieveIndexList);
			}
			
			// AchievementPopup listens for this to refresh its accepted count.
			SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.AchievementAcceptReward);
			
			var parameters = new Dictionary<string, object>();
			parameters.Add("achievement", _index);
			FB.LogAppEvent("achievement", 1f, parameters);
		}
	}
	
	/// <summary>
	/// localPosition is a world position (the cell passes a transform position), converted below
	/// into MoneyAniManager's local space.
	/// </summary>
	private void processReward(AchievementExData _data, Vector3 localPosition) {
		if(_data.rewardType == EAchievementRewardType.Invalid) return;
		
		if(_data.rewardType == EAchievementRewardType.Coin) {
			if(_data.rewardValue > 0) {

				SoundManager.playCoinSound();
				// In canvas builds the animation is skipped, but the sound and the coin_get event
				// still run.
				if(!Utility.IS_CANVAS_VERSION) {
					Vector3 localpos = MoneyAniManager.instance.transform.InverseTransformPoint(localPosition);
					MoneyAniManager.instance.addCoinWithAnimation(localpos, _data.rewardValue, false);
				}
				var parameters = new Dictionary<string, object>();
				parameters.Add("place", "achievement");
				FB.LogAppEvent("coin_get", (float)_data.rewardValue, parameters);
			}
		}
		else if(_data.rewardType == EAchievementRewardType.Live) {
			if(_data.rewardValue > 0) {

				SoundManager.playCoinSound();

				if(!Utility.IS_CANVAS_VERSION) {
					UserDataManager.Instance.addHeart(_data.rewardValue);
				}
			}
		}
		else { // EAchievementRewardType.Item
			// Any reward type other than Invalid, Coin or Live reaches here, and rewardValue is
			// cast to the item type.
			if(!Utility.IS_CANVAS_VERSION) {
				UserDataManager.Instance.buyItem((EItemType)_data.rewardValue, true);
			}
		}
	}
	
	private void processAchievement(AchievementExData _data, int _value) {
		// The guard on value keeps the percentage below from dividing by zero.
		if(_data == null || _data.value <= 0) return;
		
		try {
			// Percent of target, for example 12 of 30 gives 40. Values under 1, such as 0, are
			// raised to 1, and nothing caps values above 100.
			float value = (float)_value / _data.value * 100; 
			if(value < 1) {
				value = 1;
			}

			{
				if(Utility.ANDROID_GOOGLE_PLAY) {
					// Google Play gets only a 100 percent report, and only once the target is
					// reached.
					if(_data.value < _value || _data.value == _value) {
						string id = GooglePlayGameUtil.AchievementCodeFromId(_data.achievementID);
						// A definition whose ID has no Google Play code is not reported.
						if(string.IsNullOrEmpty(id) == false)
						{
							Social.ReportProgress(id, 100.0, (bool success) => {
							});	
						}	
					}
				}
				else if(Utility.ANDROID_AMAZON) {
					// Amazon receives the computed percentage, not a yes/no.
					AGSAchievementsClient.UpdateAchievementProgress(_data.achievementID, value);
				}
			}		
			
		}
		catch(Exception ex) {
			// Exceptions are logged, so setValue's loop goes on to the next definition.
			CGLog.Warning("Achievement Crashed With " + ex);
		}

	}
	
	/// <summary>
	/// Only logs, as does achievementUpdateFailed.
	/// </summary>
	void achievementUpdateSucceeded (string _data)
	{
		CGLog.Normal("UPDATE SUCCESS: " + _data);
	}
	
	void achievementUpdateFailed (string _data, string _error)
	{
		CGLog.Normal("UPDATE FAIL: " + _error + " / " + _data);
	}
	
	public bool isClearAchievement(int _index) {
		return clearedAchieveIndexList.Contains(_index);
	}
	
	public bool isAcceptRewardAchievement(int _index) {
		return acceptRewardAchieveIndexList.Contains(_index);
	}
	
	/// <summary>
	/// Clears saved data for all three keys and then reloads, so the in-memory stores match what is
	/// now stored.
	/// </summary>
	public void resetAchievementCache() {
		Utility.resetSavedData(this.storeDataPath);
		Utility.resetSavedData(this.clearedAchievementPath);
		Utility.resetSavedData(this.acceptRewardAchievementPath);
		
		this.storeDataDic = Utility.loadDictionary<string, int>(storeDataPath);
		this.clearedAchieveIndexList = Utility.loadList<int>(clearedAchievementPath);
		this.acceptRewardAchieveIndexList = Utility.loadList<int>(acceptRewardAchievementPath);
	}
	
	/// <summary>
	/// Counts accepted rewards. AchievementPopup shows this as the first number of its status
	/// label.
	/// </summary>
	public int getClearCount() {
		return this.acceptRewardAchieveIndexList.Count;
	}
	
	public bool isExistUnconfirmedAchievement() {
		// Compares counts only, not which indices are in each list.
		if(clearedAchieveIndexList.Count > acceptRewardAchieveIndexList.Count) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Each entry must be a dictionary with category, rewardcount and value. For example,
	/// rewardcount 2 marks steps 1 and 2 as accepted.
	/// </summary>
	public void setAchievementPhaseFromServer(List<object> achievementlog) {
		Debug.Log("setAchievementPhaseFromServer : ");
		foreach ( Dictionary<string, object> log in achievementlog )
		{
			string category	= log["category"] as string;
			int	rewardcount 	= Convert.ToInt32(log["rewardcount"]);
			int	value 			= Convert.ToInt32(log["value"]);

			for(int i = 1; i < rewardcount+1; i++) {
				AchievementExData data = GameDataManager.Instance.getAchievementExData(category, i);
				if(data != null)
				{
					if(!acceptRewardAchieveIndexList.Contains(data.index)) {
						acceptRewardAchieveIndexList.Add(data.index);
						// Canvas builds update the list in memory only.
						if(!Utility.IS_CANVAS_VERSION) {
							Utility.saveList<int>(acceptRewardAchievementPath, acceptRewardAchieveIndexList);
						}
					}					
				}					
			}
			// Applies the server's counter through setValue, which also marks clears and reports
			// progress.
			setValue(category, value);
		}
	}

	public string GetStatusJson() {
		
		List<AchievementLogItem> achievementLogList = new List<AchievementLogItem>();
		foreach ( KeyValuePair<string, int> pair in storeDataDic )
		{
			string key = pair.Key;
			int value = pair.Value;
			
			AchievementLogItem item = new AchievementLogItem();
			item.category = key;
			item.value = value; // 현재값
			
			int rewardCount = 0;
			// Only steps 1 to 3 are counted toward rewardcount.
			for(int j = 1; j < 4; j++) {
				AchievementExData data = GameDataManager.Instance.getAchievementExData(key, j);
				if(data != null && this.isAcceptRewardAchievement(data.index)) {
					rewardCount++;
				}
			}
			item.rewardcount = rewardCount;
			
			achievementLogList.Add(item);
		}
		
		// Returns null when no counter has ever been stored.
		if(achievementLogList.Count > 0)
		{
			return RenlavioJSON.Json.Serialize(achievementLogList);
		}
		
		return null;
	}
}
