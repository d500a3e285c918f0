/*
 * One cell of the story book grid. InitItem decides from progress whether the stage event is
 * unlocked and sets its image and title. OnClick forwards only unlocked events to the owning
 * popup.
 */
using System;
using UnityEngine;

public class StoryBookItem : MonoBehaviour
{
	public GameObject popup;
	public UIGrid grid;
	public GameObject lockedObject;
	public UI2DSprite mirrorSprite;
	public UILabel labelTitle;

	public StoryBookPopup popupParent;

	private int objectIndex;
	private bool unlock;

	private StageEventData _stageEventData;
	// Start is called before the first frame update
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}

	public void InitItem(StageEventData stageEventData){
		objectIndex = stageEventData.index;
		_stageEventData = stageEventData;
		unlock = false;

		// An item unlocks when the highest reached stage is at least mapID: mapID 5 unlocks at
		// MaxReachedStageNumber 5 (4 >= 4) but not at 4. Other event types stay locked.
		int reachStageIndex = GameDataManager.Instance.MaxReachedStageNumber - 1;
		if(stageEventData.eventType == EStageEventType.EventAnimationStageStart ){
			if( reachStageIndex >= stageEventData.mapID - 1){
				unlock = true;
			}
		} else if( stageEventData.eventType == EStageEventType.EventAnimationStage ){
			if( reachStageIndex >= stageEventData.mapID - 1){
				unlock = true;
			}
		}

		var eventSpriteIndex = stageEventData.imageIndex;
		if( SceneSingleton<SceneTransformManager>.Instance.eventSpriteList.Count > eventSpriteIndex) {
			mirrorSprite.sprite2D = SceneSingleton<SceneTransformManager>.Instance.eventSpriteList[eventSpriteIndex];
		}

		if(unlock){
			lockedObject.SetActive(false);
			// An unlocked title is the localized mirror_story text plus imageIndex + 1, so
			// imageIndex 2 shows as 3. A locked title puts mapID in place of ## in unlock_story
			// and turns gray.
			labelTitle.text = string.Format("{0} {1}", Localization.Get("mirror_story"), stageEventData.imageIndex + 1);
		} else {
			lockedObject.SetActive(true);
			labelTitle.text = Localization.Get("unlock_story").Replace("##", stageEventData.mapID.ToString());
			labelTitle.color = new Color(83/255.0f, 83/255.0f, 83/255.0f);
		}
	}

	public void OnClick(){
		if(!unlock){ return; }
		SoundManager.playMapSceneSound(EMapSceneSound.PopupAppear);

		if(popupParent != null ){
			popupParent.OnClickStoryItem(_stageEventData);
		}
	}
}
