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
				Popup<GemBuyPopup>(root, "CloseButton:popupClosed").buttonSample = Prefab<GemButton>("Samples/GemButton"));
			Resources.RegisterPrefab("Prefab/Common/StaminaPopup_Ex", root => StaminaPopup(root));
			Resources.RegisterPrefab("Prefab/Common/StageRankPopup", root => StageRankPopup(root));
			Resources.RegisterPrefab("Samples/StageRankItemCell", root => StageRankItemCell(root));
			Resources.RegisterPrefab("Prefab/Common/MiniMapPopup", root =>
			{
				MiniMapPopup popup = Popup<MiniMapPopup>(root, "OkButton:okButtonClicked", "CloseButton:closeButtonClicked");
				popup.miniMapItemSample = Prefab("Samples/MiniMapItemCell");
				// a scroll view sits on its clipping panel
				GameObject view = Obj("ScrollView", popup.popupObject);
				view.AddComponent<UIPanel>();
				popup.scrollview = view.AddComponent<UIScrollView>();
				popup.grid = Add<UIGrid>("Grid", view);
			});
			Resources.RegisterPrefab("Prefab/Common/StoryBookPopup", root => StoryBookPopup(root));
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
			// the chicken that lays an egg ("Lay") and flies to another tile
			Resources.RegisterPrefab("Prefab/Animation/ChickenBlock", root =>
			{
				root.AddComponent<UISprite>();
				root.AddComponent<Animator>();
			});

			// ------------------------------------------------------------ samples held in scene fields
			Resources.RegisterPrefab("Samples/GameStartPopup", root => GameStartPopup(root));
			// a coin pack row of the gem shop: a tap asks, a second tap buys
			Resources.RegisterPrefab("Samples/GemButton", root =>
			{
				GemButton gem = root.AddComponent<GemButton>();
				Button("GemBuyButton", root, gem, "buyButtonClicked");
			});
			// a pre-game item slot: it takes its own taps
			Resources.RegisterPrefab("Samples/ItemButton", root =>
			{
				root.AddComponent<UISprite>();
				root.AddComponent<BoxCollider>();
				// the bar hands its buy card to each button
				LeaveNull(root.AddComponent<ItemButton>(), "buyComponent");
			});
			Resources.RegisterPrefab("Samples/ItemRecommandComponent", root =>
			{
				ItemRecommandComponent recommand = root.AddComponent<ItemRecommandComponent>();
				Button("RecommandBuyButton", root, recommand, "okButtonClicked");
				Button("RecommandCancelButton", root, recommand, "cancelButtonClicked");
				// the item's rewarded video (adreward-table row 2: its position is the row the daily cap
				// counts); its button is the recommendation's, not the AdButton's own popup
				AdButton ad = Add<AdButton>("AdButton", root);
				ad.eAdButtonPosition = (EAdButtonPosition)2;
				ad.labelButton = Label("Label", ad.gameObject);
				Button("ShowAdButton", ad.gameObject, recommand, "OnClickShowAd");
				recommand.adButton = ad;
				recommand.adButtonObject = ad.gameObject;
			});
			Resources.RegisterPrefab("Samples/WickedStageGameStartPopup", root => WickedStageGameStartPopup(root));
			// the popups the map's and game's buttons open (Kit.Opener)
			Resources.RegisterPrefab("Samples/OptionPopup", root => OptionPopup(root));
			Resources.RegisterPrefab("Samples/OptionTipPopup", root =>
			{
				OptionTipPopup tips = Popup<OptionTipPopup>(root, "OkButton:okButtonClicked", "CloseButton:closeButtonClicked");
				tips.currentTipTexture = Add<UITexture>("Tip", tips.popupObject);
				tips.tipTextureList = new System.Collections.Generic.List<Texture2D> { new Texture2D(2, 2) { name = "tip_1" }, new Texture2D(2, 2) { name = "tip_2" }, new Texture2D(2, 2) { name = "tip_3" } };
				tips.buttonLabel = Label("Label", tips.transform.Find("PopupObject/OkButton").gameObject);
			});
			Resources.RegisterPrefab("Samples/AchievementPopup", root =>
			{
				AchievementPopup popup = Popup<AchievementPopup>(root, "CloseButton:closeButtonClicked", "GameCenterButton:onGameCenterButtonClicked");
				popup.grid = Add<UIGrid>("Grid", popup.popupObject);
				popup.achievementItem = Prefab("Samples/AchievementItemCell");
			});
			Resources.RegisterPrefab("Samples/OptionLeaderBoardPopup", root =>
			{
				OptionLeaderBoardPopup popup = Popup<OptionLeaderBoardPopup>(root, "OkButton:okButtonClicked", "CloseButton:closeButtonClicked", "GameCenterButton:gameCenterButtonClicked");
				popup.grid = Add<UIGrid>("Grid", popup.popupObject);
				popup.rankItem = Prefab("Samples/RankItemCell");
			});
			Resources.RegisterPrefab("Samples/MessageBoxPopup", root => MessageBoxPopup(root));
			Resources.RegisterPrefab("Samples/OutGamePopup", root =>
			{
				OutGamePopup popup = Popup<OutGamePopup>(root, "OkButton:popupOKClicked", "RetryButton:popupRetryClicked", "CloseButton:closeButtonClicked");
				popup.gStartPopupSample = Prefab<GameStartPopup>("Samples/GameStartPopup");
				popup.gWickedStageStartPopupSample = Prefab<WickedStageGameStartPopup>("Samples/WickedStageGameStartPopup");
			});
			Resources.RegisterPrefab("Samples/LevelUpPopup", root =>
				Popup<LevelUpPopup>(root, "OkButton:levelUpPopupClose"));
			Resources.RegisterPrefab("Samples/DailyBonusPopup", root =>
			{
				DailyBonusPopup popup = Popup<DailyBonusPopup>(root, "GetButton:getButtonClicked");
				// a phase is seven days: a reward and a check mark each
				popup.dayRewardObjects = new EventRewardObject[7];
				popup.dayCheckSprites = new UISprite[7];
				for (int i = 0; i < 7; i++)
				{
					popup.dayRewardObjects[i] = Add<EventRewardObject>("Day" + (i + 1), popup.popupObject);
					popup.dayCheckSprites[i] = Sprite("Check", popup.dayRewardObjects[i].gameObject);
				}
			});
			Resources.RegisterPrefab("Samples/InviteFriendsPopup", root => InviteFriendsPopup(root));
			Resources.RegisterPrefab("Samples/InviteFriendsCell", root => InviteFriendsCell(root));
			Resources.RegisterPrefab("Samples/MessageBoxItemCell", root => MessageBoxItemCell(root));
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
			// a mini map chapter cell and a story book entry take their own taps
			Resources.RegisterPrefab("Samples/MiniMapItemCell", root =>
			{
				root.AddComponent<UISprite>();
				root.AddComponent<BoxCollider>();
				MiniMapItemCell cell = root.AddComponent<MiniMapItemCell>();
				cell.buttonChapter = root.AddComponent<UIButton>();
				// the popup sets them
				LeaveNull(cell, "popup", "grid");
			});
			// an achievement row: three step marks, its texts, gauge and reward button
			Resources.RegisterPrefab("Samples/AchievementItemCell", root =>
			{
				AchievementItemCell cell = root.AddComponent<AchievementItemCell>();
				cell.spStep = Sprites("Step", root, 3);
				cell.objectRewardButton = Button("RewardButton", root, cell, "onRewardButtonClicked").gameObject;
			});
			Resources.RegisterPrefab("Samples/RankItemCell", root => root.AddComponent<RankItemCell>());
			Resources.RegisterPrefab("Samples/StoryBookItem", root =>
			{
				root.AddComponent<UISprite>();
				root.AddComponent<BoxCollider>();
				// the popup sets its parent
				LeaveNull(root.AddComponent<StoryBookItem>(), "popup", "grid", "popupParent");
			});
			Resources.RegisterPrefab("Samples/FriendPosObject", root =>
			{
				FriendPosObject friend = root.AddComponent<FriendPosObject>();
				friend.texturePhoto = Add<UITexture>("Photo", root);
				friend.labelName = Label("Name", root);
			});
			Resources.RegisterPrefab("Samples/Tile", root => Tile(root));
			// the shadow's sprite is on its own object (Mirror.Awake)
			Resources.RegisterPrefab("Samples/Mirror", root =>
			{
				root.AddComponent<UISprite>();
				root.AddComponent<Mirror>();
			});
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
				// its collider holds the touches off the board while it shows (SetBlockInput)
				layer.dialogueObject = Cover("Dialogue", root).gameObject;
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
			popup.darkness = Cover("Darkness", root);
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
			popup.darkness = Cover("Darkness", root);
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
			// the stage number goes in place of "##" (delaySetStage)
			UILabel stage = Label("StageLabel", popup.popupObject);
			stage.text = "Stage ##";
			popup.stageLabelLocal = stage.gameObject.AddComponent<UILocalizeValue>();
			// the map's back button on the popup: it unselects the stage
			Tappable<MapBackButton>("BackButton", popup.popupObject);
			popup.starSprite = Sprites("Star", popup.popupObject, 3);
			popup.recommandComponentSample = Prefab<ItemRecommandComponent>("Samples/ItemRecommandComponent");
			ItemSideUIUsingItem items = Add<ItemSideUIUsingItem>("Items", popup.popupObject);
			items.sceneType = EItemSideUISceneType.Map;
			items.unlockPopupSample = Prefab<ItemUnlockPopup>("Samples/ItemUnlockPopup");
			items.buttonSample = Prefab<ItemButton>("Samples/ItemButton");
			// the item's card: buy (a tap asks, a second tap buys) or close
			ItemBuyComponent buy = Add<ItemBuyComponent>("ItemBuyComponent", items.gameObject);
			Button("ItemBuyButton", buy.gameObject, buy, "okButtonClicked");
			Button("ItemCancelButton", buy.gameObject, buy, "cancelButtonClicked");
			buy.objectPlayButton = Button("PlayButton", buy.gameObject, buy, "PlayTutorialAnimation").gameObject;
			items.buyComponent = buy;
			popup.itemComponent = items;
		}

		/// <summary>The settings: sound and push switches, credits, and the tips button.</summary>
		static void OptionPopup(GameObject root)
		{
			OptionPopup settings = Popup<OptionPopup>(root, "CloseButton:closeButtonClicked", "SfxButton:sfxButtonClicked", "BgmButton:bgmButtonClicked", "PushButton:pushButtonClicked");
			settings.bgmIconSprite = Sprite("BgmIcon", settings.popupObject);
			settings.sfxIconSprite = Sprite("SfxIcon", settings.popupObject);
			settings.pushIconSprite = Sprite("PushIcon", settings.popupObject);
			settings.creditObject = Obj("Credits", settings.popupObject);
			Label("Text", settings.creditObject).text = "credits";
			Button("CreditCloseButton", settings.creditObject, settings, "creditButtonClicked");
			settings.creditObject.SetActive(false);
			// shows the credits (NGUI's UIButtonActivate)
			Tappable<UIButtonActivate>("CreditButton", settings.popupObject).target = settings.creditObject;
			Opener("TipButton", settings.popupObject, "Samples/OptionTipPopup");
		}

		/// <summary>The mailbox: the grid of mail rows, the count badge, the no-mail and connect notices.</summary>
		static void MessageBoxPopup(GameObject root)
		{
			MessageBoxPopup popup = Popup<MessageBoxPopup>(root, "OkButton:okButtonClicked", "CloseButton:closeButtonClicked");
			popup.grid = Add<UIGrid>("Grid", popup.popupObject);
			popup.messageItemSample = Prefab("Samples/MessageBoxItemCell");
			popup.spriteMessageCountBg = Sprite("CountBg", popup.popupObject);
			popup.labelMessageCount = Label("Count", popup.spriteMessageCountBg.gameObject);
			popup.objectNoMessage = Obj("NoMessage", popup.popupObject);
			popup.objectNoMessage.SetActive(false);
			popup.objectFacebook = Obj("Facebook", popup.popupObject);
			popup.objectFacebook.SetActive(false);
		}

		/// <summary>The wicked stage's start popup: start, close, and three invite slots (a friend's picture fills a slot).</summary>
		static void WickedStageGameStartPopup(GameObject root)
		{
			WickedStageGameStartPopup popup = Popup<WickedStageGameStartPopup>(root, "StartButton:startButtonClicked", "CloseButton:cancelButtonClicked");
			popup.inviteButtons = new FacebookFriendInviteButton[3];
			for (int i = 0; i < 3; i++)
			{
				FacebookFriendInviteButton slot = Tappable<FacebookFriendInviteButton>("InviteButton" + i, popup.popupObject);
				slot.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(slot, "onClickInviteButton"));
				slot.popup = popup;
				slot.spAdd = Sprite("Add", slot.gameObject);
				slot.texturePhoto = Add<UITexture>("Photo", slot.gameObject);
				popup.inviteButtons[i] = slot;
			}
		}

		/// <summary>The hearts shop: refill and unlimited buttons (a tap asks, a second tap buys), ask friends, the heart video.</summary>
		static void StaminaPopup(GameObject root)
		{
			StaminaPopup popup = Popup<StaminaPopup>(root, "CloseButton:energyCancel", "AdChoiceButton:OnNativeAdClickAdChoice");
			popup.objectStateShop = Obj("StateShop", popup.popupObject);
			popup.objectStateFull = Obj("StateFull", popup.popupObject);
			popup.objectStateUnlimited = Obj("StateUnlimited", popup.popupObject);
			popup.titleLabel = Label("Title", popup.popupObject);
			popup.timerLabel = Label("Timer", popup.popupObject);
			popup.requestButtonObject = Button("AskFriendButton", popup.objectStateShop, popup, "askFrinedButtonClicked").gameObject;
			StaminaButton refill = StaminaButton("RefillButton", popup, "item.refill.stamina");
			StaminaButton unlimited = StaminaButton("UnlimitedButton", popup, "item.refill.stamina.time");
			popup.buyButtonObject = refill.gameObject;
			popup.buyUnlimitedButtonObject = unlimited.gameObject;
			popup.iapButtons = new[] { refill, unlimited };
			popup.inviteFriendsPopupSample = Prefab<InviteFriendsPopup>("Samples/InviteFriendsPopup");
			// the rewarded video for a heart (adreward-table row 1): its position is the row the daily cap counts
			AdButton ad = Tappable<AdButton>("HeartAdButton", popup.objectStateShop);
			ad.eAdButtonPosition = (EAdButtonPosition)1;
			ad.adPopupSample = Prefab<AdPopup>("Samples/AdPopup");
			popup.adButton = ad;
			popup.adButtonObject = ad.gameObject;
		}

		static StaminaButton StaminaButton(string name, StaminaPopup popup, string sku)
		{
			StaminaButton button = Tappable<StaminaButton>(name, popup.objectStateShop);
			button.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(button, "buyButtonClicked"));
			button.popup = popup;
			button.skuid = sku;
			button.priceLabel = Label("Price", button.gameObject);
			// its own spinner: a filled one would be the map's, gone once the game scene loads
			button.loadingObject = Add<LoadingObject>("Loading", button.gameObject);
			return button;
		}

		/// <summary>The story book: its entries and the panel that replays a story.</summary>
		static void StoryBookPopup(GameObject root)
		{
			StoryBookPopup popup = Popup<StoryBookPopup>(root, "OkButton:okButtonClicked", "CloseButton:closeButtonClicked");
			popup.storyBookItemSample = Prefab("Samples/StoryBookItem");
			MirrorStoryPanel panel = Add<MirrorStoryPanel>("MirrorStoryPanel", root);
			panel.darkness = Sprite("Darkness", panel.gameObject);
			panel.mirrorObject = Obj("Mirror", panel.gameObject);
			panel.labels = new System.Collections.Generic.List<UILabel>(Labels("Story", panel.mirrorObject, 4));
			panel.nextButton = Button("NextButton", panel.mirrorObject, panel, "nextButtonClicked");
			panel.nextButtonLabel = Label("Label", panel.nextButton.gameObject);
			popup.mirrorStoryPanel = panel;
		}

		static void TicketBuyPopup(GameObject root)
		{
			TicketBuyPopup popup = Popup<TicketBuyPopup>(root, "BuyButton:buyButtonClicked", "StarBuyButton:starBuyButtonClicked", "RequestTicketButton:requestTicketButtonClicked", "CloseButton:closeButtonClicked");
			popup.unlockedPopupSample = Prefab<TicketUnlockedPopup>("Samples/TicketUnlockedPopup");
		}

		static void ResultPopup(GameObject root)
		{
			ResultPopup popup = Popup<ResultPopup>(root, "RetryFailButton:retryWhenFailButtonTouched");
			GameObject body = popup.popupObject;
			// the share box: shown after collecting (story stage, Facebook on); ticked, next shares the clear
			popup.shareButton = Button("ShareCheckButton", body, popup, "ShareCheckButtonClicked");
			popup.spriteShareCheck = Sprite("Check", popup.shareButton.gameObject);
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

		/// <summary>
		/// The friends list popup (invite or ask): the send button (SendInvite, its label says
		/// invite or ask), select-all and playing-friends toggles with their checks, the grid of
		/// two-friend cells, and the no-friends and connect notices.
		/// </summary>
		static void InviteFriendsPopup(GameObject root)
		{
			InviteFriendsPopup popup = Popup<InviteFriendsPopup>(root, "OkButton:okButtonClicked", "CloseButton:CloseButtonClicked");
			GameObject body = popup.popupObject;
			popup.lableTitle = Label("Title", body);
			UIButton send = Button("SendButton", body, popup, "SendInvite");
			popup.labelButton = Label("Label", send.gameObject);
			UIButton selectAll = Button("SelectAllButton", body, popup, "ClickSelectAllButton");
			popup.spriteSelectAllCheck = Sprite("Check", selectAll.gameObject);
			popup.objectWickedFriends = Obj("WickedFriends", body);
			UIButton wicked = Button("WickedFriendsButton", popup.objectWickedFriends, popup, "ClickWickedFriendsButton");
			popup.spriteSelectWickedFriendsCheck = Sprite("Check", wicked.gameObject);
			popup.spriteSelectWickedFriendsCheck.gameObject.SetActive(false);
			popup.objectContents = Obj("Contents", body);
			popup.grid = Add<UIGrid>("Grid", popup.objectContents);
			popup.inviteFriendsCellSample = Prefab("Samples/InviteFriendsCell");
			popup.objectNoFriends = Obj("NoFriends", popup.objectContents);
			popup.objectNoFriends.SetActive(false);
			popup.objectFacebookConnect = Obj("FacebookConnect", body);
			popup.objectFacebookConnect.SetActive(false);
		}

		/// <summary>
		/// The stage ranking: the connect notice (objectFacebook, its button connects), the ranking
		/// (scroll view with the grid of rows, loading and no-friends marks) and the native ad in
		/// the ranking's place.
		/// </summary>
		static void StageRankPopup(GameObject root)
		{
			StageRankPopup popup = Popup<StageRankPopup>(root, "OkButton:okButtonClicked", "CloseButton:closeButtonClicked", "AdChoiceButton:OnNativeAdClickAdChoice");
			GameObject body = popup.popupObject;
			popup.rankingObject = Obj("Ranking", body);
			popup.objectFacebook = Obj("Facebook", popup.rankingObject);
			UIButton connect = Button("FacebookButton", popup.objectFacebook, popup, "facebookButtonClicked");
			popup.buttonLabel = Label("Label", connect.gameObject);
			popup.objectScrollview = Obj("ScrollView", popup.rankingObject);
			popup.grid = Add<UIGrid>("Grid", popup.objectScrollview);
			popup.rankItem = Prefab("Samples/StageRankItemCell");
			popup.loadObject = Obj("Loading", popup.rankingObject);
			popup.loadObject.SetActive(false);
			popup.objectNoFriends = Obj("NoFriends", popup.rankingObject);
			popup.nativeAdObject = Obj("NativeAd", body);
			// beside its start popup, whose darkness takes the touches: its own takes none
			popup.darkness.GetComponent<BoxCollider>().enabled = false;
		}

		/// <summary>One ranking row: rank, name, score, photo, and the send-heart button with its waiting twin.</summary>
		static void StageRankItemCell(GameObject root)
		{
			StageRankItemCell cell = root.AddComponent<StageRankItemCell>();
			cell.spriteBg = Sprite("Bg", root);
			cell.labelRank = Label("Rank", root);
			cell.labelName = Label("Name", root);
			cell.labelScore = Label("Score", root);
			cell.texturePhoto = Add<UITexture>("Photo", root);
			cell.objectSendButton = Button("SendHeartButton", root, cell, "SendHeartButtonClicked").gameObject;
			cell.objectSendButtonOff = Obj("SendHeartOff", root);
			cell.labelRemainTime = Label("RemainTime", cell.objectSendButtonOff);
		}

		/// <summary>One mailbox row: sender, text, time left, and the get (a heart) or send (answer a request) button.</summary>
		static void MessageBoxItemCell(GameObject root)
		{
			MessageBoxItemCell cell = root.AddComponent<MessageBoxItemCell>();
			cell.spriteMessageType = Sprite("Type", root);
			cell.labelTicketIndex = Label("TicketIndex", root);
			cell.labelName = Label("Name", root);
			cell.labelDesc = Label("Desc", root);
			cell.labelRemainTime = Label("RemainTime", root);
			cell.texturePhoto = Add<UITexture>("Photo", root);
			cell.objGetButton = Button("GetButton", root, cell, "GetHeartButtonClicked").gameObject;
			cell.objSendButton = Button("SendButton", root, cell, "SendHeartButtonClicked").gameObject;
			cell.objGift = Obj("Gift", root);
			cell.spriteGift = Sprite("GiftSprite", cell.objGift);
			cell.labelGiftAmount = Label("GiftAmount", cell.objGift);
			// the popup sets it
			LeaveNull(cell, "grid");
		}

		/// <summary>One row of the friends list: two friend slots (left, right), hidden until filled, each tapped to select.</summary>
		static void InviteFriendsCell(GameObject root)
		{
			InviteFriendsCell cell = root.AddComponent<InviteFriendsCell>();
			cell.innerItem = new InviteFriendItem[2];
			for (int i = 0; i < 2; i++)
			{
				GameObject go = Obj("Item" + i, root);
				InviteFriendItem item = go.AddComponent<InviteFriendItem>();
				go.AddComponent<UISprite>();
				go.AddComponent<BoxCollider>();
				go.AddComponent<UIButton>().onClick.Add(new EventDelegate(item, "OnClickItem"));
				item.labelName = Label("Name", go);
				item.texturePhoto = Add<UITexture>("Photo", go);
				item.spriteSelectFrame = Sprite("Frame", go);
				go.SetActive(false);
				cell.innerItem[i] = item;
			}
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
			// turns a gear ("rotate")
			o.gameObject.AddComponent<Animator>();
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
