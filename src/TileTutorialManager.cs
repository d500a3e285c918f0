/*
 * Runs a stage's tutorial as a chain of layer objects, one for each TutorialData entry of the
 * current map index. Awake decides whether a tutorial exists and switches on two shade sprites at
 * zero alpha. tutorialStart builds the first layer, and tutorialNext advances, destroying the
 * previous layer each time. Each layer is cloned from layerSampleList by data type and receives
 * the shades, its data and this manager. Game code reports bomb shots, matches and finished moves
 * to the current bomb layer, and reads its held and target tiles.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileTutorialManager : MonoBehaviour {

	public UISprite gameShade;
	public UISprite uiShade;
	
	private UIPanel uiPanel;

// 튜토리얼 Status
	private ETutorialStatus mTutorialStatus;
	/// <summary>
	/// Goes from Ready or NotExist (set in Awake) to Processing when a layer is shown, toggles with
	/// Paused through changeTimeStatus, and ends as Completed.
	/// </summary>
	public ETutorialStatus tutorialStatus {
		get {
			return mTutorialStatus;
		}
	}

// 튜토리얼 레이어 샘플리스트
	public List<TutorialLayer> layerSampleList;

// 튜토리얼 데이타
	private List<TutorialData> tutorialDataList;
	/// <summary>
	/// Set to -1 by tutorialEnd, which makes every later tutorialNext or tutorialProceed return
	/// false.
	/// </summary>
	private int currentTutorialIndex = 0;

// 현재 튜토리얼 레이어
	private TutorialLayer currentTutorialLayer;
	

// 튜토리얼 초기화
	void Awake(){
		uiPanel = UIPanelFinder.Panel;

		EStageType tempStageType = GameManager.mapData.getStageType();
		if (tempStageType == EStageType.WickedStage) {
			// 악당 스테이지는 passTutorial
			mTutorialStatus = ETutorialStatus.NotExist;
		} else {
			int index = GameManager.mapData.GetIndex();
			
			// index로 튜토리얼 데이타를 가져온다
			tutorialDataList = GameDataManager.Instance.getTutorialDataList(index);
			// 데이타가 있으면 튜토리얼 사용 준비
			if (tutorialDataList != null && tutorialDataList.Count > 0){
				// The shades start active but transparent; layers get them through setShade.
				gameShade.gameObject.SetActive(true);
				gameShade.alpha = 0.0f;
				uiShade.gameObject.SetActive(true);
				uiShade.alpha = 0.0f;

				mTutorialStatus = ETutorialStatus.Ready;
			}
			else 
			// 없으면 튜토리얼 패스
			{
				mTutorialStatus = ETutorialStatus.NotExist;
			}			
		}
	}
	
// 튜토리얼 시작
	public bool tutorialStart(){
		// Only a Ready status starts; once Processing or Completed, this returns false and nothing
		// restarts.
		if (mTutorialStatus != ETutorialStatus.Ready){
			return false;
		}
		currentTutorialIndex = 0;
		return tutorialProceed();
	}

// 다음 튜토리얼 단계 진행
	bool tutorialProceed(){
		// 기존 레이어가 존재하면 삭제
		if (currentTutorialLayer != null){
			// The old layer is destroyed before any check, so even a call that ends or fails
			// leaves no stale layer.
			Destroy (currentTutorialLayer.gameObject);
		}
	
		if ( tutorialDataList == null || tutorialDataList.Count <= 0){
			return false;
		}

		if (currentTutorialIndex < 0){
			return false;
		}

		// 튜토리얼 종료
		if (currentTutorialIndex >= tutorialDataList.Count){
			// With 3 entries, index 3 lands here: time scale is restored and both shades are
			// hidden.
			tutorialEnd();
			return false;
		}
	
		TutorialData tempData = tutorialDataList[currentTutorialIndex];
		TutorialLayer tempLayer = makeTutorialLayer (tempData);
		if (tempLayer == null){
			// On failure the option UI comes back but the status is left as it was, so the
			// tutorial stays on this step.
			SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.ShowOptionUI);
			return false;
		}
		SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.HideOptionUI);
			
		currentTutorialLayer = tempLayer;
		mTutorialStatus = ETutorialStatus.Processing;

		return true;
	}


// 특정 기능을 위해 일시정지(외부에서 호출)
	public void changeTimeStatus(bool _pause){
		// Time.timeScale 0 freezes scaled time; resuming always sets Processing and scale 1.
		if (_pause){
			mTutorialStatus = ETutorialStatus.Paused;
			Time.timeScale = 0;
		}
		else{
			mTutorialStatus = ETutorialStatus.Processing;
			Time.timeScale = 1.0f;
		}
	}

// 튜토리얼 종료
	void tutorialEnd(){
		SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.ShowOptionUI);
		mTutorialStatus = ETutorialStatus.Completed;
		Time.timeScale = 1.0f;
		gameShade.gameObject.SetActive(false);
		uiShade.gameObject.SetActive(false);

		currentTutorialIndex = -1;
	}
	

// 튜토리얼 레이어 생성 (Type에 따라 생성)
	TutorialLayer makeTutorialLayer(TutorialData _data){
		if (_data == null){
			return null;
		}

		// The enum value is the index into layerSampleList, so the list must follow
		// ETutorialDataType order; a value at or past its count gives no layer.
		int tutorialType = (int)_data.dataType;
		if (tutorialType >= layerSampleList.Count){
			return null;
		}
	
		GameObject sample = layerSampleList[tutorialType].gameObject;
		GameObject parent = !_data.isUsingUIPanel ? this.gameObject : uiPanel.gameObject;
		GameObject tempObject = NGUITools.AddChild(parent, sample);
		if (tempObject == null){
			return null;
		}
		
		TutorialLayer layer = tempObject.GetComponent<TutorialLayer>();
		if (layer == null){
			return null;
		}

		// 홀드 & 드래그 튜토리얼은 대화 없음.
		if (_data.dataType == ETutorialDataType.Guide && layer.GetType() == typeof(TutorialGuideLayer)){
		}
		// 폭탄(자동발동, 제조)
		else if (_data.dataType == ETutorialDataType.BombShoot || _data.dataType == ETutorialDataType.BombMake){
			// A dialogue other than "-" gets its own Dialogue2 layer, built recursively with input
			// blocking off and attached to the bomb layer; bombShooted and blockMatched later
			// remove it.
			if (layer.GetType() == typeof(TutorialBombShootLayer) && _data.dialogue != null && !_data.dialogue.Equals("-")){
				TutorialData dialogueData = new TutorialData(_data, ETutorialDataType.Dialogue2);
				TutorialLayer dialogueLayer = makeTutorialLayer(dialogueData);
				if (dialogueLayer != null && dialogueLayer.GetType() == typeof(TutorialDialogueLayer)){
					TutorialBombShootLayer bombShootLayer = layer as TutorialBombShootLayer;
					TutorialDialogueLayer dialogue = dialogueLayer as TutorialDialogueLayer;
					dialogue.SetBlockInput(false);
					bombShootLayer.dialogueLayer = dialogue;
				}
			}
		}
		
		// 대화 레이어는 튜토리얼(Guide) 레이어 생성 후 일정 시간 딜레이 시킨 후 생성
		if(layer.GetType() == typeof(TutorialDialogueLayer)){
			// The dialogue stays inactive until showDialogueLate receives it after the 0.08 delay,
			// reactivates it and sets its text.
			tempObject.SetActive(false);
			this.Invoke("showDialogueLate", layer, 0.08f);
		}
		
		// shade 설정
		layer.setShade(gameShade, uiShade);

		layer.setTutorialData(_data);
		layer.manager = this;
		return layer;
	}

	void showDialogueLate(TutorialDialogueLayer _dialogue){
		if (_dialogue != null) {
			if(! _dialogue.gameObject.activeSelf){
				_dialogue.gameObject.SetActive(true);
			}

			if(_dialogue.GetType() == typeof(TutorialDialogueLayer)){
				_dialogue.setTextLate();
			}
		}
	}

// 다음 튜토리얼 (외부 호출)
	public bool tutorialNext(){
		// A negative index marks the end, so it is not stepped back to 0.
		if (currentTutorialIndex >= 0){
			currentTutorialIndex++;
		}
		return tutorialProceed();
	}
	
	/// <summary>
	/// Clears the animation flag and dialogue of a BombShoot step without advancing; blockMatched
	/// does the same for BombMake steps.
	/// </summary>
	public void bombShooted(){

		if (currentTutorialLayer != null){
			if (currentTutorialLayer.GetType() == typeof(TutorialBombShootLayer)){
				if (currentTutorialLayer.dataType == ETutorialDataType.BombShoot){
					TutorialBombShootLayer bombShootLayer = currentTutorialLayer as TutorialBombShootLayer;
					bombShootLayer.isPlayingAnimation = false;
					bombShootLayer.DestoryDialogueLayer();
				}
			}
		}

	}

	public void blockMatched(){

		if (currentTutorialLayer != null){
			if (currentTutorialLayer.GetType() == typeof(TutorialBombShootLayer)){
				if (currentTutorialLayer.dataType == ETutorialDataType.BombMake){
					TutorialBombShootLayer bombShootLayer = currentTutorialLayer as TutorialBombShootLayer;
					bombShootLayer.isPlayingAnimation = false;
					bombShootLayer.DestoryDialogueLayer();
				}
			}
		}
	}

	public void blockMoveEnded(){

		if (currentTutorialLayer != null){
			if (currentTutorialLayer.GetType() == typeof(TutorialBombShootLayer)){
				tutorialNext();
			}
		}

	}


	/// <summary>
	/// GetType() compares exactly, so a subclass of TutorialBombShootLayer yields null here and in
	/// targetTile.
	/// </summary>
	public Tile holdedTile {
		get {			
			if (currentTutorialLayer == null) return null;
			if (currentTutorialLayer.GetType() != typeof(TutorialBombShootLayer)) return null;

			TutorialBombShootLayer layer = currentTutorialLayer as TutorialBombShootLayer;
			return layer.holdedTile;
		}
	}

	public Tile targetTile {
		get {
			if (currentTutorialLayer == null) return null;			
			if (currentTutorialLayer.GetType() != typeof(TutorialBombShootLayer)) return null;

			TutorialBombShootLayer layer = currentTutorialLayer as TutorialBombShootLayer;
			return layer.targetTile;
		}		
	}

}
