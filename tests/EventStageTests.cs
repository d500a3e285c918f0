using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("game")]
public class EventStageTests
{
	[Fact]
	public void EventStagesRunOnTheirClockAndClearingThemGrantsTheReward()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-event-" + Guid.NewGuid().ToString("N")));
		Engine.Reset();
		RegisterEventPrefabs();
		foreach (string path in new[] { "Prefab/Event/EventWorldMap", "Prefab/Event/EventStageClearPopup" })
		{
			GameObject t = (GameObject)Resources.Load(path);
			foreach (string f in new[] { "popupMain", "messageReceiver", "nextButton" })
			{
				Transform c = t.transform.Find(f);
				if (c != null) UnityEngine.Object.DestroyImmediate(c.gameObject);
				var fi = t.GetComponents<Component>()[1].GetType().GetField(f);
				if (fi != null) fi.SetValue(t.GetComponents<Component>()[1], null);
			}
		}
		// The map scene's pieces the event popups use: the popup panel, its manager, the coin animator.
		GameObject ui = new GameObject("UI");
		ui.AddComponent<UIPanel>();
		ui.AddComponent<UIPanelFinder>();
		ui.AddComponent<MapScenePopupManager>();
		ui.AddComponent<MoneyAniManager>();
		Step(1f);

		// What EventButton.OnClick does on the first open: the 60 h clock starts, the event map opens.
		EventStageManager events = Singleton<EventStageManager>.Instance;
		events.ResetFullTimer();
		events.StartClock();
		events.OpenWorldPopup();
		Step(2f);

		EventWorldMapPopup map = UnityEngine.Object.FindObjectOfType<EventWorldMapPopup>();
		Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
		Assert.StartsWith("59 : 59 : 5", map.transform.Find("untilTimeLabel").GetComponent<UILabel>().text);
		MapSelectButton[] buttons = map.GetComponentsInChildren<MapSelectButton>();
		Assert.Equal(5, buttons.Length);

		// Each event stage is readied as the start popup readies it, then won through the game's decision.
		int coins = UserDataManager.Instance.money;
		for (int i = 0; i < buttons.Length; i++)
		{
			MapData stage = buttons[i].mapData;
			Assert.Equal(i + 1, stage.EVENT_STAGE_NUM);
			GameManager.Instance.clearGameManagerListenerList();
			GameManager.Instance.readyGame(stage.GetChapterNumber(), stage.GetLevel(), EGameEntranceType.LatestStageOnMap, false);
			Assert.Same(stage, GameManager.mapData);
			GameManager.Instance.startGame();
			GameManager.Instance.addScore(stage.getScoreLimit(1));
			GameManager.Instance.endMoveAction();
			Assert.Equal(EGameClearedStatus.ClearedNormal, GameManager.Instance.clearedStatus);
			Assert.Equal(Math.Min(i + 2, 6), events.CUR_STAGE);
		}
		Assert.True(events.IS_ALL_STAGE_CLEAR);
		Assert.Equal(1, events.CLEAR_COUNT);
		Step(2f);

		// Opening the event map again walks the marker to the reward; the clear popup grants it.
		events.OpenWorldPopup();
		Step(3f);
		Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
		EventStageClearPopup clear = UnityEngine.Object.FindObjectOfType<EventStageClearPopup>();
		Assert.Equal(300, clear.rewardObj.dailyBonusData.rewardCoin);
		UICamera.Click(clear.transform.Find("PopupObject/GetBtn").gameObject);
		Step(3f);
		Assert.Equal(coins + 300, UserDataManager.Instance.money);
		Assert.Empty(Engine.Exceptions);
	}

	static void Step(float seconds)
	{
		for (float t = 0f; t < seconds; t += 1f / 30f)
			Engine.Step(1f / 30f);
	}

	static void RegisterEventPrefabs()
	{
		Resources.RegisterPrefab("Prefab/Event/EventWorldMap", root =>
		{
			EventWorldMapPopup popup = root.AddComponent<EventWorldMapPopup>();
			popup.darkness = Child("Darkness", root).AddComponent<UISprite>();
			popup.popupObject = Child("PopupObject", root);
			Child("Complete", popup.popupObject);
			Child("EventPosObj", popup.popupObject).AddComponent<EventPlayerPosObj>();
			Child("EventReward", popup.popupObject).AddComponent<EventRewardObject>();
		});
		Resources.RegisterPrefab("Prefab/Event/EventStageClearPopup", root =>
		{
			EventStageClearPopup popup = root.AddComponent<EventStageClearPopup>();
			popup.popupObject = Child("PopupObject", root);
			Child("GetBtn", root.transform.Find("PopupObject").gameObject).AddComponent<UIButton>();
		});
		foreach (int bg in new[] { 1, 2 })
		Resources.RegisterPrefab("Prefab/Event/StagePos/StageButtons_" + bg, root =>
		{
			for (int i = 0; i < 5; i++)
			{
				MapSelectButton button = Child("Stage" + (i + 1), root).AddComponent<MapSelectButton>();
				button.stars = new[] { Child("Star0", button.gameObject).AddComponent<UISprite>(), Child("Star1", button.gameObject).AddComponent<UISprite>(), Child("Star2", button.gameObject).AddComponent<UISprite>() };
			}
		});
	}

	static GameObject Child(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}
}
