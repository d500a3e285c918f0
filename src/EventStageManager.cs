/*
 * Singleton that runs the timed event. It restores saved progress, tracks the current stage and
 * how many maps have been cleared, and drives a countdown clock. StageClear and AllStageClear
 * advance the state. The ClockStart coroutine ticks each second and resets or closes the round
 * once endTime passes. Update pushes the clock strings every frame to the popup and button
 * registered through worldPopupInit and eventButtonInit. Most state changes go through SetNSave,
 * so each one is written to storage as it is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class EventStageManager : Singleton<EventStageManager> {
	#region variables

	//! @brief	일반 스테이지, 이벤트 스테이지에서 공용으로 사용하는 변수
	private int curStage = 1;
		
	// 시계 표시
	private DateTime endTime;
	/// <summary>
	/// endTime (above) holds the round end, or the restart time after a full clear. nowTime is set
	/// to the start time by ResetFullTimer and to DateTime.Now by SetClock.
	/// </summary>
	private DateTime nowTime;
	private TimeSpan timeDiff;	

	/// <summary>
	/// Remaining time split into whole hours, minutes and seconds. Hours are not capped at 24, so a
	/// fresh 60-hour round shows 60 in the hour field.
	/// </summary>
	private int diffSecond;
	private int hourRemaining;
	private int minuteRemaining;
	private int secondRemaining;

	/// <summary>
	/// Two-digit strings built by ClockString. They stay null until ClockStart first runs.
	/// </summary>
	private string strSecond;
	private string strMinute;
	private string strHour;

	// 이벤트 스테이지 정보
	EventStageData curEventStageData;

	/// <summary>
	/// Also indexes eventStageDataList; once it reaches the list count, the event is over.
	/// </summary>
	private int clearCount = 0; //이벤트 스테이지를 깸 ( 0, 1, 2, 3)
	/// <summary>
	/// Written by EventWorldMapPopup.SetStageButton and read by EventStageClearPopup.
	/// </summary>
	private int rewardIndex = 0;
	private bool isEventButtonClick = false; //이벤트 버튼을 누름
	private bool isEventMode = false; //이벤트 모드
	private bool isEventOver = false; //이벤트 종료
	private bool isAllStageClear = false;//전 스테이지 클리어
	/// <summary>
	/// Set true by StageClear and false by OpenWorldPopup.
	/// </summary>
	private bool isPrePlayEventStage = false;
	private bool isNeedPlayerObjMove = false; //플레이어 오브젝트 이동
	/// <summary>
	/// Not saved itself. OnApplicationQuit uses it to save the complete flag, and PlayerObjMove
	/// reads it through IS_REWARD.
	/// </summary>
	private bool isGetReward = false;
	private bool isCompletePopupActive = false;
	private bool isResetFullTime = false;
	private bool isFullTimeClockStart = false;
	private bool isTimeOver = false;
	private bool isEventOverCheck = false;

	private EventWorldMapPopup worldPopup;
	private EventButton eventButton;

	private GameObject worldPopupPrefab;
	private GameObject rewardPopupPrefab;

	//스테이지
	private List<EventStageData> eventStageDataList = new List<EventStageData> ();

#endregion variables

	#region get/set, cshagp
	public EventStageData CUR_EVENT_STAGE_DATA{
		get{ return curEventStageData; }
		set{ this.curEventStageData = value; }
	}

	public int CLEAR_COUNT{
		get{ return this.clearCount; }
	}

	public int CUR_STAGE{
		get{ return this.curStage; }
		set{ this.curStage = value; }
	}

	public int REWARD_INDEX{
		get{ return this.rewardIndex; }
		set{ this.rewardIndex = value; }
	}

	public bool IS_EVENT_BUTTON_CLICK{
		get{ return this.isEventButtonClick; }
		set{ this.isEventButtonClick = value; }
	}

	public bool IS_EVENT_MODE{
		get{ return this.isEventMode; }
		set{ this.isEventMode = value; }
	}

	public bool IS_EVENT_OVER{
		get{ return this.isEventOver; }
		set{ this.isEventOver = value; }
	}

	public bool IS_ALL_STAGE_CLEAR{
		get{ return this.isAllStageClear; }
	}

	public bool IS_PRE_PLAY_EVENTSTAGE{
		get{ return this.isPrePlayEventStage; }
		set{ this.isPrePlayEventStage = value; }
	}

	public bool IS_NEED_PLAYER_OBJ_MOVE{
		get{ return this.isNeedPlayerObjMove; }
		set{ this.isNeedPlayerObjMove = value; }
	}

	public bool IS_REWARD{
		get{ return this.isGetReward; }
	}

	public bool IS_COMPLETE_ACTIVE{
		get{ return this.isCompletePopupActive; }
	}

	public bool IS_FULLTIME_START{
		get{ return isFullTimeClockStart; }
	}

	public bool IS_TIME_OVER{
		get{ return isTimeOver; }
	}

	#endregion get/set

	#region Initialize

	// Use this for initialization
	void Awake () {

		//  isEventOver Set
		clearCount = Utility.loadValue<int> (EEventSaveFilePath.EventClearCount.ToString());

		eventStageDataList = GameDataManager.Instance.GetAllEventStageData ();

		// If every map is cleared, the event ends. Otherwise the over flag is saved as false. The
		// reload below then returns the value just written.
		if (clearCount >= eventStageDataList.Count) {
			EventOver ();
		} else {
			SetNSave<bool> (ref isEventOver, false, EEventSaveFilePath.IsEventOver);
		}
			
		// An over event stops here, before any prefab, stage or clock state is loaded.
		isEventOver = Utility.loadValue<bool> (EEventSaveFilePath.IsEventOver.ToString());

		if (isEventOver == true) {
			return;
		}

		// A missing prefab also ends Awake early and leaves the stage, clock and clear flags at
		// their defaults.
		worldPopupPrefab = Resources.Load("Prefab/Event/EventWorldMap") as GameObject;
		if (worldPopupPrefab == null) {
			return;
		}

		rewardPopupPrefab = Resources.Load ("Prefab/Event/EventStageClearPopup") as GameObject;
		if (rewardPopupPrefab == null) {
			return;
		}

		// curStage stays 1 unless a value was saved.
		if (Utility.isValueStored (EEventSaveFilePath.EventCurrentStage.ToString())) {
			curStage = Utility.loadValue<int> (EEventSaveFilePath.EventCurrentStage.ToString());
		}

		isEventButtonClick = Utility.loadValue<bool> (EEventSaveFilePath.IsEventButtonClick.ToString());

		endTime = Utility.loadValue<DateTime> (EEventSaveFilePath.EventEndTime.ToString());
		isResetFullTime = Utility.loadValue<bool> (EEventSaveFilePath.IsResetFullTimer.ToString());
		isFullTimeClockStart = Utility.loadValue<bool> (EEventSaveFilePath.IsFullTimeClockStart.ToString());

		isAllStageClear = Utility.loadValue<bool>(EEventSaveFilePath.IsEventAllStageClear.ToString());
		isCompletePopupActive = Utility.loadValue<bool>(EEventSaveFilePath.IsCompletePopupActive.ToString());
		isTimeOver = Utility.loadValue<bool> (EEventSaveFilePath.IsTimeOver.ToString ());

		// The clock resumes only for a round that ResetFullTimer started and StageReset has not
		// yet reset.
		if (isFullTimeClockStart == true) {
			SetClock ();
			StartCoroutine ("ClockStart");
		}
	}

	/// <summary>
	/// After a full clear, both the popup's complete area and the event button show the restart
	/// countdown. Otherwise only the popup gets the round countdown.
	/// </summary>
	void Update()
	{
		if (isAllStageClear) {
			if (worldPopup != null) {
				worldPopup.SetClock (strHour, strMinute, strSecond, true);
			}
			if (eventButton != null) {
				eventButton.SetClock (strHour, strMinute, strSecond);
			}
		} else {
			if (worldPopup != null) {
				worldPopup.SetClock (strHour, strMinute, strSecond);
			}
		}
	}

	#endregion Initialize

	#region UI 관련 메소드

	//! @fn		worldPopupInit
	//! @brief	이벤트 월드 팝업 인스턴스 얻어오기
	//! @param	popup(EventWorldMapPopup)
	//! @return	None
	public void worldPopupInit(EventWorldMapPopup popup)
	{
		worldPopup = popup;
	}
		

	//! @fn		eventButtonInit
	//! @brief	이벤트 버튼 인스턴스 저장
	//! @param	button(EventButton)
	//! @return	None
	public void eventButtonInit(EventButton button)
	{
		// If the event is already over, the button is removed as soon as it registers.
		eventButton = button;

		if (isEventOver == true) {
			Destroy (eventButton.gameObject);
		}
	}

	//! @fn		AllStageClear
	//! @brief	모든 스테이지를 클리어하였을 때
	//! @param	None
	//! @return	None
	public void AllStageClear(bool timeOver = false)
	{
		// Counts the map as cleared and marks the round finished. With timeOver true the clock ran
		// out, so no reward is flagged.
		SetNSave<int> (ref clearCount, clearCount+1, EEventSaveFilePath.EventClearCount);
		SetNSave<bool> (ref isAllStageClear, true, EEventSaveFilePath.IsEventAllStageClear);
		SetNSave<bool> (ref isResetFullTime, true, EEventSaveFilePath.IsResetFullTimer);


		if(timeOver == false){

			isGetReward = true;

		}

		string eventPush = Localization.Get ("event_push_notclear");
		LocalNotification.RemovePushNotification ("event_push_notclear");

		// After the last map, the clock stops and the event ends. Otherwise the next map opens 12
		// hours later, with a push notice scheduled for that moment.
		if (clearCount >= eventStageDataList.Count) {
			StopCoroutine ("ClockStart");
			EventOver ();
		} else {
			// This local hides the endTime field; SetClock below refreshes the field from storage.
			DateTime endTime;
			// On time-out the 12 hours count from the saved round end, so a round ending at hour
			// 60 restarts at hour 72. On a real clear they count from now.
			if (timeOver == true) {
				DateTime savedEndTime = Utility.loadValue<DateTime> (EEventSaveFilePath.EventEndTime.ToString ());
				endTime = savedEndTime.AddHours (12);
			} else {
				endTime = DateTime.Now.AddHours (12);
			}

			// SetClock reads this key while isAllStageClear is true.
			Utility.saveValue<DateTime> (EEventSaveFilePath.EventStageRestartTime.ToString (), endTime);

			eventPush = Localization.Get ("event_push_stagereset");
			LocalNotification.AddPushNotification (endTime, "Wicked Snow White", eventPush, "event_push_stagereset");
		}

		// isAllStageClear is already saved true, so SetClock loads the restart time. The running
		// ClockStart keeps counting down the fields that SetClock just replaced.
		SetClock ();

		if (worldPopup != null) {
			worldPopup.closeButtonClicked ();
		}

		if (eventButton != null) {
			eventButton.SetButtonSprite (eEventButtonState.Wait);
		}
	}

	//! @fn		StageClear
	//! @brief	스테이지를 클리어하였음을 알림
	//! @param	None
	//! @return	None
	public void StageClear()
	{
		// curStage is advanced and saved first. For example, clearing stage 5 of a five-stage map
		// makes it 6, which is past the count, so AllStageClear runs.
		SetNSave<int> (ref curStage, curStage+1, EEventSaveFilePath.EventCurrentStage);

		// These flags make the next world-map popup animate the player marker.
		isPrePlayEventStage = true;
		isNeedPlayerObjMove = true;

		// The lookup runs before AllStageClear raises clearCount, so it uses the map just played.
		int stageDataListCount = eventStageDataList [clearCount].MAPDATA_LIST.Count;

		if (curStage > stageDataListCount) {
			AllStageClear ();
		}
	}

	/// <summary>
	/// Starts a new round at stage 1. It clears the saved clock, complete, all-clear and time-out
	/// flags, closes the popup and stops the clock. isFullTimeClockStart ends up false, so the
	/// clock ticks again only after ResetFullTimer and StartClock.
	/// </summary>
	public void StageReset()
	{
		
		SetNSave<int> (ref curStage, 1, EEventSaveFilePath.EventCurrentStage);
		SetNSave<bool> (ref isFullTimeClockStart, false, EEventSaveFilePath.IsFullTimeClockStart);
		SetNSave<bool> (ref isCompletePopupActive, false, EEventSaveFilePath.IsCompletePopupActive);
		SetNSave<bool> (ref isAllStageClear, false, EEventSaveFilePath.IsEventAllStageClear);
		SetNSave<bool> (ref isTimeOver, false, EEventSaveFilePath.IsTimeOver);
		isGetReward = false;

		#region UI Set
		if (worldPopup != null) {
			worldPopup.closeButtonClicked ();
		}

		if (eventButton != null) {
			eventButton.SetButtonSprite (eEventButtonState.Normal);
		}
		#endregion UI Set

		// Also stops ClockStart when that coroutine is the caller, after the restart time passed.
		StopAllCoroutines ();

		SetClock ();
	}

	/// <summary>
	/// Saves the over flag and removes the event button if one is registered.
	/// </summary>
	public void EventOver()
	{
		SetNSave<bool> (ref isEventOver, true, EEventSaveFilePath.IsEventOver );

		if (eventButton != null) {
			Destroy ( eventButton.gameObject );
		}
	}

	//! @fn		OpenWorldPopup
	//! @param	None
	//! @return	None
	public void OpenWorldPopup()
	{
		// Adds the popup under the shared UI panel; the popup registers itself through
		// worldPopupInit in its initPopup.
		NGUITools.AddChild(UIPanelFinder.Panel.gameObject, worldPopupPrefab.gameObject);
		isPrePlayEventStage = false;
	}

	/// <summary>
	/// Invoked by name from the player marker's tween when a reward move finishes. It saves the
	/// complete flag so that a reopened world map starts with the complete panel visible.
	/// </summary>
	public void OpenRewardPopup()
	{
		NGUITools.AddChild(UIPanelFinder.Panel.gameObject, rewardPopupPrefab.gameObject);
		SetNSave<bool> (ref isCompletePopupActive, true, EEventSaveFilePath.IsCompletePopupActive);

		if (worldPopup != null) {
			worldPopup.SetComplete ();
		}
	}

	void OnApplicationQuit(){
		

		// If a reward was earned but the app quits before the popup opens, the complete flag is
		// saved anyway.
		if (isGetReward) {
			SetNSave<bool> (ref isCompletePopupActive, true, EEventSaveFilePath.IsCompletePopupActive);
		}
	}
	#endregion UI

	public void ResetFullTimer()
	{
		//이벤트 시작시,
		//시간을 초기화하기 위한 메서드

		//풀타임
		DateTime start = DateTime.Now;
		// A round lasts 60 hours from now. The not-cleared reminder below fires at hour 48, 12
		// hours before the end.
		DateTime end = start.AddHours (60);

		SetNSave<DateTime> (ref nowTime, start, EEventSaveFilePath.EventStartTime);
		SetNSave<DateTime> (ref endTime, end, EEventSaveFilePath.EventEndTime);

		SetNSave<bool> (ref isFullTimeClockStart, true, EEventSaveFilePath.IsFullTimeClockStart);

		Dictionary<string, object> eventValues = new Dictionary<string, object>();
		eventValues.Add("chapter", clearCount.ToString());

		Facebook.Unity.FB.LogAppEvent("eventstart", 1f, eventValues);

		DateTime reminderDate = start.AddHours (48);
		string eventPush = Localization.Get ("event_push_notclear");
		LocalNotification.AddPushNotification (reminderDate, "Wicked Snow White", eventPush, "event_push_notclear");
	}

	private void SetClock()
	{
		// Counts down to the restart time after a full clear, and to the round end otherwise.
		if (isAllStageClear)
		{
			endTime = Utility.loadValue<DateTime> (EEventSaveFilePath.EventStageRestartTime.ToString());
		}
		else
		{
			endTime = Utility.loadValue<DateTime> (EEventSaveFilePath.EventEndTime.ToString());
		}

		nowTime = DateTime.Now;

		timeDiff = endTime - nowTime;

		// For example, 3725.9 seconds left gives diffSecond 3725, hours 1, minutes (3725-3600)/60
		// = 2 and seconds 125%60 = 5. A past endTime gives zero or negative parts.
		diffSecond = (int)(timeDiff.TotalSeconds);
		hourRemaining = (int)(timeDiff.TotalHours);
		minuteRemaining = (diffSecond - (hourRemaining * 3600)) / 60;
		secondRemaining = (diffSecond - (hourRemaining * 3600)) % 60;
	}

	/// <summary>
	/// Recomputes the clock before starting the loop, so the countdown begins from the saved end
	/// time.
	/// </summary>
	public void StartClock(){
		SetClock ();
		StartCoroutine ("ClockStart");
	}

	/// <summary>
	/// Checks endTime before each one-second wait. After a full clear, passing the restart time
	/// resets the round. During a round, passing the end with curStage at most 5 and outside the
	/// game scene saves the time-out and complete flags and closes the round through
	/// AllStageClear(true). In the game scene the check simply repeats each second until the scene
	/// changes.
	/// </summary>
	IEnumerator ClockStart()
	{
		WaitForSeconds waitForOneSecond = new WaitForSeconds (1f);

		ClockString (out strSecond, secondRemaining);
		ClockString (out strMinute, minuteRemaining);
		ClockString (out strHour, hourRemaining);

		while (true) {
			if (isAllStageClear) {
				if (DateTime.Compare (DateTime.Now, endTime) > 0) {
					//시간이 지났음
					StageReset();
				}
			}
			else
			{
				if (DateTime.Compare (DateTime.Now, endTime) > 0) {
					//시간이 지났음

					if (curStage <= 5) {
						
						bool isGameScene = (SceneManager.GetActiveScene ().name == "game");

						if (isGameScene == false) {

							SetNSave<bool> (ref isTimeOver, true, EEventSaveFilePath.IsTimeOver);
							SetNSave<bool> (ref isCompletePopupActive, true, EEventSaveFilePath.IsCompletePopupActive);

							AllStageClear (true);

						}
					}
				}
			}

			yield return waitForOneSecond;

			// Borrow chain: 1:00:00 ticks to 0:59:59. Minutes and seconds wrap to 59, while hours
			// keep decreasing.
			--secondRemaining;
			if (secondRemaining < 0) {
				secondRemaining = 59;

				--minuteRemaining;

				if (minuteRemaining < 0) {
					minuteRemaining = 59;

					--hourRemaining;
				}
			}

			ClockString (out strSecond, secondRemaining);
			ClockString (out strMinute, minuteRemaining);
			ClockString (out strHour, hourRemaining);
		}
	}

	private void ClockString(out string strTime, int time)
	{
		// Negative values show as "00". Values 0 to 9 get a leading zero, so 7 becomes "07".
		// Larger values print as is, so 60 hours shows "60".
		if (time <= -1) {
			strTime = "00";
		} else {
			if (time <= 9) {
				strTime = "0" + time.ToString ();
			} else {
				strTime = time.ToString ();
			}	
		}
	}

	/// <summary>
	/// Assigns through ref, then persists the value under the enum's name as the key. Fields
	/// changed by plain assignment, such as isGetReward, are not saved.
	/// </summary>
	private void SetNSave<T> (ref T field, T value, EEventSaveFilePath path) {
		field = value;

		Utility.saveValue<T> (path.ToString(), field);
	}
}
