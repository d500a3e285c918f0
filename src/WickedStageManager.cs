/*
 * Keeps one wicked-stage button pointing at the lowest-indexed unlocked stage above the highest
 * cleared index, and labels it with how many such stages there are. Start registers popup
 * observers, which OnDestroy removes; a popup opening hides the button, and a popup closing
 * recomputes it. A selection readies the game through GameManager, opens a start popup and calls
 * plate.gameReady. Unselecting or moving out dismisses the popup and calls plate.gameResume, and
 * moving out at scene end starts the game scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class WickedStageManager : MonoBehaviour {

	public WickedStageSelectButton mapButton;
	private MapData mData;
	private MapData currentMapData;
	private MapPlateDraggable plate;
	public WickedStageGameStartPopup popupSample;
	private WickedStageGameStartPopup startPopup;
	public UIPanel itemUIPanel;
	private int mIndex = -1;
	// Use this for initialization
	void Start () {
			SceneSingleton<NotificationCenter>.Instance.AddObserver(OnWickedStageEventPopupCreated, Message.PopupWindowCreated, null);
			SceneSingleton<NotificationCenter>.Instance.AddObserver(OnWickedStageEventPopupClosed, Message.PopupWindowClosed, null);

			mIndex = -1;

			plate = FindObjectOfType(typeof(MapPlateDraggable)) as MapPlateDraggable;

			checkWickedStage();
	}
	private void checkWickedStage()
	{
		int _count = 0;
		mIndex = -1;
		List<MapData> _wickedMapList = GameDataManager.Instance.getAllWickedStageMapData();
		foreach(MapData m in _wickedMapList)
		{
			// Counts unlocked stages with an index above the highest cleared one and keeps the
			// smallest such index; for example, with max cleared 3 and unlocked stages 6, 4, 5,
			// the loop gives mIndex 4 and _count 3.
			if(m.isUnlocked == true && m.GetIndex() >  GameDataManager.Instance.MaxClearedWickedStageIndexKey )
			{
				_count++;
				if(mIndex == -1)
				{
					mIndex = m.GetIndex();
				}
				else
				{
					if(m.GetIndex() < mIndex)
						mIndex = m.GetIndex();
				}
			}
		}

		// With no match, mData is set to null, so makeStageButton hides the button and its label
		// reads 0.
		if(mIndex != -1)
		{
			mData = GameDataManager.Instance.getWickedStageMapData(mIndex);
			makeStageButton(mData, mIndex, _count);
		}
		else
		{
			mData = null;
			makeStageButton(mData, mIndex, _count);
		}
	}


	// Update is called once per frame
	void Update () {
	
	}

	void OnDestroy()
	{
		if (SceneSingleton<NotificationCenter>.Instance != null)
		{
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnWickedStageEventPopupCreated);
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnWickedStageEventPopupClosed);
		}
	}


	protected void OnWickedStageEventPopupCreated(Notification notification)
	{
		mapButton.gameObject.SetActive(false);
	}
	
	protected void OnWickedStageEventPopupClosed(Notification notification)
	{
		// Rerunning the search shows the button hidden by OnWickedStageEventPopupCreated again, if
		// an eligible stage still exists.
		checkWickedStage();

	}

	private void makeStageButton(MapData _m , int _index , int _unclearUnlockStageCount) {
		if(_m != null) {
			mapButton.gameObject.SetActive(true);
			mapButton.name = "WICKED STAGE INDEX:"+_m.GetIndex().ToString()+"/"+_m.GetChapterNumber().ToString()+"-"+_m.GetLevel().ToString() ;
			mapButton.setDatas(_m ,_unclearUnlockStageCount);
			SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.EventButtonActiveChanged);
		} else {
			mapButton.name = "WICKED STAGE INDEX not exist" ;
			mapButton.setDatas(null,0 );
			mapButton.gameObject.SetActive(false);
			SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.EventButtonActiveChanged);

		}

	}

	public void mapSceneSelected (MapData _m) {
		currentMapData = _m;
		makeStartPopup();
		plate.gameReady();
	}

	private void makeStartPopup() {
		EGameEntranceType _type = EGameEntranceType.LatestStageOnMap;
		// Indices at or below the max cleared index enter as retries; with max cleared 3, stage 3
		// is RetryAlreadyCleared and stage 4 stays LatestStageOnMap.
		if(currentMapData.GetIndex() <= GameDataManager.Instance.MaxClearedWickedStageIndexKey) 
		{
			_type = EGameEntranceType.RetryAlreadyCleared;
		}
		GameManager.Instance.readyGame(currentMapData.GetChapterNumber(),currentMapData.GetLevel(), _type , true);

		// A popup is built only while none exists; startButtonMoveOut clears the reference, so the
		// next selection builds a fresh one.
		if(startPopup == null) {
			GameObject _popupObj = NGUITools.AddChild(itemUIPanel.gameObject, popupSample.gameObject);
			startPopup = _popupObj.GetComponent<WickedStageGameStartPopup>();
			if(startPopup != null) {
				startPopup.setMapData(currentMapData);
			}
		}
	}

	public void mapSceneUnselected () {
		currentMapData = null;
		startButtonMoveOut(false);
	}


	/// <summary>
	/// Passing true also starts the game and loads the game scene after the plate resumes.
	/// </summary>
	public void startButtonMoveOut (bool _isSceneEnd) {
		if (startPopup != null) {
			startPopup.moveOut(true);
			startPopup = null;

		}
		plate.gameResume();

		if(_isSceneEnd) {
			moveScene();
		}

	}

	public void gameStarted() {
		plate.gameReady();
	}

	private void moveScene() {
		GameManager.Instance.startGame();
		SceneTransformManager.moveScene("game");
	}


	private void startBGOutEnded () {
		plate.gameResume();
	}
}
