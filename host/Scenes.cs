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
			Add<HeartManager>("HeartManager", ui);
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
			StoryBookButton storyBook = Tappable<StoryBookButton>("StoryBookButton", option.buttonBundle);
			storyBook.transform.localPosition = new Vector3(0f, 200f, 0f);
			storyBook.optionButton = option;
			EventButton eventButton = Tappable<EventButton>("EventButton", option.buttonBundle);
			eventButton.transform.localPosition = new Vector3(0f, 300f, 0f);
			eventButton.optionButton = option;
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
			// TileManager's (issue 14)
			Add<TimeBombManager>("TimeBombManager", ui).tileBoard = board;
			Add<GravityManager>("GravityManager", ui);
			MirrorManager mirror = Add<MirrorManager>("MirrorManager", ui);
			mirror.tileBoard = board;
			mirror.mirrorPrefab = Prefab<Mirror>("Samples/Mirror");
			Add<BossBattleManager>("BossBattleManager", ui);
			Add<BossAIManager>("BossAIManager", ui);
			Add<GameSceneUIManager>("GameSceneUIManager", ui);
			TileTutorialManager tutorial = Add<TileTutorialManager>("TileTutorialManager", ui);
			tutorial.layerSampleList = new List<TutorialLayer>
			{
				Prefab<TutorialLayer>("Samples/Tutorial/Dialogue"),
				Prefab<TutorialLayer>("Samples/Tutorial/Guide"),
				Prefab<TutorialLayer>("Samples/Tutorial/BombShoot"),
				Prefab<TutorialLayer>("Samples/Tutorial/BombMake"),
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

			GameSceneItemUIManager items = Add<GameSceneItemUIManager>("GameSceneItemUIManager", ui);
			ItemSideUIManager side = Add<ItemSideUIManager>("ItemSideUIManager", items.gameObject);
			side.makingUIType = EItemSideUIType.GameItem;
			side.unlockPopupSampleForGameScene = Prefab<ItemUnlockPopup>("Samples/ItemUnlockPopup");
			items.sideUIManager = side;
			items.moreChancePopupSample = Prefab<BuyMoreChancePopup>("Samples/BuyMoreChancePopup");
			Add<GameSceneItemUsingUIManager>("GameSceneItemUsingUIManager", ui);

			Add<TouchManager>("TouchManager", ui);
			Add<UITexture>("Background", ui).gameObject.AddComponent<BackgroundManager>();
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
