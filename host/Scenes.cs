using System.Collections.Generic;
using UnityEngine;
using static Host.Kit;

namespace Host
{
	/// <summary>
	/// The scene lists: the root objects and components each scene holds, in an order that keeps
	/// the start-order dependencies, and the few values a placeholder cannot give (arrays the code
	/// indexes, names it finds, samples with their buttons). The engine fills the rest.
	/// </summary>
	public static class Scenes
	{
		// UIRoot height in virtual units: the code lays out for a 480-unit wide window
		// (Utility.WindowScaleFactor), 800 high on a 720 x 1280 screen gives 450 x 800.
		const int ManualHeight = 800;

		// Map stage guides: the most stages a chapter has in mapdata-table (MapPlateDraggable finds
		// the guides by level, "stage_1"...).
		const int GuidesPerChapter = 17;

		public static void Register()
		{
			Engine.RegisterScene("intro", Intro);
			Engine.RegisterScene("map new", Map);
			Engine.RegisterScene("game", Game);
		}

		/// <summary>The UI root every scene has: UIRoot, the main camera and the shared UI panel.</summary>
		static GameObject UIRootObject()
		{
			GameObject root = Obj("UI Root");
			root.AddComponent<UIRoot>().manualHeight = ManualHeight;
			root.AddComponent<UIPanel>();
			root.AddComponent<UIPanelFinder>();
			GameObject camera = Obj("Camera", root);
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<UICamera>();
			root.AddComponent<AtlasLoader>();
			return root;
		}

		// ---------------------------------------------------------------- intro

		static void Intro()
		{
			GameObject ui = UIRootObject();

			IntroSceneTransformManager transform = Add<IntroSceneTransformManager>("IntroSceneTransformManager", ui);
			transform.darkness = Sprite("Darkness", transform.gameObject);

			IntroSceneManager manager = Add<IntroSceneManager>("IntroSceneManager", ui);
			Button("StartButton", manager.gameObject, manager, "startGame");
			// shown by the manager when it asks for a Facebook start
			manager.buttonFacebook = Obj("FacebookStartButton", manager.gameObject);
			manager.buttonFacebook.SetActive(false);

			Add<IntroSceneEffectManager>("IntroSceneEffectManager", ui);
			Add<IntroScenePopupManager>("IntroScenePopupManager", ui);
			Add<GameStartManager>("GameStartManager", ui);
			// the test-version switch: every stage open on the map (MapData.isUnlocked)
			Tappable<TestModeButton>("TestModeButton", ui).transform.localPosition = new Vector3(180f, -340f, 0f);

			LoadingPanel loading = Add<LoadingPanel>("LoadingPanel", ui);
			loading.alertPopupSample = Prefab<GameAlertPopup>("Samples/GameAlertPopup");

			MapSceneSound sound = Add<MapSceneSound>("MapSceneSound", ui);
			sound.sfxList = Clips("sfx_", System.Enum.GetValues(typeof(EMapSceneSound)).Length);
		}

		// ---------------------------------------------------------------- map

		static void Map()
		{
			GameObject ui = UIRootObject();
			UIPanel itemPanel = Add<UIPanel>("ItemUIPanel", ui);
			itemPanel.depth = 10;
			Obj("EffectLayer", ui);

			Add<MapScenePopupManager>("MapScenePopupManager", ui);
			MapSceneSound sound = Add<MapSceneSound>("MapSceneSound", ui);
			sound.sfxList = Clips("sfx_", System.Enum.GetValues(typeof(EMapSceneSound)).Length);
			Add<MapSceneEffectManager>("MapSceneEffectManager", ui);
			// the hearts display at the top takes taps (the stamina popup); the timer charges hearts
			Tappable<HeartManager>("HeartManager", ui).transform.localPosition = new Vector3(-150f, 360f, 0f);
			Add<HeartTimerActivator>("HeartTimerActivator", ui);
			// the purchase helper the shops find (FindObjectOfType)
			Add<IAPHelper>("IAPHelper", ui).alertPopupSample = Prefab<GameAlertPopup>("Samples/GameAlertPopup");
			Add<MoneyAniManager>("MoneyAniManager", ui);
			Add<BuyCompleteManager>("BuyCompleteManager", ui);

			MapPlateDraggable plate = MapPlate(ui);

			MapSceneManager manager = Add<MapSceneManager>("MapSceneManager", ui);
			manager.itemUIPanel = itemPanel;
			manager.popupSample = Prefab<GameStartPopup>("Samples/GameStartPopup");
			manager.stageRankPopupSample = Prefab<StageRankPopup>("Prefab/Common/StageRankPopup");
			manager.lPopupSample = Prefab<LevelUpPopup>("Samples/LevelUpPopup");

			SceneTransformManager transform = TransformManager(ui);
			transform.plateForMapScene = plate;

			WickedStageManager wicked = Add<WickedStageManager>("WickedStageManager", ui);
			wicked.itemUIPanel = itemPanel;
			wicked.popupSample = Prefab<WickedStageGameStartPopup>("Samples/WickedStageGameStartPopup");

			// the map buttons: each takes its own OnClick; they sit in the bottom corner, off the plate
			OptionButton option = Tappable<OptionButton>("OptionButton", ui);
			option.transform.localPosition = new Vector3(-180f, -340f, 0f);
			option.buttonBundle = Obj("ButtonBundle", option.gameObject);
			// the bundle the option button opens, stacked above it
			MiniMapButton miniMap = Tappable<MiniMapButton>("MiniMapButton", option.buttonBundle);
			miniMap.transform.localPosition = new Vector3(0f, 100f, 0f);
			// beside the option button: they step aside while its bundle is open (OptionBundleShow)
			StoryBookButton storyBook = Tappable<StoryBookButton>("StoryBookButton", ui);
			storyBook.transform.localPosition = new Vector3(-80f, -340f, 0f);
			storyBook.optionButton = option;
			EventButton eventButton = Tappable<EventButton>("EventButton", ui);
			eventButton.transform.localPosition = new Vector3(20f, -340f, 0f);
			eventButton.optionButton = option;
			// the pointer hint that bobs beside it, and its title
			Add<TweenPosition>("Pointer", eventButton.gameObject).enabled = false;
			Label("Label", eventButton.gameObject);

			Friends(ui, plate);
			MapMenus(ui, option);
			DebugConsole(ui, plate);
		}

		/// <summary>
		/// The test build's console at the right edge (hidden at x 330, its toggle slides it to
		/// x 200): test mode, resets, status, and the log label. The plate waits for the data
		/// loader's "dataLoadEnded" (test mode sends it again to remake the stage buttons).
		/// </summary>
		static void DebugConsole(GameObject ui, MapPlateDraggable plate)
		{
			plate.gameObject.AddComponent<DataLoaderComponent>();
			GameObject console = Obj("DebugConsole", ui);
			console.transform.localPosition = new Vector3(330f, 0f, 0f);
			TestModeToggleButton toggle = Tappable<TestModeToggleButton>("TestModeToggleButton", ui);
			toggle.transform.localPosition = new Vector3(200f, 340f, 0f);
			toggle.console = console;
			TestModeButton testMode = Tappable<TestModeButton>("TestModeButton", console);
			testMode.label = Label("Label", testMode.gameObject);
			Tappable<ResetButton>("ResetButton", console).resetType = EResetType.MapString;
			Tappable<ResetButton>("ResetHeartButton", console).resetType = EResetType.HeartString;
			Tappable<LevelResetButton>("LevelResetButton", console);
			Tappable<GemResetButton>("GemResetButton", console);
			Tappable<StaminaResetButton>("StaminaResetButton", console);
			Tappable<ResetLogButton>("ResetLogButton", console);
			Tappable<StatusDebugButton>("StatusDebugButton", console);
			LogManager log = Add<LogManager>("LogManager", console);
			log.logLabel = Label("LogLabel", log.gameObject);
		}

		/// <summary>
		/// Facebook on the map: the connect button, the login chain's handler (GameStartManager
		/// takes the profile and friend lists to the server in every scene it is in) and the
		/// friends' markers.
		/// </summary>
		static void Friends(GameObject ui, MapPlateDraggable plate)
		{
			Add<GameStartManager>("GameStartManager", ui);
			FacebookButton facebook = Tappable<FacebookButton>("FacebookButton", ui);
			facebook.transform.localPosition = new Vector3(180f, -340f, 0f);
			facebook.ePosition = FacebookButton.E_FACEBOOK_BTN_POS.MAP_SCENE;
			facebook.labelButton = Label("Label", facebook.gameObject);
			facebook.alertPopupSample = Prefab("Samples/GameAlertPopup");
			facebook.reachabilityPopupSample = Prefab("Samples/ReachabilityPopup");
			plate.friendsPosObjSample = Prefab("Samples/FriendPosObject");

			// the mailbox button opens the mailbox popup
			Opener("MessageBoxButton", ui, "Samples/MessageBoxPopup").transform.localPosition = new Vector3(180f, -240f, 0f);
		}

		/// <summary>
		/// The option bundle's buttons that open the settings (with tips and credits), achievements
		/// and leaderboard popups; the roulette, survey and rewarded-ad buttons.
		/// </summary>
		static void MapMenus(GameObject ui, OptionButton option)
		{
			// in the option bundle, above the story book and event buttons
			Opener("SettingButton", option.buttonBundle, "Samples/OptionPopup").transform.localPosition = new Vector3(0f, 400f, 0f);
			Opener("AchievementButton", option.buttonBundle, "Samples/AchievementPopup").transform.localPosition = new Vector3(0f, 500f, 0f);
			Opener("LeaderboardButton", option.buttonBundle, "Samples/OptionLeaderBoardPopup").transform.localPosition = new Vector3(0f, 600f, 0f);

			RouletteButton roulette = Tappable<RouletteButton>("RouletteButton", ui);
			roulette.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(roulette, "OnButtonClicked"));
			roulette.transform.localPosition = new Vector3(180f, 240f, 0f);
			roulette.labelTime = Label("Time", roulette.gameObject);
			roulette.spinAnimation = Add<Animator>("Spin", roulette.gameObject);
			roulette.roulettePanel = Add<RoulettePanel>("RoulettePanel", ui);
			roulette.roulettePanel.gameObject.SetActive(false);

			SurveyButton survey = Tappable<SurveyButton>("SurveyButton", ui);
			survey.transform.localPosition = new Vector3(180f, 140f, 0f);
			survey.alertPopupSample = Prefab<GameAlertPopup>("Samples/GameAlertPopup");
			survey.reachabilityPopupSample = Prefab<ReachabilityPopup>("Samples/ReachabilityPopup");

			// the rewarded video for a heart (adreward-table row 1)
			AdButton ad = Tappable<AdButton>("AdButton", ui);
			ad.transform.localPosition = new Vector3(180f, 40f, 0f);
			ad.eAdButtonPosition = (EAdButtonPosition)1;
			ad.adPopupSample = Prefab<AdPopup>("Samples/AdPopup");
			ad.labelButton = Label("Label", ad.gameObject);
			ad.labelReward = Label("Reward", ad.gameObject);
		}

		/// <summary>The map plate: background, stage guides, marker, chapter buttons, samples.</summary>
		static MapPlateDraggable MapPlate(GameObject ui)
		{
			GameObject go = Obj("MapPlate", ui);
			MapPlateDraggable plate = go.AddComponent<MapPlateDraggable>();

			UITexture background = Add<UITexture>("Background", go);
			background.width = 520;
			background.height = 2080;
			plate.backgrounds = new List<UITexture> { background };

			// found by name (GameObject.Find) and by its children "stage_<level>"
			GameObject guide = Obj("MapButtonGuide", go);
			for (int i = 1; i <= GuidesPerChapter; i++)
				Sprite("stage_" + i, guide);
			plate.guideObject = guide;

			// the boss hand sits beside the boss button: the code divides by its x
			UISprite hand = Sprite("BossHand", go);
			hand.transform.localPosition = new Vector3(92f, 0f, 0f);
			plate.handSprites = new List<UISprite> { hand };
			plate.currentPosObject = Add<CurrentPosObject>("CurrentPos", go).gameObject;
			plate.nextChapterButton = ChapterButton("NextChapterButton", go, plate, "OnNextChapterButtonClicked");
			plate.backChapterButton = ChapterButton("BackChapterButton", go, plate, "OnBackChapterButtonClicked");

			plate.buttonSample = Prefab<MapSelectButton>("Samples/MapSelectButton");
			plate.dbPopupSample = Prefab<DailyBonusPopup>("Samples/DailyBonusPopup");
			plate.inviteFriendsPopupSample = Prefab<InviteFriendsPopup>("Samples/InviteFriendsPopup");
			plate.reviewPopupSample = Prefab<ReviewPopup>("Samples/ReviewPopup");
			plate.lastTicketPopupSample = Prefab<LastTicketPopup>("Samples/LastTicketPopup");
			plate.notiEventPopupSample = Prefab<NotiEventPopup>("Samples/NotiEventPopup");
			plate.rPopupSample = Prefab<RewardPopup>("Samples/RewardPopup");
			return plate;
		}

		static ChapterButton ChapterButton(string name, GameObject parent, MonoBehaviour target, string handler)
		{
			UIButton button = Button(name, parent, target, handler);
			return button.gameObject.AddComponent<ChapterButton>();
		}

		/// <summary>The fade cover and the story cut-scene of the map and game scenes.</summary>
		static SceneTransformManager TransformManager(GameObject ui)
		{
			SceneTransformManager transform = Add<SceneTransformManager>("SceneTransformManager", ui);
			GameObject go = transform.gameObject;
			transform.darkness = Sprite("Darkness", go);

			transform.mirrorObject = Obj("Mirror", go);
			transform.mirrorSprite = Add<UI2DSprite>("MirrorSprite", transform.mirrorObject);
			transform.mirrorDarkSprite = Add<UI2DSprite>("MirrorDark", transform.mirrorObject);
			transform.labels = new List<UILabel>(Labels("Story", transform.mirrorObject, 4));
			transform.nextButton = Button("NextButton", transform.mirrorObject, transform, "nextButtonClicked");
			transform.nextButtonLabel = Label("Label", transform.nextButton.gameObject);

			transform.fullscreenObject = Obj("Fullscreen", go);
			transform.fullscreenSprite = Add<UI2DSprite>("FullscreenSprite", transform.fullscreenObject);
			transform.fullscreenDarkSprite = Add<UI2DSprite>("FullscreenDark", transform.fullscreenObject);
			transform.fullscreenLabels = new List<UILabel>(Labels("Story", transform.fullscreenObject, 4));
			transform.continueButton = Button("ContinueButton", transform.fullscreenObject, transform, "continueButtonClicked");
			transform.continueButtonLabel = Label("Label", transform.continueButton.gameObject);
			// the cutscene is saved hidden; the chapter story shows it
			transform.fullscreenObject.SetActive(false);
			return transform;
		}

		// ---------------------------------------------------------------- game

		static void Game()
		{
			GameObject ui = UIRootObject();
			UIPanel commonPanel = Add<UIPanel>("CommonUIPanel", ui);
			commonPanel.depth = 10;
			Obj("EffectLayer", ui);

			// the board the tile managers share; ImageShaker shakes it
			GameObject board = Obj("TileBoard", ui);
			board.AddComponent<ImageShaker>();

			SceneTransformManager transform = TransformManager(ui);
			// the story cut-scene belongs to the map
			LeaveNull(transform, "plateForMapScene");

			GameSceneSound sound = Add<GameSceneSound>("GameSceneSound", ui);
			sound.sfxList = Clips("sfx_", SfxCount);
			sound.bgmList = Clips("bgm_", System.Enum.GetValues(typeof(EGameSceneBGM)).Length);
			Add<GameSceneEffectManager>("GameSceneEffectManager", ui);
			Add<EffectManager>("EffectManager", ui);

			// what TileManager.Awake looks up, made before it; TimeBombManager's Start must run before
			// TileManager's
			Add<TimeBombManager>("TimeBombManager", ui).tileBoard = board;
			Add<GravityManager>("GravityManager", ui);
			MirrorManager mirror = Add<MirrorManager>("MirrorManager", ui);
			mirror.tileBoard = board;
			mirror.mirrorPrefab = Prefab<Mirror>("Samples/Mirror");
			BossBattleManager boss = Add<BossBattleManager>("BossBattleManager", ui);
			// the arm's first child is where its projectiles leave from
			boss.armSprite = Sprite("armSprite", boss.gameObject);
			// the arm reaches in above the board's left side: a projectile from the board's centre
			// (the centre tile's own spot) would never see its distance change and never land
			boss.armSprite.transform.localPosition = new Vector3(-240, 360, 0);
			Obj("Fingertip", boss.armSprite.gameObject);
			Add<BossAIManager>("BossAIManager", ui);
			Add<GameSceneUIManager>("GameSceneUIManager", ui);
			TileTutorialManager tutorial = Add<TileTutorialManager>("TileTutorialManager", ui);
			tutorial.layerSampleList = new List<TutorialLayer>
			{
				Prefab<TutorialLayer>("Samples/Tutorial/Dialogue"),
				Prefab<TutorialLayer>("Samples/Tutorial/Guide"),
				Prefab<TutorialLayer>("Samples/Tutorial/BombShoot"),
				// the bomb-making step is the shoot layer's other mode (TileTutorialManager.blockMatched)
				Prefab<TutorialLayer>("Samples/Tutorial/BombShoot"),
				Prefab<TutorialLayer>("Samples/Tutorial/Dialogue"),
			};
			Add<CauldronManager>("CauldronManager", ui);
			Add<GameEndingManager>("GameEndingManager", ui).resultPopupSample = Prefab<ResultPopup>("Samples/ResultPopup");
			GameSceneTargetManager target = Add<GameSceneTargetManager>("GameSceneTargetManager", ui);
			target.targetObjectSet = TargetObjects(target.gameObject);
			// gauges fill the sprite on their own object
			target.gaugeSpriteFilled = OnSprite<GaugeSpriteFilled>("Gauge", target.gameObject);
			target.secondGaugeSprite = OnSprite<GaugeSpriteFilled>("SecondGauge", target.gameObject);
			Add<BackgroundGridMaker>("BackgroundGridMaker", ui).tileBoard = board;
			Add<SwampManager>("SwampManager", ui).tileBoard = board;
			MagicSwampManager magicSwamp = Add<MagicSwampManager>("MagicSwampManager", ui);
			magicSwamp.tileBoard = board;
			magicSwamp.enchantPopupSample = Prefab<MagicSwampEnchantPopup>("Samples/MagicSwampEnchantPopup");
			TileAnimationMaker animations = Add<TileAnimationMaker>("TileAnimationMaker", ui);
			animations.m4Prefab = Prefab("Samples/TileAnimation/M4");
			animations.m5Prefab = Prefab("Samples/TileAnimation/M5");
			animations.m6Prefab = Prefab("Samples/TileAnimation/M6");
			animations.c45Prefab = Prefab("Samples/TileAnimation/C45");
			animations.c46Prefab = Prefab("Samples/TileAnimation/C46");
			animations.checkPrefab = Prefab("Samples/TileAnimation/Check");
			animations.bigBombPrefab = Prefab("Samples/TileAnimation/BigBomb");
			animations.decayPrefab = Prefab("Samples/TileAnimation/Decay");

			TileManager tiles = Add<TileManager>("TileManager", ui);
			tiles.tileBoard = board;
			tiles.tileSample = Prefab<Tile>("Samples/Tile");
			tiles.crosshairSample = Prefab<Crosshair>("Samples/Crosshair");
			tiles.portalObjectSample = Prefab<PortalObject>("Samples/PortalObject");
			TileAimObject aim = Add<TileAimObject>("AimObject", board);
			// a 5 x 5 grid, indexed column * 5 + row
			aim.aimSpriteList = new List<UISprite>(Sprites("Aim", aim.gameObject, 25));
			tiles.aimObject = aim;

			StarGaugeManager stars = Add<StarGaugeManager>("StarGaugeManager", ui);
			stars.starSprites = new List<UISprite>(Sprites("Star", stars.gameObject, 3));
			stars.gaugeSpriteFilled = OnSprite<GaugeSpriteFilled>("Gauge", stars.gameObject);
			stars.secondGaugeSprite = OnSprite<GaugeSpriteFilled>("SecondGauge", stars.gameObject);

			GameScenePopupManager popups = Add<GameScenePopupManager>("GameScenePopupManager", ui);
			popups.tipPopupSample = Prefab<TutorialTipPopup>("Samples/TutorialTipPopup");
			popups.commonUIPanel = commonPanel;
			// made from the sample when a tip shows
			LeaveNull(popups, "tipPopup");
			// the pause button at the top left opens the quit/retry popup
			Opener("PauseButton", ui, "Samples/OutGamePopup").transform.localPosition = new Vector3(-190f, 370f, 0f);

			GameSceneItemUIManager items = Add<GameSceneItemUIManager>("GameSceneItemUIManager", ui);
			ItemSideUIManager side = Add<ItemSideUIManager>("ItemSideUIManager", items.gameObject);
			// the item bar below the board, where the pickaxe's using bar takes its turn (cards at screen y 163)
			side.transform.localPosition = new Vector3(0f, -200f, 0f);
			side.makingUIType = EItemSideUIType.GameItem;
			side.unlockPopupSampleForGameScene = Prefab<ItemUnlockPopup>("Samples/ItemUnlockPopup");
			side.buttonSample = Prefab<ItemButton>("Samples/ItemButton");
			items.sideUIManager = side;
			// an item's card when it has none left: buy (a tap asks, a second tap buys) or close
			ItemBuyComponent buy = Add<ItemBuyComponent>("ItemBuyComponent", side.gameObject);
			Button("ItemBuyButton", buy.gameObject, buy, "okButtonClicked");
			Button("ItemCancelButton", buy.gameObject, buy, "cancelButtonClicked");
			buy.objectPlayButton = Button("PlayButton", buy.gameObject, buy, "PlayTutorialAnimation").gameObject;
			side.buyComponent = buy;
			items.moreChancePopupSample = Prefab<BuyMoreChancePopup>("Samples/BuyMoreChancePopup");
			// the pickaxe's confirm/cancel bar, below the board (it keeps its Awake position to show at)
			GameObject usingBarObject = Obj("GameSceneItemUsingUIManager", ui);
			usingBarObject.transform.localPosition = new Vector3(0f, -300f, 0f);
			GameSceneItemUsingUIManager usingBar = usingBarObject.AddComponent<GameSceneItemUsingUIManager>();
			Button("OkButton", usingBarObject, usingBar, "okButtonClicked").transform.localPosition = new Vector3(-80f, 0f, 0f);
			Button("CancelButton", usingBarObject, usingBar, "cancelButtonClicked").transform.localPosition = new Vector3(80f, 0f, 0f);
			items.itemUsingUIObject = usingBar;

			Add<TouchManager>("TouchManager", ui);
			Add<UITexture>("Background", ui).gameObject.AddComponent<BackgroundManager>();
			// the purchase helper the continue offer and item buttons find (FindObjectOfType)
			Add<IAPHelper>("IAPHelper", ui).alertPopupSample = Prefab<GameAlertPopup>("Samples/GameAlertPopup");
			Add<MoneyAniManager>("MoneyAniManager", ui);
			Add<BuyCompleteManager>("BuyCompleteManager", ui);
		}

		// GameSceneSound.sfxList is indexed by EGameSceneSound (53 values, BlockMatched takes eight
		// places), and SoundManager.soundCanPlay reads up to index 54.
		const int SfxCount = 55;

		/// <summary>The goal displays, one per EGameSuccessType value, in value order.</summary>
		static TargetObjectManager TargetObjects(GameObject parent)
		{
			TargetObjectManager set = Add<TargetObjectManager>("Targets", parent);
			set.targetObjects = new List<GameSceneTargetObject>();
			foreach (EGameSuccessType type in new[] { EGameSuccessType.OverScore, EGameSuccessType.RemoveShadow, EGameSuccessType.GatherMarble, EGameSuccessType.ShootDwarf, EGameSuccessType.AchieveMission, EGameSuccessType.BreakMirror, EGameSuccessType.CollectSomething, EGameSuccessType.MakeExplosiveBomb })
			{
				GameSceneTargetObject t = Add<GameSceneTargetObject>("Target_" + type, set.gameObject);
				t.successTargetType = type;
				set.targetObjects.Add(t);
			}
			return set;
		}
	}
}
