/*
 * A popup shown when play leaves a stage: it shows the stage's goal icon and goal text, and offers
 * retry or exit. In the canvas build, both buttons first send the play result to the server behind
 * a loading panel. Only a successful reply goes on to retryGame or exitGame. An achievement status
 * update is sent at the same time, without waiting for the result. Retry sets up the game again
 * and opens the matching start popup. Exit records the failure and loads the map scene.
 */
using UnityEngine;

public class OutGamePopup : PopupSideAppear {
	public UISprite modeSprite;
	public UILabel goalLabel;
	
	public GameStartPopup gStartPopupSample;
	public WickedStageGameStartPopup gWickedStageStartPopupSample;
	public StageRankPopup stageRankPopupSample;
	
	protected override void initPopup() { 
		base.initPopup();
		
		string stageRankPopupPath = "Prefab/Common/StageRankPopup";
		GameObject stageRankPopupGameObject = Resources.Load( stageRankPopupPath ) as GameObject;
		// Keeps a component on the loaded prefab so retryGame can clone the stage rank popup
		// later.
		stageRankPopupSample = stageRankPopupGameObject.GetComponent<StageRankPopup>();
		
		EGameSuccessType firstSuccessType = GameManager.mapData.firstSuccessType;
		string modeString = "target_";
		// Turns the stage's first success type into an icon sprite name. OverScore and
		// AchieveMission share the score icon.
		switch( firstSuccessType ) {
		case EGameSuccessType.OverScore:
		case EGameSuccessType.AchieveMission:	modeString += "score";		break;
		case EGameSuccessType.ShootDwarf:		modeString += "dwarf";		break;
		case EGameSuccessType.RemoveShadow:		modeString += "shadow";		break;
		case EGameSuccessType.CollectSomething:	modeString += "collect";	break;
		case EGameSuccessType.MakeExplosiveBomb:	modeString += "cauldron";	break;
		}
		// A boss stage, one with bossID 0 or higher, always uses the boss icon whatever its
		// success type.
		if( GameManager.mapData.bossID >= 0 )	modeString = "target_boss_1";
		
		string goalString = Utility.modeString(GameManager.mapData, true, true);
		goalLabel.text = goalString;
		
		if(!modeString.Equals(string.Empty))
			modeSprite.spriteName = modeString;
		modeSprite.MakePixelPerfect();

		Debug.Log ("phase count : " + GameManager.Instance.phaseCount + " phaseScore : " + GameManager.Instance.phaseScore);
	}

	public void popupRetryClicked() {
		if( Utility.IS_CANVAS_VERSION ) {
			Debug.Log("AfterPlay");
			Debug.Log(GameManager.Instance.phaseCount);
			
			LoadingPanel.Show();
			LoadingPanel.Status(Localization.Get("loading"));
			
			bool isWickedStage = ( GameManager.mapData.getStageType() == EStageType.WickedStage );
			int useHeart = GameManager.Instance.getMapUseHeartCount();
			// Counts as cleared at any result of one star or better, by comparing the cleared
			// status with Success1Star cast into the same enum.
			bool cleared = ( GameManager.Instance.clearedStatus >= (EGameClearedStatus)EGamePlayResult.Success1Star );

			SceneSingleton<NetworkHandlerEx>.Instance.afterGame(
				cleared
				, GameManager.Instance.isGamePlayed
				, GameManager.Instance.getCurrentMapData().GetChapterNumber()
				, GameManager.Instance.getCurrentMapData().GetIndex()
				, GameManager.Instance.getScore()
				, GameManager.Instance.rewardMoney
				, isWickedStage
				, useHeart
				, (NetworkResult t) => {
					LoadingPanel.Hide();

					// A failed reply only logs a message. The loading panel is already hidden and
					// the popup stays open, so the player can press again.
					bool success = NetworkHandlerCallback.onAfterPlay( t );
					if( success )
					{ 
						Debug.Log("After Play Success");
						retryGame();
					}
					else
					{
						Debug.Log("After Play Fail!");
					}
				}
			);
			
			// achievement update
			string standardStatus = AchievementExManager.sharedManager.GetStatusJson();
			if( standardStatus != null )
			{
				SceneSingleton<NetworkHandlerEx>.Instance.updateAchievement(
					standardStatus
					, (NetworkResult t) => {
						bool success = NetworkHandlerCallback.onUpdateAchievement(t);
						if( success ) {
							Debug.Log( "updateAchievement" );
						}
					});
			}
		} else {
			retryGame();
		}
	}
	
	/// <summary>
	/// Follows the same server flow as popupRetryClicked, but leaves to the map scene on success.
	/// </summary>
	public void popupOKClicked() {
		if( Utility.IS_CANVAS_VERSION ) {
			Debug.Log("AfterPlay");
			Debug.Log(GameManager.Instance.phaseCount);
			
			LoadingPanel.Show();
			LoadingPanel.Status(Localization.Get("loading"));

			bool isWickedStage = ( GameManager.mapData.getStageType() == EStageType.WickedStage );
			int useHeart = GameManager.Instance.getMapUseHeartCount();
			bool cleared = ( GameManager.Instance.clearedStatus >= (EGameClearedStatus)EGamePlayResult.Success1Star );

			SceneSingleton<NetworkHandlerEx>.Instance.afterGame(
				cleared
				, GameManager.Instance.isGamePlayed
				, GameManager.Instance.getCurrentMapData().GetChapterNumber()
				, GameManager.Instance.getCurrentMapData().GetIndex()
				, GameManager.Instance.getScore()
				, GameManager.Instance.rewardMoney
				, isWickedStage
				, useHeart
				, (NetworkResult t) => {
					LoadingPanel.Hide();

					bool success = NetworkHandlerCallback.onAfterPlay( t );
					if( success )
					{ 
						Debug.Log("After Play Success");
						exitGame();
					}
					else
					{
						Debug.Log("After Play Fail!");
					}
				}
			);
			
			// achievement update
			string standardStatus = AchievementExManager.sharedManager.GetStatusJson();
			if( standardStatus != null )
			{
				SceneSingleton<NetworkHandlerEx>.Instance.updateAchievement(
					standardStatus
					, (NetworkResult t) => {
						bool success = NetworkHandlerCallback.onUpdateAchievement(t);
						if( success ) {
							Debug.Log( "updateAchievement" );
						}
					});
			}
		} else {
			exitGame();
		}
	}
	
	public void closeButtonClicked() { moveOut (true); }
	
	void retryGame() {
		// Adds a failure to the balancing counter only on a stage at or past the furthest one
		// reached: with MaxReachedStageNumber 5, index 5 counts and index 4 does not. It passes
		// the chapter number minus one.
		if(GameManager.mapData.GetIndex() > GameDataManager.Instance.MaxReachedStageNumber - 1)
			SceneSingleton<BalanceAutomationManager>.Instance.AddFailCount( GameManager.mapData.GetChapterNumber() - 1 );
		
		SceneSingleton<DataTracker>.Instance.StageFail( GameManager.mapData.GetIndex() );
		
		GameManager.Instance.exitGame();
		
		GameManager.Instance.clearGameManagerListenerList();
		
		// Marks the popup for destruction, so a later moveOutAuto destroys it.
		willBeDestroyed = true;
		MapData nowMap = GameManager.Instance.getCurrentMapData();
		if( nowMap.getStageType() == EStageType.WickedStage )
		{
			// Wicked stages get their own start popup and no stage rank popup.
			GameManager.Instance.readyGame( true );
			
			GameObject wickedObject = NGUITools.AddChild( UIPanelFinder.Panel.gameObject, gWickedStageStartPopupSample.gameObject );
			WickedStageGameStartPopup wickedStartPopup = wickedObject.GetComponent<WickedStageGameStartPopup>();
			if( wickedStartPopup != null )
				wickedStartPopup.setMapData( nowMap );
		}
		else
		{
			GameManager.Instance.readyGame( false );
			
			GameObject temp = NGUITools.AddChild( UIPanelFinder.Panel.gameObject, gStartPopupSample.gameObject );
			GameStartPopup popup = temp.GetComponent<GameStartPopup>();
			if( popup != null )
				popup.setMapData( GameManager.mapData );

			// Set on the loaded prefab before it is cloned, so the clone's initPopup sees
			// popupMain and registers as a sub-popup of the new start popup.
			stageRankPopupSample.popupMain = popup;
			GameObject stageRankPopupGameObject = NGUITools.AddChild( UIPanelFinder.Panel.gameObject, stageRankPopupSample.gameObject );
			StageRankPopup stageRankPopup = stageRankPopupGameObject.GetComponent<StageRankPopup>();
			if( stageRankPopup != null )
				stageRankPopup.setStageIndex( GameManager.mapData.GetIndex(), true );
		}
	}
	
	/// <summary>
	/// Records the same failure data as retryGame, then ends the game and loads the "map new"
	/// scene.
	/// </summary>
	void exitGame() {
		if(GameManager.mapData.GetIndex() > GameDataManager.Instance.MaxReachedStageNumber - 1)
			SceneSingleton<BalanceAutomationManager>.Instance.AddFailCount( GameManager.mapData.GetChapterNumber() - 1 );
		
		SceneSingleton<DataTracker>.Instance.StageFail( GameManager.mapData.GetIndex() );

		GameManager.Instance.exitGame ();

		SceneTransformManager.moveScene("map new");
	}
}
