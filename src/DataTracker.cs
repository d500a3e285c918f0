/*
 * Keeps play statistics that survive between sessions: app facts such as the install time and the
 * first payment time, per-stage try, success and fail counters, and a count of stage wins per game
 * version. Awake loads all three stores from their save files through Utility and records the
 * install time on first run. Each public update method changes one store in memory and writes that
 * store straight back. Getters read the in-memory dictionaries and fall back to null, zero or the
 * current time when a record is missing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DataTracker : SceneSingleton<DataTracker> {
	Dictionary<string, object> dicAppTracker;
	Dictionary<int, TrackerStageData> dicStageTracker;
	Dictionary<string, int> dicSuccessCountPerVersionTracker;

	string appTrackingDataFName = "wsw_app_tracking_data";
	string stageTrackingDataFName = "wsw_stage_tracking_data";
	string successPerVersionTrackingDataFName = "wsw_success_per_version_tracking_data";

	public static string KEY_INSTALL_DATE = "install_date";
	public static string KEY_PAY_USER = "pay_user";

	/// <summary>
	/// When another DataTracker already exists, this one destroys its own GameObject and returns
	/// before loading anything; otherwise it persists across scene loads.
	/// </summary>
	void Awake() {
		DataTracker[] components = FindObjectsOfType<DataTracker>();
		if (components.Length > 1) {
			Destroy(gameObject);
			return;
		}
		
		gameObject.name = this.GetType().ToString();
		DontDestroyOnLoad(this);
		
		LoadAppTrackingData();
		LoadStageTrackingData();
		LoadSuccessPerVersionTrackingData();

		// Must follow LoadAppTrackingData, so an install date read from disk is kept rather than
		// replaced with the current time.
		InstallDate();
	}

	#region LoadSaveData

	/// <summary>
	/// 객체를 로드한다.
	/// </summary>
	private void LoadAppTrackingData() {
		dicAppTracker = Utility.loadDictionary<string, object>(appTrackingDataFName);
	}

	/// <summary>
	/// 객체를 로드한다.
	/// </summary>
	private void LoadStageTrackingData() {
		Dictionary<int, string> defaultDic = Utility.loadDictionary<int, string>(stageTrackingDataFName);

		if (this.dicStageTracker == null) {
			this.dicStageTracker = new Dictionary<int, TrackerStageData>();
		}

		// Clearing first makes a reload replace the records instead of adding to them, so Add
		// never meets a key already present.
		this.dicStageTracker.Clear();
		
		// Each stage is stored as one string; it is parsed into a TrackerStageData, and a stage
		// whose string fails to parse is left out.
		foreach (KeyValuePair<int, string> each in defaultDic) {
			string stData = each.Value;
			TrackerStageData stageData = new TrackerStageData();
			if (stageData.SetTrackerStageData(stData) == true) {
				this.dicStageTracker.Add(each.Key, stageData);
			}
		}
	}

	/// <summary>
	/// 객체를 로드한다.
	/// </summary>
	private void LoadSuccessPerVersionTrackingData() {
		this.dicSuccessCountPerVersionTracker = Utility.loadDictionary<string, int>(successPerVersionTrackingDataFName);
	}

	/// <summary>
	/// 객체를 저장한다.
	/// </summary>
	private void SaveAppTrackingData() {
		Utility.saveDictionary<string, object>(appTrackingDataFName, dicAppTracker);
	}
	
	/// <summary>
	/// 객체를 저장한다.
	/// </summary>
	private void SaveStageTrackingData() {
		Utility.saveDictionary<int, TrackerStageData>(stageTrackingDataFName, dicStageTracker);
	}

	
	/// <summary>
	/// 객체를 저장한다.
	/// </summary>
	private void SaveStageSuccessPerVersionTrackingData() {
		Utility.saveDictionary<string, int>(successPerVersionTrackingDataFName, dicSuccessCountPerVersionTracker);
	}

	#endregion


	/// <summary>
	/// Records a win. A stage seen for the first time gets its first-try and first-success times
	/// set now; for a known stage, only dates still at DateTime.MinValue are filled in.
	/// </summary>
	public void StageSuccess(int stage) {
		if (this.dicStageTracker == null) {
			this.dicStageTracker = new Dictionary<int, TrackerStageData>();
		}

		TrackerStageData stageData = null;
		if (this.dicStageTracker.ContainsKey(stage) == true) {
			stageData = this.dicStageTracker[stage];
			if (DateTime.Compare(stageData.first_try_date, DateTime.MinValue) == 0) {
				stageData.first_try_date = DateTime.Now;
			}

			if (DateTime.Compare(stageData.first_success_date, DateTime.MinValue) == 0) {
				stageData.first_success_date = DateTime.Now;
			}
		}
		else {
			stageData = new TrackerStageData();
			stageData.first_try_date = DateTime.Now;
			stageData.first_success_date = DateTime.Now;
			this.dicStageTracker.Add(stage, stageData);
		}

		// Stage 정보 갱신.
		stageData.cur_success_cnt++;
		// Keeps the length of the fail streak this win ended, e.g. three fails then a win store 3
		// here before cur_fail_cnt is reset.
		stageData.cur_fail_cnt_before_success = stageData.cur_fail_cnt;
		stageData.cur_fail_cnt = 0;
		stageData.total_success_cnt++;

		// 데이터 저장.
		SaveStageTrackingData();





		// 버전별 스테이지 성공회수 갱신.
		if (this.dicSuccessCountPerVersionTracker.ContainsKey(GameDataManager.GAME_VERSION) == false) {
			// The first win under the current GameDataManager.GAME_VERSION starts its count at 1;
			// later wins add 1 below.
			this.dicSuccessCountPerVersionTracker.Add(GameDataManager.GAME_VERSION, 1);
		}
		else {
			int count = this.dicSuccessCountPerVersionTracker[GameDataManager.GAME_VERSION];
			this.dicSuccessCountPerVersionTracker[GameDataManager.GAME_VERSION] = count + 1;
		}

		// 데이터 저장.
		SaveStageSuccessPerVersionTrackingData();
	}


	/// <summary>
	/// Records a loss: the success streak goes to zero and both the current and total fail counts
	/// rise by one; a stage first seen here gets only its first-try time.
	/// </summary>
	public void StageFail(int stage) {
		if (this.dicStageTracker == null) {
			this.dicStageTracker = new Dictionary<int, TrackerStageData>();
		}

		TrackerStageData stageData = null;
		if (this.dicStageTracker.ContainsKey(stage) == true) {
			stageData = this.dicStageTracker[stage];
		}
		else {
			stageData = new TrackerStageData();
			stageData.first_try_date = DateTime.Now;
			this.dicStageTracker.Add(stage, stageData);
		}

		// Stage 정보 갱신.
		stageData.cur_success_cnt = 0;
		stageData.cur_fail_cnt++;
		stageData.total_fail_cnt++;

		// 데이터 저장.
		SaveStageTrackingData();
	}

	/// <summary>
	/// Only the first attempt is recorded: if a first-try time is already set, it returns without
	/// saving, so repeated starts cost no disk write.
	/// </summary>
	public void StageStart(int stage) {
		if (this.dicStageTracker == null) {
			this.dicStageTracker = new Dictionary<int, TrackerStageData>();
		}

		TrackerStageData stageData = null;
		if (this.dicStageTracker.ContainsKey(stage) == true) {
			stageData = this.dicStageTracker[stage];
            if (DateTime.Compare(stageData.first_try_date, DateTime.MinValue) != 0) {
                return;
            }
            stageData.first_try_date = DateTime.Now;

		}
		else {
			stageData = new TrackerStageData();
			stageData.first_try_date = DateTime.Now;
			this.dicStageTracker.Add(stage, stageData);
		}

		// 데이터 저장.
		SaveStageTrackingData();
	}

	/// <summary>
	/// Stores the current time under KEY_INSTALL_DATE once; later calls, including the one in
	/// Awake, return early and keep the first-run time.
	/// </summary>
	public void InstallDate() {
		if (this.dicAppTracker == null) {
			this.dicAppTracker = new Dictionary<string, object>();
		}

		//이미 지정 한 경우 실행 안함
		if (this.dicAppTracker.ContainsKey(KEY_INSTALL_DATE) == true) {
			return;
		}

		DateTime date = DateTime.Now;
		this.dicAppTracker.Add(KEY_INSTALL_DATE, date);

		// 데이터 저장.
		SaveAppTrackingData();
	}

	/// <summary>
	/// Marks the player as paying by storing the time of the first call under KEY_PAY_USER; later
	/// calls change nothing.
	/// </summary>
	public void PayUser() {
		if (this.dicAppTracker == null) {
			this.dicAppTracker = new Dictionary<string, object>();
		}

		//이미 지정 한 경우 실행 안함
		if (this.dicAppTracker.ContainsKey(KEY_PAY_USER) == true) {
			return;
		}

		DateTime date = DateTime.Now;
		this.dicAppTracker.Add(KEY_PAY_USER, date);

		// 데이터 저장.
		SaveAppTrackingData();
	}
	
	/// <summary>
	/// Returns null for an unknown stage; otherwise the stored record itself, so the caller's
	/// changes show up in the next save.
	/// </summary>
	public TrackerStageData GetStageTrackingData(int stageIndex) {
		if (this.dicStageTracker == null) {
			return null;
		}
		
		if (this.dicStageTracker.ContainsKey(stageIndex) == false) {
			return null;
		}
		return this.dicStageTracker[stageIndex];
	}

	public DateTime GetInstallDate() {
		if (this.dicAppTracker == null) {
			return DateTime.Now;
		}

		if (this.dicAppTracker.ContainsKey(KEY_INSTALL_DATE) == true) {
			Debug.Log("[INSTALL DATE] : " + dicAppTracker[KEY_INSTALL_DATE].ToString());
			object obj = dicAppTracker[KEY_INSTALL_DATE];
			// The date is rebuilt from its string form and parsed with the current culture, so it
			// reads the same whether it is a DateTime added this session or the object the loader
			// produced.
			DateTime installDate = Convert.ToDateTime(obj.ToString());
			return installDate;
		}

		// With no stored date, the current time is returned, as if the app had just been
		// installed.
		return DateTime.Now;
	}

	public int GetSuccessCountPerVersion(string version) {
		if (this.dicSuccessCountPerVersionTracker == null) {
			return 0;
		}

		if (this.dicSuccessCountPerVersionTracker.ContainsKey(version) == false) {
			return 0;
		}

		return this.dicSuccessCountPerVersionTracker[version];
	}
}
