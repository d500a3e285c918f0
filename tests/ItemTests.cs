using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using static BoardTestKit;
using static GameTestHost;

/// <summary>
/// Items on stage 1-5 (mapdata index 4): its start popup offers pre-game items, its game bar
/// in-game items (pickaxe, shuffle, M5, 8-combo). Items are owned through the saves: the unlock
/// popup's free one, or UserDataManager.buyItem as a purchase leaves it.
/// </summary>
[Collection("game")]
public class ItemTests
{
	/// <summary>The retry: the same stage readied again and the game scene loaded anew.</summary>
	static void Retry(GameHost host)
	{
		GameManager.Instance.readyGame(false);
		Application.LoadLevel("game");
		host.Wait(5);
	}

	// 7 x 7 board: cell (r,c) is drawn at screen (144 + 72 r, 424 + 72 c)
	static Vector2 CellOnScreen(int row, int col)
	{
		return new Vector2(144 + 72 * row, 424 + 72 * col);
	}

	/// <summary>A finger on the item's card, at its place on the game bar.</summary>
	static void TouchCard(GameHost host, EItemType item)
	{
		Vector2 at = UICamera.WorldToScreen(ItemButtonFor(item).transform.position);
		host.Press(at.x, at.y);
		host.Release(at.x, at.y);
	}

	/// <summary>Stage 1-5 entered once (the in-game items are seen, so unlocked from now on), the given items bought, then the retry.</summary>
	static GameHost PlayWithInGameItems(string test, params EItemType[] items)
	{
		GameHost host = OpenStagePopup(test, "INDEX:4/1-5");
		StartFromPopup(host);
		// first sight of the in-game items: queued for their unlock, locked this time
		Assert.False(ItemButtonFor(EItemType.InGame_RemoveOneArea).isUnlocked);
		foreach (EItemType item in items)
			Assert.True(UserDataManager.Instance.buyItem(item, true));
		Retry(host);
		Assert.Equal(EGameStatus.Stopped, GameManager.Instance.gameStatus);
		return host;
	}

	[Fact]
	public void PickaxeFromItemButtonBreaksTheAimedTile()
	{
		UnityEngine.Random.InitState(17);
		GameHost host = PlayWithInGameItems("pickaxe", EItemType.InGame_RemoveOneArea);
		ItemButton pickaxe = ItemButtonFor(EItemType.InGame_RemoveOneArea);
		Assert.True(pickaxe.isUnlocked);
		Assert.Equal("1", pickaxe.countLabel.text);

		Tap(host, pickaxe);
		Assert.Equal(EGameStatus.TouchItemUsing, GameManager.Instance.gameStatus);
		Assert.Equal(0, UserDataManager.Instance.getItemCount(EItemType.InGame_RemoveOneArea));
		// the aim follows the finger; OK on the using bar swings the pickaxe
		Tile target = TileAt(3, 3);
		Vector2 at = CellOnScreen(3, 3);
		host.Press(at.x, at.y);
		host.Release(at.x, at.y);
		Assert.True(host.Click("OkButton"));
		host.Wait(4);

		// the broken tile's object came back as a refill at the top of its column
		Assert.NotSame(target, TileAt(3, 3));
		Assert.Equal(3, target.row);
		Assert.Equal(6, target.col);
		Assert.Equal(EGameStatus.Stopped, GameManager.Instance.gameStatus);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PickaxeCancelGivesTheItemBack()
	{
		GameHost host = PlayWithInGameItems("pickaxe-cancel", EItemType.InGame_RemoveOneArea);
		Tap(host, ItemButtonFor(EItemType.InGame_RemoveOneArea));
		Assert.Equal(0, UserDataManager.Instance.getItemCount(EItemType.InGame_RemoveOneArea));

		Assert.True(host.Click("CancelButton"));
		host.Wait(1);

		Assert.Equal(1, UserDataManager.Instance.getItemCount(EItemType.InGame_RemoveOneArea));
		Assert.Equal("1", ItemButtonFor(EItemType.InGame_RemoveOneArea).countLabel.text);
		Assert.Equal(EGameStatus.Stopped, GameManager.Instance.gameStatus);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void BombAndShuffleItemsFromItemButtons()
	{
		UnityEngine.Random.InitState(5);
		GameHost host = PlayWithInGameItems("bomb-items", EItemType.InGame_M5, EItemType.InGame_8Combo, EItemType.InGame_Shuffle);
		Assert.Equal(0, CountTiles(ETileType.Bomb_M5));

		TouchCard(host, EItemType.InGame_M5);
		// while the bought bomb flies the board is busy: another item tap is refused
		Assert.Equal(EGameStatus.ItemAnimating, GameManager.Instance.gameStatus);
		TouchCard(host, EItemType.InGame_8Combo);
		Assert.Equal(1, UserDataManager.Instance.getItemCount(EItemType.InGame_8Combo));
		host.Wait(3);
		Assert.Equal(1, CountTiles(ETileType.Bomb_M5));
		TouchCard(host, EItemType.InGame_8Combo);
		host.Wait(3);
		Assert.Equal(1, CountTiles(ETileType.Explosive_7COMBO));

		string before = string.Join(" ", Object.FindObjectsOfType<Tile>().OrderBy(t => t.row * 10 + t.col).Select(t => t.getTileColor()));
		TouchCard(host, EItemType.InGame_Shuffle);
		host.Wait(4);
		string after = string.Join(" ", Object.FindObjectsOfType<Tile>().OrderBy(t => t.row * 10 + t.col).Select(t => t.getTileColor()));
		Assert.NotEqual(before, after);
		Assert.Equal(1, CountTiles(ETileType.Bomb_M5));
		Assert.Equal(0, UserDataManager.Instance.getItemCount(EItemType.InGame_Shuffle));
		Assert.Equal(EGameStatus.Stopped, GameManager.Instance.gameStatus);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PreGameItemsFromTheStartPopupApplyAfterTheOpening()
	{
		UnityEngine.Random.InitState(3);
		GameHost host = OpenStagePopup("pre-game", "INDEX:4/1-5");
		// each pre-game item shows its unlock popup once; its OK gives one and ticks it
		for (int i = 0; i < 4; i++)
		{
			host.Wait(1);
			Assert.True(host.Click("ItemUnlockPopup(Clone)/PopupObject/OkButton"));
		}
		host.Wait(1);
		Assert.Equal(1, UserDataManager.Instance.getItemCount(EItemType.BGame_M4));
		Assert.Equal(1, UserDataManager.Instance.getItemCount(EItemType.BGame_RemoveOneColorPermanant));
		StartFromPopup(host);
		host.Wait(4);

		Assert.Equal(0, UserDataManager.Instance.getItemCount(EItemType.BGame_M4));
		// the three pre-game bombs landed (the brush's repaint may cascade into more)
		Assert.InRange(CountTiles(ETileType.Bomb_M4), 1, 49);
		Assert.InRange(CountTiles(ETileType.Bomb_M5), 1, 49);
		Assert.InRange(CountTiles(ETileType.Bomb_M6), 1, 49);
		// the magic brush bans the most common colour and repaints its tiles
		ETileColor[] banned = System.Enum.GetValues(typeof(ETileColor)).Cast<ETileColor>().Where(c => GameManager.Instance.isColorBanned(c)).ToArray();
		Assert.Single(banned);
		Assert.DoesNotContain(Object.FindObjectsOfType<Tile>(), t => t.getTileType() == ETileType.Normal && t.getTileColor() == banned[0]);
		Assert.Equal(EGameStatus.Stopped, GameManager.Instance.gameStatus);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void IgniteAllItemSetsOffTheExplosivesOnTheBoard()
	{
		UnityEngine.Random.InitState(9);
		GameHost host = PlayWithInGameItems("ignite-all", EItemType.InGame_8Combo);
		Tap(host, ItemButtonFor(EItemType.InGame_8Combo));
		host.Wait(3);
		Assert.Equal(1, CountTiles(ETileType.Explosive_7COMBO));
		// MapData keeps item types from 107 (gravity freeze, virus, shield, power, ignite-all) off the
		// stage's bar, so this readies it as an item button's tap does
		GameManager.Instance.setItemTypeNStatus(EItemType.InGame_IgniteAllExplosive, EItemStatus.Stocked);
		GameManager.Instance.readyItem(EItemType.InGame_IgniteAllExplosive);
		host.Wait(5);
		Assert.Equal(0, CountTiles(ETileType.Explosive_7COMBO));
		Assert.Equal(EGameStatus.Stopped, GameManager.Instance.gameStatus);
		Assert.Empty(Engine.Exceptions);
	}
}
