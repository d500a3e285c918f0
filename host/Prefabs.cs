using System;
using UnityEngine;
using static Host.Kit;

namespace Host
{
	/// <summary>
	/// The prefab list: every path the game loads with Resources.Load, and the samples the scene
	/// lists put in their fields (under "Samples/"), each as its components, children and the
	/// buttons the editor wires (child name -> handler). Everything else is the engine's
	/// placeholder filling.
	/// </summary>
	public static class Prefabs
	{
		// Item animations loaded by ItemUnlockPopup/ItemBuyComponent ("Prefab/Animation/" + name).
		static readonly string[] itemAnimations = { "M4", "M5", "M6", "Magicbrush", "MovePlus", "Randombomb", "Combo9", "Shuffle", "SuperShuffle", "Pickaxe" };

		// Tutorial animations ("Prefab/Animation/tutorial_" + the tutorial table's etc_data).
		static readonly string[] tutorialAnimations = { "swap" };

		// Event map backgrounds (eventstage-table's background) and their stage count (mapdata1..5).
		static readonly int[] eventBackgrounds = { 1, 2 };
		const int EventStagesPerMap = 5;

		public static void Register()
		{
			// ------------------------------------------------------------ paths the game loads
			Resources.RegisterPrefab("Prefab/Common/GemBuyPopup", root =>
				Popup<GemBuyPopup>(root, "CloseButton:popupClosed"));
			Resources.RegisterPrefab("Prefab/Common/StaminaPopup_Ex", root =>
				Popup<StaminaPopup>(root, "CloseButton:energyCancel", "AskFriendButton:askFrinedButtonClicked", "AdChoiceButton:OnNativeAdClickAdChoice"));
			Resources.RegisterPrefab("Prefab/Common/StageRankPopup", root =>
				Popup<StageRankPopup>(root, "OkButton:okButtonClicked", "CloseButton:closeButtonClicked", "FacebookButton:facebookButtonClicked", "AdChoiceButton:OnNativeAdClickAdChoice"));
			Resources.RegisterPrefab("Prefab/Common/MiniMapPopup", root =>
				Popup<MiniMapPopup>(root, "OkButton:okButtonClicked", "CloseButton:closeButtonClicked"));
			Resources.RegisterPrefab("Prefab/Common/StoryBookPopup", root =>
				Popup<StoryBookPopup>(root, "OkButton:okButtonClicked", "CloseButton:closeButtonClicked"));
			Resources.RegisterPrefab("Prefab/Common/TicketBuyPopup", root => TicketBuyPopup(root));
			Resources.RegisterPrefab("Prefab/Map/TicketBuyPopup", root => TicketBuyPopup(root));
			Resources.RegisterPrefab("Prefab/Event/EventWorldMap", root =>
			{
				EventWorldMapPopup popup = Popup<EventWorldMapPopup>(root, "CloseButton:closeButtonClicked");
				Obj("Complete", popup.popupObject);
				Add<EventPlayerPosObj>("EventPosObj", popup.popupObject);
				Add<EventRewardObject>("EventReward", popup.popupObject);
			});
			Resources.RegisterPrefab("Prefab/Event/EventStageClearPopup", root =>
			{
				EventStageClearPopup popup = SmallPopup<EventStageClearPopup>(root);
				// wired in code (Awake) to GetReward
				GameObject get = Obj("GetBtn", popup.popupObject);
				get.AddComponent<UISprite>();
				get.AddComponent<BoxCollider>();
				get.AddComponent<UIButton>();
			});
			foreach (int bg in eventBackgrounds)
				Resources.RegisterPrefab("Prefab/Event/StagePos/StageButtons_" + bg, root =>
				{
					for (int i = 0; i < EventStagesPerMap; i++)
						MapSelectButton(Obj("Stage" + (i + 1), root));
				});
			foreach (string name in itemAnimations)
				Resources.RegisterPrefab("Prefab/Animation/" + name, root =>
				{
					root.AddComponent<Animator>();
					root.AddComponent<AnimationEvent>();
				});
			foreach (string key in tutorialAnimations)
				Resources.RegisterPrefab("Prefab/Animation/tutorial_" + key, root => root.AddComponent<Animator>());
			Resources.RegisterPrefab("Prefab/Animation/ChickenBlock", root => root.AddComponent<UISprite>());

			// ------------------------------------------------------------ samples held in scene fields
			Resources.RegisterPrefab("Samples/GameStartPopup", root => GameStartPopup(root));
			Resources.RegisterPrefab("Samples/WickedStageGameStartPopup", root =>
				Popup<WickedStageGameStartPopup>(root, "StartButton:startButtonClicked", "CloseButton:cancelButtonClicked"));
			Resources.RegisterPrefab("Samples/LevelUpPopup", root =>
				Popup<LevelUpPopup>(root, "OkButton:levelUpPopupClose"));
			Resources.RegisterPrefab("Samples/DailyBonusPopup", root =>
				Popup<DailyBonusPopup>(root, "GetButton:getButtonClicked"));
			Resources.RegisterPrefab("Samples/InviteFriendsPopup", root =>
				Popup<InviteFriendsPopup>(root, "OkButton:okButtonClicked", "CloseButton:CloseButtonClicked", "SelectAllButton:ClickSelectAllButton", "WickedFriendsButton:ClickWickedFriendsButton"));
			Resources.RegisterPrefab("Samples/ReviewPopup", root =>
				Popup<ReviewPopup>(root, "OkButton:okButtonClicked", "NoButton:noButtonClicked", "GoReviewButton:goReviewButtonClicked"));
			Resources.RegisterPrefab("Samples/LastTicketPopup", root =>
				Popup<LastTicketPopup>(root, "OkButton:okButtonClicked"));
			Resources.RegisterPrefab("Samples/TicketUnlockedPopup", root =>
				Popup<TicketUnlockedPopup>(root, "OkButton:okButtonClicked"));
			Resources.RegisterPrefab("Samples/NotiEventPopup", root =>
				Popup<NotiEventPopup>(root, "OkButton:okButtonClicked"));
			Resources.RegisterPrefab("Samples/GameAlertPopup", root =>
				Popup<GameAlertPopup>(root, "OkButton:okButtonClicked"));
			Resources.RegisterPrefab("Samples/ReachabilityPopup", root =>
				Popup<ReachabilityPopup>(root, "OkButton:okButtonClicked"));
			Resources.RegisterPrefab("Samples/AdPopup", root =>
				Popup<AdPopup>(root, "ShowAdButton:showAdButtonClicked", "CloseButton:closeButtonClicked"));
			Resources.RegisterPrefab("Samples/MagicSwampEnchantPopup", root =>
				Popup<MagicSwampEnchantPopup>(root, "OkButton:okButtonClicked", "CloseButton:closeButtonClicked"));
			Resources.RegisterPrefab("Samples/BuyMoreChancePopup", root =>
				Popup<BuyMoreChancePopup>(root, "BuyButton:buyButtonClicked", "CloseButton:closeButtonClicked"));
			Resources.RegisterPrefab("Samples/RewardPopup", root =>
			{
				RewardPopup popup = root.AddComponent<RewardPopup>();
				Button("CloseButton", root, popup, "disappear");
			});
			Resources.RegisterPrefab("Samples/ResultPopup", root => ResultPopup(root));
			Resources.RegisterPrefab("Samples/TutorialTipPopup", root =>
				SmallPopup<TutorialTipPopup>(root, "OkButton:okButtonClicked"));
			Resources.RegisterPrefab("Samples/ItemUnlockPopup", root =>
			{
				ItemUnlockPopup popup = SmallPopup<ItemUnlockPopup>(root, "OkButton:okButtonClicked");
				popup.objectPlayButton = Button("PlayButton", popup.popupObject, popup, "PlayTutorialAnimation").gameObject;
			});
			Resources.RegisterPrefab("Samples/MapSelectButton", root => MapSelectButton(root));
			Resources.RegisterPrefab("Samples/Tile", root => Tile(root));
			Resources.RegisterPrefab("Samples/Mirror", root => root.AddComponent<Mirror>());
			Resources.RegisterPrefab("Samples/Crosshair", root => root.AddComponent<Crosshair>());
			Resources.RegisterPrefab("Samples/PortalObject", root => root.AddComponent<PortalObject>());
			Resources.RegisterPrefab("Samples/TileAnimation/M4", root => root.AddComponent<TileAnimationObjectM4>());
			Resources.RegisterPrefab("Samples/TileAnimation/M5", root => root.AddComponent<TileAnimationObjectM5>());
			Resources.RegisterPrefab("Samples/TileAnimation/M6", root => root.AddComponent<TileAnimationObjectM6>());
			Resources.RegisterPrefab("Samples/TileAnimation/C45", root => root.AddComponent<TileAnimationObjectC45>());
			Resources.RegisterPrefab("Samples/TileAnimation/C46", root => root.AddComponent<TileAnimationObjectC46>());
			Resources.RegisterPrefab("Samples/TileAnimation/Check", root => root.AddComponent<TileAnimationObjectCheck>());
			Resources.RegisterPrefab("Samples/TileAnimation/BigBomb", root => root.AddComponent<TileAnimationBigBomb>());
			Resources.RegisterPrefab("Samples/TileAnimation/Decay", root => root.AddComponent<TileAnimationObjectDecay>());
			// one tutorial layer per ETutorialDataType value (Dialogue, Guide, BombShoot, BombMake, Dialogue2)
			Resources.RegisterPrefab("Samples/Tutorial/Dialogue", root =>
			{
				TutorialDialogueLayer layer = root.AddComponent<TutorialDialogueLayer>();
				layer.dialogueObject = Obj("Dialogue", root);
				layer.okButton = Button("OkButton", layer.dialogueObject, layer, "okButtonClicked");
			});
			Resources.RegisterPrefab("Samples/Tutorial/Guide", root =>
			{
				TutorialGuideLayer layer = root.AddComponent<TutorialGuideLayer>();
				layer.okButton = Button("OkButton", root, layer, "okButtonClicked");
			});
			Resources.RegisterPrefab("Samples/Tutorial/BombShoot", root => root.AddComponent<TutorialBombShootLayer>());
			Resources.RegisterPrefab("Samples/Tutorial/BombMake", root =>
			{
				TutorialBombMakeLayer layer = root.AddComponent<TutorialBombMakeLayer>();
				// one picture per kind (M4, M5, M6, match 3)
				layer.textureList = new Texture[] { new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2) };
			});
		}

		// ---------------------------------------------------------------- shapes

		/// <summary>
		/// A PopupBase popup: Darkness (the overlay it fades) and PopupObject (its body) with the
		/// buttons "Child:handler" under it, wired to the popup.
		/// </summary>
		static T Popup<T>(GameObject root, params string[] buttons) where T : PopupBase
		{
			T popup = root.AddComponent<T>();
			popup.darkness = Sprite("Darkness", root);
			popup.darkness.alpha = 0.5f;
			popup.popupObject = Obj("PopupObject", root);
			foreach (string b in buttons)
			{
				string[] pair = b.Split(':');
				Button(pair[0], popup.popupObject, popup, pair[1]);
			}
			// the manager sets the receiver; a popup with a main popup is a sub-popup
			LeaveNull(popup, "popupMain", "messageReceiver");
			return popup;
		}

		/// <summary>A PopupSmallAppear popup: the first button is its nextButton.</summary>
		static T SmallPopup<T>(GameObject root, params string[] buttons) where T : PopupSmallAppear
		{
			T popup = root.AddComponent<T>();
			popup.darkness = Sprite("Darkness", root);
			popup.darkness.alpha = 0.5f;
			popup.popupObject = Obj("PopupObject", root);
			for (int i = 0; i < buttons.Length; i++)
			{
				string[] pair = buttons[i].Split(':');
				UIButton button = Button(pair[0], popup.popupObject, popup, pair[1]);
				if (i == 0)
					popup.nextButton = button.gameObject;
			}
			// with no receiver the popup destroys itself
			LeaveNull(popup, "messageReceiver");
			return popup;
		}

		static void GameStartPopup(GameObject root)
		{
			GameStartPopup popup = Popup<GameStartPopup>(root, "StartButton:startGame");
			popup.closeButton = Button("CloseButton", popup.popupObject, popup, "cancelButtonClicked");
			popup.starSprite = Sprites("Star", popup.popupObject, 3);
			ItemSideUIUsingItem items = Add<ItemSideUIUsingItem>("Items", popup.popupObject);
			items.sceneType = EItemSideUISceneType.Map;
			items.unlockPopupSample = Prefab<ItemUnlockPopup>("Samples/ItemUnlockPopup");
			popup.itemComponent = items;
		}

		static void TicketBuyPopup(GameObject root)
		{
			TicketBuyPopup popup = Popup<TicketBuyPopup>(root, "BuyButton:buyButtonClicked", "StarBuyButton:starBuyButtonClicked", "RequestTicketButton:requestTicketButtonClicked", "CloseButton:closeButtonClicked");
			popup.unlockedPopupSample = Prefab<TicketUnlockedPopup>("Samples/TicketUnlockedPopup");
		}

		static void ResultPopup(GameObject root)
		{
			ResultPopup popup = Popup<ResultPopup>(root, "RetryFailButton:retryWhenFailButtonTouched", "ShareCheckButton:ShareCheckButtonClicked");
			GameObject body = popup.popupObject;
			popup.successNextButton = Button("NextButton", body, popup, "nextButtonTouched");
			popup.successRetryButton = Button("RetrySuccessButton", body, popup, "retryWhenSuccessButtonTouched");
			popup.backButton = Button("CloseButton", body, popup, "closeButtonTouched");
			popup.collectButton = Button("CollectButton", body, popup, "collectButtonTouched");
			popup.starSprites = Sprites("Star", body, 3);
			popup.backStarSprites = Sprites("BackStar", body, 3);
			popup.gStartPopupSample = Prefab<GameStartPopup>("Samples/GameStartPopup");
			popup.gWickedStageStartPopupSample = Prefab<WickedStageGameStartPopup>("Samples/WickedStageGameStartPopup");
			popup.stageRankPopupSample = Prefab<StageRankPopup>("Prefab/Common/StageRankPopup");
		}

		/// <summary>A map stage button: icon, number, three stars, gift and time markers.</summary>
		static MapSelectButton MapSelectButton(GameObject root)
		{
			MapSelectButton button = root.AddComponent<MapSelectButton>();
			// the plate hit-tests its buttons itself (pushDown): no collider of their own
			LeaveNull(root.AddComponent<UIButtonAnimationSH>(), "collider");
			button.bgImage = Sprite("Icon", root);
			button.bgImage.width = 80;
			button.bgImage.height = 80;
			button.nLabel = Label("Number", root);
			button.stars = Sprites("Star", root, 3);
			button.grayStarImage = Sprite("GrayStars", root);
			button.giftImage = Sprite("Gift", root);
			button.timeSprite = Sprite("Time", root);
			button.areaSprite = button.bgImage;
			return button;
		}

		/// <summary>A board tile: its tile, obstacle and cover sprites.</summary>
		static void Tile(GameObject root)
		{
			Tile tile = root.AddComponent<Tile>();
			UISprite t = Sprite("Tile", root);
			TileSprite ts = t.gameObject.AddComponent<TileSprite>();
			ts.sp = t;
			UISprite o = Sprite("Obstacle", root);
			TileObsSprite os = o.gameObject.AddComponent<TileObsSprite>();
			os.sp = o;
			UISprite c = Sprite("Cover", root);
			TileCoverSprite cs = c.gameObject.AddComponent<TileCoverSprite>();
			cs.sp = c;
			Set(tile, "tSprite", t);
			Set(tile, "tSpriteComp", ts);
			Set(tile, "oSprite", o);
			Set(tile, "oSpriteComp", os);
			Set(tile, "cSprite", c);
			Set(tile, "cSpriteComp", cs);
			// added while a tile holds a dwarf, a time bomb, a cauldron or a lit bomb
			LeaveNull(tile, "dwarfComponent", "timeBombComponent", "cauldronComponent", "bombIgniteAnimationComponent");
		}
	}
}
