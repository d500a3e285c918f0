/*
 * Pre-stage popup. setMapData fills it with the goal icon, stars earned from the best score, the
 * score bonus badge and the 1-based stage number. Starting checks hearts and, on the canvas build,
 * lets the server confirm. It then saves the stage number for non-event stages, hands the map data
 * to the PopupManager and tells the map scene; too few hearts opens the stamina popup. Repeated
 * failures can bring up a recommended item offer.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

public class GameStartPopup : PopupNormalBig {

	public UILocalizeValue stageLabelLocal;

	public UISprite goalSprite;
	public UILabel goalLabel;
	public UISprite[] starSprite;

	public List<UISprite> changedWhenBossSpriteList;
	public List<UILabel> changedWhenBossLabelList;

	public UILabel labelTagertText;
	public ItemSideUIUsingItem itemComponent;

	public UISprite bossTargetSprite;

	private MapData mData;
	
	public UIButton closeButton;
	private ItemRecommandComponent recommandComponent;
	public ItemRecommandComponent recommandComponentSample;

	public GameObject objectScoreBonus;
	public UISprite spriteScoreBonus;
	
	protected override void initPopup() {
		// Raises the popup 35 units and scales it to 0.9 before the base class initializes it.
		popupObject.transform.localPosition = new Vector3(popupObject.transform.localPosition.x, popupObject.transform.localPosition.y + 35f, popupObject.transform.localPosition.z);
		popupObject.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		
		base.initPopup();
	}
	
	public void setMapData(MapData _m) {
		mData = _m;
		
		itemComponent.setMapData(_m);

		string imageName = string.Empty;

		// Boss stages override this icon below. A success type with no case leaves the name empty,
		// and the goal sprite keeps its previous image.
		switch(_m.firstSuccessType) {
		case EGameSuccessType.GatherMarble:
			imageName = "mode_mirror";
			break;
		case EGameSuccessType.RemoveShadow:
			imageName = "target_shadow";
			break;
		case EGameSuccessType.OverScore:
		case EGameSuccessType.AchieveMission:
		case EGameSuccessType.BreakMirror:
			imageName = "target_score";
			break;
		case EGameSuccessType.ShootDwarf:
			imageName = "target_dwarf";
			break;
		case EGameSuccessType.CollectSomething:
			imageName = "target_collect";
			break;
		case EGameSuccessType.MakeExplosiveBomb:
			imageName = "target_cauldron";
			break;
		}

		if ( _m.bossID >= 0 ) {
			bossTargetSprite.alpha = 1.0f;

			imageName = "target_boss_1";
		} else {
			bossTargetSprite.alpha = 0.0f;
		}

		if ( ! imageName.Equals(string.Empty) ) {
			goalSprite.spriteName = imageName;
			goalSprite.MakePixelPerfect();
		}

		goalLabel.text = Utility.modeString(_m, true, false);
		
		int bestScore = UserDataManager.Instance.maxScore(_m.GetIndex());

		int starCount = _m.starCount(bestScore);
		
		// Walks the stars from last to first. Every star is hidden, and those with index below
		// starCount grow from 1×1 to their size over 0.8 s. With starCount 2, stars 0 and 1
		// animate and star 2 stays hidden.
		for(int j = 0; j < 3; j++){
			int index = 2 - j;
			UISprite sprite = starSprite[index];
			sprite.alpha = 0.0f;
			
			if(starCount > index){
				int width = sprite.width;
				int height = sprite.height;
				sprite.width = 1;
				sprite.height = 1;
				
				sprite.alpha = 1.0f;
				TweenSize tSize = TweenSize.Begin(sprite, 0.8f, width, height);
			}
		}

		// A bonus value other than 120, 150, 200 or 300 keeps the badge sprite's current image.
		if(starCount == 0) {
			objectScoreBonus.SetActive(false);
		} else {
			objectScoreBonus.SetActive(true);
			int scoreBonusValue = GameDataManager.Instance.GetStageScoreBonusValue(starCount);
			if(scoreBonusValue == 120) {
				spriteScoreBonus.spriteName = "ui_scorebonus_0";
			} else if(scoreBonusValue == 150) {
				spriteScoreBonus.spriteName = "ui_scorebonus_1";
			} else if(scoreBonusValue == 200) {
				spriteScoreBonus.spriteName = "ui_scorebonus_2";
			} else if(scoreBonusValue == 300) {
				spriteScoreBonus.spriteName = "ui_scorebonus_3";
			}
		}

		base.Invoke("delaySetStage", 0.06f);

		TrackerStageData _data = SceneSingleton<DataTracker>.Instance.GetStageTrackingData ( _m.GetIndex() );
		// Opens 0.5 s later only when the current fail count is a positive multiple of 5 and the
		// recommended item is a before-game item of the stage; a missing tracking record skips it.
		if ( _data != null && _data.cur_fail_cnt > 0 && (_data.cur_fail_cnt % 5) == 0 && mData.itemBeforeGameList != null && mData.itemBeforeGameList.Contains(mData.recommandItem) ) {
			Invoke("delayShowItemRecommandPopup", 0.5f);
		}
	}

	private void delaySetStage() {
		stageLabelLocal.setStringWithValue(mData.GetIndex() + 1);
	}
	
	private void move2GameScene() {
		MapSceneManager mapSceneManager = FindObjectOfType(typeof(MapSceneManager)) as MapSceneManager;
		
		// The PopupManager on the message receiver gets the chosen map data before the map scene
		// is notified; without one, only a warning is logged.
		PopupManager popupManager = messageReceiver == null ? null : messageReceiver.GetComponent<PopupManager>();
		if(popupManager != null) {
			popupManager.selectedMapData = mData;
		} else {
			CGLog.Warning("CANNOT FIND PopupManager");
		}
		
		if(mapSceneManager != null) {
			mapSceneManager.gameStarted();
		}
		
		moveOut(true);
	}
	
	private void showStaminaPopup() {
		MapSceneManager mapSceneManager = FindObjectOfType(typeof(MapSceneManager)) as MapSceneManager;
	
		if(mapSceneManager != null) {
			mapSceneManager.setEnergyPopupVisible(true);
		}
		else
		{
			StaminaPopup staminaPopup = StaminaPopup.MakeStaminaPopup();
			// If no stamina popup can be made, the method returns before logging.
			if(staminaPopup == null)
				return;
		}
		
		string stageName = "Stage_" + (mData.GetIndex() + 1).ToString();
		
		EventLogManager.sharedManager.saveEvent ( EEventType.NotEnoughStamina, stageName, 1 ) ;

		Dictionary<string, object> fbParams = new Dictionary<string, object>();
		fbParams.Add("place", "start");
		FB.LogAppEvent("heart_lack", 1.0f, fbParams);
	}
	
	private void startGame() {
		// The remaining heart balance must not go negative: 1 heart for a 1-heart stage passes, 0
		// does not. Unlimited life skips the check.
		if(UserDataManager.Instance.currentHeart - mData.getHeart() >= 0 || UserDataManager.Instance.useUnlimitedLife) {

			// The index comes from GameManager's current map data, not from mData.
			MapData _mapData = GameManager.Instance.getCurrentMapData();
			int mapDataIndex = _mapData.GetIndex ();

			if(Utility.IS_CANVAS_VERSION) {
				LoadingPanel.Show();
				LoadingPanel.Status(Localization.Get("loading"));
				int useCount = GameManager.Instance.getMapUseHeartCount();

				// On success the 1-based stage number is saved for non-event stages and the game
				// starts. An InvalidSessionToken reply marks the popup for destruction and shows
				// an error; other failures only hide the loading panel.
				SceneSingleton<NetworkHandlerEx>.Instance.beforeGame(useCount, mapDataIndex, (NetworkResult result) => {
					LoadingPanel.Hide();
					
					bool onBeforeGame = NetworkHandlerCallback.onBeforePlay(result);
					if(onBeforeGame) {
						if(_mapData.getStageType() != EStageType.EventStage)
							GameDataManager.Instance.SaveStageNumber ( mapDataIndex + 1, false ) ;
						move2GameScene();
					} else if (result.code != null && result.code.Equals("InvalidSessionToken")) {
						willBeDestroyed = true;
						LoadingPanel.ErrorPopup("Duplicate login", "You have an active login with the same facebook account from another browser, browser tab or computer./Refresh browser.");
					}
				});
			} else {
				if(_mapData.getStageType() != EStageType.EventStage)
					GameDataManager.Instance.SaveStageNumber ( mapDataIndex + 1, false ) ;
				move2GameScene();
			}
		} else {
			showStaminaPopup();
		}
	}
	
	private void cancelButtonClicked() {
		MapSceneManager mapSceneManager = FindObjectOfType(typeof(MapSceneManager)) as MapSceneManager;
		if(mapSceneManager != null) {
			mapSceneManager.startButtonMoveOut(false);
		}
		else
		{
			moveOut(true);
		}
	}

	private void delayShowItemRecommandPopup() {
		showRecommandItemPopup();
	}

	private void showRecommandItemPopup() {
		// Created at most once, as a child of the popup; a prefab lacking ItemRecommandComponent
		// is destroyed and logged.
		if(recommandComponent == null && recommandComponentSample != null) {
			GameObject go = NGUITools.AddChild(popupObject, recommandComponentSample.gameObject);
			recommandComponent = go.GetComponent<ItemRecommandComponent> ();
			if(recommandComponent == null) {
				Debug.LogError("WRONG PREFAB " + go);
				Destroy( go );
				return;
			}
			recommandComponent.messageReceiver = gameObject;
			recommandComponent.visible = true;
			
			ItemMetaData data = GameDataManager.Instance.getItemData(mData.recommandItem);
			recommandComponent.setItemData(data);
		}
	}

	private void RecommandComponentOkButtonClicked() {
		// A pooled notification carries the recommended item type and is posted after 0.1 s.
		Notification notification = Pool<Notification>.Instantiate();
		notification.message = Message.RecommandItemSelected;
		notification.userInfo.Add("item_type", mData.recommandItem);

		SceneSingleton<NotificationCenter>.Instance.PostNotification(notification, 0.1f);
	}
}
