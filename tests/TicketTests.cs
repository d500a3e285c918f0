/*
 * Drives the chapter ticket popup from a save at the end of chapter 1. ChapterEndMap builds that
 * save, opens the map and taps the next-chapter button, and then each test takes one route. Coins
 * cost TicketPrice and record ticket index 0 both in the save manager and in a stored value. Stars
 * cost no coins, too few stars leave the index at -1, and asking friends sends one mail and
 * unlocks nothing.
 */
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The chapter ticket at the end of chapter 1 (ticket-table row 0: 100 coins, or 20 stars of the
/// chapter): the next-chapter button opens TicketBuyPopup, TicketUnlockedPopup confirms, chapter 2
/// opens.
/// </summary>
[Collection("game")]
public class TicketTests
{
	/// <summary>
	/// Matches the "100" on the popup's price label; the coin test expects the balance to drop by
	/// exactly this.
	/// </summary>
	const int TicketPrice = 100;

	// A save at the end of chapter 1 (stage 1-14 cleared, so stage 14 is the next one), with
	// three stars on the first starredStages stages, then the map; the daily bonus is taken.
	static GameHost ChapterEndMap(string name, int starredStages)
	{
		GameHost host = GameTestHost.Start(name);
		host.Wait(3);
		// Marks stage 1-14 cleared before the map is opened below, so the map reads a chapter-end
		// save.
		GameDataManager.Instance.SaveStageNumber(14, true);
		for (int i = 0; i < starredStages; i++)
			UserDataManager.Instance.saveScore(i, GameDataManager.Instance.getMapData(i).getScoreLimit(3));
		GameTestHost.IntroToMap(host);
		GameTestHost.TakeDailyBonus(host);
		Assert.True(host.Click("NextChapterButton"));
		host.Wait(1);
		Assert.NotNull(Object.FindObjectOfType<TicketBuyPopup>());
		return host;
	}

	[Fact]
	public void CoinsUnlockTheNextChapterAndTheMapMovesOn()
	{
		GameHost host = ChapterEndMap("ticket-coins", 0);
		int coins = UserDataManager.Instance.money;
		Assert.Contains("priceLabel (360,655) \"100\"", host.Dump("TicketBuyPopup(Clone)"));

		Assert.True(host.Click("BuyButton"));
		host.Wait(1);
		Assert.Equal(coins - TicketPrice, UserDataManager.Instance.money);
		// The unlock is checked in memory and in the stored value, which holds the index as a
		// string.
		Assert.Equal(0, ProcessSaveManager.sharedManager.getLastUnlockedTicketIndex());
		Assert.Equal("0", Utility.loadValue<string>("lastUnlockedTicketIndex"));
		Assert.NotNull(Object.FindObjectOfType<TicketUnlockedPopup>());

		Assert.True(host.Click("OkButton"));
		// Six seconds let the chapter change after OK finish before the map is read.
		host.Wait(6);
		Assert.Equal(2, UserDataManager.Instance.CurrentChapterNumber);
		string map = host.Dump("MapPlate");
		// The plate now lists 2-1 and no longer 1-14, so it shows chapter 2 instead of chapter 1.
		Assert.Contains("INDEX:14/2-1", map);
		Assert.DoesNotContain("INDEX:13/1-14", map);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void StarsUnlockTheNextChapterWithoutCoins()
	{
		GameHost host = ChapterEndMap("ticket-stars", 7);
		int coins = UserDataManager.Instance.money;
		Assert.Contains("labelCurrentStarCnt (360,655) \"21\"", host.Dump("TicketBuyPopup(Clone)"));

		Assert.True(host.Click("StarBuyButton"));
		host.Wait(1);
		// Paying with stars leaves the coin balance unchanged.
		Assert.Equal(coins, UserDataManager.Instance.money);
		Assert.Equal(0, ProcessSaveManager.sharedManager.getLastUnlockedTicketIndex());
		Assert.NotNull(Object.FindObjectOfType<TicketUnlockedPopup>());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TooFewStarsBlinkTheCountAndKeepTheChapterLocked()
	{
		GameHost host = ChapterEndMap("ticket-few-stars", 6);
		TicketBuyPopup popup = Object.FindObjectOfType<TicketBuyPopup>();
		// With 18 stars the star button is grayed before any tap.
		Assert.Equal("gray_btn", popup.spriteStarOpenButtonBg.spriteName);

		Assert.True(host.Click("StarBuyButton"));
		// Checked before any wait: the blink is a TweenAlpha on the star count, whose alpha is
		// back at 1 a second later.
		Assert.NotNull(popup.labelCurrentStarCnt.GetComponent<TweenAlpha>());
		host.Wait(1);
		Assert.Equal(-1, ProcessSaveManager.sharedManager.getLastUnlockedTicketIndex());
		Assert.True(popup != null && popup.gameObject.activeInHierarchy);
		Assert.Null(Object.FindObjectOfType<TicketUnlockedPopup>());
		Assert.Equal(1f, popup.labelCurrentStarCnt.alpha);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RequestTicketSignsInAndAsksFriendsByMail()
	{
		GameHost host = ChapterEndMap("ticket-request", 0);
		const string friend = "100000000000011";	// one of the sign-in stand-in's friends
		int type = (int)MessageItem.MessageType.MT_REQ_TICKET;
		// The earlier count lets the test require exactly one new request mail.
		int before = GameServer.CountMail("100000000000001", friend, type);

		Assert.True(host.Click("RequestTicketButton"));
		host.Wait(3);
		// The test never signs in, so the request itself must have done it.
		Assert.True(FBManager.sharedManager.IsLogin());
		Assert.Equal(before + 1, GameServer.CountMail(FBManager.sharedManager.fb_id, friend, type));
		// asking unlocks nothing
		Assert.Equal(-1, ProcessSaveManager.sharedManager.getLastUnlockedTicketIndex());
		Assert.NotNull(Object.FindObjectOfType<TicketBuyPopup>());
		Assert.Empty(Engine.Exceptions);
	}
}
