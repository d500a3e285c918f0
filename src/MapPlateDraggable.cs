/*
 * Builds and scrolls the stage map for one chapter. After the map data loads, it places one button
 * per stage on guide positions, sizes the background and moves both the plate (this object) and a
 * current-position marker with tweens. NGUI press and drag events move the plate vertically within
 * a clamped boundary, and on release Update carries on with a decaying slide velocity. The
 * marker's tween callback decides what happens after a move: open the stage, show a ticket-buy
 * popup, a review popup or an event popup, or go to the next chapter scene. `status` gates all
 * touch handling, `dStatus` drives the per-frame slide, and `buttons`, indexed by map level minus
 * one, links map data to screen positions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using AssemblyCSharp;

public class MapPlateDraggable : MonoBehaviour {
    /// <summary>
    /// Replaced in Start by the saved chapter number; map data, friend markers and the chapter
    /// checks in setPosition and positionWithBtnIndex all compare against it.
    /// </summary>
    public int currentChapter = -1;
    /// <summary>
    /// Touch handlers return early unless this is Stopped, so DataLoading, MovingNext and Started
    /// (set by gameReady) all block dragging and button presses.
    /// </summary>
    public EMapPlateStatus status;

    //slide
    private Vector3 originPosition;
    /// <summary>
    /// Finger position from the previous drag event; OnDrag moves the plate by the difference from
    /// it.
    /// </summary>
    private Vector3 prevTouchedPosition;
    private Vector3 touchedPosition;
    /// <summary>
    /// Reset to zero at each place it is touched; OnTouchEnded toggles zoom only when it is 2 or
    /// more.
    /// </summary>
    private int touchCount;
    /// <summary>
    /// Seconds the finger has been down since the last change of drag direction; startRelease
    /// divides by it to get the fling speed.
    /// </summary>
    private float draggedTime;
    private bool isPinchMove;
    /// <summary>
    /// Map-data index that the last moveToIndex targeted; openMovedIndexMap opens this stage once
    /// the move and any popup are done.
    /// </summary>
    private int movedIndex;
    /// <summary>
    /// Plate position saved at each touch end; pinchAction measures the zoom-out offset from here.
    /// </summary>
    private Vector3 positionBeforeZooming;
    /// <summary>
    /// Finger spacing when the current pinch began; zero in currentTouchDistance means no pinch has
    /// been measured yet.
    /// </summary>
    private float initialTouchDistance;
    private float currentTouchDistance;
    private float prevTouchDistance;
    //push
    private MapButtonWithoutUIButton touchedButton;

    /// <summary>
    /// Prefab cloned once per stage of the chapter in makeOneButton.
    /// </summary>
    public MapSelectButton buttonSample;
    public MapTicketButton ticketButtonSample;

    public GameObject guideObject;
    public GameObject ticketGuideObject;
    public UISprite fogSprite;
    /// <summary>
    /// Only the first entry is resized and textured; setBoundary reads its position and height to
    /// find the scroll range.
    /// </summary>
    public List<UITexture> backgrounds;
    public GameObject currentPosObject;

    /// <summary>
    /// Only the first sprite is used: it is placed beside the chapter's last button and slid
    /// off-screen with a locked boss button.
    /// </summary>
    public List<UISprite> handSprites;
    /// <summary>
    /// Guide objects whose positions the buttons copy, looked up by map level minus one and by
    /// position for rewards.
    /// </summary>
    List<GameObject> positionGuideList;
    /// <summary>
    /// Scroll activators refreshed whenever the plate moves: the backgrounds' from Awake plus one
    /// per button added in makeOneButton.
    /// </summary>
    List<OnScrollAutoActivator> activatorList;

    //for chapter move
    public ChapterButton nextChapterButton;
    /// <summary>
    /// Plate target for index -1 and marker target for stages from an earlier chapter.
    /// </summary>
    public ChapterButton backChapterButton;

    //for current chapter data
    public List<MapData> currentMapDataList;
    /// <summary>
    /// Last entry of this chapter's map list; its index plus one is the first stage beyond the
    /// chapter, which needs `ticketData` unlocked.
    /// </summary>
    public MapData lastMapData;
    /// <summary>
    /// Ticket guarding the step into the next chapter; its unlocked state decides the locked
    /// branches in moveToIndex, positionWithBtnIndex and OnNextChapterButtonClicked.
    /// </summary>
    public TicketData ticketData;

    //scale changing
    private float smallerScale;
    /// <summary>
    /// Both scale limits are set to windowScaleFactor in Awake, so the clamping in pinchAction
    /// leaves the scale at that value.
    /// </summary>
    private float biggerScale;
    private float currentScale;
    /// <summary>
    /// Chooses which limit pinchAction scales from; Start sets it to true (zoomed in).
    /// </summary>
    private bool isZoomed;

	// map data select
	private List<MapSelectButton> buttons;

	// map reward popup
	private Dictionary<int, UISprite> rewardSpriteDic;
	/// <summary>
	/// Reward popup prefab; closing the popup calls rewardPopupClosed, which opens the moved-to
	/// stage.
	/// </summary>
	public RewardPopup rPopupSample;

	// map effect
	public ParticleSystem hereEffect;

	/*****************************
	 * +------+   window
	 * |      |   boundary Edge
	 * | Box+---+ background
	 * +--+---+  = boundary Field
	 * 
	 * Box 에서 setBoundary()로 떨어져있는 거리를 구한다.
	 * Box가 transform.localPosition으로 이동할 때 positionInside를 실행시켜서
	 * 실제로 어느 곳으로 가야하는지 확인한다. 
	 ******************************/
    private StEdgeF boundary;
    /// <summary>
    /// Scale from Utility applied to the plate and used in the boundary and ticketDest maths; it
    /// must be read before setBoundary runs.
    /// </summary>
    private float windowScaleFactor;
    /// <summary>
    /// Vertical plate speed in local units per second during a fling; its sign follows
    /// prevDirection until it decays below 1.
    /// </summary>
    private float slideVelocity;
    /// <summary>
    /// Deceleration applied to slideVelocity, in units per second per second.
    /// </summary>
    private float fraction;

    //
    private EDragStatus dStatus;
    /// <summary>
    /// Sign of the last non-zero vertical drag step: +1, -1, or 0 before any drag. Update
    /// decelerates along it.
    /// </summary>
    private float prevDirection;

	// popup 
	private TicketBuyPopup tBuyPopupSample;
	public DailyBonusPopup dbPopupSample;
	public PopupStory storyPopupSample;
	public InviteFriendsPopup inviteFriendsPopupSample;
	public PurchaseEventPopup purchaseEventPopupSample;

	// Medal image
	UIAtlas atlas;

	// friends
	public GameObject friendsPosObjSample;
	/// <summary>
	/// Friend markers currently on the plate, destroyed and rebuilt whenever the buddy list
	/// changes.
	/// </summary>
	List<FriendPosObject> friendPosObjects;

	// review popup
	public ReviewPopup reviewPopupSample;

	// last ticket popup
	public LastTicketPopup lastTicketPopupSample;

	// NotiEventPopup
	public NotiEventPopup notiEventPopupSample;

    /// <summary>
    /// Found in Start; supplies the popup parent panel and opens a chosen stage.
    /// </summary>
    MapSceneManager mapSceneManager;

    /// <summary>
    /// True while the unlock-complete popup and chapter unlock play; OnTouchBegan skips button
    /// hit-testing meanwhile, but the plate can still be dragged.
    /// </summary>
    bool chapterUnlockAnimating;

    /// <summary>
    /// Set in Awake from the scene name; selects the larger hand-sprite offsets in makeOneButton.
    /// </summary>
    bool isWeb;

	/// <summary>
	/// Per-frame motion state read by Update, separate from the `status` that gates input.
	/// </summary>
	private enum EDragStatus
	{
		/// <summary>
		/// At rest; Update does nothing.
		/// </summary>
		Stopped,
		/// <summary>
		/// Finger lifted; Update applies inertia until the speed decays or the plate hits the
		/// boundary.
		/// </summary>
		Released,
		/// <summary>
		/// Finger down; Update adds frame time to draggedTime.
		/// </summary>
		Touched,
		/// <summary>
		/// Tweens are moving the plate or marker; Update keeps refreshing the scroll activators.
		/// </summary>
		Animating,
	}

    void OnGUI() {
        //This hack is needed to prevent the items from being selected
        GUI.backgroundColor = Color.clear;
        // The rectangle is 1 by 1 at (-1,-1), so the button lies just outside the screen.
        GUI.Button(new Rect(-1, -1, 1, 1), string.Empty);
    }

	void Awake() {
		buttons              = new List<MapSelectButton>();
		rewardSpriteDic      = new Dictionary<int, UISprite>();
	    ticketLockDic        = new Dictionary<int, MapTicketButton>();

        friendPosObjects     = new List<FriendPosObject>();

        // The scale factor must be set before setBoundary, which multiplies by it.
        windowScaleFactor    = Utility.WindowScaleFactor;
        setBoundary();
        makeActivatorList();

        //for scale
        smallerScale = windowScaleFactor;
        biggerScale = windowScaleFactor;

        // With this deceleration, a fling of 800 units per second stops after about half a second,
        // having moved about 800²/(2·1611) ≈ 199 units.
        fraction = 1611f;
        slideVelocity = 0f;

		atlas = AtlasLoader.Loader.atlas;
		// fadeOutEnded removes itself from this event, so it runs once per scene after the fade.
		SceneTransformManager.fadeOutEndEvent += fadeOutEnded;

		SceneSingleton<NotificationCenter>.Instance.AddObserver(OnBuddyListUpdated, Message.BuddyListUpdated);
		SceneSingleton<NotificationCenter>.Instance.AddObserver(OnFacebookConnected, Message.FacebookConnected);
		SceneSingleton<NotificationCenter>.Instance.AddObserver(OnFacebookMyInfoLoaded, Message.FacebookMyInfoLoaded);
		SceneSingleton<NotificationCenter>.Instance.AddObserver(OnFacebookDisconnected, Message.FacebookDisconnected);

		// When the player is already logged in, the marker shows the player's own buddy at once
		// rather than waiting for the info-loaded notification.
		if (FBManager.sharedManager.IsLogin()) {
			Buddy me = SceneSingleton<BuddyManager>.Instance.Me();
			CurrentPosObject cpo = currentPosObject.GetComponent<CurrentPosObject>();
			if (cpo != null) {
				cpo.setBuddy(me);
			}
		}

        // Any active scene whose name contains "web" counts as the web build.
        if (SceneManager.GetActiveScene().name.Contains("web")) {
            isWeb = true;
        }
	}

	void OnDestroy() {
		if (SceneSingleton<NotificationCenter>.Instance != null) {
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnBuddyListUpdated);
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnFacebookConnected);
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(OnFacebookDisconnected);
		}
	}

	void fadeOutEnded() {
		MapSceneEffectManager mapSceneEffectManager = MapSceneEffectManager.Instance;
		if (mapSceneEffectManager != null) {
			// Attaches the "here" particle to the marker at offset (-2,-40); gameReady and
			// gameResume later move it off and back on screen.
			hereEffect = mapSceneEffectManager.ShowEffect(mapSceneEffectManager.mapHere, new Vector3(-2, -40, 0), true, true, currentPosObject, 0);
		}

		// Buttons were disabled in Start, so stages become clickable only once the scene has faded
		// in.
		setAllButtonIsEnabled(true);
		MapSceneSound.Play.playBGM();
        SceneTransformManager.fadeOutEndEvent -= fadeOutEnded;
	}

    private void setBoundary()
    {
        boundary = new StEdgeF();
        boundary.left = 0;
        boundary.right = 0;

        Vector3 windowSize = Utility.WindowSize;

        // `backgroundSize` holds the background's local position rather than its size, so `top` is
        // y·(1 − scale): 0 when the scale is 1.
        UITexture firstBackground = backgrounds.First();
        Vector3 backgroundSize = firstBackground.transform.localPosition;
        float top = backgroundSize.y - firstBackground.transform.localPosition.y * windowScaleFactor;

        boundary.top = top;
        // Range scrolled so the background's top edge meets the window top. Example: background at
        // y 0, height 2000, window height 1280, scale 1 gives -(2000 - 640) = -1360.
        boundary.bottom = (firstBackground.transform.localPosition.y + firstBackground.height - windowSize.y * 0.5f) * windowScaleFactor * -1f;
        // Shifts bottom by the top value so the span between top and bottom stays the background
        // overhang.
        boundary.bottom += -top;
    }

	// Use this for initialization
	void Start() {
        // Resolved at runtime; popups and stage selection go through this manager.
        mapSceneManager = FindObjectOfType(typeof(MapSceneManager)) as MapSceneManager;
        GameManager.Instance.clearGameManagerListenerList();

        currentScale = biggerScale;
        isZoomed = true;
        dStatus = EDragStatus.Stopped;
        currentChapter = UserDataManager.Instance.CurrentChapterNumber;

	    // Plate scale is fixed here before the boundary and guides are built, because both depend
	    // on it.
	    gameObject.transform.localScale = new Vector3(currentScale, currentScale, 1f);
		resetEdge();
		// Loads the chapter's map data, texture and guide positions; buttons are built later in
		// dataLoadEnded.
		makeGuideList();
        // nextFogPosition checks ticketLockDic; with no locked entry there, the fog is parked far
        // above the map.
        resetFogPosition();
        resetFriendsPosObjs();

        setAllButtonIsEnabled(false);
		
        if (GameDataManager.Instance.isDataLoaded) {
			// The short delay runs button creation and positioning after every Start in the scene
			// has run.
			Invoke("dataLoadEnded", 0.01f);
		}
		else {
			// Blocks touches until the map data is available.
			status = EMapPlateStatus.DataLoading;
		}
	}

	private void makeActivatorList() {
		activatorList = new List<OnScrollAutoActivator>();
		// Only backgrounds that carry an activator are tracked; buttons add theirs in
		// makeOneButton.
		foreach (UITexture bg in backgrounds) {
			OnScrollAutoActivator bgActivator = bg.GetComponent<OnScrollAutoActivator>();
			if (bgActivator != null) {
				activatorList.Add(bgActivator);
			}
		}
	}

	private void resetActivator() {
		foreach (OnScrollAutoActivator activator in activatorList) {
			activator.resetActive();
		}
	}

	/// <summary>
	/// Runs once the data is ready: builds buttons, places the plate and marker, then either
	/// animates the move to the next stage or runs the start-of-session popup chain and
	/// auto-presses a stage button.
	/// </summary>
	private void dataLoadEnded() {
		// Called again here as in makeGuideList; once the guide list has caught up with the data
		// count, this call adds nothing.
		makeMissingGuide();
		makeButtons();

		int lastPlayed  = GameDataManager.Instance.LastPlayedStageNumber;
		// One less than the last played stage number, used as a map-data index for where the
		// marker starts.
		int movingIndex = lastPlayed - 1;
		int maxPlayed   = GameDataManager.Instance.MaxReachedStageNumber;

		// clearedStatus above 1, with no daily bonus due, means the marker should animate forward;
		// a daily bonus suppresses the animation so its popup can show first.
		if ((int)GameManager.Instance.clearedStatus > 1 && 
            !UserDataManager.Instance.canDailyBonusGet) {
			if (movingIndex >= 0) {
				status = EMapPlateStatus.MovingNext;

				StageEventData sed = GameDataManager.Instance.getStageEventData(lastPlayed);
				if (sed == null || sed.eventType != EStageEventType.EventWickedStageButton) {
					// Stages with a wicked-stage-button event skip the automatic move; otherwise
					// the move starts after 0.6 s.
					Invoke("movingToNextStart", 0.6f);
				}
			}
			else {
				// With no previous stage, the marker starts at index 0 and no move is scheduled,
				// so the popup branch below runs.
				movingIndex = 0;
			}
		}

        MapData movingMapData = GameDataManager.Instance.getMapData(movingIndex);
        // The marker is placed on movingIndex only when that stage belongs to this chapter;
        // otherwise plate and marker go to the chapter's first stage.
        if (movingMapData != null && movingMapData.GetChapterNumber() == currentChapter) {
            setPosition(movingIndex);
            currentPosObject.transform.localPosition = positionWithBtnIndex(movingIndex);
        }
        else {
            setPosition(currentMapDataList[0].GetIndex());
            currentPosObject.transform.localPosition = positionWithBtnIndex(currentMapDataList[0].GetIndex());
        }

		if (status != EMapPlateStatus.MovingNext) {
			// When the last played stage is also the highest reached, the marker is pushed one
			// stage ahead to the next stage to play.
			if (maxPlayed == lastPlayed) {
				setPosition(movingIndex+1);
				currentPosObject.transform.localPosition = positionWithBtnIndex(movingIndex+1);
			}

			// A shown popup takes over (it leaves status Started via gameReady); only when no
			// popup appears does the code pick a button to auto-press.
			if (NextGameInitialPopop(null) == false) {
				TicketData td = GameDataManager.Instance.GetTicketData(maxPlayed);
                int wickedIndex = GameDataManager.Instance.MaxClearedWickedStageIndexKey;
                // The index of the chapter's last map is compared with the highest cleared
                // wicked-stage key; on a match the stage number is saved and the marker is placed
                // before the locked flow starts.
                if (lastMapData.GetIndex() == wickedIndex) {
                    GameDataManager.Instance.SaveStageNumber(maxPlayed, false);
                    if (maxPlayed == 0) {
                        currentPosObject.transform.localPosition = positionWithBtnIndex(0);
                    }
                    else {
                        currentPosObject.transform.localPosition = positionWithBtnIndex(maxPlayed - 1);
                    }
                    spriteMoveEndedButLocked();
                }
                else {
                    if (lastPlayed < GameDataManager.Instance.MapDataCount) {
                        MapData nextMapData = GameDataManager.Instance.getMapData(lastPlayed);
                        if (movingMapData != null && nextMapData != null && movingMapData.GetChapterNumber() == currentChapter) {
                            // Example: lastPlayed 5 with map 5 at level 6 auto-presses buttons[5].
                            makeButtonMove(nextMapData.GetLevel()-1);
                        }
                        else {
                            makeButtonMove(0);
                        }
                    }
                }

				status = EMapPlateStatus.Stopped;
			}

		}

		// NGUI sends events that hit no collider to this object, so presses and drags on empty map
		// space reach OnPress and OnDrag here.
		UICamera.fallThrough = gameObject;

        // load buddies

        if (BuddyManager.Instance != null) {
            for (int i = 0; i < BuddyManager.Instance.buddyCount; i++) {
                Buddy buddy = BuddyManager.Instance.getBuddy(i);
                // Only Facebook buddies other than the player get a friend marker.
                if (buddy.buddy_type == Buddy.BuddyType.TYPE_FACEBOOK) {
                    if (!buddy.isMe) {
                        makeFriendsPosObj(buddy);
                    }
                }
            }
        }

        //no way.
        MapData nextLastMapData = GameDataManager.Instance.getNextMapData(lastPlayed);
        // With no map after the last played one, status is forced to Stopped so touches are
        // accepted even if a move was flagged above.
        if (nextLastMapData == null) {
            status = EMapPlateStatus.Stopped;
        }
	}

	private void makeButtonMove(int _index) {
		Debug.Log("makeButtonMove()");
		Debug.Log(_index);

	    // Indexes past the last button are ignored, for example when the next stage lies in the
	    // next chapter.
	    if (_index >= buttons.Count) {
            return;
	    }

		MapSelectButton button = buttons[_index];
		UIButtonAnimationSH buttonAnimator = button.gameObject.GetComponent<UIButtonAnimationSH>();
		if (buttonAnimator != null) {
			// The button animates a press by itself after 1.3 s, as if the player had tapped it.
			buttonAnimator.autoPressTime = 1.3f;
			buttonAnimator.autoPress();
		}
	}

	/// <summary>
	/// Returns true when the daily bonus popup was shown. Input is blocked with gameReady first,
	/// and if reading the bonus phase and count throws, the popup is destroyed and input restored
	/// so the popup chain can move on.
	/// </summary>
	private bool makeDailyBonusPopup() {
		if (UserDataManager.Instance.canDailyBonusGet) {
			GameObject newPopupObject = NGUITools.AddChild(mapSceneManager.itemUIPanel.gameObject, dbPopupSample.gameObject);
			DailyBonusPopup newPopup = newPopupObject.GetComponent<DailyBonusPopup>();
			if (newPopup != null) {
				gameReady();
				UserDataManager.Instance.refreshDailyBonusCount();
				try {
					int phase = UserDataManager.Instance.dailyBonusPhase;
					int count = UserDataManager.Instance.dailyBonusCount;
					newPopup.setPhaseNCount(phase, count);
                    return true;
				}
				catch (Exception e) {
					Debug.LogWarning("CANNOT MAKE DAILYBONUS / " + e);
					Destroy(newPopupObject);
                    gameResume();
				}
			}
		}
        return false;
	}

	/// <summary>
	/// Animates the marker to map index _index and the plate to the matching button. Which callback
	/// fires at the end decides the follow-up: plain open, locked ticket, review popup or event
	/// popup. Stepping into an unlocked later chapter leaves the scene at once.
	/// </summary>
	private void moveToIndex(int _index) {
        int maxPlayedStage = GameDataManager.Instance.MaxReachedStageNumber;
        int currentClearedStage = GameDataManager.Instance.LastPlayedStageNumber;

        Debug.Log("##start::MoveToindex( " + _index + " )");
        MapData nextData = GameDataManager.Instance.getMapData(_index);

        bool isUnlocked = ProcessSaveManager.sharedManager.isTicketUnlocked(ticketData);
        
		int buttonIndex = 0;

        Debug.Log("isUnlocked : "+isUnlocked);
        // Locked-chapter case: the player just cleared the chapter's last stage and the next
        // chapter's ticket is still locked, so the plate targets the next-chapter button (index
        // buttons.Count).
        if (maxPlayedStage == currentClearedStage && lastMapData.GetIndex()+1 == currentClearedStage && isUnlocked == false) {
            buttonIndex = buttons.Count;
        }
        else if (nextData == null) {
            buttonIndex = buttons.Count;
        }
		else {
			int currentLevel = nextData.GetLevel();

			buttonIndex = currentLevel - 1;
            Debug.Log(string.Format("currentLevel : {0}, buttonIndex : {1}", currentLevel, buttonIndex));
		}

        // If the target already lies in a later chapter and its ticket is open, the scene reloads
        // on the next chapter and no tween is started.
        if (nextData != null && nextData.GetChapterNumber() > lastMapData.GetChapterNumber()) {
            if (isUnlocked) {
                OnNextChapterButtonClicked();
                return;
            }
        }

		status = EMapPlateStatus.MovingNext;

		Vector3 curPosDest = positionWithBtnIndex(_index);
		movedIndex = _index;
        Debug.Log(curPosDest);
		Vector3 plateDest = platePositionWithIndex(buttonIndex);
        Debug.Log("plateDest : " + plateDest);

		// Duration grows with distance, 0.007 s per unit: a 300-unit move takes 2.1 s, and zero
		// distance skips the tweens.
		float moveDuration = Vector3.Distance(currentPosObject.transform.localPosition, curPosDest) * 0.007f;
		UITweener.Method method = UITweener.Method.Linear;
		string callWhenEnded = "spriteMoveEnded";

        Debug.Log(string.Format("maxReachedIndex : {0}, currentClearedIndex : {1}, isUnlocked : {2}", maxPlayedStage, currentClearedStage, isUnlocked));
        // Same locked test as above; it sends the end of the move to the ticket-buy flow.
        if (maxPlayedStage == currentClearedStage && lastMapData.GetIndex()+1 == currentClearedStage && isUnlocked == false) {
            callWhenEnded = "spriteMoveEndedButLocked";
        }
        else if (GameDataManager.Instance.getStageEventData(_index) != null) {
            StageEventData sed = GameDataManager.Instance.getStageEventData(_index);
            if (sed.eventType == EStageEventType.EventReviewPopup && UserDataManager.Instance.isNotShowReview() == false) {
                callWhenEnded = "spriteMoveEndedButReview";
            }
            else if (sed.eventType == EStageEventType.EventWickedStagePopup) {
                callWhenEnded = "spriteMoveEndedButPopup";
            }
        }
        else if (UserDataManager.Instance.isNotShowReview() || GameDataManager.Instance.MaxReachedStageNumber > 24) {
            DataTracker tracker = SceneSingleton<DataTracker>.Instance;
            if (tracker.GetSuccessCountPerVersion(GameDataManager.GAME_VERSION) >= 7
                && UserDataManager.Instance.GetConfirmReviewPopupCache(GameDataManager.GAME_VERSION) == false) {
                callWhenEnded = "spriteMoveEndedButReview";
            }
        }
        Debug.Log("callWhenFinished = " + callWhenEnded);
		// Animating keeps Update refreshing the scroll activators while the tweens move the plate.
		dStatus = EDragStatus.Animating;

		if (moveDuration > 0) {
			// Only the marker's tween has a callback; the plate tween has the same duration, so
			// both arrive together.
			TweenPosition tp = TweenPosition.Begin(currentPosObject, moveDuration, curPosDest);
			tp.callWhenFinished = callWhenEnded;
			tp.eventReceiver = gameObject;
			tp.method = method;


            TweenPosition tp2 = TweenPosition.Begin(this.gameObject, moveDuration, plateDest);
            tp2.method = method;
        }
		else {
			// Zero distance: both objects snap to place and the callback is called at once by
			// name.
			currentPosObject.transform.localPosition = curPosDest;
			gameObject.transform.localPosition = plateDest;
			SendMessage(callWhenEnded);
		}
	}

	/// <summary>
	/// Invoked by name after a delay from dataLoadEnded; moves to the last played stage number,
	/// which used as a map index is the stage after the one just played.
	/// </summary>
	public void movingToNextStart() {
        SoundManager.playMapSceneSound(EMapSceneSound.MoveCurrentPosition);

        int lastStageNumber  = GameDataManager.Instance.LastPlayedStageNumber;
		moveToIndex(lastStageNumber);
	}

	/// <summary>
	/// End of a normal move. For a newly reached boss stage it first slides the boss button and
	/// hand back on screen. Then it plays the unlock effect on the marker, opens the stage after a
	/// delay and auto-presses its button.
	/// </summary>
	public void spriteMoveEnded() {
        Debug.Log("##start::spriteMoveEnded");

		dStatus = EDragStatus.Stopped;
		int nextIndex = GameDataManager.Instance.LastPlayedStageNumber;
	    MapData md = GameDataManager.Instance.getMapData(nextIndex);
        // With no map at that index, nothing further happens and status stays as it was.
        if (md == null) return;

	    int level = md.GetLevel();
        Debug.Log(nextIndex);

        float delayTime = 0.66f;

        MapSceneEffectManager mapSceneEffectManager = MapSceneEffectManager.Instance;
        
        // is boss
        if (md.bossID >= 0 && nextIndex >= GameDataManager.Instance.MaxReachedStageNumber) {
          Debug.Log(" - bossID is upper 0");

            Vector2 windowSize = Utility.WindowSize;
            MapSelectButton button = buttons[level - 1];
            button.gameObject.SetActive(true);

            // Boss hand sprite clear hook effect
            UISprite sprite = handSprites[0];

            Vector3 buttonPos = button.transform.localPosition;
            Vector3 spritePos = sprite.transform.localPosition;

            // Moves x by one window width toward the centre: with width 720, a button pushed out
            // to 812 returns to 92.
            buttonPos.x = buttonPos.x - (windowSize.x * buttonPos.x) / Mathf.Abs(buttonPos.x);
            spritePos.x = spritePos.x - (windowSize.x * spritePos.x) / Mathf.Abs(spritePos.x);

            float duration = 0.4f;
            TweenPosition tpButton = TweenPosition.Begin(button.gameObject, duration, buttonPos);
            tpButton.method = UITweener.Method.EaseIn;
            tpButton.steeperCurves = true;

            TweenPosition tpSprite = TweenPosition.Begin(sprite.gameObject, duration, spritePos);
            tpSprite.method = tpButton.method;
            tpSprite.steeperCurves = tpButton.steeperCurves;

            SoundManager.playMapSceneSound(EMapSceneSound.BossHandAppear);
            // for boss open effect
            Vector3 openEffectDest = spritePos;
            // The effect appears at 42% of the window width on the hand's side, 40 units lower,
            // converted into the plate's parent space.
            if (openEffectDest.x != 0) {
                openEffectDest.x = windowSize.x * 0.42f * openEffectDest.x / Mathf.Abs(openEffectDest.x);
            }
            else {
                openEffectDest.x = windowSize.x * 0.42f;
            }
            openEffectDest.y = openEffectDest.y - 40;
            openEffectDest += gameObject.transform.localPosition;
            
            this.Invoke("openEffect", openEffectDest, 0.13f);

            // Boss stages wait 0.66 + 0.4 + 0.78 = 1.84 s before the stage opens, so the slide and
            // effect can finish.
            delayTime += duration + 0.78f;
        }
        
        Debug.Log("effectMgr : " + mapSceneEffectManager);
		if (mapSceneEffectManager != null)
		{
		    var target = FindObjectOfType<CurrentPosObject>();
			// The effect is placed at the marker's world position; FollowTarget then keeps it
			// glued to the marker.
			ParticleSystem particle = mapSceneEffectManager.ShowEffect(mapSceneEffectManager.unlockMap, target.transform.position, 1);
            
            Dictionary<string, GameObject> dict = new Dictionary<string, GameObject>();
            dict.Add("target", target.gameObject);
            dict.Add("follow", particle.gameObject);

            StartCoroutine(FollowTarget(dict));

            Invoke("openPopup", delayTime);
		}
		else {
			openPopup();
		}

		makeButtonMove(md.GetLevel()-1);
	}

    /// <summary>
    /// Copies the "target" object's world position onto the "follow" object every frame for about
    /// 10 seconds of frame time.
    /// </summary>
    IEnumerator FollowTarget(Dictionary<string, GameObject> dict) {
        GameObject target = dict["target"];
        GameObject follow = dict["follow"];

        float accumTime = 0f;
        while (accumTime < 10f) {
            follow.transform.position = target.transform.position;

            accumTime += Time.deltaTime;
            yield return null;
        }
    }

    private void openEffect(Vector3 _dest) {
        MapSceneEffectManager mapSceneEffectManager = MapSceneEffectManager.Instance;
        if (mapSceneEffectManager != null) {
            mapSceneEffectManager.ShowEffect(mapSceneEffectManager.bossOpenEffect, _dest);
        }
    }

    /// <summary>
    /// Called by name through Invoke so the stage opens after the effects have had time to play.
    /// </summary>
    private void openPopup() {
        Debug.Log("###start:: openPopup");
        openMovedIndexMap();
    }

    /// <summary>
    /// End of a move into a locked chapter. If the ticket turns out to be open, the marker snaps
    /// back and the move is retried after 0.1 s. Otherwise the marker starts bouncing and a
    /// purchase popup is shown: the last-ticket popup for the final chapter's ticket, the
    /// ticket-buy prefab for any other.
    /// </summary>
    public void spriteMoveEndedButLocked() {
        Debug.Log("###start:spriteMoveEndedButLocked");
        dStatus = EDragStatus.Stopped;
        int maxIndex = GameDataManager.Instance.LastPlayedStageNumber;

        TicketData td = ticketData;

        if (td == null || ProcessSaveManager.sharedManager.isTicketUnlocked(td)) {
            bounceStop();
            this.Invoke("moveToIndex", maxIndex, 0.1f);
        }
		else {
            // Starts an endless bounce that continues until bounceStop removes the tween.
            bounceCurPosObject();

            // The last chapter's ticket, index MAX_CHAPTER_COUNT - 1, gets its own popup in place
            // of the buy popup.
            if (td.index == GameDataManager.MAX_CHAPTER_COUNT-1) {
                GameObject popupObject = NGUITools.AddChild(mapSceneManager.itemUIPanel.gameObject, lastTicketPopupSample.gameObject);
                LastTicketPopup popup = popupObject.GetComponent<LastTicketPopup>();
                if (popup == null) {
                    return;
                }
            }
            else {
                string path = "Prefab/Map/TicketBuyPopup";
                // The buy popup prefab is loaded from Resources each time rather than taken from
                // an inspector field.
                GameObject popupSource = Resources.Load(path) as GameObject;
                tBuyPopupSample = popupSource.GetComponent<TicketBuyPopup>();

                GameObject popupObject = NGUITools.AddChild(mapSceneManager.itemUIPanel.gameObject, tBuyPopupSample.gameObject);
                TicketBuyPopup popup = popupObject.GetComponent<TicketBuyPopup>();
                if (popup == null) {
                    // Without a popup component, the move is retried so the marker does not stay
                    // stuck bouncing.
                    moveToIndex(maxIndex);
                    return;
                }

                popup.ticketData = td;
            }
		}
    }

    public void spriteMoveEndedButReview() {
        dStatus = EDragStatus.Stopped;
        // The review popup reports back through reviewPopupClosed, which opens the moved-to stage.
        GameObject popupObject = NGUITools.AddChild(mapSceneManager.itemUIPanel.gameObject, reviewPopupSample.gameObject);
        ReviewPopup popup = popupObject.GetComponent<ReviewPopup>();
        if (popup == null) {
            openMovedIndexMap();
            return;
        }
    }

    public void spriteMoveEndedButPopup() {
        Debug.Log("###start:spriteMoveEndedButPopup");
        dStatus = EDragStatus.Stopped;
        int maxIndex = GameDataManager.Instance.LastPlayedStageNumber;

        StageEventData sed = GameDataManager.Instance.getStageEventData(maxIndex);
        // Events with no data or already confirmed just open the stage.
        if (sed == null || UserDataManager.Instance.isConfirmedEventPopup(sed.index)) {
            bounceStop();
            openMovedIndexMap();
        }
        else if (sed.eventType == EStageEventType.EventWickedStagePopup) {
            // Wicked-stage events post the click and tutorial notifications, then continue as a
            // normal move end.
            SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.ClickWickedStage);
            SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.ShowWickedStageTutorial);
            spriteMoveEnded();
        }
        else {
            GameObject popupObject = NGUITools.AddChild(mapSceneManager.itemUIPanel.gameObject, notiEventPopupSample.gameObject);
            NotiEventPopup popup = popupObject.GetComponent<NotiEventPopup>();
            if (popup == null) {
                openMovedIndexMap();
                return;
            }

            // This popup's close path, notiEventPopupClosed, only resumes input and does not open
            // the stage.
            popup.setStageEventData(sed);
        }
    }

    /// <summary>
    /// Plate-local point under the parent's origin, lowered by 80 scaled units. Example: plate at
    /// (0,-1000) with scale 1 gives (0,920).
    /// </summary>
    public Vector3 ticketDest {
        get {
            Vector3 dest = gameObject.transform.localPosition * -1f;
            dest /= windowScaleFactor;
            dest.y = dest.y - 80 * windowScaleFactor;
            return dest;
        }
    }

    /// <summary>
    /// Raises the marker 32 units in 0.2 s; its callback lowers it again, and the two callbacks
    /// alternate until bounceStop.
    /// </summary>
    void bounceCurPosObject() {
        Vector3 offset = new Vector3(0, 32, 0);
        Vector3 position = currentPosObject.transform.localPosition + offset;

        TweenPosition tp = TweenPosition.Begin(currentPosObject, 0.2f, position);
        tp.steeperCurves = true;
        tp.method = UITweener.Method.EaseOut;
        tp.callWhenFinished = "bounceUpEnd";
        tp.eventReceiver = gameObject;
    }

    void bounceUpEnd() {
        Vector3 offset = new Vector3(0, 32, 0);
        Vector3 position = currentPosObject.transform.localPosition - offset;

        TweenPosition tp = TweenPosition.Begin(currentPosObject, 0.2f, position);
        tp.steeperCurves = true;
        tp.method = UITweener.Method.EaseIn;
        tp.callWhenFinished = "bounceCurPosObject";
        tp.eventReceiver = gameObject;
    }

    /// <summary>
    /// Removes the running bounce tween so neither callback fires again, then snaps the marker onto
    /// the last played stage so it does not stop mid-bounce.
    /// </summary>
    void bounceStop() {
        TweenPosition tp = currentPosObject.GetComponent<TweenPosition>();
        if (tp != null) {
            Destroy(tp);
        }
        currentPosObject.transform.localPosition = positionWithBtnIndex(GameDataManager.Instance.LastPlayedStageNumber);
    }

    public void replaceCurrentPosObjectIndex(int index) {
        currentPosObject.transform.localPosition = positionWithBtnIndex(index);
    }

	/// <summary>
	/// Stops the bounce and blocks button presses while the purchase-complete popup shows; the
	/// popup is given this object.
	/// </summary>
	public void ticketUnlocked() {
		bounceStop();

        chapterUnlockAnimating = true;
        string text = Localization.Get("unlock_completed");
        BuyCompleteManager.instance.showPopup(text, gameObject);
	}

    private void buyCompleteManagerEnded() {
        int maxIndex = GameDataManager.Instance.LastPlayedStageNumber;

        // An already unlocked next-chapter button keeps the unlock flag set; otherwise the button
        // plays its unlock animation and then acts as the next-chapter trigger.
        if (!nextChapterButton.isUnlocked) {
            ticketUnlockEnded();
        }
        else {
            chapterUnlockAnimating = true;
        }
    }
    
	private void ticketUnlockEnded() {
        Debug.Log("ticketUnlockEnded()");
		nextChapterButton.callback = OnNextChapterButtonClicked;
        nextChapterButton.PlayeUnlockAnimation();
	}

    private void unlockNextChapter() {
        // The fog glides over 3 s to the first still-locked ticket button, or far off the map when
        // none is locked.
        TweenPosition tp = TweenPosition.Begin(fogSprite.gameObject, 3f, nextFogPosition);
        tp.method = UITweener.Method.EaseIn;
    }

    private void unlockNextChapterButton() {
        gameResume();
        Debug.LogWarning("unlockNexChapterButton() - this should be change");
        int index = GameDataManager.Instance.LastPlayedStageNumber;
        // Here the button list is indexed directly by the stage number, and the button found sets
        // which chapter's buttons appear.
        MapSelectButton myBtn = buttons[index];
        int count = 0;
        float time = 0.24f;

        foreach (MapSelectButton button in buttons) {
            if (myBtn.mapData.GetChapterNumber() == button.mapData.GetChapterNumber()) {
                // Staggers the appearances: the first button at 0.24 s, the second at 0.48 s, and
                // so on.
                float delay = ++count * time;

                this.Invoke("buttonAppear", button, delay);
            }
        }
        Debug.LogWarning("Unlock Animation here!!");
        // The move starts at 0.24 · 7.5 = 1.8 s, enough time for about seven staggered buttons.
        Invoke("buttonAppearEnded", time*7.5f);
    }

    void buttonAppear(MapSelectButton button) {
        button.gameObject.SetActive(true);
        button.setDataWithPrevData();
        // Grows from almost zero to full size in 0.3 s.
        button.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
        TweenScale ts = TweenScale.Begin(button.gameObject, 0.3f, Vector3.one);
        ts.steeperCurves = true;
        ts.method = UITweener.Method.EaseInOut;
    }

    void buttonAppearEnded() {
        int nextIndex = GameDataManager.Instance.LastPlayedStageNumber;
        int level     = GameDataManager.Instance.getMapData(nextIndex).GetLevel();


        // Moves to the stage after the last played one, then clears the unlock flag so buttons
        // accept presses again.
        moveToIndex(nextIndex);
        SoundManager.playMapSceneSound(EMapSceneSound.MoveNewChapterCurrentPosition);
        chapterUnlockAnimating = false;
    }

    void openMovedIndexMap() {
        Debug.Log("###start:: openMovedIndexMap");
        Debug.Log(" - movedIndex =" + movedIndex);

		MapData md = GameDataManager.Instance.getMapData(movedIndex);
		// Finds the button by the level of the moved-to map; the button's map data is what the
		// scene manager opens.
		MapSelectButton button = buttons[md.GetLevel() - 1];
		
        mapSceneManager.mapSceneSelected(button.mapData);
        
    }

	void getReward(OnMapRewardData _data) {
		// Only stamina and money rewards are granted here; other reward types do nothing.
		switch (_data.type) {
		case EOnMapRewardType.Stamina:
			UserDataManager.Instance.addHeart(_data.rewardValue);
			break;

		case EOnMapRewardType.Money:
            MoneyAniManager.instance.addCoinWithAnimation(Vector3.zero, _data.rewardValue, true);
			break;
		}
	}

	void rewardPopupClosed() {
		openMovedIndexMap();
	}

    public void reviewPopupClosed() {
        openMovedIndexMap();
    }

    /// <summary>
    /// Unlike the other close handlers, this one restores input without opening a stage.
    /// </summary>
    public void notiEventPopupClosed() {
        gameResume();
    }

    #region 배경에 의한 좌표 관리
    private void resetEdge() {
        setBoundary();
    }
    #endregion

    void LoadMapGuideData() {
        // The list must be non-empty, because its last element becomes lastMapData, which drives
        // all the chapter-end checks.
        currentMapDataList = GameDataManager.Instance.GetMapDataListByChapter(currentChapter);
        lastMapData        = currentMapDataList[currentMapDataList.Count - 1];
        ticketData         = GameDataManager.Instance.GetTicketData(lastMapData);

        string mapFileName = string.Empty;
        List<Vector3> positions = new List<Vector3>();

        Utility.GetMapGuide(currentChapter, ref mapFileName, ref positions);

        // Without a background file or guide positions the chapter cannot be drawn, so the scene
        // reloads on the previous chapter (never below 1).
        if (mapFileName == string.Empty || positions.Count == 0) {
            this.OnBackChapterButtonClicked();
            return;
        }

        Texture mapTexture = Resources.Load<Texture>("map_bg_canvas/" + mapFileName);
        backgrounds[0].mainTexture = mapTexture;
        // Keeps the texture's aspect ratio at 520 units wide: a 1040×4000 texture gets height
        // 2000. The boundary is rebuilt because it depends on this height.
        backgrounds[0].height = 520 * mapTexture.height / mapTexture.width;
        resetEdge();

        // Set Button Guide Position
        GameObject guideParentObject = GameObject.Find("MapButtonGuide");
        // The guide parent and both chapter buttons start at the background's position, then move
        // up: guides to mid-height, back button 100 up, next button 150 below the top.
        guideParentObject.transform.position = backgrounds[0].transform.position;
        nextChapterButton.transform.position = backgrounds[0].transform.position;
        backChapterButton.transform.position = backgrounds[0].transform.position;

        guideParentObject.transform.localPosition      += Vector3.up * (backgrounds[0].height / 2f);
        backChapterButton.transform.localPosition      += Vector3.up * 100f;
        nextChapterButton.transform.localPosition      += Vector3.up * (backgrounds[0].height - 150);

        for (int i = 0; i < guideParentObject.transform.childCount; i++) {
            Transform child = guideParentObject.transform.GetChild(i);

            // Each guide child is renamed after its map index; children beyond the chapter's stage
            // count are destroyed.
            if (i < currentMapDataList.Count) {
                child.name = "stage_" + currentMapDataList[i].GetIndex();
            }
            else {
                // Destroy takes effect at the end of the frame, so childCount and the child
                // indices stay stable during this loop.
                Destroy(child.gameObject);
                continue;
            }

            if (i < positions.Count) {
                child.transform.localPosition = positions[i];
            }
            else {
                // Children that have no position in the guide file are destroyed too.
                Destroy(child.gameObject);
            }
        }
    }

	void makeGuideList() {
		positionGuideList = new List<GameObject>();
		int guideCount = guideObject.transform.childCount;

		for (int i = 0; i < guideCount; i++) {
			// Looks for children named stage_1 up to stage_N, where N is the child count; missing
			// names are skipped, so the list can be shorter.
			string guideName = string.Format("stage_{0}", i + 1);
			Transform t = guideObject.transform.FindChild(guideName);
			if (t != null) {
				positionGuideList.Add(t.gameObject);
			}
		}
		makeMissingGuide();
        // Guides must exist before LoadMapGuideData positions them; the list holds references, so
        // the renaming done there does not affect it.
        LoadMapGuideData();
	}

	void makeMissingGuide() {
		// Only web-loaded data can have more stages than the scene has guides.
		if (GameDataManager.Instance.gameDataLoadingType != EGameDataLoadingType.InWeb) return;

		int gCount = positionGuideList.Count;
        int dataCount = GameDataManager.Instance.getAllMapData().Count;
		
		if(gCount < dataCount ) {
			GameObject lastGuide = positionGuideList.Last();
			float lastPosY = lastGuide.transform.localPosition.y + 200;

			// Extra guides form a 5-column grid starting 200 units above the last guide: columns
			// at x -180, -90, 0, 90, 180, rows 100 apart. Example: with 10 guides and 17 stages,
			// the sixth new guide (i 5) is stage_15 at (-180, lastY + 300).
			for (int i = 0; i < dataCount - gCount; i++) {
				string nameKey = "stage_" + (i + gCount).ToString();
				UISprite newGuide = NGUITools.AddSprite(guideObject, atlas, "map_icon_score");
				
				newGuide.MakePixelPerfect();

				int xIdx = i % 5;
				int yIdx = i / 5;
				float x = -180f + 90 * xIdx;
				float y = lastPosY + 100 * yIdx;

				newGuide.transform.localPosition = new Vector3(x, y, 0);
				newGuide.name = nameKey;
				newGuide.depth = 1;

				positionGuideList.Add(newGuide.gameObject);
			}
		}
	}

	void makeRewardSprites() {
		// Old reward sprites are destroyed before rebuilding so rewards already claimed disappear.
		if (rewardSpriteDic.Values.Count > 0) {
			foreach (UISprite r in rewardSpriteDic.Values) {
				Destroy(r.gameObject);
			}
			rewardSpriteDic.Clear();
		}

        int i = 0;
		foreach (GameObject guide in positionGuideList) {
			// Guide position i is used as the map id for the reward lookup.
			List<OnMapRewardData> rList = GameDataManager.Instance.getOnMapRewardDatasWithMapID(i);
			if (rList != null && rList.Count > 0) {
				int index = 0;
				foreach (OnMapRewardData data in rList) {
					if (!UserDataManager.Instance.isAlreadyGetReward(data.index, i)) {
                        // Unclaimed rewards on one guide are numbered from 1 so that they stack
                        // upward.
                        makeRewardSprite(atlas, guide, data, i, ++index);	
					}					
				}
			}
            i++;
		}
	}

    /// <summary>
    /// Adds one reward icon 15·_count units above the guide. Reward types without a matching sprite
    /// are skipped, and the icon is stored under the map id _index.
    /// </summary>
    void makeRewardSprite(UIAtlas _atlas, GameObject _guide, OnMapRewardData _data, int _index, int _count) {
        if (_data == null) return;

        string spriteName = "reward_";

        switch (_data.type) {
        case EOnMapRewardType.Stamina:
            spriteName += "stamina";
            break;
        case EOnMapRewardType.Money:
            spriteName += "money";
            break;
        case EOnMapRewardType.Item_InGame:
            spriteName += "itemgame";
            break;
        case EOnMapRewardType.Item_BeforeGame:
            spriteName += "itemmap";
            break;
        default:
            spriteName = null;
            break;
        }
        if (spriteName == null)
            return;

        UISprite rewardSprite = NGUITools.AddSprite(gameObject, _atlas , spriteName);

        Vector3 guidePos = _guide.transform.localPosition;
        guidePos.y += 15 * _count;

        // Named "<mapId>/<type>" so each icon is easy to identify in the hierarchy.
        rewardSprite.name = _index.ToString() + "/" + _data.type.ToString();

        rewardSprite.MakePixelPerfect();
        rewardSprite.transform.localPosition = guidePos;
        rewardSprite.depth = 7;

        rewardSpriteDic.Add(_index, rewardSprite);
    }


    #region TicketButtonInstances
    Dictionary<int, MapTicketButton> ticketLockDic;
    public void resetTicketButtons() {
        Debug.LogWarning("resetTicketButtons() <<-- nothing doing now.");
    }

    public void resetFogPosition() {
        fogSprite.transform.localPosition = nextFogPosition;
    }

    /// <summary>
    /// Position of the first ticket button whose ticket is still locked, in dictionary order; when
    /// none is locked it returns y = 100000, well off the map.
    /// </summary>
    Vector3 nextFogPosition {
        get {
            foreach (MapTicketButton ticketButton in ticketLockDic.Values) {
                if (ProcessSaveManager.sharedManager.isTicketUnlocked(ticketButton.ticketData) == false) {
                    return ticketButton.transform.localPosition;
                }
            }
            return new Vector3(0, 100000, 0);
        }
    }
    #endregion

	public void resetButtons() {
		makeButtons();
	}

	void makeButtons() {
		// Old buttons leave the activator list before destruction, so resetActivator never touches
		// a destroyed button.
		if (buttons.Count > 0) {
			foreach (MapSelectButton button in buttons) {
                OnScrollAutoActivator buttonActivator = button.GetComponent<OnScrollAutoActivator>();
                if (buttonActivator != null && activatorList.Contains(buttonActivator)) {
                    activatorList.Remove(buttonActivator);
                }

				Destroy(button.gameObject);
			}
			buttons.Clear();
		}

        foreach (MapData md in currentMapDataList) {
            int index = md.GetIndex();
            makeOneButton(md, index);
        }
	}

	/// <summary>
	/// Clones one stage button and places it on the guide for its level. The chapter's last button
	/// also gets the hand sprite beside it. A boss stage still ahead of the player is pushed one
	/// window width off-screen, with the hand, until spriteMoveEnded reveals it.
	/// </summary>
	MapSelectButton makeOneButton(MapData _m, int _index) {
		MapSelectButton btn = null;

		if (_m != null) {
			// make button
			GameObject newBtnObj = NGUITools.AddChild(gameObject, buttonSample.gameObject);
			btn = newBtnObj.GetComponent<MapSelectButton>();

			if (btn != null) {
				btn.name = "INDEX:" + _m.GetIndex().ToString() + "/" + _m.GetChapterNumber().ToString() + "-" + _m.GetLevel().ToString();

				btn.setDatas(_m);
				buttons.Add(btn);
			}
		}

		// setting activator
		if (btn != null) {
            OnScrollAutoActivator btnActivator = btn.GetComponent<OnScrollAutoActivator>();
            if (btnActivator != null) {
                // The activator watches the plate, so the button is shown or hidden as the plate
                // scrolls.
                btnActivator.movingPanel = gameObject;
                activatorList.Add(btnActivator);
            }
		}

        // Guide lookup uses the level within the chapter, counted from 1, so level 1 uses the
        // first guide.
        GameObject guideObject = positionGuideList[_m.GetLevel() - 1];
        if (guideObject != null) {
            Vector3 pos = guideObject.transform.position;
            if (btn != null) {
                int maxPlayed = GameDataManager.Instance.MaxReachedStageNumber;
                // World position is copied, so the button sits on its guide however the guide
                // parent is placed.
                btn.transform.position = pos;

                // True only while the chapter's last button is being placed, because buttons has
                // then grown to the full stage count.
                if (buttons.Count == currentMapDataList.Count) {
                    // The hand goes on the outer side of the button: to the right for buttons
                    // right of centre, otherwise mirrored with x scale -1.
                    if (btn.transform.localPosition.x > 0) {
                        if (isWeb == false) {
                            // for standalone
                            handSprites[0].transform.localPosition = btn.transform.localPosition + new Vector3(92, 54, 0);
                        }
                        else {
                            // for webgl
                            handSprites[0].transform.localPosition = btn.transform.localPosition + new Vector3(124, 72, 0);
                        }
                    }
                    else {
                        handSprites[0].transform.localScale = new Vector3(-1, 1, 1);
                        if (isWeb == false) {
                            // for standalone
                            handSprites[0].transform.localPosition = btn.transform.localPosition + new Vector3(-92, 54, 0);
                        }
                        else {
                            // for webgl
                            handSprites[0].transform.localPosition = btn.transform.localPosition + new Vector3(-124, 72, 0);
                        }
                    }
                }

                // check boss is me?
                if (_m.bossID >= 0 && UserDataManager.Instance.isTestVersion == false) {
                    // A boss stage is hidden when it is beyond the highest reached index, or when
                    // it is that index and the last game was cleared (clearedStatus above 1).
                    if (_m.GetIndex() > maxPlayed ||
                        (_m.GetIndex() == maxPlayed && 
                            (int)GameManager.Instance.clearedStatus > 1)) {

                        UISprite sprite = handSprites[0];

                        Vector3 spritePos = (sprite != null ? sprite.transform.localPosition : Vector3.zero);
                        Vector2 winSize = Utility.WindowSize;
                        // One window width in the hand's own direction: width 720 moves a hand at
                        // 92 to 812, off-screen.
                        float dX = winSize.x * spritePos.x / Mathf.Abs(spritePos.x);
                        sprite.transform.localPosition += Vector3.right * dX;
                        btn.transform.localPosition += Vector3.right * dX;
                    }
                }
            }

            UISprite guideSprite = guideObject.GetComponent<UISprite>();
            if (guideSprite != null && _m != null) {
                // The guide marker is hidden once a button covers it.
                guideSprite.alpha = 0;
            }
            else {
                guideSprite.alpha = 0.3f;
            }
        }

		return btn;
	}

	// Update is called once per frame
	void Update() {
		if (dStatus == EDragStatus.Touched) {
			draggedTime += Time.deltaTime;
		}
		else if (dStatus == EDragStatus.Released) {
			// Moves by this frame's velocity, then reduces the speed along prevDirection by 1611
			// units per second each second.
			Vector3 move = new Vector3(0, slideVelocity * Time.deltaTime, 0f);
			slideVelocity -= (fraction * Time.deltaTime * prevDirection);
			
			// Stops once the speed along the drag direction falls below 1 unit per second; with
			// prevDirection 0 (no drag yet) this is true at once.
			if (slideVelocity * prevDirection < 1) {
				slideVelocity = 0;
				dStatus = EDragStatus.Stopped;
			}
			else {
				Vector3 dest = gameObject.transform.localPosition + move;
                
                Vector3 inside = positionInside(dest);
				// Reaching the boundary ends the fling rather than leaving the plate pressed
				// against the edge.
				if (dest != inside) {
					slideVelocity = 0f;
					dStatus = EDragStatus.Stopped;
				}
				
				gameObject.transform.localPosition = inside;
				resetActivator();
			}
		}
		else if (dStatus == EDragStatus.Animating) {
			resetActivator();
		}
	}

    
	/// <summary>
	/// NGUI calls this with true on touch down and false on release.
	/// </summary>
	void OnPress(bool _isDown) {
		if (_isDown) {
			OnTouchBegan();
		}
		else {
			OnTouchEnded();
		}
	}

	void OnTouchBegan() {
		if (status != EMapPlateStatus.Stopped) {
			return;
		}
		draggedTime = 0;
		originPosition = Utility.TouchedPosition();
		prevTouchedPosition = Utility.TouchedPosition();
		touchedPosition = Utility.TouchedPosition();

		dStatus = EDragStatus.Touched;

		// Converts the touch into the plate's offset frame; each button tests it against itself
		// and the current scale, and the first that accepts becomes the pressed button.
		Vector3 distance = touchedPosition - gameObject.transform.localPosition;

		if (chapterUnlockAnimating == false) {
			foreach (MapSelectButton button in buttons) {
                if (button.pushDown(distance, currentScale)) {
                    touchedButton = button;
                    break;
                }
                    
		    }
		}
	}

	/// <summary>
	/// Moves the plate 1:1 with the first finger's vertical and horizontal movement; NGUI's delta
	/// is ignored in favour of Utility's touch positions.
	/// </summary>
	void OnDrag(Vector2 _delta) {
		if (status != EMapPlateStatus.Stopped) {
			return;
		}

        List<Vector2> touchedPositions = Utility.AllTouchedPosition();
        touchedPosition                = touchedPositions[0];

        //Get velocity of touch
        Vector3 distance = touchedPosition - prevTouchedPosition;
        Vector3 dest     = gameObject.transform.localPosition + new Vector3(distance.x, distance.y, 0);

        // Sign of the vertical step; a zero step keeps the previous sign.
        float direction = distance.y != 0 ? distance.y/Mathf.Abs(distance.y) : prevDirection;
        // On a change of direction the timer and start point reset, so the release fling uses only
        // the final stroke.
        if (direction != prevDirection) {
            draggedTime = 0;
            prevDirection = direction;
            originPosition = prevTouchedPosition;
        }

        //Modify dest
        dest = positionInside(dest);
        gameObject.transform.localPosition = dest;
        resetActivator();

        prevTouchedPosition = touchedPosition;
        float onTouched = Vector3.Distance(originPosition, touchedPosition);
        // Moving more than 40 units from the stroke start clears touchCount.
        if (onTouched > 40) {
            touchCount = 0;
        }
	}

    /// <summary>
    /// The first call records the finger spacing. Later calls scale from the current zoom limit by
    /// spacing/initial spacing, clamped between smallerScale and biggerScale. Example: base 1,
    /// spacing 200 then 150 gives 0.75 before the clamp.
    /// </summary>
    void pinchAction(Vector2 _prev, Vector2 _next) {
        if (currentTouchDistance == 0) {
            initialTouchDistance = Vector2.Distance(_prev, _next);
            currentTouchDistance = initialTouchDistance;
            prevTouchDistance = initialTouchDistance;
        }
        else if (_prev != _next) {
            currentTouchDistance = Vector2.Distance(_prev, _next);
            float standardScale = isZoomed == false ? smallerScale : biggerScale;
            float scaleRate = currentTouchDistance / initialTouchDistance;
            float nextScale = standardScale * scaleRate;
            
            if (nextScale < smallerScale) {
                nextScale = smallerScale;
            }
            if (nextScale > biggerScale) {
                nextScale = biggerScale;
            }

            currentScale = nextScale;
            resetEdge();

            // When pinching in, the plate shifts toward the finger by the shrink fraction, so
            // content under the finger moves less.
            if (scaleRate < 1) {
                Vector3 offset = touchedPosition - positionBeforeZooming;
                offset *= (1f - scaleRate);
                Vector3 pos = gameObject.transform.localPosition + offset;
                gameObject.transform.localPosition = pos;
            }

            gameObject.transform.localScale = new Vector3(nextScale, nextScale, 1f);
            prevTouchDistance = currentTouchDistance;
        }
    }

    /// <summary>
    /// Clamps each axis to the boundary. Because left and right are both 0, x always ends at 0.
    /// Example: with top 0 and bottom -1360, y 50 becomes 0 and y -1500 becomes -1360.
    /// </summary>
    Vector3 positionInside(Vector3 _dest)
    {
        Vector3 dest = _dest;

        if (dest.x < boundary.left) { 
			dest.x = boundary.left; 
		}
		if (dest.y < boundary.bottom) { 
			dest.y = boundary.bottom; 
		}
		if (dest.x > boundary.right) { 
			dest.x = boundary.right; 
		}
		if (dest.y > boundary.top) {
			dest.y = boundary.top;
		}
        return dest;
    }


    public void setAllButtonIsEnabled(bool _value) {
        foreach (MapSelectButton button in buttons) {
            button.isEnabled = _value;
        }
    }

	/// <summary>
	/// Decides between a tap and a drag on release. If the finger stayed within 30 units of its
	/// stroke start, the pressed button fires; otherwise the press is cancelled and the plate
	/// starts to fling.
	/// </summary>
	void OnTouchEnded() {
		if (status != EMapPlateStatus.Stopped) {
			touchCount = 0;
			return;
		}
        // Clearing the spacing makes the next pinch measure a fresh starting distance.
        currentTouchDistance = 0;
		float onTouched = Vector3.Distance(touchedPosition, originPosition);
        touchCount = 0;

		if (touchedButton != null) {
			if (onTouched < 30f) {
				touchedButton.pushUp();
				dStatus = EDragStatus.Stopped;
			}
			else {
				// touchCancle 했을 때 그냥 slide
				touchedButton.pushCancel();
				dStatus = EDragStatus.Released;
			}
			touchedButton = null;
			touchCount = 0;
		}
		else {
			dStatus = EDragStatus.Released;
		}

       if (touchCount >= 2 || currentTouchDistance > 0) {
            bool zoomState = !isZoomed;
            setZoom(zoomState, null);
            touchCount = 0;
        }

       // Saved for pinchAction, which measures the zoom-out offset from here.
       positionBeforeZooming = gameObject.transform.localPosition;
       isPinchMove = false;
       startRelease();
    }

    /// <summary>
    /// Fling speed is the vertical distance of the last stroke divided by its duration. Example:
    /// 300 units in 0.25 s gives 1200/s, minus one frame of deceleration (about 27 at 60 fps). A
    /// zero duration gives no fling.
    /// </summary>
    void startRelease() {

        if (dStatus != EDragStatus.Released)
            return;
        float distance = touchedPosition.y - originPosition.y;
        float velocity = draggedTime != 0 ? distance / draggedTime : 0f;

        slideVelocity = velocity - fraction * Time.deltaTime;
    }

    public void setZoom(bool _value, MapSelectButton _button) {
    }



    /// <summary>
    /// Plate position for a zoom change around the touch point, clamped to the boundary.
    /// </summary>
    Vector3 positionWhenScaleChanged(bool _isZoom) {
        Vector3 dest = Vector3.zero;

        if (!_isZoom) {
            dest = (touchedPosition + gameObject.transform.localPosition) / biggerScale;
        }
        else {
            dest = (touchedPosition * -currentScale) + (gameObject.transform.localPosition * currentScale); 
        }

   

        dest = positionInside(dest);
        return dest;
    }

    /// <summary>
    /// Places the plate at once, without a tween, on a stage. Earlier chapters map to the back
    /// button, later chapters to the next-chapter button, and this chapter to the stage's button by
    /// level. An unknown index leaves the plate where it is.
    /// </summary>
    public void setPosition(int _index) {
        MapData md = GameDataManager.Instance.getMapData(_index);
        int maxIndex = GameDataManager.Instance.MaxReachedStageNumber;
        if (md == null) return;

        if (md.GetChapterNumber() < currentChapter) {
            Vector3 dest = platePositionWithIndex(-1);
            gameObject.transform.localPosition = dest;
        }
        else if (md.GetChapterNumber() > currentChapter) {
            Vector3 dest = platePositionWithIndex(buttons.Count);
            gameObject.transform.localPosition = dest;
        }
        else {
            Vector3 dest = platePositionWithIndex(md.GetLevel() - 1);
            gameObject.transform.localPosition = dest;
        }
		// The plate jumped, so the activators are refreshed to show what is now in view.
		resetActivator();
    }

    /// <summary>
    /// Marker position for map index _index: 2 units right and 40 units above the target button. A
    /// missing map means the slot past the last button, and out-of-range or unknown targets give
    /// the zero vector.
    /// </summary>
    Vector3 positionWithBtnIndex(int _index) {
        int maxPlayStage = GameDataManager.Instance.MaxReachedStageNumber;
        int lastPlayStage = GameDataManager.Instance.LastPlayedStageNumber;
        int totalStageCount = GameDataManager.Instance.MapDataCount;

        MapData md = GameDataManager.Instance.getMapData(_index);
        int levelToSet = 0;
        int nextBtnIdx = 0;
        if (md == null) {
            levelToSet = totalStageCount;
            nextBtnIdx = buttons.Count;
        }
        else {
            levelToSet = md.GetLevel();
            nextBtnIdx = levelToSet - 1;
        }
        
        if (nextBtnIdx < 0 || nextBtnIdx > buttons.Count) {
            return Vector3.zero;
        }


        bool isUnlocked = ProcessSaveManager.sharedManager.isTicketUnlocked(ticketData);
        Vector3 pos = Vector3.zero;

        // When the next chapter's ticket is locked and _index is the first stage beyond this
        // chapter, the marker sits on the next-chapter button.
        if (isUnlocked == false && _index ==  maxPlayStage && maxPlayStage == lastMapData.GetIndex()+1) {
            pos = nextChapterButton.transform.localPosition + new Vector3(2, 40, 0);
            Vector2 windowSize = Utility.WindowSize;
            // x values past the half window wrap by one window width: with width 720, x 400
            // becomes -320.
            if (Mathf.Abs(pos.x) > windowSize.x * 0.5f) {
                pos.x = pos.x - (windowSize.x * pos.x) / Mathf.Abs(pos.x);
            }
        }
        else if (md != null && md.GetChapterNumber() < currentChapter) {
            pos = backChapterButton.transform.localPosition + new Vector3(2, 40, 0);
            Vector2 windowSize = Utility.WindowSize;
            if (Mathf.Abs(pos.x) > windowSize.x * 0.5f) {
                pos.x = pos.x - (windowSize.x * pos.x) / Mathf.Abs(pos.x);
            }
        }
        else if (nextBtnIdx < buttons.Count) {
            MapSelectButton btnToSet = buttons[nextBtnIdx];
            pos = btnToSet.transform.localPosition + new Vector3(2, 40, 0);
            Vector2 windowSize = Utility.WindowSize;
            if (Mathf.Abs(pos.x) > windowSize.x * 0.5f) {
                pos.x = pos.x - (windowSize.x * pos.x) / Mathf.Abs(pos.x);
            }
        }
        else {
            return Vector3.zero;
        }
        return pos;
    }

	Vector3 platePositionWithIndex(int _buttonIndex) {
        Vector3 dest = Vector3.zero;

	    // Index -1 means the back button and buttons.Count means the next-chapter button; any
	    // other index outside the range falls to the button one below it.
	    if (_buttonIndex > -1 && _buttonIndex < buttons.Count) {
	        MapSelectButton btnToSet = buttons[_buttonIndex];
            dest = btnToSet.transform.localPosition;
        }
	    else if (_buttonIndex == buttons.Count) {
            dest = nextChapterButton.transform.localPosition;
	    }
        else if (_buttonIndex == -1) {
            dest = backChapterButton.transform.localPosition;
        }
	    else {
	        MapSelectButton btnToSet = buttons[_buttonIndex - 1];
            dest = btnToSet.transform.localPosition;
        }
	    
        // Negating and scaling gives the plate offset that brings the target to the parent's
        // origin: a button at (0,900) with scale 1 gives (0,-900), then clamped.
        dest *= -1f * currentScale;
        dest = positionInside(dest);
		return dest;
    }

    void zoomEnded() {
        if (status == EMapPlateStatus.Zooming) {
            status = EMapPlateStatus.Stopped;
        } 
    }

    public void moveToCurrent() {
        int index = GameDataManager.Instance.LastPlayedStageNumber;
        MapData md = GameDataManager.Instance.getMapData(index);
        // Looks up the button of the last played stage by its level within the chapter.
        MapSelectButton button = buttons[md.GetLevel() - 1];
        setZoom(true, button);
    }

    public void moveToHighest() {
        int index = GameDataManager.Instance.MaxReachedStageNumber;
        MapData md = GameDataManager.Instance.getMapData(index);
        // Same lookup for the highest reached stage.
        MapSelectButton button = buttons[md.GetLevel() - 1];
        setZoom(true, button);
    }

	/// <summary>
	/// Blocks input while a popup or game start is in progress: buttons are disabled, status
	/// Started makes the touch handlers return, and the "here" effect moves off-screen to x 1600.
	/// </summary>
	public void gameReady() {
		setAllButtonIsEnabled(false);
		status = EMapPlateStatus.Started;

		if (hereEffect != null) {
			hereEffect.transform.localPosition = new Vector3(1600, 0, -50);
		}
	}

	/// <summary>
	/// Reverses gameReady: buttons on, touches accepted, and the effect back at the marker offset
	/// (-2,-40).
	/// </summary>
	public void gameResume() {
		setAllButtonIsEnabled(true);
		status = EMapPlateStatus.Stopped;

		if (hereEffect != null) {
			hereEffect.transform.localPosition = new Vector3(-2, -40, -50);
		}
	}

    public void resetFriendsPosObjs() {
        foreach (FriendPosObject friendPosObject in friendPosObjects) {
            Destroy(friendPosObject.gameObject);
        }
        friendPosObjects.Clear();
    }

    public void makeFriendsPosObj(Buddy buddy) {
        if (buddy == null) return;
		// A friend is shown at the stage after the one they reached, and only if that stage is in
		// this chapter.
		int nextStage = buddy.stage + 1;
		MapData md = GameDataManager.Instance.getMapData(nextStage);
		if (md == null) return;
		if (md.GetChapterNumber() != currentChapter) return;
		Vector3 friendPos = positionWithBtnIndex(nextStage);

		GameObject friendPosObject = NGUITools.AddChild(gameObject, friendsPosObjSample.gameObject);
		// Offset 30 units right of the marker position so the friend does not cover the player's
		// marker.
		friendPosObject.transform.localPosition = friendPos + new Vector3(30f, 0f, 0f);
		FriendPosObject fpo = friendPosObject.GetComponent<FriendPosObject>();
		fpo.setBuddy(buddy);
		friendPosObjects.Add(fpo);
    }

	protected void OnFacebookConnected(Notification notification) {

	}

	protected void OnFacebookMyInfoLoaded(Notification notification) {
		// The notification must carry a bool under "result"; only a successful load of the
		// player's info updates the marker.
		bool result = (bool)notification.userInfo["result"];
		if (result) {
			if (FBManager.sharedManager.IsLogin()) {
				Buddy me = SceneSingleton<BuddyManager>.Instance.Me();
				CurrentPosObject cpo = currentPosObject.GetComponent<CurrentPosObject>();
				if (cpo != null) {
					cpo.setBuddy(me);
				}
			}
		}
	}

	protected void OnFacebookDisconnected(Notification notification) {
        resetFriendsPosObjs();
	}

	protected void OnBuddyListUpdated(Notification notification) {
		// Rebuilds the friend markers from scratch so removed buddies disappear.
		resetFriendsPosObjs();
		for (int i = 0; i < BuddyManager.Instance.buddyCount; i++) {
			Buddy buddy = BuddyManager.Instance.getBuddy(i);
			if (buddy.buddy_type == Buddy.BuddyType.TYPE_FACEBOOK) {
				if (!buddy.isMe) {
					makeFriendsPosObj(buddy);
				}
			}
		}
	}

	/// <summary>
	/// Shown at most once: the flag is cleared when the popup appears. The action type is set on
	/// the prefab before cloning, so the copy starts in invite mode.
	/// </summary>
	private bool makeInviteFriendsPopup() {
		if (FBManager.sharedManager.IsLogin() == false) return false;
		if (UserDataManager.Instance.canShowInviteFriendsPopup) {
			inviteFriendsPopupSample.action_type = InviteFriendsPopup.ACTION_TYPE.TYPE_INVITE;
			GameObject newPopupObject = NGUITools.AddChild(mapSceneManager.itemUIPanel.gameObject, inviteFriendsPopupSample.gameObject);
            InviteFriendsPopup theNewPopup = inviteFriendsPopupSample.GetComponent<InviteFriendsPopup>();
			if (theNewPopup != null) {
				UserDataManager.Instance.canShowInviteFriendsPopup = false;
				gameReady();
                return true;
			}
		}
        return false;
	}

	private bool makeFirstPurchaseEventPopup() {
        return false;
	}

	/// <summary>
	/// Runs the start-of-session popups in order: daily bonus, invite friends, purchase event. With
	/// null it tries them from the start; given a popup that just closed, it tries the ones after
	/// that popup's type. It returns true when one is shown, and resumes input when the chain runs
	/// out, except for popup types not listed here.
	/// </summary>
	public bool NextGameInitialPopop(PopupBase _popup = null) {        
        if (_popup == null) {
            if (makeDailyBonusPopup() == false) {
                if (makeInviteFriendsPopup() == false) {
                    if (makeFirstPurchaseEventPopup() == false) {
                        return false;
                    }
                    return true;
                }
                return true;
            }
            return true;
        }
        
        // Example: after the daily bonus closes, a player not logged in gets no invite, the
        // purchase step returns false, so input resumes and the result is false.
        if (_popup.GetType() == typeof(DailyBonusPopup)) {
            if (makeInviteFriendsPopup() == false) {
                if (makeFirstPurchaseEventPopup() == false) {
                    gameResume();
                    return false;
                }
                return true;
            }
            return true;
        }
        if (_popup.GetType() == typeof(InviteFriendsPopup)) {
            if (makeFirstPurchaseEventPopup() == false) {
                gameResume();
                return false;
            }
            return true;
        }
        if (_popup.GetType() == typeof(PurchaseEventPopup)) {
            gameResume();
            return false;
        }
        
        return false;
	}


    /// <summary>
    /// A locked ticket runs the locked flow (bounce plus purchase popup). Otherwise the saved
    /// chapter number goes up by one and the map scene reloads on it.
    /// </summary>
    public void OnNextChapterButtonClicked() {
        Debug.Log(lastMapData.GetIndex() + "   " + GameDataManager.Instance.MaxReachedStageNumber);
        bool isUnlocked = ProcessSaveManager.sharedManager.isTicketUnlocked(ticketData);

        if (isUnlocked == false) {
            spriteMoveEndedButLocked();
        }
        else {
            // This local shadows the field and is read from the saved data, not from the field set
            // in Start.
            int currentChapter = UserDataManager.Instance.CurrentChapterNumber;

            ++currentChapter;
            UserDataManager.Instance.CurrentChapterNumber = currentChapter;

            SceneTransformManager.moveScene("map new");
        }
    }

    public void OnBackChapterButtonClicked() {
        int currentChapter = UserDataManager.Instance.CurrentChapterNumber;

        currentChapter -= 1;

        // Chapter numbers start at 1, so going back from chapter 1 reloads chapter 1.
        if (currentChapter < 1) {
            currentChapter = 1;
        }
        UserDataManager.Instance.CurrentChapterNumber = currentChapter;

        SceneTransformManager.moveScene("map new");
    }
}
