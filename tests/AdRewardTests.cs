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
			Engine.Step(1f / 30f);
	}

	// The map's ad button under a UI root that holds the popup manager.
	static AdButton MapAdButton()
	{
		Engine.BeginBuild();
		GameObject root = new GameObject("UI Root");
		root.AddComponent<UIPanel>();
		root.AddComponent<UIPanelFinder>();
		root.AddComponent<PopupManager>();
		GameObject buttonObject = new GameObject("AdButton");
		buttonObject.transform.parent = root.transform;
		AdButton button = buttonObject.AddComponent<AdButton>();
		button.eAdButtonPosition = (EAdButtonPosition)HeartReward;
		// the host's popup prefab, which leaves its main popup null
		button.adPopupSample = Host.Kit.Prefab<AdPopup>("Samples/AdPopup");
		Engine.EndBuild();
		Steps(5);
		return button;
	}

	// Opens the ad popup from the button, watches the video, then takes the reward.
	static void WatchAndClaim(AdButton button)
	{
		button.SendMessage("OnClick");
		AdPopup popup = UnityEngine.Object.FindObjectOfType<AdPopup>();
		Assert.NotNull(popup);
		popup.showAdButtonClicked();
		Steps(2);
		popup.showAdButtonClicked();
		Steps(40);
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

	[Fact]
	public void DailyCapIsReachedAfterTheLimit()
	{
		UserDataManager.Instance.currentHeart = 0;
		AdButton button = MapAdButton();
		AdsManager ads = SceneSingleton<ADManager>.Instance;
		for (int i = 0; i < ads.MAX_ONEDAY_LIMIT; i++)
		{
			Assert.False(ads.exceedLimitCount(HeartReward));
			WatchAndClaim(button);
		}
		Assert.Equal(ads.MAX_ONEDAY_LIMIT, UserDataManager.Instance.currentHeart);
		Assert.True(ads.exceedLimitCount(HeartReward));
		Assert.Equal(0, ads.getAvailableCount(HeartReward));
		Assert.Empty(Engine.Exceptions);
	}
}
