/*
 * End-of-stage result popup that shows the score, stars, reward coins and failure reason, then
 * sends the player to the map or into a retry. setPopup is called with the outcome and fills
 * either the success panel or the fail panel. On success, the retry, next and share buttons stay
 * shifted off-screen until collectButtonTouched restores them. In the canvas build, Start sends
 * the play result to the server and keeps canGoOut false until the reply succeeds; while it is
 * false, moveToMap resends the result instead of leaving. Close and next both end in moveToMap,
 * while retry builds new start popups in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResultPopup : PopupNormalBig
{
    /// <summary>
    /// Gate for leaving the popup. Only the canvas build ever clears it, and only a successful
    /// afterGame reply sets it back.
    /// </summary>
    private bool canGoOut = true;

	public UISprite bg;
	public GameObject successObject;
	public GameObject failObject;
	public UILabel successScoreLabel;
	public UILabel failScoreLabel;
	public UIButton collectButton;
	public UIButton successRetryButton;
	public UIButton successNextButton;
	public UISprite reasonSprite;
	public UILabel reasonValueLabel;
	public UILabel reasonDescLabel;
	public UISprite[] starSprites;
	public UISprite[] backStarSprites;
	public UIButton backButton;
	public UILabel stageLabel;
	public UILabel expLabel;
	public UISprite moneyBackSprite;
	public UILabel moneyLabel;

	/// <summary>
	/// Outcome passed to setPopup; closeButtonTouched reads it to decide whether the reward still
	/// has to be credited.
	/// </summary>
	private bool isSucceeded;
	private GameSceneEffectManager effectMgr;

	public GameStartPopup gStartPopupSample;
	public WickedStageGameStartPopup gWickedStageStartPopupSample;
	public MissionTargetObject missionTargetSample;

	public StageRankPopup stageRankPopupSample;
	public UILabel scoreTitleLabelFail;
	public UILabel scoreTitleLabelSuc;
	/// <summary>
	/// Set once the reward has been collected or credited, so closeButtonTouched does not add the
	/// coins a second time.
	/// </summary>
	private bool isCompleteCollectCoin;

    public UIButton shareButton;
    public UISprite spriteShareCheck;
    private static OnNetworkResult networkResultCallback;

    void Start()
    {
        base.Start();
        canGoOut = true;
        parseAfterPlay();
    }
    /// <summary>
    /// Canvas build only: shows a loading panel and reports the finished play to the server (clear
    /// flag, chapter, stage index, score, reward and heart use). The popup may be left only after
    /// the callback reports success. A failed reply keeps canGoOut false, so the next moveToMap
    /// call runs this again.
    /// </summary>
    private void parseAfterPlay()
    {
        if (Utility.IS_CANVAS_VERSION)
        {
            canGoOut = false;
            Debug.Log("AfterPlay");
            Debug.Log(GameManager.Instance.phaseCount);

            LoadingPanel.Show();
            LoadingPanel.Status(Localization.Get("loading"));

            bool isWickedStage = GameManager.mapData.getStageType() == EStageType.WickedStage;
            int useHeartCount = GameManager.Instance.getMapUseHeartCount();
            // The stage counts as cleared when clearedStatus, cast to int, is above 1.
            bool isGameClear = (int)GameManager.Instance.clearedStatus > 1;

            SceneSingleton<NetworkHandlerEx>.Instance.afterGame(
                isGameClear,
                GameManager.Instance.isGamePlayed,
                GameManager.Instance.getCurrentMapData().GetChapterNumber(),
                GameManager.Instance.getCurrentMapData().GetIndex(),
                GameManager.Instance.getScore(),
                GameManager.Instance.rewardMoney,
                isWickedStage,
                useHeartCount,
                t => {
                    // The loading panel is hidden first, so it goes away on both success and
                    // failure.
                    LoadingPanel.Hide();

                    if (NetworkHandlerCallback.onAfterPlay(t))
                    {
                        Debug.Log("After Play Success");
                        canGoOut = true;
                    }
                    else
                    {
                        Debug.Log("After Play Fail!");
                    }
                }
            );

            // Achievement progress is sent in a separate request when there is any; its result
            // does not affect canGoOut.
            string statusJSON = AchievementExManager.sharedManager.GetStatusJson();
            if (statusJSON != null)
            {
                SceneSingleton<NetworkHandlerEx>.Instance.updateAchievement(
                    statusJSON,
                    t => {
                        if (NetworkHandlerCallback.onUpdateAchievement(t))
                        {
                            Debug.Log("updateAchievement");
                        }
                    }
                );
            }
        }
    }

    /// <summary>
    /// Raises the popup by 40 units and scales it to 0.9 before the base setup runs. The stage rank
    /// prefab is loaded here because retryWhenSuccessButtonTouched instantiates it later. The share
    /// checkbox mirrors the saved share setting.
    /// </summary>
    protected override void initPopup()
	{
		popupObject.transform.localPosition = new Vector3(popupObject.transform.localPosition.x, popupObject.transform.localPosition.y + 40, popupObject.transform.localPosition.z);
		popupObject.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		
		string stageRankPopupPath = "Prefab/Common/StageRankPopup";
		GameObject stageRankPopupGameObject = Resources.Load (stageRankPopupPath) as GameObject;
		stageRankPopupSample = stageRankPopupGameObject.GetComponent<StageRankPopup>();
        spriteShareCheck.gameObject.SetActive(UserDataManager.Instance.shareStageClearResult);
        base.initPopup ();
	}
		
	/// <summary>
	/// Hides an object by moving it 2000 units up instead of destroying it, so restoreRemovedObject
	/// can bring it back. The two calls must be paired: each shifts by 2000 from the current
	/// position, so calling either one twice leaves the object 4000 units off.
	/// </summary>
	private void shallowDestroy(GameObject _go  ){
		Vector3 pos = _go.transform.localPosition + new Vector3(0, 2000, 0);
		_go.transform.localPosition = pos;
	}
	private void restoreRemovedObject(GameObject _go  ){
		Vector3 pos = _go.transform.localPosition + new Vector3(0, -2000, 0);
		_go.transform.localPosition = pos;
	}
	/// <summary>
	/// Fills the popup for a finished stage. Both paths set the stage title, reward label and score
	/// labels, and both stop the background music. The failure path also records analytics and
	/// shows why the stage was lost. The success path records analytics, hides the post-collect
	/// buttons and starts the star animation.
	/// </summary>
	public void setPopup(bool _isSucceeded) {
		effectMgr = GameSceneEffectManager.Instance;
		isSucceeded = _isSucceeded;
		// Stage numbers shown to the player are one-based, so index 0 gives a title with "##"
		// replaced by 1. Wicked stages replace the whole title with their own localized text.
		int nextStage = GameManager.mapData.GetIndex() + 1;
		string str = Localization.Get("stage");
		str = str.Replace("##", nextStage.ToString());

		if(GameManager.mapData.getStageType() == EStageType.WickedStage)
			str = Localization.Get("wickedstage_title");
		stageLabel.text = str;

		LogManager.Log("setPopup 1. stageString set");

		int money = GameManager.Instance.rewardMoney;
		// No reward hides the money label. Otherwise its text is cleared here, and the success
		// branch later sets it to "+N" with full alpha.
		if(money<=0){
			moneyLabel.alpha = 0;
		}else{
			moneyLabel.text = string.Empty;
		}
		LogManager.Log("setPopup 2. exp and moneyLabel set");
		if (_isSucceeded == false) {
			int stage = GameManager.mapData.GetIndex() + 1;
			if(GameManager.mapData.getStageType() == EStageType.WickedStage)
			{
			
			}
			else
			{
                SceneSingleton<DataTracker>.Instance.StageFail (GameManager.mapData.GetIndex ());

                // The balance fail count grows only when the stage index is at least
                // MaxReachedStageNumber: with MaxReachedStageNumber 5, index 5 counts and index 4
                // does not. Chapter numbers are passed zero-based.
                if(GameManager.mapData.GetIndex() > GameDataManager.Instance.MaxReachedStageNumber -1)
                {
                    SceneSingleton<BalanceAutomationManager>.Instance.AddFailCount (GameManager.mapData.GetChapterNumber() - 1);
                }

                Dictionary<string, object> fail = new Dictionary<string, object>();
                fail.Add("stage",stage.ToString()); // which stage play
                fail.Add("clearstage",GameDataManager.Instance.MaxReachedStageNumber.ToString());
                fail.Add("tier", SceneSingleton<BalanceAutomationManager>.Instance.CurrentTier.ToString()); // which tier in game 
                Facebook.Unity.FB.LogAppEvent ("fail_stage_result", 1, fail);
			}
			
			// Without a target manager, the reason shows the literal ERROR text and no icon.
			GameSceneTargetManager targetMgr = GameSceneTargetManager.Instance;
			if(targetMgr != null)
			{
				int currentValue = 0;
				int maxValue = 0;
				targetMgr.setValues(out currentValue, out maxValue);
				setReasonObjects(currentValue, maxValue);
			}
			else
			{
				reasonValueLabel.text = "ERROR";
				reasonSprite.alpha = 0;
			}
			
			reasonDescLabel.text = Utility.modeString(GameManager.mapData, false, true);
			// The success panel is both shifted off-screen and deactivated before the fail panel
			// is shown.
			shallowDestroy(successObject);
			successObject.SetActive(false);
			failObject.SetActive(true);

		} else {
			int stage = GameManager.mapData.GetIndex() + 1;
			if(GameManager.mapData.getStageType() == EStageType.WickedStage)
			{
			}
			else{
                SceneSingleton<DataTracker>.Instance.StageSuccess (GameManager.mapData.GetIndex ());
                
                Dictionary<string, object> success = new Dictionary<string, object>();
                success.Add("stage",stage.ToString());
                success.Add("clearstage",GameDataManager.Instance.MaxReachedStageNumber.ToString());
                success.Add("tier", SceneSingleton<BalanceAutomationManager>.Instance.CurrentTier.ToString());
                success.Add("version",GameDataManager.GAME_VERSION);
                Facebook.Unity.FB.LogAppEvent ("success_stage_result", 1, success);
			}
			successObject.SetActive(true);
			failObject.SetActive(false);
			
			// Retry, next and share stay off-screen until collectButtonTouched restores them, so
			// they are out of reach until the coins are collected.
			shallowDestroy(successRetryButton.gameObject);
			shallowDestroy(successNextButton.gameObject);
            shallowDestroy(shareButton.gameObject);
			
			isCompleteCollectCoin = false;
			moneyLabel.alpha = 1;
			int rewardMoney = GameManager.Instance.rewardMoney;
			// On success the label is always visible and reads "+N", overriding the earlier alpha
			// 0 for a zero reward.
			moneyLabel.text = "+" + rewardMoney.ToString();
			
            // Stars start 0.3 seconds after setup; showStarAnimation adds further per-star delays.
            Invoke("showStarAnimation", 0.3f);
			
		}

		// The score title is filled 0.06 seconds later rather than here.
		Invoke ("setScoreTitleLate", 0.06f);
		
		// Both panels show the same score, whichever one is active.
		successScoreLabel.text = GameManager.Instance.getScore().ToString();
		failScoreLabel.text = successScoreLabel.text;

		GameSceneSound.Instance.stopBGM();

	}

	/// <summary>
	/// Removes the "##" placeholder from the localized score title and writes the result to both
	/// panels' title labels.
	/// </summary>
	private void setScoreTitleLate(){
		string str = Localization.Get("score_ui");
		scoreTitleLabelSuc.text = str.Replace("##", string.Empty);
		scoreTitleLabelFail.text = str.Replace("##", string.Empty);
	}

	/// <summary>
	/// Shows why a failed stage was lost, using values from the target manager. If the first
	/// success condition was in fact met, the display switches to score: current becomes the score,
	/// max becomes the score limit for the number of stars that score earns, and the type is
	/// treated as OverScore. Mission-type goals draw one icon per mission checker; other types
	/// print "current/max" and choose an icon below.
	/// </summary>
	private void setReasonObjects(int _currentValue, int _maxValue)
	{
		int currentValue = _currentValue;
		int maxValue = _maxValue;
		
		EGameSuccessType successType = GameManager.mapData.firstSuccessType;
		if(successType != EGameSuccessType.None && GameManager.Instance.getIsSucceeded(successType))
		{
			currentValue = GameManager.Instance.getScore();
			int maxStarCount = GameManager.mapData.starCount(currentValue);
			maxValue = GameManager.mapData.getScoreLimit(maxStarCount);
			successType = EGameSuccessType.OverScore;
		}
		
		switch(successType)
		{
		case EGameSuccessType.AchieveMission:
		case EGameSuccessType.CollectSomething:
		case EGameSuccessType.MakeExplosiveBomb:
			// The hidden reason label's font and colour are copied onto each mission icon's count
			// label so the icons match its look.
			Color savedValueLabelColor = reasonValueLabel.color;
			UIFont savedValueLabelFont = reasonValueLabel.font;
			reasonValueLabel.alpha = 0;
			reasonSprite.alpha = 0;
			
			List<GameMissionChecker> missionList = GameManager.Instance.allMissionCheckers;
			int c = 0;
			string missionCounts = string.Empty;
			// Centres the icons 60 units apart. With 3 missions, halfMax is 1 and offset 0, giving
			// x of -60, 0 and 60. With 4 missions, halfMax is 2 and offset 0.5, giving -90, -30,
			// 30 and 90.
			int maxMissionCount = missionList.Count;
			int halfMax = maxMissionCount / 2;
			float offset = (maxMissionCount % 2 != 0) ? 0 : 0.5f;
			foreach(GameMissionChecker checker in missionList)
			{
				ETileColor color = checker.checkTileColor;
				ETileType type = checker.checkTileType;
				
				GameObject missionTarget = NGUITools.AddChild(popupObject, missionTargetSample.gameObject);
				MissionTargetObject objScript = missionTarget.GetComponent<MissionTargetObject>();
				// An instance without the component is left in place and skipped, and c is not
				// advanced, so the next icon takes its slot.
				if(objScript == null)
					continue;
				
				objScript.targetColor = color; 
				objScript.targetType = type;
				objScript.enableMisssion = true;
				objScript.addDepth(60);
				
				float xPos = (c - halfMax + offset) *60;
				float yPos = -40f;
				objScript.transform.localPosition = new Vector3(xPos, yPos,0);
				// Each icon's count is what remains, max minus current; for example, 3 of 10
				// collected shows 7.
				objScript.count = checker.maxCount - checker.currentCount;
				// Builds a comma-separated list of current/max pairs such as "3/10,5/5".
				if(string.IsNullOrEmpty(missionCounts) == false)
					missionCounts += ",";
				missionCounts += checker.currentCount.ToString();
				missionCounts += "/";
				missionCounts += checker.maxCount.ToString();
				
				objScript.checkSprite.width = 40;
				objScript.checkSprite.height = 45;
				objScript.checkSprite.depth = reasonSprite.depth;
				objScript.countLabel.font = savedValueLabelFont;
				objScript.countLabel.color = savedValueLabelColor;
				objScript.countLabel.fontSize = reasonValueLabel.fontSize;
				objScript.countLabel.depth = reasonValueLabel.depth;
				objScript.countLabel.effectStyle = UILabel.Effect.None;
				
				c++;
			}
		     
			if(GameManager.mapData.getStageType() == EStageType.WickedStage)
			{

			}
			else
			{
				int stage = GameManager.mapData.GetIndex() + 1;
				string category = Utility.FiveRocksCategory(stage);
			}
			break;
			
		default:
			reasonValueLabel.text = currentValue.ToString() + "/" + maxValue.ToString();
			if(GameManager.mapData.getStageType() == EStageType.WickedStage)
			{

			}
			else
			{
				int stage = GameManager.mapData.GetIndex() + 1;
				string category = Utility.FiveRocksCategory(stage);
			}
			break;
		}
		
		// Icon for non-mission goals; types not listed get no sprite name. A zero width or height
		// means the sprite keeps its native size through MakePixelPerfect.
		string successSpriteName = string.Empty;
		int successSpriteWidth = 0;
		int successSpriteHeight = 0;
		switch(successType)
		{
		case EGameSuccessType.OverScore:
			successSpriteName = "target_score";
			successSpriteWidth = 50;
			successSpriteHeight = 40;
			break;
		case EGameSuccessType.RemoveShadow:
			successSpriteName = "game_ui_target_shadow_image";
			successSpriteWidth = 32;
			successSpriteHeight = 30;
			break;
		case EGameSuccessType.ShootDwarf:
			successSpriteName = "game_ui_target_dwarf_image";
			break;
		case EGameSuccessType.BreakMirror:
			successSpriteName = string.Empty;
			break;
		}
		reasonSprite.spriteName = successSpriteName;
		if(successSpriteWidth == 0 || successSpriteHeight == 0)
		{
			reasonSprite.MakePixelPerfect();
		}
		else
		{
			reasonSprite.width = successSpriteWidth;
			reasonSprite.height = successSpriteHeight;
		}
	}
	
	/// <summary>
	/// Shrinks each of the first three star sprites to 1x1. Stars earned by the score are made
	/// visible and tween back to their original size over 0.4 seconds, with delays of 0, 0.3 and
	/// 0.6 seconds. Unearned stars stay hidden at alpha 0. starSprites needs at least three
	/// entries.
	/// </summary>
	private void showStarAnimation() {
		int starCount  = GameManager.mapData.starCount(GameManager.Instance.getScore());
		for(int i = 0; i < 3; i++) {
			int width = starSprites[i].width;
			int height = starSprites[i].height;
			starSprites[i].width = 1;
			starSprites[i].height = 1;
			
			// Star i is earned when i + 1 <= starCount, so a count of 2 shows the first two stars.
			if(i + 1 > starCount) {
				starSprites[i].alpha = 00;
			}
			else {
				starSprites[i].alpha = 1;
				TweenSize tween = TweenSize.Begin(starSprites[i], 0.4f, width, height);
				tween.delay = 0.3f * i;
			}
		}
		GameSceneSound.Instance.playSound(EGameSceneSound.ResultStarAppear);
	}

	/// <summary>
	/// Success-only coin collection. It marks the reward collected and restores retry and next.
	/// Share is shown only for story stages with a logged-in Facebook session. The collect button
	/// is moved off-screen so it is out of reach.
	/// </summary>
	private void collectButtonTouched() {
		isCompleteCollectCoin = true;
		
		GameSceneSound.Instance.playSound(EGameSceneSound.CoinCollection);
		
		restoreRemovedObject(successRetryButton.gameObject);
		restoreRemovedObject(successNextButton.gameObject);
        if (GameManager.mapData.getStageType() == EStageType.Story && FBManager.sharedManager.IsLogin()) {
            restoreRemovedObject(shareButton.gameObject);
        }

        shallowDestroy(collectButton.gameObject);

        moneyLabel.alpha = 1;
		
		int rewardMoney = GameManager.Instance.rewardMoney;
		
		// A zero reward still plays the coin animation and logs a coin_get event with value 0. The
		// event's place parameter tells wicked and normal stages apart.
		if (rewardMoney >= 0) {
			MoneyAniManager.instance.addCoinWithAnimation(moneyBackSprite.transform.localPosition, rewardMoney, false);
			
			if( GameManager.mapData.getStageType() == EStageType.WickedStage )
			{
				Dictionary<string,object> parameters = new Dictionary<string, object>();
				parameters.Add("place", "wickedstage");
				Facebook.Unity.FB.LogAppEvent("coin_get", rewardMoney, parameters);
			}
			else
			{
				Dictionary<string,object> parameters = new Dictionary<string, object>();
				parameters.Add("place", "stage");
				Facebook.Unity.FB.LogAppEvent("coin_get", rewardMoney, parameters);
			}
		}
	}
	
	/// <summary>
	/// Shares the result first when the share option is on, then leaves for the map.
	/// </summary>
	private void nextButtonTouched() {
		ShareResult();
		moveToMap();
	}
	
	/// <summary>
	/// After a success where the coins were never collected, the reward is credited directly with
	/// addMoney before leaving. The flag prevents a second credit.
	/// </summary>
	public void closeButtonTouched() {
		if(isSucceeded == true && isCompleteCollectCoin == false)
		{
			int rewardMoney = GameManager.Instance.rewardMoney;
			UserDataManager.Instance.addMoney (rewardMoney);
			isCompleteCollectCoin = true;
		}
		
		moveToMap();
	}
	
	/// <summary>
	/// In the canvas build, if the server has not confirmed the play, this resends the result and
	/// stays put; the player must press again after the reply succeeds.
	/// </summary>
	private void moveToMap() {
        if (Utility.IS_CANVAS_VERSION && !canGoOut)
        {
            parseAfterPlay();
            return;
        }

		SceneTransformManager.moveScene("map new");
	}
	
	/// <summary>
	/// Restarts the same stage from the result screen. It clears the game manager's listeners,
	/// flags this popup for destruction, readies the game and spawns a start popup on the main
	/// panel. Wicked stages call readyGame(true) and use their own start popup. Other stages also
	/// open a stage rank popup linked to the new start popup.
	/// </summary>
	private void retryWhenSuccessButtonTouched() {
		GameManager.Instance.clearGameManagerListenerList();
		willBeDestroyed = true;
		MapData mapData = GameManager.Instance.getCurrentMapData();

		if(mapData.getStageType() == EStageType.WickedStage)
		{
			GameManager.Instance.readyGame(true);
			
			GameObject wickedStarPopup = NGUITools.AddChild(UIPanelFinder.Panel.gameObject, gWickedStageStartPopupSample.gameObject);
			WickedStageGameStartPopup wickedStarPop = wickedStarPopup.GetComponent<WickedStageGameStartPopup>();
			if(wickedStarPop != null)
				wickedStarPop.setMapData(mapData);
		}
		else
		{	
			GameManager.Instance.readyGame(false);
			
			GameObject gameStarPopup = NGUITools.AddChild(UIPanelFinder.Panel.gameObject, gStartPopupSample.gameObject);
			GameStartPopup gameStarPop = gameStarPopup.GetComponent<GameStartPopup>();
			if(gameStarPop != null)
				gameStarPop.setMapData(GameManager.mapData);
			
			// popupMain is set on the sample before AddChild, so the new rank popup is created
			// already pointing at the start popup. stageRankPopupSample must have been loaded by
			// initPopup.
			stageRankPopupSample.popupMain = gameStarPop;
			GameObject stageRankPopupObject = NGUITools.AddChild(UIPanelFinder.Panel.gameObject, stageRankPopupSample.gameObject);
			StageRankPopup stageRankPop = stageRankPopupObject.GetComponent<StageRankPopup>();
			if(stageRankPop != null)
				stageRankPop.setStageIndex(GameManager.mapData.GetIndex(), true);
		}
	}

	/// <summary>
	/// Retry after failure follows the same path as retry after success.
	/// </summary>
	private void retryWhenFailButtonTouched() {
		retryWhenSuccessButtonTouched();
	}

    /// <summary>
    /// Toggles the saved share setting and keeps the checkmark in step with it.
    /// </summary>
    public void ShareCheckButtonClicked()
    {
        UserDataManager.Instance.shareStageClearResult = !UserDataManager.Instance.shareStageClearResult;
        spriteShareCheck.gameObject.SetActive(UserDataManager.Instance.shareStageClearResult);
    }

    /// <summary>
    /// Posts a Facebook share link for non-wicked stages when sharing is enabled. The caption is
    /// the localized one-based stage title, the description gives the stars and score, and the
    /// picture is a per-stage thumbnail under the CDN base.
    /// </summary>
    private void ShareResult() {
        if(GameManager.mapData.getStageType() == EStageType.WickedStage) {
            return;
        }
            
        if (UserDataManager.Instance.shareStageClearResult)
        {
            string titleFormat = Localization.Get("stage");
            int stageIndex = GameManager.mapData.GetIndex() + 1;
            titleFormat = titleFormat.Replace("##", stageIndex.ToString());

            int score = GameManager.Instance.getScore();
            int star = GameManager.mapData.starCount(score);

            string caption = titleFormat;
            string description = "Earned " + star + " stars with a score of " + score;
            string picture = NetworkHandlerEx.CDN_URL + "/fb_thumbnail/stage_" + stageIndex + ".jpg";

            FBManager.sharedManager.ShareLink("completed", "stage", caption, description, picture);
        }
    }
}
