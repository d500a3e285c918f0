using System.Linq;
using System.Reflection;
using Facebook.Unity;
using Host;
using UnityEngine;
using Xunit;
using static GameTestHost;

/// <summary>
/// Hearts and the shops of the map: the heart count and its charge timer, the hearts shop in its
/// full, shop and unlimited states, its purchases (billing answers unpaid unless a test says pay),
/// asking friends for hearts, and the coin shop.
/// </summary>
[Collection("game")]
public class MapShopTests
{
	[Fact]
	public void HeartChargesBackAfterTheChargeTime()
	{
		GameHost host = OpenMap("heart-timer");
		HeartManager hearts = One<HeartManager>();
		Assert.Equal("FULL", hearts.timeLabel.text);

		Assert.True(UserDataManager.Instance.useHeart(1));
		host.Wait(2.5f);
		Assert.Equal("4", hearts.heartLabel.text);
		Assert.Equal(2f, UserDataManager.Instance.seconds);
		Assert.Equal(Utility.SecondString(1798), hearts.timeLabel.text);

		// one frame that lasts the rest of the charge time (the app held in the background)
		Engine.Step(UserDataManager.Instance.heartChargeTime - 2f);
		host.Step();
		Assert.Equal(5, UserDataManager.Instance.currentHeart);
		Assert.Equal("5", hearts.heartLabel.text);
		Assert.Equal("FULL", hearts.timeLabel.text);
		Assert.Empty(Engine.Exceptions);
	}

	// Hearts charged while the app was closed are saved with the moved mark, so the next start keeps them.
	[Fact]
	public void HeartsChargedWhileClosedStayAtTheNextStart()
	{
		OpenMap("heart-closed");
		UserDataManager user = UserDataManager.Instance;
		Assert.True(user.useHeart(3));
		// the mark moved back by two charge intervals and a minute
		BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
		double now = (double)typeof(UserDataManager).GetProperty("secondsFromBeginning", flags).GetValue(user);
		typeof(UserDataManager).GetMethod("saveTime", flags).Invoke(user, new object[] { now - 2 * user.heartChargeTime - 60 });

		user.reloadTimeNHeart();
		Assert.Equal(4, user.currentHeart);
		user.reloadTimeNHeart();
		Assert.Equal(4, user.currentHeart);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void HeartsShopShowsFullWhenNothingIsMissing()
	{
		GameHost host = OpenMap("hearts-full");
		Assert.True(host.Click("HeartManager"));
		host.Wait(1);
		StaminaPopup shop = One<StaminaPopup>();
		Assert.True(Shown(shop));
		Assert.True(shop.objectStateFull.activeSelf);
		Assert.False(shop.objectStateShop.activeSelf);
		Assert.Equal("FULL!", shop.timerLabel.text);

		Assert.True(host.Click("HeartManager"));
		host.Wait(1);
		Assert.Null(One<StaminaPopup>());
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>Refill: a tap asks, a second tap buys; unpaid, nothing is granted.</summary>
	[Fact]
	public void HeartRefillPurchaseAnsweredUnpaidGrantsNothing()
	{
		GameHost host = OpenMap("hearts-unpaid");
		UserDataManager.Instance.currentHeart = 2;
		Assert.True(host.Click("HeartManager"));
		host.Wait(1);
		StaminaPopup shop = One<StaminaPopup>();
		Assert.True(shop.objectStateShop.activeSelf);
		StaminaButton refill = shop.iapButtons[0];

		Assert.True(host.Click("RefillButton"));
		Assert.Equal(Localization.Get("buy_item"), refill.priceLabel.text);
		Assert.True(host.Click("RefillButton"));
		host.Wait(1);

		Assert.Equal("RELOAD", refill.priceLabel.text);
		Assert.Equal(2, UserDataManager.Instance.currentHeart);
		Assert.False(UserDataManager.Instance.useUnlimitedLife);
		Assert.True(Shown(shop));
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>A paid unlimited purchase (the test sets billing to pay): hearts full and unlimited for six hours.</summary>
	[Fact]
	public void PaidUnlimitedHeartsShowTheUnlimitedState()
	{
		GameHost host = OpenMap("hearts-unlimited");
		UserDataManager.Instance.currentHeart = 1;
		Assert.True(host.Click("HeartManager"));
		host.Wait(1);
		AndroidInAppPurchaseManager.TestPurchasesPay = true;
		try
		{
			Assert.True(host.Click("UnlimitedButton"));
			Assert.True(host.Click("UnlimitedButton"));
			host.Wait(1);
		}
		finally
		{
			AndroidInAppPurchaseManager.TestPurchasesPay = false;
		}
		Assert.Null(One<StaminaPopup>());
		Assert.Equal(5, UserDataManager.Instance.currentHeart);
		Assert.True(UserDataManager.Instance.useUnlimitedLife);
		Assert.Equal("lives_ui_unlimited", One<HeartManager>().heartSprite.spriteName);

		Assert.True(host.Click("HeartManager"));
		host.Wait(1);
		StaminaPopup shop = One<StaminaPopup>();
		Assert.True(shop.objectStateUnlimited.activeSelf);
		Assert.False(shop.objectStateShop.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>Signed in to Facebook, the hearts shop asks the friends for hearts: a request and a mail to each.</summary>
	[Fact]
	public void AskFriendsSendsEachFriendAHeartRequestMail()
	{
		GameHost host = OpenMap("hearts-ask");
		try
		{
			AskFriends(host);
		}
		finally
		{
			// the SDK stand-in's session outlives the test
			FB.LogOut();
		}
	}

	static void AskFriends(GameHost host)
	{
		Assert.True(host.Click("FacebookButton"));
		host.Wait(3);
		Assert.True(FBManager.sharedManager.IsLogin());
		UserDataManager.Instance.currentHeart = 0;
		Assert.True(host.Click("HeartManager"));
		host.Wait(1);
		Assert.True(host.Click("AskFriendButton"));
		host.Wait(2);

		InviteFriendsPopup ask = One<InviteFriendsPopup>();
		Assert.True(Shown(ask));
		Assert.Equal(InviteFriendsPopup.ACTION_TYPE.TYPE_ASK, ask.action_type);
		Assert.Equal("ask", ask.labelButton.text);
		int sent = FB.SentRequests.Count;
		Assert.True(host.Click("SendButton"));
		host.Wait(2);

		Assert.Equal(sent + 1, FB.SentRequests.Count);
		foreach (FB.Person friend in FB.Friends)
		{
			Assert.Contains(friend.Id, FB.SentRequests.Last());
			Assert.Equal(1, GameServer.CountMail(FB.Me.Id, friend.Id, (int)MessageItem.MessageType.MT_REQ_HEART));
		}
		Assert.Null(One<InviteFriendsPopup>());
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// The harmless mistake: too few coins for an item opens the coin shop, which lists the
	/// currency table's packs that the user's purchased state shows; its purchase answers unpaid.
	/// </summary>
	[Fact]
	public void TooFewCoinsOpensCoinShopWhosePurchaseAnsweredUnpaidGrantsNothing()
	{
		GameHost host = OpenMap("coin-shop", allStages: true);
		ProcessSaveManager.sharedManager.addUnlockItem(EItemType.BGame_M4);
		UserDataManager.Instance.money = 10;
		Assert.True(host.Click("INDEX:4/1-5"));
		host.Wait(2);
		Tap(host, Object.FindObjectsOfType<ItemButton>().First(b => b.itemData != null && b.itemData.itemType == EItemType.BGame_M4));
		Assert.True(host.Click("ItemBuyButton"));
		Assert.True(host.Click("ItemBuyButton"));
		host.Wait(2);

		Assert.Equal(0, UserDataManager.Instance.getItemCount(EItemType.BGame_M4));
		GemBuyPopup popup = One<GemBuyPopup>();
		GemButton[] packs = popup.GetComponentsInChildren<GemButton>();
		ItemGemData[] offered = GameDataManager.Instance.allGemData.Where(d => d.first_purchase != UserDataManager.Instance.coinPurchasedUser).ToArray();
		Assert.Equal(offered.Length, packs.Length);
		Assert.Equal(offered[0].coin + " " + Localization.Get("coin"), packs[0].amountLabel.text);

		Assert.True(host.Click("GemBuyButton"));
		Assert.True(host.Click("GemBuyButton"));
		host.Wait(1);
		Assert.Equal("RELOAD", packs[0].priceLabel.text);
		Assert.Equal(10, UserDataManager.Instance.money);
		Assert.True(Shown(popup));

		Assert.True(host.Click("GemBuyPopup(Clone)/PopupObject/CloseButton"));
		host.Wait(1);
		Assert.Null(One<GemBuyPopup>());
		Assert.Empty(Engine.Exceptions);
	}
}
