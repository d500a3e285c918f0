using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("game")]
public class GameDataTests
{
	static readonly string saves = Path.Combine(Path.GetTempPath(), "game-tests-data-" + Guid.NewGuid().ToString("N"));

	public GameDataTests()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", saves);
		Engine.Reset();
	}

	[Fact]
	public void EveryTableLoadsAndReadsBackThroughTheGetters()
	{
		GameDataManager data = GameDataManager.Instance;
		Assert.True(data.isDataLoaded);

		MapData stage = data.getMapData(1, 1);
		Assert.Equal(0, stage.GetIndex());
		Assert.Equal(5, stage.getRow());
		Assert.Equal(10, stage.getMoveCountLimit());
		Assert.Equal(600, stage.getScoreLimit(2));
		Assert.Same(stage, data.GetMapDataListByChapter(99)[0]);

		ItemMetaData item = data.getItemData(EItemType.BGame_M5);
		Assert.Equal(40, item.price);
		Assert.Equal(EItemKindType.BeforeGame, item.itemKindType);

		Assert.Equal(180, data.getExpData(2).maxExp);
		Assert.Equal(1800f, GameDataManager.EtcGameData.staminaChargeTime);
	}

	[Fact]
	public void EventStagesPlayTheirOwnCopyOfAMapRow()
	{
		GameDataManager data = GameDataManager.Instance;
		EventStageData chapter = data.GetAllEventStageData()[0];
		Assert.Same(chapter, data.GetEventStageData(chapter.INDEX));

		int mapIndex = chapter.MAPDATA_LIST[0];
		MapData eventStage = data.GetEventMapData(mapIndex);
		Assert.Same(eventStage, data.GetEventMapData(mapIndex));
		Assert.NotSame(data.getMapData(mapIndex), eventStage);
		Assert.Equal(data.getMapData(mapIndex).getMoveCountLimit(), eventStage.getMoveCountLimit());
		eventStage.EVENT_STAGE_NUM = 1;
		Assert.Equal(0, data.getMapData(mapIndex).EVENT_STAGE_NUM);

		Assert.Equal(300, data.GetEventRewardData(chapter.REWARD).rewardCoin);
	}
}
