/*
 * Keeps one player's saved progress: hearts and their recharge timer, unlimited-life window,
 * coins, items, best scores, level and experience, map rewards, daily bonus, free-item timers and
 * several popup and notification flags. A lazily created singleton loads every piece from Utility
 * storage in its constructor, after a one-time migration of older keys. Most setters write the new
 * value back to storage at once and then tell each registered IUserDataManager receiver, so
 * callers should change state through the properties rather than the backing fields. Hearts are
 * recharged either from elapsed local seconds (updateLoop, loadTimeNHeart) or, in canvas builds,
 * from a server time reference (lifeRecoveryLogicWithServer). The server merge methods reconcile
 * local scores, inventory, daily bonus and chapter progress with server data and send back
 * whatever the local side holds that is higher.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// heart count, 
/// </summary>
public class UserDataManager {
	
	/// <summary>
	/// Listeners told about heart, money, level and experience changes; addMessageReceiver keeps it
	/// free of duplicates.
	/// </summary>
	private  List<IUserDataManager> messageReceiverList;

	protected string mUID = string.Empty;
	public string sessionToken;

	/// <summary>
	/// Heart count in memory; the currentHeart property is the path that also saves it and notifies
	/// listeners.
	/// </summary>
	private int mCurHeart;
	/// <summary>
	/// Fraction of a second carried between updateLoop calls until it adds up to a whole second.
	/// </summary>
	private float timer;

	#region save_file
	/// <summary>
	/// Storage keys passed to Utility; each names one saved value, list or dictionary.
	/// </summary>
	private string heartFileName = "$%^&)(@(#%^ysdgfgsdfgasfg";
	private string secondsFileName = "afB()E%(^TYdfh3a547tuyjSFHGHADf";	
	private string backgroundTimeFileName = "8y9tgbfdvSFFGAZZZ";
	/// <summary>
	/// Holds a two-element list of ticks: the moment the unlimited-life window was saved and the
	/// moment it ends.
	/// </summary>
	private string unlimitedHeartFileName = "unlimited.heart.file";
	#endregion

	#region system_time
	/// <summary>
	/// Fixed base for every seconds count saved by this class (heart time mark, free-item timers,
	/// background time).
	/// </summary>
	private DateTime beginDateTime = new DateTime(2013, 1, 1);
	#endregion system_time

	#region heart_timer
	private string mGametoken;

	/// <summary>
	/// Seconds collected toward the next heart; a heart is added each time it reaches
	/// mHeartChargeTime.
	/// </summary>
	private float mSeconds;
	/// <summary>
	/// Read from GameDataManager when the instance is created, so the charge time stays fixed for
	/// the life of the singleton.
	/// </summary>
	private float mHeartChargeTime = GameDataManager.EtcGameData.staminaChargeTime;
	private float backgroundSavedTime;
	#endregion heart_timer

	#region ITEM
	private string itemFileName = "dkdlxpavkdlfdlfma";
	/// <summary>
	/// Item type to owned count, saved as a whole under itemFileName on every change.
	/// </summary>
	private Dictionary<EItemType, int> itemCountDic;
	#endregion

	#region MAP_REWARD
	/// <summary>
	/// Reward id to the map id it was claimed on.
	/// </summary>
	private Dictionary<int, int> haveMapRewardDic;
	private string mapRewardFileName = "JJJCCCJJJCJCJJJDDGSjhihjh9rt999hgkkff";
	#endregion

	#region LEVEL_EXP
	private int mLevel;
	private int mExp;
	private string levelFileName = "%$@&^#%UYRzzghddJGDHFS!!!";
	private string expFileName = "%$^#&IETRG(BGfdsIdfsgfgSDGDSGH";
	/// <summary>
	/// Experience table row for the current level; refreshed by the level setter and read by
	/// currentMaxExp.
	/// </summary>
	private ExpData currentExpData = null;
	#endregion

	#region MONEY
	private int mMoney;
	private string moneyFileName = "ehssoatpsksmvkdlfdlfma";
	#endregion

	#region SCORE
	/// <summary>
	/// Stage index to best score; also written to a backup key so loadScoreDic can fall back to it.
	/// </summary>
	private Dictionary<int, int> maxScoreDic;
	private string scoreDicFileName = "fgnjfgsnmbnhkjfghjjbjjvjvjvj";
	private string scoreDicBackupFileName = "backupfgnjfgsnmbnhkjfghjjbjjvjvjvj";
	#endregion

	#region singleton
	private static UserDataManager __instance = null;
	#endregion singleton

	#region TEST_VERSION
	public bool isTestVersion = false;
	#endregion

	#region LEVELUP
	bool mIsJustLevelUp = false;
	#endregion

	#region Ad_Popup_Flag
	private bool mInvitePopupFlag = true;
	#endregion

	#region Ad_Popup_Flag
	/// <summary>
	/// -1 means the chapter is not yet worked out; CurrentChapterNumber computes and caches it on
	/// first read.
	/// </summary>
	public int currentChapterNumber = -1;
	#endregion

	#region Ad_Popup_Flag
	private bool mShareStageClearResult = true;
	#endregion 

	#region ITEM_TIME
	/// <summary>
	/// Item type to the whole seconds since the base date at its last free use.
	/// </summary>
	private Dictionary<EItemType, int> itemTimerDic;
	private string itemTimerFileName = "iADFHGtDAGHFDFHeDGFNBVmDGHERGtDGGiFJGJmGFIeETYHBr";
	#endregion

	#region DAILY_BONUS_SYSTEM
	private string dailyBonusDayName = "afbvadsgdhjjjjjjDaiFFGlyBdgionUS!!q";
	/// <summary>
	/// Moment from which the next daily bonus can be claimed; canDailyBonusGet and deltaSeconds
	/// compare it to now.
	/// </summary>
	private DateTime dailyBonusGetTime;
    /// <summary>
    /// Midnight of the last claim day as sent by the server; read only on the canvas path of
    /// refreshDailyBonusCount.
    /// </summary>
    private DateTime lastDailyBonusGetTime;

	private string dailyBonusPhaseName = "GNBISDVBFVFBFGBJSJJJJJJJJJAAAAAq";
	/// <summary>
	/// Index of the current daily bonus table; getDailyBonus moves it on and wraps it to 0 when no
	/// next table exists.
	/// </summary>
	private int mDailyBonusPhase;

	private string dailyBonusCountName = "FFFFFVIINGKFKFKVBIsfgBBq";
	/// <summary>
	/// How many bonuses of the current phase have been taken; it is the index of the next one.
	/// </summary>
	private int mDailyBonusCount;
	#endregion

	#region COIN_FILTER
	private bool mCoinPurchasedUser = true;
	#endregion

	#region UID
	private string uidFileName = "dnltkdghks@1dnlgustjdnltldkstkfkdgudy";
	#endregion

	#region FB_FRIENDS
	private string fbFriendsCacheName = "kfjl;asjweopiqurpoiweufcsdjaklnvclkas";
	#endregion

	#region EVENT
	private string confirmEventPopupFileName = "324erjfsjsdhflsdfsdfsdfsdfsd23fdsssfsoiuoi";
	/// <summary>
	/// Event indices the player has already confirmed, mirrored to confirmEventPopupFileName.
	/// </summary>
	private List<int> confirmEventPopup = new List<int>();
	#endregion EVENT

	#region REVIEW_POPUP
	private string confirmReviewPopupFileName = "confirmreviewpopup.file";
	/// <summary>
	/// Review popup confirmation per version string.
	/// </summary>
	private Dictionary<string, bool> confirmReviewPopupDic;
	#endregion REVIEW_POPUP

	#region RANK
	/// <summary>
	/// Rank lists per map held only in memory; they are not saved and are lost when the process
	/// ends.
	/// </summary>
	Dictionary<int, List<Buddy>> dicStageRankHistory = new Dictionary<int, List<Buddy>>();
	#endregion

	#region local_noti
	private string migrationFlagFileName = "migrationflagfile";
	private string heartLocalPushIdsFileName = "heartlocalpushidhistoryfile";
	private string retentionLocalPushFlagFileName = "retentionlocalpushflagfile";

	#endregion

	#region exchange_roulette
	private bool mFirstPurchasePopupFlag = true;
	/// <summary>
	/// -1 stands for no roulette time recorded yet.
	/// </summary>
	private double mLastRouletteTime = -1;
	#endregion

	#region local_noti
	/// <summary>
	/// Server time from which canvas builds count heart recovery; 0 turns that recovery off.
	/// </summary>
	private double mLifeRecoveryTimeRef = 0;

	#endregion local_noti
	#region Unlimited_life
	private DateTime mUnlimitedLifeExpiredAt;
	private bool mUseUnlimitedLife;
	#endregion

	public string gametoken {
		get {
			return mGametoken;
		}
		set {
			mGametoken = value;
		}
	}

	public double lifeRecoveryTimeRef {
		get {
			return mLifeRecoveryTimeRef;
		}
	}

	public bool canShowInviteFriendsPopup { get { return mInvitePopupFlag; } set { mInvitePopupFlag = value; } }
	public bool shareStageClearResult { get { return mShareStageClearResult; } set { mShareStageClearResult = value; } }
	public bool coinPurchasedUser { get { return mCoinPurchasedUser; } set { mCoinPurchasedUser = value; } }
	public bool canShowFirstPurchasePopup { get { return mFirstPurchasePopupFlag; } set { mFirstPurchasePopupFlag = value; } }

	public double lastRouletteTime { get { return mLastRouletteTime; } set { mLastRouletteTime = value; } }

	/// <summary>
	/// Setting the expiry also saves it, together with the current time as the start of the window
	/// that loadTimeNHeart checks.
	/// </summary>
	public DateTime unlimitedLifeExpiredAt { get { return mUnlimitedLifeExpiredAt; } set { mUnlimitedLifeExpiredAt = value; SaveUnlimitedLifeExpireDate(mUnlimitedLifeExpiredAt); } }

	public bool useUnlimitedLife {	
		get {
			return mUseUnlimitedLife;
		}
		set {
			mUseUnlimitedLife = value;
		}
	}

	/// <summary>
	/// Cached chapter; when unset it is derived from the maximum reached stage and whether that
	/// chapter's ticket is already unlocked.
	/// </summary>
	public int CurrentChapterNumber {
		get {
			if (currentChapterNumber < 0) {
				int maxReachedIndex = GameDataManager.Instance.LastPlayedStageNumber;
				
				int playingIndex = GameDataManager.Instance.MaxReachedStageNumber;
				
				// Stage numbers count from 1, so 1 is subtracted for the map index and negatives
				// are raised to 0; a stage number of 0 reads map 0.
				int index1 = maxReachedIndex - 1;
				int index2 = playingIndex - 1;
				if (index1 < 0) 
					index1 = 0;
				if (index2 < 0)
					index2 = 0;		
				MapData mapData1 = GameDataManager.Instance.getMapData(index1); 
				MapData mapData2 = GameDataManager.Instance.getMapData(index2); 
				
				// The chapter comes only from mapData2, the map of MaxReachedStageNumber.
				int chapterNumber = mapData2.GetChapterNumber();
				
				TicketData ticketData = GameDataManager.Instance.GetTicketDataByChapterNumber(chapterNumber);
				
				// An unlocked ticket for the reached chapter means the player has moved on, so the
				// next chapter is current.
				if (ProcessSaveManager.sharedManager.isTicketUnlocked(ticketData))
					currentChapterNumber = mapData2.GetChapterNumber() + 1;
				else
					currentChapterNumber = mapData2.GetChapterNumber();
			}
			return currentChapterNumber;
		}
		set {
			currentChapterNumber = value;
		}
	}

	#region SINGLETON_CONSTRUCTOR
	/// <summary>
	/// Copies item and money data saved under older keys to the current keys and deletes the old
	/// entries, then writes the migration flag so this runs only once.
	/// </summary>
	protected void processMigration(){
		string remItemKey = "*(^&%@$#$4672i56t^&em#$d@%#^$$%*^&";
		string remMoneyKey = "$@%^*&(%#TGFDFDJGJDGJDGJDJJDD";
		if (Utility.isValueStored (remItemKey)) {
			Dictionary<EItemType, int> oldDic = Utility.loadDictionary<EItemType,int> (remItemKey);
			Utility.saveDictionary<EItemType, int> (itemFileName, oldDic);
			Utility.resetSavedData (remItemKey);
		}
		if (Utility.isValueStored (remMoneyKey)) {
			int money = Utility.loadValue<int> (remMoneyKey);
			Utility.saveValue<int> (moneyFileName, money);
			Utility.resetSavedData(remMoneyKey);
		}
		Utility.saveValue<int> (this.migrationFlagFileName, 1);
	}
	/// <summary>
	/// Created on first access; the constructor does all the loading, so the first Instance read
	/// pays for every storage load.
	/// </summary>
	public static UserDataManager Instance{
		get{
			if (__instance == null){
                __instance = new UserDataManager();
				if (__instance == null)
                    CGLog.Normal("GameManager make FAIL.");
			}
			return __instance;
		}
	}
	public UserDataManager(){
		messageReceiverList = new List<IUserDataManager>();

		// Migration has to run before the loads below so moved item and money data are read from
		// their new keys.
		if (!Utility.isValueStored (migrationFlagFileName)) {
			processMigration();
		}

		// At construction the list of receivers is still empty, so setters that notify during
		// these loads reach nobody.
		this.loadLevel();
		this.loadTimeNHeart ();
		this.loadSavedItemData();
		this.loadMoney();
		this.loadScoreDic();
		this.loadHaveMapRewardDic();
		this.loadItemTimerDic();
		this.loadDailyBonusTime();
		loadConfirmEventPopupCache();
		loadConfirmReviewPopupCache();
	}
	#endregion SINGLETON_CONSTRUCTOR

    /// <summary>
    /// Registering the same listener twice is ignored and only logged.
    /// </summary>
    public void addMessageReceiver(IUserDataManager _listener)
    {
        if (messageReceiverList.Contains(_listener) == true)
        {
            CGLog.Normal(_listener.ToString() + " already contained / " + messageReceiverList.Count);
            return;
        }

        messageReceiverList.Add(_listener);
    }

    /// <summary>
    /// Removing a listener that was never added is ignored and only logged.
    /// </summary>
    public void removeMessageReceiver(IUserDataManager _listener)
    {
        if (messageReceiverList.Contains(_listener) != true)
        {
            CGLog.Normal(_listener.ToString() + " cannot be contained / " + messageReceiverList.Count); 
            return;
        }

        messageReceiverList.Remove(_listener);
    }

    public void resetMessageReceiver()
    {
        messageReceiverList.Clear();
    }

	/// <summary>
	/// Goes through the money setter, so the value is saved and listeners are told.
	/// </summary>
	public void resetCoinData(){
		money = 10000;
	}
	/// <summary>
	/// restore saved heart data
	/// </summary>
	public void resetHeartData(){
		// Through the property the full count is saved and announced; the saved heart and time
		// mark are then deleted so the next load starts from full.
		this.currentHeart = this.maxHeart;
		mSeconds = 0;

		Utility.resetSavedData(this.heartFileName);
		Utility.resetSavedData(this.secondsFileName);
	}

	/// <summary>
	/// Restores the unlimited-life window, the heart count and the recharge progress from storage,
	/// adding hearts earned while the game was not running.
	/// </summary>
	private void loadTimeNHeart(){

		if (Utility.isValueStored (this.unlimitedHeartFileName)) {
			List<long> timeInfo = Utility.loadList<long>(this.unlimitedHeartFileName);
			// Entries that are missing or do not hold exactly two values leave useUnlimitedLife
			// unchanged.
			if (timeInfo != null && timeInfo.Count == 2) {
				DateTime baseDate = new DateTime(timeInfo[0]);
				DateTime endDate = new DateTime(timeInfo[1]);
				DateTime nowDate = System.DateTime.Now;
				// The window counts only if it was saved in the past and has not ended; a saved
				// start later than now turns unlimited life off but keeps the file.
				if (baseDate < nowDate) {
					if (endDate > nowDate) {
						mUseUnlimitedLife = true;
						mUnlimitedLifeExpiredAt = endDate;
					} else {
						// An ended window is switched off and its file deleted so it is not
						// checked again.
						this.useUnlimitedLife = false;
						Utility.resetSavedData(unlimitedHeartFileName);
					}
				} else {
					this.useUnlimitedLife = false;
				}
			}
		} else {
			this.useUnlimitedLife = false;
		}

		// -1 is just for distinguish new file if heart value file doesn't exist.
		int savedHeart = -1;
		// A missing heart file means a new player, who starts full.
		if (!Utility.isValueStored (this.heartFileName)) {

			savedHeart = this.maxHeart;
			this.refillHeart();

		} else {

			// Retrieve information and recouping
			savedHeart = Utility.loadValue<int> (this.heartFileName);
			if (savedHeart > this.maxHeart){
				savedHeart = this.maxHeart;
			}

		}

		// Any background time mark is discarded here because elapsed time is recomputed from the
		// saved heart time mark below.
		timer = 0.0f;
		backgroundSavedTime = 0.0f;
		Utility.resetSavedData (this.backgroundTimeFileName);	

		// Heart recouping
		double savedSeconds = Utility.loadValue<double>(this.secondsFileName);
		// With no saved mark the loaded value is 0, so the mark is taken as now and no time has
		// elapsed.
		if (savedSeconds <= 0) {
			savedSeconds = this.secondsFromBeginning;
		} 

		// Seconds between now and the last saved heart time mark.
		double dif = this.secondsFromBeginning - savedSeconds;
		// Only non-canvas builds turn savedHeart into mCurHeart here; canvas builds recover hearts
		// through lifeRecoveryLogicWithServer in updateLoop.
		if (!Utility.IS_CANVAS_VERSION) {
			Debug.Log("NowSec:" + dif + ", sfb:" + this.secondsFromBeginning + ", sd:" + savedSeconds + ", charge:" + mHeartChargeTime);
			// Whole hearts earned while away; with a charge time of 1800 and 4000 seconds elapsed,
			// two hearts are added.
			int added = (int)(dif / mHeartChargeTime);
			mCurHeart = savedHeart + added;
        	// The heart is written back when clamped, and also whenever the saved mark moves
        	// forward below, so the stored count always matches the stored mark.
        	if (mCurHeart > maxHeart)
        	{
            	mCurHeart = maxHeart;
				this.saveHeart(mCurHeart);
        	}
			// The mark moves forward only by the time spent on whole hearts; in the example it
			// moves by 3600 seconds and keeps the remaining 400 for the next heart.
			if (added > 0) {
				double sub = (double)added * (double)mHeartChargeTime;
				double seconds = savedSeconds + sub;
				this.saveHeart(mCurHeart);
				this.saveTime(seconds);
			}

			// The remaining seconds become the progress toward the next heart, 400 in the example.
			float calcSec = (float)dif;
			if (added > 0)
				calcSec -= (added * mHeartChargeTime);
			mSeconds = calcSec;

			CGLog.Normal("Saved : " + savedHeart + " / Added : " + added + " / Seconds : " + mSeconds);
		}

	}

	/// <summary>
	/// loadTimeNHeart sets mCurHeart directly and notifies nobody, so this re-announces the
	/// reloaded count to every listener.
	/// </summary>
	public void reloadTimeNHeart(){
		this.loadTimeNHeart ();	
		foreach (IUserDataManager receiver in messageReceiverList) {
			receiver.heartChanged (mCurHeart);
		}
	}

	/// <summary>
	/// Paired with loadSavedTimeOnForeground: stores now as seconds since the base date when the
	/// app goes to the background.
	/// </summary>
	public void saveTimeForBackground(){
		Utility.saveValue<double>(this.backgroundTimeFileName, this.secondsFromBeginning);
	}
	public	void loadSavedTimeOnForeground(){
		if (!Utility.isValueStored (this.backgroundTimeFileName))
			return;
		double saved = Utility.loadValue<double>(this.backgroundTimeFileName);
		// Time spent in the background; with the mark saved 3700 seconds ago, updateLoop receives
		// 3700.
		float sec = (float)(this.secondsFromBeginning - saved);
		Utility.resetSavedData (this.backgroundTimeFileName);

		// Running the elapsed time through updateLoop charges hearts exactly as if the game had
		// been running.
		this.updateLoop(sec);
	}
	/// <summary>
	/// Refills the heart. It doesn't charge during playing.
	/// </summary>
	public void refillHeart(){
		// Only raises the count; a full or overfull count is left alone. mSeconds is set to -1
		// after refilling.
		if (currentHeart < this.maxHeart) {
			this.currentHeart = this.maxHeart;
			this.mSeconds = -1;
		}
	}
	/// <param name="_value">Time value</param>
	private bool saveTime(double _value){
		// Saves the recharge time mark as seconds since the base date.
		return Utility.saveValue<double> (this.secondsFileName, _value);
	}
	/// <summary>
	/// Stores the current time and the expiry as ticks in that order, matching the two-element list
	/// read by loadTimeNHeart.
	/// </summary>
	private bool SaveUnlimitedLifeExpireDate(DateTime expireDate) {
		List<long> timeCollection = new List<long>();
		timeCollection.Add ((System.DateTime.Now.Ticks));
		timeCollection.Add (expireDate.Ticks);

		return Utility.saveList<long>(this.unlimitedHeartFileName, timeCollection);
	}
	private bool saveHeart(int _heart){
		return Utility.saveValue<int> (this.heartFileName, _heart);
	}

	/// <summary>
	/// Every write saves the value and notifies all listeners; no clamping happens here, so callers
	/// keep it within 0 and maxHeart.
	/// </summary>
	public int currentHeart {
		get { return mCurHeart; }
		set { 
			CGLog.Normal(mCurHeart + " -> " + value);
			mCurHeart = value;
			this.saveHeart(value);
	
			foreach (IUserDataManager receiver in messageReceiverList) {
				receiver.heartChanged (mCurHeart);
			}
		}
	}

	/// <summary>
	/// Adds hearts but never goes above maxHeart; with 4 hearts and 3 added the result is 5.
	/// </summary>
	public void addHeart(int _added){
		CGLog.Normal("ADD HEART");

		// add 
		if (this.currentHeart + _added <= this.maxHeart) {
			this.currentHeart += _added;
		} else {
			this.currentHeart = this.maxHeart;
		}
	}

	/// <summary>
	/// Returns false and changes nothing when fewer hearts than asked for are held.
	/// </summary>
	public bool useHeart(int _amount){
		CGLog.Normal("USE HEART");
		if (mCurHeart < _amount)
			return false;

		// The time mark is reset to now before the hearts are taken, so recharge time counts from
		// this use.
		this.saveTime (this.secondsFromBeginning);

		// from FULL heart, heart is reduced, heart = 4
		if (this.currentHeart == this.maxHeart) {
			// Starting from full there is no recharge in progress, so the progress toward the next
			// heart starts at 0.
			mSeconds = 0;
		}
		this.currentHeart -= _amount;

		return true;
	}

	#region HEART_RELATED
	/// <summary>
	/// Returns 5 whatever currentExpData holds.
	/// </summary>
	public int maxHeart {
		get {
			if (currentExpData == null)
				return 5;
			return 5;
		}
	}
	/// <summary>
	/// Progress in seconds toward the next heart, as counted by updateLoop.
	/// </summary>
	public float seconds {
		get { return mSeconds; }
	}
	public float heartChargeTime {
		get {return mHeartChargeTime;}
	}
	#endregion HEART_RELATED
	#region SYSTEM_TIME
	/// <summary>
	/// This is secondsFromBeginning by double using UTC timezone.
	/// It's just for logical operation.
	/// </summary>
	/// <value>The seconds from beginning.</value>
	private double secondsFromBeginning{
		// Seconds elapsed since beginDateTime by the UTC clock, so changes of local time zone do
		// not move it.
		get {
			TimeSpan since = new TimeSpan(System.DateTime.UtcNow.Ticks - this.beginDateTime.Ticks);
			double diff = since.TotalSeconds;
			return diff;
		}
	}
	#endregion SYSTEM_TIME

	/// <summary>
	/// Does nothing when push is turned off in the options or the hearts are full.
	/// </summary>
	public void scheduleHeartPushNotification(){
		if(!OptionManager.sharedManager.push)
			return;

		// Number of hearts still missing before the count is full.
		int curHeart = maxHeart - currentHeart;
		if (curHeart > 0) {

			int id = -99999;
			// Time until full: whole charge periods for all but one missing heart plus what is
			// left of the current period, plus 5 seconds; with charge 1800, 3 missing and 600
			// seconds of progress it is 3600 + 1200 + 5 = 4805.
			long time = ((curHeart - 1) * (int)mHeartChargeTime + (int)(mHeartChargeTime - mSeconds)) + 5;

			Debug.Log ("[HEART NOTIFICATION CAHRGE TIME] ::" + time);

			string tickerText = Localization.Get("refill_local_notification");
			id = AndroidNotificationManager.instance.ScheduleLocalNotification("Wicked Snow White", tickerText , (int)time);

			// -99999 is the value set before scheduling; when the scheduler returns another id it
			// is stored so CancelScheduleHeartPushNotification can cancel it.
			if (id != -99999) {

				var ids = Utility.loadList<int>(heartLocalPushIdsFileName);
				ids.Add(id);
				Utility.saveList<int>(heartLocalPushIdsFileName,ids);
			}
		}
	}

	/// <summary>
	/// Cancels every stored heart notification id and then deletes the list.
	/// </summary>
	public void CancelScheduleHeartPushNotification(){
		var ids = Utility.loadList<int>(heartLocalPushIdsFileName);
		foreach(int id in ids) {
			AndroidNotificationManager.instance.CancelLocalNotification(id, true);
		}
		Utility.resetSavedData(heartLocalPushIdsFileName);
	}

	#region MONEY_RELATED
	private void loadMoney (){
		if (!Utility.isValueStored (this.moneyFileName)) {

			// New players get 1000 coins through the setter, which also saves the value.
			this.money = 1000;
			
		} else {
			mMoney = Utility.loadValue<int> (this.moneyFileName);
		}
	}

	public int money {
		get { return mMoney; }
		set { 
			mMoney = value;
			// Any write that leaves exactly 0 coins is recorded as an event with the highest
			// reached stage.
			if (mMoney == 0) {
				int lastMaxStage = GameDataManager.Instance.MaxReachedStageNumber;
				EventLogManager.sharedManager.saveEvent (EEventType.Money0Error, lastMaxStage.ToString (), 1);
			}

			this.saveMoney();
			foreach (IUserDataManager receiver in messageReceiverList) {
					receiver.moneyChanged(mMoney);			
			}
		}
	}

	/// <summary>
	/// Adds a signed amount; in canvas builds it reports success without changing the balance.
	/// </summary>
	public bool addMoney(int _value){
		if (Utility.IS_CANVAS_VERSION)
			return true;

		// A result below 0 rejects the change and the balance stays as it was.
		int computedMoney = mMoney + _value;

		if (computedMoney < 0)
			return false;
		
		// Spending is counted for the coin achievement as a positive amount; 50 spent adds 50.
		if (_value < 0)
			AGAchievementManager.sharedManager.addValue(EAchievementType.UseCoin, _value * -1);

		money = computedMoney;

		return true;
	}

	/// <summary>
	/// Checks only whether spending the amount would leave at least 0 coins; it does not change the
	/// balance.
	/// </summary>
	public bool canUseMoney(int _value){
		int computedMoney = mMoney - _value;

		if (computedMoney < 0)
			return false;
		
		return true;
	}

	private bool saveMoney(){
		return Utility.saveValue<int> (this.moneyFileName, mMoney);
	}

	public void resetMoney(){
		this.money = 0;
	}
	#endregion MONEY_RELATED

	#region ITEM_RELATED
	/// <summary>
	/// Writes every item type with its count to the log, tagged with the given description.
	/// </summary>
	private void descriptionItemCountDic(string _desc){
		string description = "DESCRIPTION(" + _desc + ") : ";
		foreach (EItemType key in itemCountDic.Keys){
          	int value = itemCountDic[key];
			description = description + "KEY : " + key.ToString() + " / COUNT : " + value.ToString() + " | ";
        }
        CGLog.Normal(description);
	}

	/// <summary>
	/// Empties the item counts in memory and deletes their saved copy.
	/// </summary>
	public void resetAllItem(){	
		this.itemCountDic.Clear();
		Utility.resetSavedData(this.itemFileName); 
        this.descriptionItemCountDic("reset"); 
	}

	/// <summary>
	/// Runs during construction after migration, so items moved from older keys are picked up.
	/// </summary>
	private void loadSavedItemData(){
		this.itemCountDic = Utility.loadDictionary<EItemType,int> (this.itemFileName);
        this.descriptionItemCountDic("load");
	}

	/// <summary>
	/// Charges the item's price (0 when free) and adds its productCount to the owned count; returns
	/// false with nothing changed when the coins do not cover the price.
	/// </summary>
	public bool buyItem(EItemType _type, bool _isFree){
		ItemMetaData data = GameDataManager.Instance.getItemData(_type);
		int price = _isFree ? 0 : data.price;
		if (this.addMoney(-price) == false){
			return false ;
		}

		// A first purchase creates the entry with productCount; later purchases add productCount
		// to the existing count.
		if (!itemCountDic.ContainsKey(_type)){
			itemCountDic.Add(_type, data.productCount);
		}else{		
			int itemCount = itemCountDic[_type];
			int total = itemCount + data.productCount;
            itemCountDic[_type] = total;
		}
	
		Utility.saveDictionary<EItemType,int> (this.itemFileName, itemCountDic);

		this.buyItemLog(_type, _isFree, price);

		AchievementExManager.sharedManager.addValue(AchievementExManager.ACHIV_CATEGORY_ITEM, 1);

		// Canvas builds also send the achievement status to the server after each purchase.
		if (Utility.IS_CANVAS_VERSION)	{
			string json = AchievementExManager.sharedManager.GetStatusJson();

			if (json != null) {
				SceneSingleton<NetworkHandlerEx>.Instance.updateAchievement(json,
				(t2) => {
					var result = NetworkHandlerCallback.onUpdateAchievement(t2);
					if (result)
						Debug.Log("updateAchievement");
				});
			}
		}
		
		return true;
	}
	// 구매시 이벤트 로그를 저장, 구입로그와 무료아이템로그 둘다 사용
	public void buyItemLog(EItemType _type, bool _isFree, int price){
		// Records the purchase or free gift in the event log and, for paid items, as a coin spend
		// with Facebook app events.
		ItemMetaData data = GameDataManager.Instance.getItemData(_type);
		this.descriptionItemCountDic ("after buy " + _type.ToString());

		int mapLogIndex = Utility.mapIDForLog(_type);
		// The event name is "Buy_" or "GetFree_" followed by the item type.
		string eventName = (!_isFree ? "Buy_" : "GetFree_") + _type.ToString();
		if (!_isFree && _type == EItemType.M4) 
			FlurryLogManager.sharedManager.logBuyM4Event(mapLogIndex);
		EventLogManager.sharedManager.saveEvent (eventName, mapLogIndex.ToString (), data.productCount);

		string typeExpression = !_isFree ? "BUY" : "FREE";
		if (!_isFree) {
			var parameters = new Dictionary<string, object>();
			// Paid item types that fall strictly between Get2Time and M1 are tagged as bought
			// before play; all others as bought in game.
			if (_type > EItemType.Get2Time && _type < EItemType.M1) {
				parameters ["place"] = "beforeitem";
			} else {
				parameters ["place"] = "ingameitem";
			}
			Facebook.Unity.FB.LogAppEvent(
				"coin_use",
				price,
				parameters);
		}
	}

	/// <summary>
	/// Returns 0 for item types never owned or fully used up.
	/// </summary>
	public int getItemCount(EItemType _type){
		if (!itemCountDic.ContainsKey(_type))
			return 0;

		return itemCountDic[_type];
	}

	/// <summary>
	/// Takes one of the item and returns how many are left, or -1 without logging when none is
	/// held.
	/// </summary>
	public int useItem(EItemType _type){
		this.descriptionItemCountDic ("before use " + _type.ToString());

		if (!itemCountDic.ContainsKey(_type)){
			return -1;
		}

		int left = itemCountDic[_type] - 1;
		// When the count reaches 0 the entry is removed, so getItemCount and useItem treat the
		// type as not owned; with 1 held the call returns 0.
		if (left <= 0){
			itemCountDic.Remove(_type);
		}else{
			itemCountDic[_type] = left;
		}

		Utility.saveDictionary<EItemType,int> (this.itemFileName, itemCountDic);
		this.descriptionItemCountDic ("after use " + _type.ToString());

		int mapLogIndex = Utility.mapIDForLog(_type);
		string eventName = "Use_" + _type.ToString();
		EventLogManager.sharedManager.saveEvent (eventName, mapLogIndex.ToString (), 1);
		FlurryLogManager.sharedManager.logItemUseEvent(_type);

		//FiveRocks
		string category = Utility.FiveRocksCategory(mapLogIndex);

		AGAchievementManager.sharedManager.addValue(EAchievementType.UseItem, 1);


		var parameters = new Dictionary<string, object>();
		parameters ["stage"] = mapLogIndex.ToString();
		parameters ["clearstage"] = GameDataManager.Instance.MaxReachedStageNumber.ToString();
		parameters ["tier"] = BalanceAutomationManager.Instance.CurrentTier.ToString();
		Facebook.Unity.FB.LogAppEvent("item_use_" + _type.ToString(), 1,parameters );
		return left;
	}

	/// <summary>
	/// Gives one item back, creating the entry at 1 if the type was not owned, and returns the new
	/// count.
	/// </summary>
	public int restoreItem(EItemType _type){
		int count = 1;
		if (!itemCountDic.ContainsKey(_type)){
			itemCountDic.Add(_type, count);
		}else{
			// set item 
			count = itemCountDic[_type] + 1;
			itemCountDic[_type] = count;
		}

		Utility.saveDictionary<EItemType,int> (this.itemFileName, itemCountDic);
		this.descriptionItemCountDic ("after restore " + _type.ToString());

		return count;
	}
	#endregion ITEM_RELATED

	#region SCORE_RELATED

	/// <summary>
	/// When the main score dictionary loads empty, the backup copy is used instead.
	/// </summary>
	private void loadScoreDic(){
		maxScoreDic = Utility.loadDictionary<int,int> (scoreDicFileName);

		if (maxScoreDic == null || maxScoreDic.Count == 0) {
			maxScoreDic =  Utility.loadDictionary<int,int> (scoreDicBackupFileName);
		}
	}
	/// <summary>
	/// Records a score for a stage only if it is the first one or higher than the best so far, and
	/// returns whether it was recorded.
	/// </summary>
	public bool saveScore(int _index, int _score, bool saveFile = true){
		bool isIncreased = false;

		if (!maxScoreDic.ContainsKey(_index)){

            CGLog.Normal("NEW " + _index);
			maxScoreDic.Add(_index, _score);
			isIncreased = true;

		} else {

            int savedScore = maxScoreDic[_index];
            
			// An equal score is not an increase, so nothing is saved and false is returned.
			if (savedScore < _score){

                CGLog.Normal("OVER " + savedScore + " GOT " + _score);
				maxScoreDic[_index] = _score;
				isIncreased = true;

			}

		}
		
		// Both the main and the backup copy are written; with saveFile false the change lives only
		// in memory.
		if (isIncreased){
			if (saveFile){
				Utility.saveDictionary<int,int> (this.scoreDicFileName, maxScoreDic);	
				Utility.saveDictionary<int,int> (this.scoreDicBackupFileName, maxScoreDic);	
			}
		}
		return isIncreased;
	}
	public void resetScore(){
		this.maxScoreDic.Clear();
		Utility.resetSavedData(this.scoreDicFileName);
	}
	/// <summary>
	/// Returns 0 for stages with no recorded score.
	/// </summary>
	public int maxScore(int _mapIndex){
		int score = 0;
		if (maxScoreDic.ContainsKey(_mapIndex)){
			score = maxScoreDic[_mapIndex];
		}
		return score;
	}

	public Dictionary<int, int> getMaxScoreDic(){
		if (maxScoreDic == null){
			loadScoreDic();
		}
		return maxScoreDic;
	}

	/// <summary>
	/// Adds up the stars of every recorded stage; stages without map data are skipped and negative
	/// star counts add nothing.
	/// </summary>
	public int totalStarCount{
		get {
			int totalCount = 0;
			foreach (int key in maxScoreDic.Keys){
	          	MapData mapData = GameDataManager.Instance.getMapData(key);
				if (mapData == null)
					continue;

	          	int savedScore = maxScoreDic[key];
				int starCount = mapData.starCount(savedScore);
				if (starCount > 0){
					totalCount += starCount;
				}
		    }	
			return totalCount;
		}
	}

	/// <summary>
	/// Stars for one stage from its best score; 0 when the stage has no map data.
	/// </summary>
	public int stageStarCount(int _mapIndex){
		int score = this.maxScore(_mapIndex);
		MapData mapData = GameDataManager.Instance.getMapData(_mapIndex);
		if (mapData == null)
			return 0;

		int starCount = mapData.starCount(score);
		return starCount;
	}
	#endregion SCORE_RELATED

	#region MAP_REWARD
	private void loadHaveMapRewardDic(){
		haveMapRewardDic = Utility.loadDictionary<int,int> (mapRewardFileName);
	}

	/// <summary>
	/// Records a reward as claimed on a map; a reward id already recorded returns false whatever
	/// map it was claimed on.
	/// </summary>
	public bool saveGetReward(int _rewardID, int _mapID){
		if (haveMapRewardDic.ContainsKey(_rewardID)){
			return false;
		}
		haveMapRewardDic[_rewardID] = _mapID;
		Utility.saveDictionary<int,int> (mapRewardFileName, haveMapRewardDic);
		return true;
	}

	/// <summary>
	/// True only when the reward was recorded for this same map id.
	/// </summary>
	public bool isAlreadyGetReward(int _rewardID, int _mapID){
		if (!haveMapRewardDic.ContainsKey(_rewardID)){			
			return false;
		}

		int mapID = haveMapRewardDic[_rewardID];
		return (mapID == _mapID) ? true : false;
	}
	#endregion MAP_REWARD
	#region LEVEL_EXP_RELATED

	/// <summary>
	/// New players start at level 1 with 0 experience; both go through setters, which save them and
	/// load the experience table row.
	/// </summary>
	private void loadLevel(){
		if (!Utility.isValueStored (this.levelFileName)) {

			this.level = 1;
			this.exp = 0;

		} else {
			level = Utility.loadValue<int> (this.levelFileName);
			exp = Utility.loadValue<int> (this.expFileName);
		}
	}

	public void resetLevelExp(){
		Utility.resetSavedData(this.levelFileName);
		Utility.resetSavedData(this.expFileName);
	
		this.level = 1;
		this.exp = 0;

		foreach (IUserDataManager receiver in messageReceiverList) {
			receiver.levelChanged(level);
			receiver.expChanged(exp, currentMaxExp, 0);			
		}
	}

	/// <summary>
	/// Adds experience and levels up once if the total reaches the current maximum; returns whether
	/// that happened.
	/// </summary>
	public bool addExp(int _value){
		bool isLevelUp = false;
		this.exp += _value;
		
		// levelUp runs at most once here, so a single large gain raises the level by one and keeps
		// the rest as experience.
		if (exp >= currentMaxExp) {
			this.levelUp ();
			isLevelUp = true;
		}

		// Listeners get the experience after any level change, measured against the new level's
		// maximum.
		foreach (IUserDataManager receiver in messageReceiverList) {
			receiver.expChanged(exp, currentMaxExp, _value);			
		}

		return isLevelUp;
	}

	/// <summary>
	/// Carries the excess over: with a maximum of 180 and 220 experience the result is level + 1
	/// and 40 experience.
	/// </summary>
	private void levelUp(){
		if (exp - currentMaxExp < 0)
			return;

		// The subtraction must come before the level change, because changing the level swaps
		// currentExpData and so currentMaxExp.
		this.exp -= currentMaxExp;
		this.level += 1;
		mIsJustLevelUp = true;
		AGAchievementManager.sharedManager.setValue(EAchievementType.LevelUp, level);

		foreach (IUserDataManager receiver in messageReceiverList) {
			receiver.levelChanged(level);			
		}
	}

	/// <summary>
	/// Every write saves the level and loads its experience table row, which currentMaxExp and
	/// maxHeart read.
	/// </summary>
	private int level {
		get { return mLevel; }
		set { 
			mLevel = value; 
			Utility.saveValue<int> (this.levelFileName, mLevel);
			currentExpData = GameDataManager.Instance.getExpData(mLevel);
		}
	}
	
	private int exp{
		get { return mExp; }
		set{
			mExp = value;
			Utility.saveValue<int> (this.expFileName, mExp);
		}
	}

	/// <summary>
	/// Set by levelUp and cleared only by levelUpPopupShown, so it stays true until the popup is
	/// shown.
	/// </summary>
	public bool isJustLevelUp {
		get { return mIsJustLevelUp; }
	}

	public void levelUpPopupShown(){
		this.mIsJustLevelUp = false;
	} 
	#endregion LEVEL_EXP_RELATED

	#region ITEM_TIMER_RELATED
	private void loadItemTimerDic(){
		itemTimerDic = Utility.loadDictionary<EItemType, int> (itemTimerFileName);
	}

	/// <summary>
	/// Seconds since this item's last free use, in whole seconds from the same base date; 0 if it
	/// was never used for free.
	/// </summary>
	public int itemTimeAfterLastFreeUse(EItemType _type){
		if (!itemTimerDic.ContainsKey (_type))
			return 0;
		int savedSeconds = itemTimerDic[_type];
		int currentSeconds = (int)((System.DateTime.UtcNow.Ticks - this.beginDateTime.Ticks) / TimeSpan.TicksPerSecond);

		return currentSeconds - savedSeconds;
	}

	/// <summary>
	/// Stores now as the last free use of the item and saves the whole timer dictionary.
	/// </summary>
	public void saveFreeUseTime(EItemType _type){
		int currentSeconds = (int)((System.DateTime.UtcNow.Ticks - this.beginDateTime.Ticks) / TimeSpan.TicksPerSecond);

		if (!itemTimerDic.ContainsKey (_type))
			itemTimerDic.Add (_type, currentSeconds);
		else
			itemTimerDic [_type] = currentSeconds;

		Utility.saveDictionary<EItemType, int> (itemTimerFileName, itemTimerDic);
	}
	#endregion ITEM_TIMER_RELATED

	/// <summary>
	/// Advances the heart recharge by a time step; returns false at once when hearts are full, and
	/// otherwise true only when whole seconds were added to mSeconds.
	/// </summary>
	public bool updateLoop(float _delta){
		if (mCurHeart >= maxHeart) {
			return false;
		}
		
		bool isChargeUpdated = false;
		
		// update current holding seconds
		this.timer += _delta;
		
		// Only whole seconds move into mSeconds: with 0.7 held and 0.5 added, one second moves
		// over and 0.2 is carried; exactly 1.0 waits for the next call.
		if (this.timer > 1) {
			
			int intTimer = (int)this.timer;
			isChargeUpdated = true;
			this.mSeconds += intTimer;
			this.timer = this.timer - (float)intTimer;
		}
		// Canvas builds ignore mSeconds for charging and take hearts from the server time
		// reference instead.
		if(Utility.IS_CANVAS_VERSION)
		{
			lifeRecoveryLogicWithServer();
		}
		else
		{
			// Long steps, such as background time, can pay for several hearts in one call.
			if (this.mSeconds >= mHeartChargeTime) {
				// charge one heart per elapsed charge time
				while(true)	{
					
					// Hearts stop at maxHeart, but the loop keeps removing charge periods until
					// less than one is left.
					if (this.mCurHeart < this.maxHeart)
						this.currentHeart += 1;
					
					// With charge 1800 and 3700 seconds, two hearts are added and 100 seconds
					// remain toward the next one.
					this.mSeconds -= mHeartChargeTime;
					// After the last heart of this step the time mark is reset to now, so a reload
					// does not count the same time twice.
					if (this.mSeconds < mHeartChargeTime){
						this.saveTime(this.secondsFromBeginning);
						break;
					}
				}			
			}
		}
			return isChargeUpdated;
	}
	#region AIMING_TIMER_RELATED
	public float aimReadyTime
	{
		get { return 0.04f;}
	}
	#endregion AIMING_TIMER_RELATED
	#region LEVEL&EXP
	public int currentLevel { get { return mLevel;} }
	public int currentExp { get { return mExp;} }
	/// <summary>
	/// Falls back to 180 when no experience table row is loaded for the current level.
	/// </summary>
	public int currentMaxExp {
		get {
			if (currentExpData == null)
				return 180;
			return currentExpData.maxExp;
		}
	}
	#endregion

	#region DAILY_BONUS_SYSTEM
	/// <summary>
	/// Canvas builds skip this; their daily bonus state comes from
	/// loadDailyBonusRelatedDataFromServer.
	/// </summary>
	private void loadDailyBonusTime(){
		if(!Utility.IS_CANVAS_VERSION)
		{
			dailyBonusGetTime = findDailyBonusGetTime();
			loadPhaseAndCount();
		}
	}
	/// <summary>
	/// Missing phase or count values start at 0 and are saved right away.
	/// </summary>
	private void loadPhaseAndCount(){
		if (!Utility.isValueStored(dailyBonusPhaseName)){
			this.mDailyBonusPhase = 0;			
			Utility.saveValue<int>(dailyBonusPhaseName, this.mDailyBonusPhase);
		}else{
			this.mDailyBonusPhase = Utility.loadValue<int>(dailyBonusPhaseName);
		}

		if (!Utility.isValueStored(dailyBonusCountName)){
			this.mDailyBonusCount = 0;
			Utility.saveValue<int>(dailyBonusCountName, this.mDailyBonusCount);
		}else{
			this.mDailyBonusCount = Utility.loadValue<int>(dailyBonusCountName);
		}
	}
	/// <summary>
	/// Reads the saved "year/month/day/hour/minute/second" string written through dateString;
	/// despite the name, getDailyBonus stores the next claim time there.
	/// </summary>
	private DateTime findDailyBonusGetTime(){
		// Without a saved value a fixed past date is returned, so the bonus can be claimed at
		// once.
		if (!Utility.isValueStored(dailyBonusDayName)) {
			return new DateTime (2000, 1, 1);
		}
		string savedTime = Utility.loadValue<string> (dailyBonusDayName);
		string[] splitedTime = savedTime.Split (new char[]{ '/' });

		// Too few parts or a part that is not a number throws, is caught and logged, and the
		// method then returns now, so canDailyBonusGet stays false on this call.
		try {
			int year = int.Parse (splitedTime [0]);
			int month = int.Parse (splitedTime [1]);
			int day = int.Parse (splitedTime [2]);
			int hour = int.Parse (splitedTime [3]);
			int minute = int.Parse (splitedTime [4]);
			int second = int.Parse (splitedTime [5]);
			DateTime result = new DateTime (year,
			                               month,
			                               day,
			                               hour,
			                               minute,
			                               second);
			return result;
		} catch (Exception e) {
			CGLog.Warning ("CANNOT PARSE BECAUSE " + e);
		}
		return DateTime.Now;
	}

	/// <summary>
	/// The next local midnight after now; claiming just before midnight still waits only until that
	/// midnight.
	/// </summary>
	private DateTime findNextDailyBonusTime(){
		DateTime now = System.DateTime.Now;

        DateTime todayMidNight = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
        DateTime tomorrowMidNight = todayMidNight.AddDays(1);
		return tomorrowMidNight;
	}

	/// <summary>
	/// Resets the claim streak after a gap: canvas builds compare calendar days, other builds
	/// compare against the saved next-claim time.
	/// </summary>
	public void refreshDailyBonusCount(){
		if(Utility.IS_CANVAS_VERSION)
		{
			DateTime now = System.DateTime.Now;
	        DateTime todayMidNight = new DateTime(now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, 0, 0, 0);
			// Seconds from the midnight of the last claim day to today's midnight; a claim two
			// days ago gives 172800 and resets the count.
			long diffTwoDays = (todayMidNight.Ticks - lastDailyBonusGetTime.Ticks) / TimeSpan.TicksPerSecond;
			if(diffTwoDays >= 2 * 24 * 60 * 60)
				mDailyBonusCount = 0;
			else
			{
				// Within the gap the count moves on and wraps to 0 at 5.
				mDailyBonusCount++;
				if(mDailyBonusCount >= 5)
					mDailyBonusCount = 0;
			}
		}
		else
		{
			// The saved value is the midnight after the last claim, so more than 48 hours past it
			// means a full day without a claim.
			DateTime wasGet = findDailyBonusGetTime();
			DateTime now = System.DateTime.Now;
			long diff = (now.Ticks - wasGet.Ticks) / TimeSpan.TicksPerSecond;
			// With the last claim on day N the saved time is the midnight that starts day N+1, so
			// the count resets once now passes the midnight that starts day N+3.
			if (diff > 60 * 60 * 48) { // 48hours
				this.mDailyBonusCount = 0;
			}
		}
		
	}

	/// <summary>
	/// Records a claim: saves the next claim time, then moves the count on and, when the phase's
	/// table is used up, moves to the next phase.
	/// </summary>
	public void getDailyBonus(){

		// calc next bonus time
		DateTime nextTime = findNextDailyBonusTime();
		// save next bonus time
		string nextTimeStr = this.dateString(nextTime);
		// The saved string is what findDailyBonusGetTime parses after a restart.
		Utility.saveValue<string>(this.dailyBonusDayName, nextTimeStr);
		dailyBonusGetTime = nextTime;
		
		// retrieve bouns data
		List<DailyBonusData> bonusDatas = GameDataManager.Instance.getAllDailyBonusData(this.mDailyBonusPhase);

		// log
		FlurryLogManager.sharedManager.logDailyBonusEvent (this.mDailyBonusCount + 1);

		// 현재 것 다 받았으면 다음 페이즈로.
		if (++this.mDailyBonusCount >= bonusDatas.Count){
			// With 7 bonuses in a phase, taking the seventh (count 6 to 7) wraps the count to 0
			// and moves to the next phase.
			this.mDailyBonusCount = 0;

			// log
			FlurryLogManager.sharedManager.logDailyBonusClearEvent (this.mDailyBonusPhase + 1);

			this.mDailyBonusPhase++;
			
			bonusDatas = GameDataManager.Instance.getAllDailyBonusData(this.mDailyBonusPhase);
			// When the next phase has no table the phase wraps back to 0, so phases repeat from
			// the start.
			if (bonusDatas == null || bonusDatas.Count <= 0){
				this.mDailyBonusPhase = 0;
			}
			
			Utility.saveValue<int>(dailyBonusPhaseName, this.mDailyBonusPhase);
		}
		
		Utility.saveValue<int>(dailyBonusCountName, this.mDailyBonusCount);
		
	}

	public int dailyBonusPhase{
		get { return mDailyBonusPhase; }
	}

	public int dailyBonusCount{
		get { return mDailyBonusCount; }
	}

	/// <summary>
	/// Builds the "/"-separated form that findDailyBonusGetTime splits and parses; parts are not
	/// zero-padded.
	/// </summary>
	private string dateString(DateTime _time){
		string saveString = string.Empty;
		
		saveString = saveString + _time.Year.ToString() + "/";
		saveString = saveString + _time.Month.ToString() + "/";
		saveString = saveString + _time.Day.ToString() + "/";
		saveString = saveString + _time.Hour.ToString() + "/";
		saveString = saveString + _time.Minute.ToString() + "/";
		saveString = saveString + _time.Second.ToString();

		return saveString;
	}

	public bool canDailyBonusGet {
		get { 
			// 다음번 시간을 현재 시간을 비교해서 받을수있는지 체크
			DateTime now = System.DateTime.Now;
			// Claimable only once the saved time is strictly earlier than now.
			int compareDateTime = System.DateTime.Compare(dailyBonusGetTime, now);
			
			if (compareDateTime < 0)
				return true;
			return false;
		}
	}

	public float deltaSeconds{
		get { 
			DateTime now = System.DateTime.Now;
			// bonus 받을 시간 - 현재 시간
			long diff = dailyBonusGetTime.Ticks - now.Ticks;
			// Whole seconds, truncated toward zero, at 10,000,000 ticks per second; the value is
			// negative once the bonus can be claimed.
			return diff / 10000000;
		}
	}

	/// <summary>
	/// True only when the player holds no coins and no daily bonus time has ever been saved.
	/// </summary>
	public bool isFirstDailyBonus{
		get {
			// 예외 케이스
			// 
			// 1. 초기(가지고있는 코인이 0) money Getter는 loadMoney 함수를 이용하므로 호출이 되지 않음
			// 2. 그이외의 상황에는 loadDailyBonusTime 함수에서 가지고있는 값이 이미 0 이상 이므로 상관이 없음
			if(money > 0)
			{
				return false;
			}
			if (Utility.isValueStored(dailyBonusDayName)){
				return false;
			}
			
			return true;
		}
	}
	#endregion DAILY_BONUS_SYSTEM

	#region UID_RELATED
	/// <summary>
	/// Reads storage on every access, creating an empty saved value the first time; the setter
	/// saves straight away.
	/// </summary>
	public string uid{
		get {
			if (!Utility.isValueStored (uidFileName)) {
				mUID = string.Empty;
				Utility.saveValue<String> (uidFileName, string.Empty);
			} else {
				mUID = Utility.loadValue<string> (uidFileName);
			}
			return mUID;
		}
		set {
			mUID = value;
			Utility.saveValue<string> (uidFileName, mUID);
		}
	}
	#endregion UID_RELATED

	#region FB_FRIENDS
	/// <summary>
	/// Loads the fb friend cache.
	/// </summary>
	/// <returns>The fb friend cache.</returns>
	public Dictionary<string, string> loadFbFriendCache(){
		// Maps each friend id to the string written by saveFbFriendCache.
		Dictionary<string, string> result = Utility.loadDictionary<string, string>(fbFriendsCacheName);
		return result;
	}	

	/// <summary>
	/// Saves the fb friend cache.
	/// </summary>
	/// <param name="listFriend">List friend.</param>
	public void saveFbFriendCache(List<Buddy> listFriend){	
		// Rebuilds the whole cache from the given list, replacing what was saved before.
		Dictionary<string, string> friendDic = new Dictionary<string, string>();
		foreach (var v in listFriend) {
			// Name and photo_url are joined with nothing in between.
			string savedString = v.name + v.photo_url;
			// A friend id that appears twice in the list makes Add throw before anything is saved.
			friendDic.Add(v.id, savedString);
		}
		Utility.saveDictionary<string, string>(fbFriendsCacheName, friendDic);
	}

	/// <summary>
	/// Clears the fb friend cache.
	/// </summary>
	public void clearFbFriendCache(){
		Utility.resetSavedData (fbFriendsCacheName);
	}

	#endregion FB_FRIENDS

	#region REVIEW_REQUEST_POPUP
	/// <summary>
	/// Any stored value other than -1 counts as not showing the review request; setNotShowReview
	/// stores 1.
	/// </summary>
	public bool isNotShowReview(){
		int reviewState = PlayerPrefs.GetInt("REVIEW-STATE", -1);
		if(reviewState != -1){
			return true;
		}
		return false;
	}

	public void setNotShowReview(){
		PlayerPrefs.SetInt("REVIEW-STATE", 1);
	}
	#endregion REVIEW_REQUEST_POPUP

	#region EVENT_POPUP
	/// <summary>
	/// True when the event index was confirmed before, from the list loaded at construction.
	/// </summary>
	public bool isConfirmedEventPopup(int eventIndex){
		if(confirmEventPopup.Contains(eventIndex)){
			return true;
		}
		return false;
	}

	public void loadConfirmEventPopupCache(){
		confirmEventPopup =  Utility.loadList<int>(confirmEventPopupFileName);
	}

	/// <summary>
	/// Adding an index that is already there does nothing; otherwise the whole list is saved again.
	/// </summary>
	public void addConfirmEventPopupCache(int stageEventIndex){
		if(confirmEventPopup.Contains(stageEventIndex)){
			return;
		}
		confirmEventPopup.Add(stageEventIndex);
		Utility.saveList(confirmEventPopupFileName, confirmEventPopup);
	}
	/// <summary>
	/// Deletes the saved list and reloads it so memory matches storage.
	/// </summary>
	public void resetConfirmEventPopupCache(){
		Utility.resetSavedData(confirmEventPopupFileName);
		loadConfirmEventPopupCache();
	}

	public void loadConfirmReviewPopupCache(){
		confirmReviewPopupDic = Utility.loadDictionary<string, bool>(confirmReviewPopupFileName);
	}

	/// <summary>
	/// Marks a version as confirmed and saves the whole dictionary.
	/// </summary>
	public void addConfirmReviewPopupCache(string version){
		if(confirmReviewPopupDic.ContainsKey(version)){
			confirmReviewPopupDic[version] = true;
		}else{
			confirmReviewPopupDic.Add(version, true);
		}
		Utility.saveDictionary<string, bool>(confirmReviewPopupFileName, confirmReviewPopupDic);
	}

	/// <summary>
	/// True only for a version stored with a true flag.
	/// </summary>
	public bool GetConfirmReviewPopupCache(string version){
		if(confirmReviewPopupDic.ContainsKey(version) && confirmReviewPopupDic[version]){
			return true;
		}
		return false;
	}
	#endregion EVENT_POPUP
	#region RANK
	/// <summary>
	/// Returns null when no list was cached for the map.
	/// </summary>
	public List<Buddy> getStageRankCache(int mapIndex){
		if (dicStageRankHistory == null) {
			return null;
		}
		if (!dicStageRankHistory.ContainsKey(mapIndex))
			return null;
		return dicStageRankHistory [mapIndex];
	}
	
	/// <summary>
	/// An empty list is ignored so an existing cached ranking is kept; otherwise the new list
	/// replaces the old one.
	/// </summary>
	public void setStageRankCache(int mapIndex, List<Buddy> rankList){
		if (dicStageRankHistory == null) {
			return;
		}
		if (rankList.Count == 0)
			return;
		if (dicStageRankHistory.ContainsKey (mapIndex))
			dicStageRankHistory.Remove (mapIndex);
		dicStageRankHistory.Add (mapIndex, rankList);
	}

	public void setConfirmPopup(int stageEventIndex){
	}
	#endregion RANK

	#region REMOTE_NOTIFICATION_RELATED
	/// <summary>
	/// Schedules the three reminder notifications at most once; the saved "Y" flag stops later
	/// calls, and nothing happens when push is turned off.
	/// </summary>
	public void scheduleRetentionPushNotification(){
		if(!OptionManager.sharedManager.push)
			return;

		string eventString = Utility.loadValue<string>(retentionLocalPushFlagFileName);
		if(eventString == null || !eventString.Equals("Y")){

			// Delays in seconds: 1, 3 and 7 days.
			int firstSeconds = 24 * 60 * 60;
			int secondSeconds = 3 * 24 * 60 * 60;			
			int thirdSeconds = 7 * 24 * 60 * 60;

			string tickerText = Localization.Get("first_local_notification");
			string tickerText1 = Localization.Get("second_local_notification");
			string tickerText2 = Localization.Get("third_local_notification");
			
			AndroidNotificationManager.instance.ScheduleLocalNotification("Wicked Snow White", tickerText, firstSeconds);
			AndroidNotificationManager.instance.ScheduleLocalNotification("Wicked Snow White", tickerText1, secondSeconds);
			AndroidNotificationManager.instance.ScheduleLocalNotification("Wicked Snow White", tickerText2, thirdSeconds);
			Utility.saveValue<string>(retentionLocalPushFlagFileName,"Y");
			
		}
	}
	#endregion REMOTE_NOTIFICATION_RELATED

	#region SERVER_RELATED
	public void setLifeRecoveryRefFromServer(double liferecoverytime){
		mLifeRecoveryTimeRef = liferecoverytime;
	}

	public void setLifeRecoveryRef2Zero(){
		mLifeRecoveryTimeRef = 0;
	}

	/// <summary>
	/// Canvas heart recovery: one heart per 1800 seconds of server time since the reference, and
	/// only while a reference is set.
	/// </summary>
	public void lifeRecoveryLogicWithServer(){
		if(mLifeRecoveryTimeRef>0)
		{
			double currentServerTime = ServerTimeManager.Instance.serverTime;
			// Whole half hours since the reference; with the reference at 1000 and server time at
			// 4700, 3700 seconds give 2.
			int times = Mathf.FloorToInt((float)((currentServerTime - mLifeRecoveryTimeRef) / 30 / 60));
			if(times > 0)	// 현재의 시간으로부터 기준시간까지의 시간차가 0.5시간 이상이면
			{
				int gainingHeart = mCurHeart + times;	// 총 회복 되어야할 수
				if(gainingHeart >= maxHeart)	// 5 이상이면
				{
					gainingHeart = maxHeart;
					// Once full the reference is cleared, so no recovery happens until the server
					// sets a new reference.
					setLifeRecoveryRef2Zero();
				}
				else
				{
					// The reference moves forward only by the half hours used, keeping the
					// remaining seconds: 1000 + 3600 = 4600 in the example.
					mLifeRecoveryTimeRef += times * 1800;
				}
				// Through the property the new count is saved and announced to listeners.
				currentHeart = gainingHeart;
			}
		}
	}

	/// <summary>
	/// Takes the last claim sequence, phase and claim time from server data and works out from when
	/// the next daily bonus can be claimed.
	/// </summary>
	public void loadDailyBonusRelatedDataFromServer(Dictionary<string, object> obj)
	{
		int seq = Convert.ToInt32(obj["lastdailybonusseq"]);
		int phase = Convert.ToInt32(obj["lastdailybonusphase"]);
		long time = Convert.ToInt32(obj["lastdailybonuslocaltime"]);
		mDailyBonusCount = seq;
		mDailyBonusPhase = phase;
		lastDailyBonusGetTime = ServerTimeManager.FromUnixTime(time);
		// The claim moment is cut down to midnight of its day so the comparison below counts whole
		// days.
		lastDailyBonusGetTime = new DateTime(lastDailyBonusGetTime.Year,
												lastDailyBonusGetTime.Month, lastDailyBonusGetTime.Day, 0, 0, 0);
		Debug.Log("LoadDailyBonusRelatedData");
		Debug.Log(lastDailyBonusGetTime);
		Debug.Log(System.DateTime.Now);
        DateTime now = System.DateTime.Now;
        DateTime todayMidNight = new DateTime(now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, 0, 0, 0);
        // Seconds from the claim day's midnight to today's midnight; a claim yesterday gives
        // 86400.
        long diffTwoDays = (todayMidNight.Ticks - lastDailyBonusGetTime.Ticks) / TimeSpan.TicksPerSecond;
        Debug.Log(diffTwoDays);
		if(diffTwoDays >= 86400) // 마지막날 아이템 얻은날의 24시간 초과하면
		{
			dailyBonusGetTime = todayMidNight; // 오늘 자정이 딜버 받을 수 있는 시간
		}
		else		
		{
			dailyBonusGetTime = todayMidNight.AddDays(1); // 오늘 자정으로 부터 +24시간
		}

		Debug.Log("DailyBonusTime" + dailyBonusGetTime.ToString());
	}

	/// <summary>
	/// Replaces local item counts and the unlock list with the server inventory; the result is not
	/// written to itemFileName here.
	/// </summary>
	public void setInventoryFromServer(List<object> inventory){
		itemCountDic.Clear();
		ProcessSaveManager.sharedManager.clearUnlockItemList();

		Debug.Log ("inventory size::" + inventory.Count);
		// An entry that fails to convert, or whose item type is already present, is logged and
		// skipped while the rest still load.
		foreach (Dictionary<string, object> inv in inventory) {
			try {
				int itemType = Convert.ToInt32 (inv ["itemtype"]);
				int itemIndex = Convert.ToInt32 (inv ["itemindex"]); 
				int itemValue = Convert.ToInt32 (inv ["itemvalue"]); 
				bool freeUsed = Convert.ToBoolean (inv ["usefree"]);
				EItemType itemEType = Utility.FindItemType (itemIndex, ItemMetaData.itemKindFromParseItemType (itemType));
				
				itemCountDic.Add (itemEType, itemValue);
				
				if (freeUsed) {
					ProcessSaveManager.sharedManager.addUnlockItem (itemEType);
				}
			} catch (Exception e) {
				foreach (string key in inv.Keys) {
					Debug.Log ("key :" + key);
				}
				Debug.Log (e.Message);
			}
		}

		Debug.Log ("inventory reload complete");
	}

	/// <summary>
	/// Keeps the higher score per stage across server and local data, saves the local result, and
	/// sends back stages where local is higher or the server has no record.
	/// </summary>
	public void MergeStageScore(List<Score> serverScoreList){
		bool changed = false;
		Dictionary<int, Score> modifiedDic = new Dictionary<int, Score> ();		// 갱신된 리스트
		// Starts with every local stage; stages where the server score is equal or higher are
		// removed, and what remains is sent to the server.
		List<int> notFoundList = maxScoreDic.Keys.ToList<int>();	// local에 있는 목록 -> server에 기록된 갯수를 뺀 목록은 server로 전송한다.
		foreach (Score score in serverScoreList) {
			// A stage only on the server is taken as it is; it was never in the send list.
			if (!maxScoreDic.ContainsKey (score.stage)) {
				// 해당 stage가 로컬에 없을 경우
				maxScoreDic.Add (score.stage, score.score);
				changed = true;
			} else {
				int lsc = maxScoreDic [score.stage];
				// 서버 기록이 높을 경우
				if (lsc < score.score) {
					maxScoreDic [score.stage] = score.score;
					changed = true;
					// 전송 태상 목록에서 제거
					notFoundList.Remove (score.stage);
				} else if (lsc == score.score) {
					// 전송 태상 목록에서 제거
					notFoundList.Remove (score.stage);
				}
			}
			// A stage that appears twice in serverScoreList makes this Add throw.
			modifiedDic.Add (score.stage, score);
		}
		// Only the main score key is written here, not the backup.
		if (changed) {
			Utility.saveDictionary (scoreDicFileName, maxScoreDic);
		}
		
		// 로컬에 존재 하지만, 서버에서 받은 목록에서 찾을 수 없었을 경우 서버로 데이터 전송 요구.
		if (notFoundList.Count > 0) {
			List<Score> sendingList = new List<Score>();
			foreach (int stage_num in notFoundList) {
				int lsc = maxScore (stage_num);
				// Each stage to send carries its local best score.
				Score score = new Score (stage_num, 0, lsc);
				sendingList.Add (score);
			}
			SceneSingleton<NetworkHandlerEx>.Instance.updateStageScoreForMobile (FBManager.sharedManager.fb_id, sendingList,
			(t) => {
				NetworkHandlerCallback.onUpdateStageScoreForMobile(t);
			});
		}
	}

	/// <summary>
	/// Compares the local last unlocked chapter and cleared stage with the server's, takes the
	/// server values when the server is ahead, and sends the maxima when local is ahead.
	/// </summary>
	public void MergeUnlockTickData(int serverChapter, int serverClearStage){

		// The last unlocked ticket index + 1 is compared with the server chapter;
		// MaxReachedStageNumber - 1 is compared with the server clear stage.
		int lsc = ProcessSaveManager.sharedManager.getLastUnlockedTicketIndex() + 1;
		int playingIndex = GameDataManager.Instance.MaxReachedStageNumber - 1;

		int finalClearStage = Mathf.Max(playingIndex, serverClearStage);
		int finalChapter = Mathf.Max(lsc, serverChapter);

		bool toSendFlag = false;
		// A server chapter ahead of local is applied locally, together with the higher of the two
		// clear stages.
		if (serverChapter > lsc) {
			ProcessSaveManager.sharedManager.setCurrentTicketFromServer(serverChapter, finalClearStage);
		} else if (serverChapter < lsc) {
			toSendFlag = true;
		} 
		// Local ahead on either value triggers one update carrying both maxima and the total
		// stars; with local chapter 3 and server 2, chapter 3 is sent.
		if (serverClearStage < playingIndex) {
			toSendFlag = true;
		}
		
		if (toSendFlag) {
			int curTotalStar = Instance.totalStarCount;
			SceneSingleton<NetworkHandlerEx>.Instance.updateStageProgressForMobile(FBManager.sharedManager.fb_id, finalClearStage, finalChapter, curTotalStar,
			(t) => {
				NetworkHandlerCallback.onUpdateStageProgressForMobile(t);
			});
		}
	}

	#endregion SERVER_RELATED
}
