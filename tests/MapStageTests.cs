using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using static GameTestHost;

/// <summary>
/// The map's stage jobs: a stage tap opens the start popup (with the rank popup under it), its
/// back button closes it, its start button spends the hearts and moves to the game, and the
/// pre-game items of stage 1-5 (mapdata index 4) are unlocked, checked and bought in it.
/// </summary>
[Collection("game")]
public class MapStageTests
{
	[Fact]
	public void StageTapOpensStartPopupWithRankAndBackButtonClosesThem()
	{
		GameHost host = OpenMap("pick-stage");
		// a finger on the first stage's button, as a player taps it (the plate hit-tests it)
		Vector2 at = UICamera.WorldToScreen(host.Find("INDEX:0/1-1").transform.position);
		host.Press(at.x, at.y);
		host.Release(at.x, at.y);
		host.Wait(2);

		GameStartPopup start = One<GameStartPopup>();
		StageRankPopup rank = One<StageRankPopup>();
		Assert.True(Shown(start));
		Assert.Equal("Stage 1", start.stageLabelLocal.GetComponent<UILabel>().text);
		Assert.NotNull(rank);
		Assert.Same(start, rank.popupMain);
		Assert.Equal(0, GameManager.Instance.getCurrentMapData().GetIndex());

		Assert.True(host.Click("BackButton"));
		host.Wait(2);
		Assert.Null(One<GameStartPopup>());
		Assert.Null(One<StageRankPopup>());
		Assert.Equal("map new", Engine.LoadedScene);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void StartButtonSpendsAHeartAndMovesToTheGame()
	{
		GameHost host = OpenMap("start-stage");
		Assert.Equal(5, UserDataManager.Instance.currentHeart);
		Assert.True(host.Click("INDEX:0/1-1"));
		host.Wait(2);
		StartFromPopup(host, 4);

		Assert.Equal(4, UserDataManager.Instance.currentHeart);
		// the stage played is saved one-based
		Assert.Equal(1, GameDataManager.Instance.LastPlayedStageNumber);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// No hearts: the start button opens the hearts shop instead, which sends the start popup out
	/// through the popup queue; closing the shop brings the start popup back.
	/// </summary>
	[Fact]
	public void TooFewHeartsOpensTheHeartsShopAndTheStartPopupComesBackAfterIt()
	{
		GameHost host = OpenMap("no-hearts");
		UserDataManager.Instance.currentHeart = 0;
		Assert.True(host.Click("INDEX:0/1-1"));
		host.Wait(2);
		GameStartPopup start = One<GameStartPopup>();
		Assert.True(Shown(start));

		Assert.True(host.Click("StartButton"));
		host.Wait(2);
		StaminaPopup shop = One<StaminaPopup>();
		Assert.True(Shown(shop));
		Assert.False(Shown(start));
		Assert.True(shop.objectStateShop.activeSelf);
		Assert.Equal("map new", Engine.LoadedScene);
		Assert.Equal(0, UserDataManager.Instance.currentHeart);

		Assert.True(host.Click("StaminaPopup_Ex(Clone)/PopupObject/CloseButton"));
		host.Wait(2);
		Assert.Null(One<StaminaPopup>());
		Assert.True(Shown(start));
		Assert.True(Shown(One<StageRankPopup>()));
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// Stage 1-5 shows the pre-game items for the first time: an unlock popup per item gives one
	/// free, and the given item is checked for the game; a tap on its button unchecks it.
	/// </summary>
	[Fact]
	public void ItemUnlockPopupGivesOneFreeItemAndItsButtonChecksIt()
	{
		GameHost host = OpenMap("item-unlock", allStages: true);
		int money = UserDataManager.Instance.money;
		Assert.True(host.Click("INDEX:4/1-5"));
		host.Wait(2);

		ItemUnlockPopup unlock = One<ItemUnlockPopup>();
		Assert.NotNull(unlock);
		ItemButton m4 = ItemButtonFor(EItemType.BGame_M4);
		Assert.Equal(0, UserDataManager.Instance.getItemCount(EItemType.BGame_M4));
		Tap(host, unlock.nextButton.GetComponent<UIButton>());
		host.Wait(1);

		Assert.True(m4.isUnlocked);
		Assert.Equal(1, UserDataManager.Instance.getItemCount(EItemType.BGame_M4));
		Assert.True(m4.IsChecked);
		Assert.Contains(EItemType.BGame_M4, GameManager.Instance.getItemsByStatus(EItemStatus.Stocked));
		Assert.Equal(money, UserDataManager.Instance.money);
		// the next item's unlock popup follows
		Assert.NotNull(One<ItemUnlockPopup>());

		Tap(host, m4);
		Assert.False(m4.IsChecked);
		Assert.DoesNotContain(EItemType.BGame_M4, GameManager.Instance.getItemsByStatus(EItemStatus.Stocked));
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>Items already unlocked, none owned: a tap opens the item's card, two taps on buy pay coins.</summary>
	[Fact]
	public void ItemBuyComponentBuysAnItemWithCoins()
	{
		GameHost host = OpenMap("item-buy", allStages: true);
		foreach (EItemType type in new[] { EItemType.BGame_M4, EItemType.BGame_M5, EItemType.BGame_M6, EItemType.BGame_RemoveOneColorPermanant })
			ProcessSaveManager.sharedManager.addUnlockItem(type);
		int money = UserDataManager.Instance.money;
		Assert.True(host.Click("INDEX:4/1-5"));
		host.Wait(2);
		Assert.Null(One<ItemUnlockPopup>());

		ItemButton m5 = ItemButtonFor(EItemType.BGame_M5);
		Tap(host, m5);
		ItemBuyComponent card = One<GameStartPopup>().itemComponent.buyComponent;
		Assert.True(card.visible);
		Assert.Equal("40", card.priceLabel.text);
		Assert.True(host.Click("ItemBuyButton"));
		Assert.Equal(0, UserDataManager.Instance.getItemCount(EItemType.BGame_M5));
		Assert.True(host.Click("ItemBuyButton"));
		host.Wait(3);

		Assert.Equal(money - 40, UserDataManager.Instance.money);
		Assert.Equal(1, UserDataManager.Instance.getItemCount(EItemType.BGame_M5));
		Assert.False(card.visible);
		Assert.True(m5.IsChecked);
		Assert.Equal("1", m5.countLabel.text);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>After five failures in a row on 1-5 its start popup suggests its item (M6), whose card the game has unlocked on an earlier visit.</summary>
	static GameHost OpenRecommandation(string test)
	{
		GameHost host = OpenMap(test, allStages: true);
		foreach (EItemType type in new[] { EItemType.BGame_M4, EItemType.BGame_M5, EItemType.BGame_M6, EItemType.BGame_RemoveOneColorPermanant })
			ProcessSaveManager.sharedManager.addUnlockItem(type);
		for (int i = 0; i < 5; i++)
			SceneSingleton<DataTracker>.Instance.StageFail(4);
		Assert.True(host.Click("INDEX:4/1-5"));
		host.Wait(2);
		Assert.True(One<ItemRecommandComponent>().visible);
		return host;
	}

	[Fact]
	public void ItemRecommandComponentSellsTheItemAndTicksItsCard()
	{
		GameHost host = OpenRecommandation("item-recommand");
		int money = UserDataManager.Instance.money;
		ItemRecommandComponent recommand = One<ItemRecommandComponent>();
		Assert.Equal("50", recommand.priceLabel.text);
		Assert.True(host.Click("RecommandBuyButton"));
		Assert.True(host.Click("RecommandBuyButton"));
		host.Wait(3);

		Assert.Equal(money - 50, UserDataManager.Instance.money);
		Assert.Equal(1, UserDataManager.Instance.getItemCount(EItemType.BGame_M6));
		Assert.True(ItemButtonFor(EItemType.BGame_M6).IsChecked);
		Assert.False(recommand.visible);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ItemRecommandComponentsVideoGivesTheItemAndTicksItsCard()
	{
		GameHost host = OpenRecommandation("item-recommand-ad");
		Assert.True(host.Click("ShowAdButton"));
		host.Wait(3);
		Assert.Equal(1, UserDataManager.Instance.getItemCount(EItemType.BGame_M6));
		Assert.True(ItemButtonFor(EItemType.BGame_M6).IsChecked);
		Assert.False(One<ItemRecommandComponent>().visible);
		Assert.Empty(Engine.Exceptions);
	}
}
