/*
 * Event world-map popup. On init it registers with the manager, builds the stage buttons for the
 * current map from its background prefab, shows the map reward, and places or animates the player
 * marker. The manager calls SetClock every frame and calls SetComplete or closeButtonClicked when
 * a round ends or resets. OnDestroy switches event mode back off.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventWorldMapPopup : PopupNormalBig {


	[SerializeField]
	private UILabel completeUntilTimeLabel;

	[SerializeField]
	private UILabel untilTimeLabel;

	public UILabel titleTextLabel;
	public UILabel untilEndTextLabel;
	public UILabel completeLabel;
	public UILabel untilNextTextLabel;

	private GameObject complete;

	private EventPlayerPosObj playerObj;
	private EventRewardObject rewardObj;

	//스테이지
	private List<MapSelectButton> mapSelectButtonList = new List<MapSelectButton>();


	protected override void initPopup(){
		base.initPopup ();

		Singleton<EventStageManager>.Instance.IS_EVENT_MODE = true;
		Singleton<EventStageManager>.Instance.worldPopupInit (this);

		complete = popupObject.transform.Find ("Complete").gameObject;
		playerObj = popupObject.transform.Find ("EventPosObj").GetComponent<EventPlayerPosObj> ();
		rewardObj = popupObject.transform.Find ("EventReward").GetComponent<EventRewardObject> ();

		// Panel visibility follows the saved flag, so a finished round reopens already showing it.
		if(Singleton<EventStageManager>.Instance.IS_COMPLETE_ACTIVE == false)
		{
			complete.SetActive (false);
		}
		else {
			complete.SetActive (true);
		}

		SetStageButton (Singleton<EventStageManager>.Instance.CLEAR_COUNT);

		//Label Set
		string strText = Localization.Get("event_title");
		titleTextLabel.text = strText;

		strText = Localization.Get ("event_over_tiem");
		untilEndTextLabel.text = strText;

		// A time-out reuses the complete panel with the closed text.
		if (Singleton<EventStageManager>.Instance.IS_TIME_OVER == true) {
			strText = Localization.Get ("event_closed");
			completeLabel.text = strText;
		} else {
			strText = Localization.Get ("event_complete");
			completeLabel.text = strText;
		}


		strText = Localization.Get ("event_until_next_open");
		untilNextTextLabel.text = strText;
		//Label Set
	}

	public void SetClock(string hour, string minute, string second, bool isComplete = false)
	{
		if (isComplete) {
			completeUntilTimeLabel.text = hour + " : " + minute + " : " + second;
			untilTimeLabel.text = string.Empty;
		} else {
			untilTimeLabel.text = hour + " : " + minute + " : " + second;
		}

	}

	public void SetComplete()
	{
		complete.SetActive (true);
	}


	public void closeButtonClicked()
	{
		moveOut (true);
	}

	void OnDestroy(){

		StopAllCoroutines ();

		if (Singleton<EventStageManager>.Instance != null) {
			Singleton<EventStageManager>.Instance.IS_EVENT_MODE = false;
		}
	}

	public void SetStageButton(int Index)
	{
		EventStageData eStageData = GameDataManager.Instance.GetEventStageData (Index);
		List<int> MAP_DATA_LIST =  eStageData.MAPDATA_LIST;
		List<MapData> mapDataList = new List<MapData> ();
		int bgLevel = eStageData.BG;

		//맵 전체
		GameObject StageButtonPrefab = Resources.Load ("Prefab/Event/StagePos/StageButtons_" + bgLevel) as GameObject;
		// The prefab is chosen by the map's BG number. Child i becomes stage i+1, so it needs at
		// least as many children as the map has stages.
		GameObject stageButtons = Instantiate (StageButtonPrefab, popupObject.transform);

		int rewardIndex;
		// After a full clear, CLEAR_COUNT has already moved to the next map, so the index is taken
		// one below that map's REWARD value.
		if (Singleton<EventStageManager>.Instance.IS_ALL_STAGE_CLEAR) 
		{
			rewardIndex = eStageData.REWARD - 1;
		} 
		else 
		{
			rewardIndex = eStageData.REWARD;
		}

		Singleton<EventStageManager>.Instance.REWARD_INDEX = rewardIndex;
		DailyBonusData dbData = GameDataManager.Instance.GetEventRewardData (rewardIndex);
		rewardObj.setDailyBonusData (dbData, this.gameObject);

		//각 스테이지
		for (int i = 0; i < MAP_DATA_LIST.Count; ++i) {

			mapDataList.Add( GameDataManager.Instance.GetEventMapData(MAP_DATA_LIST[i]) );

			GameObject stage = stageButtons.transform.GetChild (i).gameObject;
			MapSelectButton stageButton = stage.GetComponent<MapSelectButton> (); 

			// Stage numbers are 1-based and marked as event stages before the button takes the
			// data.
			mapDataList [i].EVENT_STAGE_NUM = i+1;
			mapDataList [i].setStageType (EStageType.EventStage);
			stageButton.setDatas (mapDataList [i]);
			stageButton.nLabel.text = mapDataList [i].EVENT_STAGE_NUM.ToString ();

			mapSelectButtonList.Add (stageButton);
		}

		// A pending move animates from the previous stage. Otherwise the marker is placed
		// directly: at the reward spot (0, 108.3) after a full clear, or on the current stage's
		// button.
		if (Singleton<EventStageManager>.Instance.IS_NEED_PLAYER_OBJ_MOVE == true) {
			PlayerObjMove ();
		} else {
			if (Singleton<EventStageManager>.Instance.IS_ALL_STAGE_CLEAR == true) {
				//All_Clear
				playerObj.Init( new Vector2(0f, 108.3f) );
			} else {
				playerObj.Init( mapSelectButtonList[Singleton<EventStageManager>.Instance.CUR_STAGE - 1].transform.localPosition );
			}
		}
	}

	void PlayerObjMove()
	{
		// Cleared first so the move plays only once after each StageClear.
		Singleton<EventStageManager>.Instance.IS_NEED_PLAYER_OBJ_MOVE = false;
	
		int stage = Singleton<EventStageManager> .Instance.CUR_STAGE;

		// Stage 1 has no earlier button to start from, so nothing moves and the marker is not
		// positioned here.
		if (stage == 1) {
			return;
		}

		// curStage was already advanced, so stage - 2 is the button just cleared. With a reward
		// pending, the marker goes to the reward spot and the tween's finish opens the reward
		// popup. Otherwise it goes to the next stage's button.
		Vector2 start = mapSelectButtonList [stage - 2].transform.localPosition;

		if (Singleton<EventStageManager>.Instance.IS_REWARD) {
			playerObj.MovePosition (start, new Vector2 (00, 108.3f), true);
		} else {
			Vector2 end = mapSelectButtonList [stage - 1].transform.localPosition;
			playerObj.MovePosition (start, end);
		}

	}
}
