/*
 * A story book popup that fills a grid with one StoryBookItem per animation stage event and plays
 * a chosen story in its MirrorStoryPanel. Items are built 0.1 s after initPopup. Clicks come back
 * through OnClickStoryItem, which also logs an app event through the Facebook SDK.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Facebook.Unity;

public class StoryBookPopup : PopupDrawMove
{
	public UIGrid grid;
	public GameObject storyBookItemSample;
	public MirrorStoryPanel mirrorStoryPanel;
	protected override void initPopup()
	{
		base.initPopup();
		Invoke("initItem", 0.1f);
	}
	
	void OnDestroy()
	{
		if( SceneSingleton<NotificationCenter>.Instance != null ) {
		}
	}

	public void okButtonClicked() {
		moveOut(true);
	}

	public void closeButtonClicked() {
		moveOut(true);
	}

	private void initItem(){
		if(grid == null ){ 
			CGLog.Warning("grid object is not assign."); 
			return;
		}

		var allStageEventData = GameDataManager.Instance.getAllStageEventData();

		foreach(var stageEventData in allStageEventData){
			if( stageEventData.eventType == EStageEventType.EventAnimationStageStart
			    || stageEventData.eventType == EStageEventType.EventAnimationStage
			){
				// Each item is parented to the grid and reset to unit scale; grid.Reposition after
				// the loop lays them out.
				var storyItem = UnityEngine.Object.Instantiate<GameObject>(storyBookItemSample, new Vector3(0.0f,0.0f,1.0f), Quaternion.identity);

				storyItem.transform.parent = grid.transform;
				storyItem.transform.position = new Vector3(0.0f,0.0f, 0.0f);
				storyItem.transform.localScale = new Vector3(1.0f,1.0f, 1.0f);
				var item = storyItem.GetComponent<StoryBookItem>();
				
				item.InitItem(stageEventData);
				item.popupParent = this;
			}
		}
		grid.Reposition();
		FB.LogAppEvent("storybook_popupopen", 1.0f);
	}

	public void CloseButtonClicked() {

		moveOut(true);
	}

	public void OnClickStoryItem(StageEventData stageEventData){
		// The panel is activated first, since it deactivates itself when its story fades out.
		if(!mirrorStoryPanel.gameObject.activeSelf){
			mirrorStoryPanel.gameObject.SetActive(true);
		}
		mirrorStoryPanel.ShowMirrorStory(stageEventData);


		Dictionary<string, object> eventParameters = new Dictionary<string, object>();

		// The story number is reported one-based, matching the title shown on the item.
		eventParameters.Add("story", stageEventData.imageIndex + 1);
		// Log the App Event

		FB.LogAppEvent("storybook_storyshow", 1.0f, eventParameters);
	}
}
