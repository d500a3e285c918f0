using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("game")]
public class AdRewardTests
{
	const int HeartReward = 1;	// adreward-table row 1: one heart

	// A fresh save folder for each test: the daily history is saved there.
	public AdRewardTests()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-ads-" + Guid.NewGuid().ToString("N")));
		Engine.Reset();
		Host.Prefabs.Register();
	}

	static void Steps(int n)
	{
		for (int i = 0; i < n; i++)
			Engine.Step(Host.GameHost.FrameTime);
	}

	// The map's ad button under a UI root that holds the popup manager.
	static AdButton MapAdButton()
	{
		return MapAdButton(HeartReward);
	}

	// The map's ad button for the given row; row 0's coins fly through the coin animator.
	static AdButton MapAdButton(int reward)
	{
		Engine.BeginBuild();
		GameObject root = new GameObject("UI Root");
		root.AddComponent<UIPanel>();
		root.AddComponent<UIPanelFinder>();
		root.AddComponent<PopupManager>();
		root.AddComponent<MoneyAniManager>();
		GameObject buttonObject = new GameObject("AdButton");
		buttonObject.transform.parent = root.transform;
		AdButton button = buttonObject.AddComponent<AdButton>();
		button.eAdButtonPosition = (EAdButtonPosition)reward;
		// the host's popup prefab, which leaves its main popup null
		button.adPopupSample = Host.Kit.Prefab<AdPopup>("Samples/AdPopup");
		Engine.EndBuild();
		Steps(5);
		return button;
	}

	[Fact]
	public void HeartIsGrantedOnlyAfterTheVideoIsWatched()
	{
		UserDataManager user = UserDataManager.Instance;
		user.currentHeart = 0;
		AdButton button = MapAdButton();

		button.SendMessage("OnClick");
		AdPopup popup = UnityEngine.Object.FindObjectOfType<AdPopup>();
		popup.showAdButtonClicked();
		Assert.Equal(0, user.currentHeart);	// nothing before the video is watched
		Steps(2);
		popup.showAdButtonClicked();
		Assert.Equal(1, user.currentHeart);
		Assert.Equal(ADManager.Instance.MAX_ONEDAY_LIMIT - 1, ADManager.Instance.getAvailableCount(HeartReward));
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// With no hearts the hearts shop offers the heart video (the same row); each view is counted
	/// for the day, and once the day's views are used up the shop no longer offers it.
	/// </summary>
	[Fact]
	public void HeartsShopHidesTheAdButtonPastTheDailyCap()
	{
		Host.GameHost host = GameTestHost.OpenMap("ad-cap");
		UserDataManager user = UserDataManager.Instance;
		for (int i = 0; i < ADManager.Instance.MAX_ONEDAY_LIMIT; i++)
		{
			Assert.True(OpenHeartsShopWithNoHearts(host).adButtonObject.activeSelf);
			Assert.True(host.Click("HeartAdButton"));
			host.Wait(1);
			Assert.True(host.Click("ShowAdButton"));
			host.Wait(1);
			Assert.True(host.Click("ShowAdButton"));
			host.Wait(2);
			Assert.Equal(1, user.currentHeart);
			Assert.Null(GameTestHost.One<StaminaPopup>());	// the reward closes the shop
		}
		Assert.False(OpenHeartsShopWithNoHearts(host).adButtonObject.activeSelf);
		Assert.Equal(0, ADManager.Instance.getAvailableCount(HeartReward));
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// A video of another row (row 0: coins) leaves the heart row's count for the day.
	/// </summary>
	[Fact]
	public void AnotherRowsVideoKeepsTheHeartCount()
	{
		UserDataManager.Instance.currentHeart = 0;
		WatchAndTake(MapAdButton(HeartReward));
		WatchAndTake(MapAdButton(0));
		Assert.Equal(ADManager.Instance.MAX_ONEDAY_LIMIT - 1, ADManager.Instance.getAvailableCount(HeartReward));
		Assert.Empty(Engine.Exceptions);
	}

	static void WatchAndTake(AdButton button)
	{
		button.SendMessage("OnClick");
		AdPopup popup = UnityEngine.Object.FindObjectOfType<AdPopup>();
		popup.showAdButtonClicked();
		Steps(2);
		popup.showAdButtonClicked();
		Steps(30);
	}

	static StaminaPopup OpenHeartsShopWithNoHearts(Host.GameHost host)
	{
		Assert.True(UserDataManager.Instance.useHeart(UserDataManager.Instance.currentHeart));
		Assert.True(host.Click("HeartManager"));
		host.Wait(1);
		return GameTestHost.One<StaminaPopup>();
	}
}
