/*
 * Part of TileManager that finds ready-made match hints, reshuffles the board, spreads virus
 * tiles, picks tiles by type, and drives the end-of-game sequence. A shuffle runs in stages:
 * shuffleAllTile sets the Shuffling status and shows an intro animation, and shuffleAnimationEnded
 * gathers the movable tiles. shuffleAllTile(List) then empties their cells in tileTable and
 * tileStatusTable and re-places them at random, and each tween's shuffleEnded call counts
 * shuffleCount down until the board returns to Stopped. The ending runs through timed Invoke and
 * tween callbacks, from endCurrentGame or continuePopupClosed to failTileAnimation, moveToResult
 * and the board slide animations. Most methods read and write the shared tileTable, keyed by
 * makeHashKey(row, col).
 */
using UnityEngine;
using System.Collections.Generic;

public partial class TileManager : MonoBehaviour, IGameManager, IUserDataManager {
	/// <summary>
	/// Returns at most one four-tile group per line that holds a one-move line of three. It scans
	/// both directions in random order and, in each direction, every line once from a random start
	/// that wraps with modulo: with 9 lines and start 7 the order is 7, 8, 0 … 6. An empty list
	/// means no such move was found.
	/// </summary>
	private List<List<Tile>> allTileListsCanBeMatched()
	{
		List<List<Tile>> canBeMatchedLists = new List<List<Tile>>();
		// direction picks which axis goes first: 0 gives Horizontal then Vertical, 1 gives
		// Vertical then Horizontal, so each axis is scanned exactly once.
		int direction = Random.Range(0, 2);
		for(int dirCandidate = 0; dirCandidate < 2; dirCandidate++)
		{
			EMovingDirection dir = EMovingDirection.Horizontal;
			if(direction == 0 && dirCandidate == 1)
			{
				dir = EMovingDirection.Vertical;
			}
			else if(direction == 1 && dirCandidate == 0)
			{
				dir = EMovingDirection.Vertical;
			}
						
			// Horizontal lines are indexed by column, because setTilesCanBeMatchedInOneLine then
			// walks rows at a fixed column; Vertical lines are indexed by row.
			int canBeMatchedLineMaxCount = dir == EMovingDirection.Horizontal ? maxCol : maxRow;
			int startIndex = Random.Range(0, canBeMatchedLineMaxCount);
			for(int count = startIndex; count < startIndex + canBeMatchedLineMaxCount; count++)
			{
				int index = count%canBeMatchedLineMaxCount;

				List<Tile> canBeMatched = new List<Tile>();
				// A found group always holds four entries, so the count check passes whenever the
				// call returns true.
				if(setTilesCanBeMatchedInOneLine(canBeMatched, dir, index) && canBeMatched.Count >= 2)
					canBeMatchedLists.Add(canBeMatched);
			}
		}
		return canBeMatchedLists;
	}
	
	/// <summary>
	/// Walks one line from index 0 and stops at the first start tile that yields a group. The loop
	/// bound is the map's row or column count minus one, so the final cell of the line is never a
	/// start tile. The group is written into _canBeMatched in this order: the cell to be filled,
	/// the tile that moves into it, the start tile, the second tile.
	/// </summary>
	private bool setTilesCanBeMatchedInOneLine(List<Tile> _canBeMatched, EMovingDirection _d, int _number)
	{
		int startIndex = 0;
		if(_d == EMovingDirection.Horizontal)
		{
			startIndex = GameManager.mapData.getRow() - 1;
		}
		else if(_d == EMovingDirection.Vertical)
		{
			startIndex = GameManager.mapData.getCol() - 1;
		}
		else
		{
			return false;
		}
		
		for(int index = 0; index < startIndex; index++)
		{
			// For Horizontal the index is the row and _number the column; for Vertical it is the
			// reverse.
			int row = _d == EMovingDirection.Horizontal ? index : _number;
			int col = _d == EMovingDirection.Vertical ? index : _number;
			string key = makeHashKey(row, col);
			if(tileTable.ContainsKey(key))
			{
				Tile[] cbms = tilesCanbeMatchedWithStartTile(tileTable[key], _d);
				if(cbms != null)
				{
					_canBeMatched.Add(cbms[0]);
					_canBeMatched.Add(cbms[1]);
					_canBeMatched.Insert(0, cbms[3]);
					_canBeMatched.Insert(1, cbms[2]);
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Looks for a pattern starting at _t along the direction, where Horizontal steps the row by
	/// one and Vertical the column. Returns [start, second same-colored tile, third tile that can
	/// move in, tile in the cell it replaces] or null. Two cases are tried: an adjacent pair XX,
	/// completed first at the cell before the pair and then at the cell after it, and a split pair
	/// X_X, completed at the gap.
	/// </summary>
	private Tile[] tilesCanbeMatchedWithStartTile(Tile _t, EMovingDirection _d)
	{
		if(_t == null || _t.IsTileCanBeMatched == false)
		{
			return null;
		}
		
		int directionHor = _d == EMovingDirection.Horizontal ? 1 : 0;
		int directionVer = _d == EMovingDirection.Vertical ? 1 : 0;
		
		Tile colorStartTile = _t;
		string secondKey = makeHashKey(_t.getRow() + directionHor, _t.getCol() + directionVer);
		if(tileTable.ContainsKey(secondKey) == false)
		{
			return null;
		}
		Tile colorMatchedTile = tileTable[secondKey];
		if(colorMatchedTile.IsTileCanBeMatched == false)
		{
			return null;
		}
		Tile willBeInfested = null;
		// Adjacent pair case. The cell before the start must hold a tile with isTileCanBeMoveDown;
		// if it is missing or cannot move, needStart makes the loop below exit at once and the
		// cell after the pair is tried instead.
		if(colorStartTile.getTileColor() == colorMatchedTile.getTileColor())
		{
			bool needStart = false;
			string startWithPreKey = makeHashKey(_t.getRow() - directionHor, _t.getCol() - directionVer);
			if(tileTable.ContainsKey(startWithPreKey))
			{
				willBeInfested = tileTable[startWithPreKey];
				if(willBeInfested.isTileCanBeMoveDown == false)
					needStart = true;
			}
			else
			{
				needStart = true;
			}

			// Candidates as (along, across) offsets from the start: count 0 gives (-1,-1), count 1
			// gives (-2,0) and count 2 gives (-1,+1). These are the two side neighbours of the
			// cell before the pair and the cell beyond it.
			for(int count = 0; count < 3; count++)
			{
				if(needStart)
				{
					break;
				}
				
				int index = (count % 2 + 1) * -1;
				int rowFirst = directionHor != 0 ? index : count - 1;
				int colFirst = directionVer != 0 ? index : count - 1;
				
				string thirdKey = makeHashKey(colorStartTile.getRow() + rowFirst, colorStartTile.getCol() + colFirst);
				
				Tile[] retArray = make3TileList(colorStartTile, colorMatchedTile, thirdKey, willBeInfested);
				if(retArray != null)
				{
					return retArray;
				}
			}
			
			// The cell after the pair is two steps from the start; if it is missing or cannot
			// move, this start has no group.
			startWithPreKey = makeHashKey(_t.getRow() + directionHor * 2, _t.getCol() + directionVer * 2);
			if(tileTable.ContainsKey(startWithPreKey))
			{
				willBeInfested = tileTable[startWithPreKey];
				if(willBeInfested.isTileCanBeMoveDown == false)
					return null;
			}
			else
			{
				return null;
			}
			
			// The same pattern mirrored, as offsets from the second tile: (1,-1), (2,0), (1,+1).
			for(int count = 0; count < 3; count++)
			{
				int index = count % 2 + 1;
				int row = directionHor != 0 ? index : count - 1;
				int col = directionVer != 0 ? index : count - 1;

				string thirdKey = makeHashKey(colorMatchedTile.getRow() + row, colorMatchedTile.getCol() + col);
				Tile[] retArray = make3TileList(colorStartTile, colorMatchedTile, thirdKey, willBeInfested);
				if(retArray != null)
				{
					return retArray;
				}
			}
		}
		else
		{
			// Split pair case: the second tile is two steps away and must share the start's color,
			// and the gap cell between them must exist and be movable.
			secondKey = makeHashKey(_t.getRow() + directionHor * 2, _t.getCol() + directionVer * 2);
			if(tileTable.ContainsKey(secondKey) == false)
			{
				return null;
			}
			colorMatchedTile = tileTable[secondKey];
			if(colorStartTile.getTileColor() != colorMatchedTile.getTileColor() || colorMatchedTile.IsTileCanBeMatched == false)
			{
				return null;
			}
			string regionKey = makeHashKey(_t.getRow() + directionHor, _t.getCol() + directionVer);
			if(tileTable.ContainsKey(regionKey))
			{
				willBeInfested = tileTable[regionKey];
				if(willBeInfested.isTileCanBeMoveDown == false)
				{
					return null;				
				}
			}
			else
			{
				return null;
			}
			
			// Only the gap's two side neighbours are tried, at one step along and across offsets
			// -1 and +1.
			for(int count = 0; count < 2; count++)
			{
				int rowFirst = directionHor != 0 ? 1 : count * 2 - 1;
				int colFirst = directionVer != 0 ? 1 : count * 2 - 1;
				
				string thirdKey = makeHashKey(colorStartTile.getRow() + rowFirst, colorStartTile.getCol() + colFirst);

				Tile[] retArray = make3TileList(colorStartTile, colorMatchedTile, thirdKey, willBeInfested);
				if(retArray != null)
				{
					return retArray;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Accepts the tile at _thirdKey only if it exists, matches _second's color, can be matched,
	/// and is neither Wire nor Bubble. _preThird is stored last and is not checked here.
	/// </summary>
	private Tile[] make3TileList(Tile _first, Tile _second, string _thirdKey, Tile _preThird)
	{
		if(_thirdKey == null || _thirdKey.Equals(string.Empty))
		{
			return null;
		}
		if(!tileTable.ContainsKey(_thirdKey))
		{
			return null;
		}
		
		Tile tempTile = tileTable[_thirdKey];

		if(_second.getTileColor() != tempTile.getTileColor() || tempTile.IsTileCanBeMatched == false
		   || tempTile.getTileType() == ETileType.Wire || tempTile.getTileType() == ETileType.Bubble)
		{
			return null;
		}
		
		Tile[] retArray = new Tile[4];
		retArray[0] = _first;
		retArray[1] = _second;
		retArray[2] = tempTile;
		retArray[3] = _preThird;

		return retArray;
	}
	
	private void shuffleAllTile()
	{
		shuffleAllTile(false, false);
	}
	
	/// <summary>
	/// No tile moves here. The Shuffling status set below is what shuffleEnded checks before
	/// finishing, and shuffleAnimationEnded, which takes the same _bombShuffle flag, is where tiles
	/// are collected and moved.
	/// </summary>
	private void shuffleAllTile(bool _bombShuffle, bool _isUsingItem = false)
	{
		sound.playSound(EGameSceneSound.Shuffle);
		
		AGAchievementManager.sharedManager.addValue(EAchievementType.ShuffleInOnePhase, 1);

		printTileStatus("BEFORE SHUFFLE");
		GameManager.Instance.gameStatus = EGameStatus.Shuffling;
		
		shuffleAnimationObject.gameObject.SetActive(true);
		shuffleAnimationObject.isItemShuffle = _isUsingItem;
		shuffleAnimationObject.introAnimation(this.gameObject, _bombShuffle);
	}
	
	/// <summary>
	/// Collects the tiles to re-place: those in occupied cells with a non-negative status that can
	/// move down and are Normal, or of any type when _bombShuffle is set. An occupied cell left out
	/// while its status is above zero is logged as an error.
	/// </summary>
	private void shuffleAnimationEnded(bool _bombShuffle)
	{
		shuffleAnimationObject.gameObject.SetActive(false);
		List<Tile> willBeMoved = new List<Tile>();
		
		for(int col = 0; col < maxCol; col++)
		{
			for(int row = 0; row < maxRow; row++)
			{
				string key = makeHashKey(row, col);
				if((int)(this.tileStatus(row, col)) >= 0 && tileTable.ContainsKey(key))
				{
					Tile tempTile = tileTable[key];
					if(tempTile.isTileCanBeMoveDown)						
					{
						if(tempTile.getTileType() == ETileType.Normal || _bombShuffle == true)
						{
							willBeMoved.Add(tempTile);
							continue;
						}
					}
					if((int)(tileStatus(row, col)) > 0)
					{
						CGLog.Error("ERROR SITUATION");
					}
				}
			}
		}


		shuffleAllTile(willBeMoved);

	}

	/// <summary>
	/// Does nothing for a null or empty list, so continiousShuffleCountTemp only counts shuffles
	/// that move tiles.
	/// </summary>
	private void shuffleAllTile(List<Tile> _targetTiles)
	{
		if(_targetTiles == null || _targetTiles.Count <= 0)
		{
			return;
		}

		continiousShuffleCountTemp++;

		// Every tile must be removed and its cell marked WillBeShuffled before any tile is placed.
		// makeRandomRowNColForShuffle only picks marked cells and shuffleStart turns each picked
		// cell back to Normal, so the marked cells match the tiles in number and each tile gets
		// its own cell.
		foreach(Tile t in _targetTiles)
		{
			string key = makeHashKey(t.getRow(), t.getCol());
			tileTable.Remove(key);
			tileStatusTable[t.getRow(), t.getCol()] = ETileStatus.WillBeShuffled;
		}
		
		foreach(Tile t in _targetTiles)
		{
			shuffleStart(t);
		}

		printTileStatus("AFTER SHUFFLE");

		remakeTileCannotBeMatched();
	}
	
	/// <summary>
	/// Moves a tile to a random cell freed by the shuffle and registers it there. Tween time grows
	/// with the square root of the distance: 100 units gives 10 × 0.04 = 0.4 s, which the random
	/// factor of 0.7–1.5 scales to 0.28–0.6 s.
	/// </summary>
	private void shuffleStart(Tile _t)
	{
		Vector2 result = makeRandomRowNColForShuffle();
		_t.SetRowNCol((int)result.x, (int)result.y);
		
		string key = makeHashKey(_t.getRow(), _t.getCol());
		tileTable.Add(key, _t);
		tileStatusTable[_t.getRow(), _t.getCol()] = ETileStatus.Normal;
		Vector3 targetPos = Utility.PositionWithRowNCol(_t.getRow(), _t.getCol());
		float distance = Vector3.Distance(targetPos, _t.transform.localPosition);
		float moveDuration = Mathf.Sqrt(distance) * 0.04f;
		float temp = Random.Range(0.7f, 1.5f);
		moveDuration *= temp;
		
		TweenPosition tp = TweenPosition.Begin(_t.gameObject, moveDuration, targetPos);
		tp.method = UITweener.Method.EaseOut;
		tp.callWhenFinished = "shuffleEnded";
		tp.eventReceiver = this.gameObject;
		
		// Only tiles that actually move are counted into shuffleCount, which shuffleEnded counts
		// back down.
		if(distance > 0)
			shuffleCount++;
	}
	
	/// <summary>
	/// Finishes the shuffle when the count reaches zero; the status check lets only the first such
	/// call switch to Stopped and run tileMoveEnded.
	/// </summary>
	private void shuffleEnded(TweenPosition _move)
	{
		shuffleCount = shuffleCount - 1;
		if(shuffleCount <= 0 && GameManager.Instance.gameStatus == EGameStatus.Shuffling)
		{
			GameManager.Instance.gameStatus = EGameStatus.Stopped;
			tileMoveEnded();
			printTileStatus("SHUFFLE ENDED");
		}
	}

	/// <summary>
	/// Lets one virus of virusType infect one neighbouring tile per call and reports whether it
	/// did. It returns false without infecting when the game has ended, when the type is not a
	/// virus, or when no viruses exist. It also returns false when a WeakVirus was attacked,
	/// clearing that flag so one turn is skipped, or while the deactivate item is active.
	/// </summary>
	private bool spreadVirusIfPossible(ETileType virusType)
	{
		if(GameManager.Instance.endingStatus != EGameEndingStatus.NotEnded)
		{
			return false;
		}
		
		if(virusType != ETileType.WeakVirus && virusType != ETileType.Virus)
		{
			return false;
		}

		bool infested = false;


		List<Tile> viruses = GetTiles(virusType);
		
		if(viruses == null || viruses.Count == 0)
		{
			return false;
		}
		
		int intialVirusCount = viruses.Count;
		
		if(virusType == ETileType.WeakVirus && weakVirusAttacked == true)
		{
			weakVirusAttacked = false;
			return false;
		}
		
		// Each call while deactivated uses up one count. When the count reaches zero the item's
		// after-use action runs, and this call still spreads nothing.
		if(virusDeactivateCount > 0)
		{
			virusDeactivateCount--;
			if(virusDeactivateCount == 0)
			{
				afterItemUseAction(EItemType.InGame_DeactivateVirus);
			}
			
			return false;
		}
		
		virusDeactivateCount = 0;
		
		// Viruses are tried from a random start with wraparound, so 5 viruses and start 3 give the
		// order 3, 4, 0, 1, 2. The loop stops at the first virus that infects.
		int intialIndex = Random.Range(0, intialVirusCount);
		for(int count = intialIndex; count < intialIndex + intialVirusCount; count++)
		{
			int index = count;
			if(index >= intialVirusCount)
			{
				index -= intialVirusCount;
			}
			Tile tempTile = viruses[index];

			#region 가까운 Normal을 먼저 시도

			Tile willBeInfested = nearRandomTile(tempTile, true);
			if(willBeInfested != null)
			{
				willBeInfested.SetTileType(virusType);
				willBeInfested.tileCount = 1;
				infested = true;
			}
			else
			{
				// With no Normal neighbour, any other allowed non-explosive neighbour that is not
				// already this virus is taken.
				Tile willBeInfestedTemp = nearRandomTile(tempTile, false);
				ETileType virusSpreadTargetType = virusType;
				if(willBeInfestedTemp != null
				   && willBeInfestedTemp.getTileType() != virusType 
				   && willBeInfestedTemp.getTileType() != virusSpreadTargetType)
				{
					willBeInfestedTemp.SetTileType(virusType);
					willBeInfestedTemp.tileCount = 1;
					infested = true;
					willBeInfested = willBeInfestedTemp;
				}
			}
			#endregion
			
			// The infected tile loses its decayed state, which is reported to bossManager, and its
			// protection. In a collect mission, the first checker collecting all tiles of this
			// virus type raises its target by one to count the new virus tile.
			if(infested)
			{
				if(willBeInfested.decayed == true)
				{
					Debug.Log("spreadVirusIfPossible() - spreaded - willbeInfested.decayed - ");
					willBeInfested.decayed = false;
					this.bossManager.decayTileRemoved(willBeInfested);
				}

				willBeInfested.isProtected = false;

				if(GameManager.mapData.firstSuccessType == EGameSuccessType.CollectSomething)
				{
					List<GameMissionChecker> checkers = GameManager.Instance.getGameMissionCheckerList();
					foreach(GameMissionChecker checker in checkers)
					{
						if(checker.checkTileType == virusType && checker.allCollectionMission == true)
						{
							checker.increaseMaxCount(1);
							break;
						}
					}
					
					GameManager.Instance.refreshCollectionMissionCount(tileTable);
				}
				
				break;
			}
		}
		
		return infested;
	}
	
	/// <summary>
	/// Draws random cells until one is marked WillBeShuffled. It keeps looping while no cell is
	/// marked, so it must only run while shuffleAllTile has cells waiting.
	/// </summary>
	private Vector2 makeRandomRowNColForShuffle()
	{
		Vector2 result = new Vector2(-1, -1);
		while(true)
		{
			result = Utility.RandomRowNCol(maxRow, maxCol);
			if(tileStatus((int)result.x, (int)result.y) == ETileStatus.WillBeShuffled)
				break;
		}
		return result;
	}
	
	/// <summary>
	/// Checks the four orthogonal neighbours of _t, starting at a random one, and returns the first
	/// acceptable tile or null. Dwarf-bearing, Treasure, Cauldron, gear, mirror and Chicken tiles
	/// are always skipped. After that, _isOnlyNormal accepts only Normal tiles; otherwise any type
	/// ordered below __Explosive_Start__ is accepted, except TimeBomb.
	/// </summary>
	private Tile nearRandomTile(Tile _t, bool _isOnlyNormal)
	{
		int intialDirection = Random.Range(0,4);
		int originRow = _t.getRow();
		int originCol = _t.getCol();
		for(int count = 0; count < 4; count++)
		{
			// Offsets come from consecutive keys: k gives (randomNearIndex(k),
			// randomNearIndex(k+1)), so k = 0, 1, 2, 3 give (-1,0), (0,1), (1,0), (0,-1). A start
			// of 2 visits (1,0), (0,-1), (-1,0), (0,1).
			int row = randomNearIndex(intialDirection + count);
			int col = randomNearIndex(intialDirection + count + 1);
			string key = makeHashKey(originRow + row, originCol + col);
			if(tileTable.ContainsKey(key))
			{
				Tile t = tileTable[key];

				if(t.DwarfID != 0)
				{
					continue;
				}

				if (t.getTileType() == ETileType.Treasure)
				{
					continue;
				}
				if( t.getTileType() == ETileType.Cauldron )
				{
					continue;
				}
				if( t.getTileType() == ETileType.GearL || t.getTileType() == ETileType.GearR )
				{
					continue;
				}
				if (t.IsTileMirror)
				{
					continue;
				}
				if (t.getTileType() == ETileType.Chicken)
				{
					continue;
				}
				if(_isOnlyNormal)
				{
					if(t.getTileType() == ETileType.Normal)
					{
						return t;
					}
				}
				else
				{
					if(t.getTileType() < ETileType.__Explosive_Start__ && t.getTileType() != ETileType.TimeBomb)
					{
						return t;
					}
				}
				
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Maps _key modulo 4 to -1, 0, 1, 0. Paired with the next key, this always leaves one of row
	/// or column at zero.
	/// </summary>
	private int randomNearIndex(int _key)
	{
		int key = _key%4;
		
		switch(key)
		{
		case 0:
			return -1;
		case 1:
			return 0;
		case 2:
			return 1;
		case 3:
			return 0;
		default:
			return 0;
		}
	}
	
	/// <summary>
	/// A zero count returns an empty list at once. Otherwise the tiles of _type are cut down to
	/// _count at random, and a negative count keeps them all.
	/// </summary>
	public List<Tile> GetRandomTilesByType(int _count, ETileType _type)
	{
		if(_count == 0)
		{
			return new List<Tile>();
		}

		List<Tile> targets = GetTiles(_type);
		return GetRandomTiles(targets, _count);
	}
	
	/// <summary>
	/// Three marker values act as categories. Invalid selects every tile, __Bomb_Start__ selects
	/// tiles for which isTileBombCanShoot(false) holds, and __Explosive_Start__ selects explosive
	/// tiles. Any other value matches the exact tile type.
	/// </summary>
	public List<Tile> GetTiles(ETileType _type)
	{
		List<Tile> rst = new List<Tile>();
		foreach(Tile t in tileTable.Values)
		{
			if(_type == ETileType.Invalid)
			{
				rst.Add(t);
				continue;
			}
			else if(_type == ETileType.__Bomb_Start__)
			{
				if(t.isTileBombCanShoot(false))
				{
					rst.Add(t);
					continue;
				}
			}
			else if(_type == ETileType.__Explosive_Start__)
			{
				if(t.isTileExplosive)
				{
					rst.Add(t);
					continue;
				}
			}
			else if(t.getTileType() == _type)
			{
				rst.Add(t);
			}
		}


		
		return rst;
	}

	/// <summary>
	/// Trims and returns the list it was given rather than a copy, so the caller's list changes. A
	/// negative _count, or one at or above the size, returns the list whole. Otherwise random
	/// entries are removed until _count remain: 10 tiles with count 3 lose 7.
	/// </summary>
	private List<Tile> GetRandomTiles(List<Tile> _origin, int _count)
	{
		
		List<Tile> rst = _origin;
		
		if(_count < 0 || rst.Count <= _count)
		{
			return rst;
		}
		
		int removedCount = rst.Count - _count;
		
		if(removedCount > 0)
		{
			for(int removeCount = 0; removeCount < removedCount; removeCount++)
			{
				int index = Random.Range(0, rst.Count);
				rst.RemoveAt(index);
			}
		}

		return rst;
	}
	
	public List<Tile> allBombTiles(bool _ownership)
	{
		List<Tile> bombShootTiles = new List<Tile>();
		foreach(Tile t in tileTable.Values)
		{
			if(t.isTileBombCanShoot(_ownership))
			{
				bombShootTiles.Add(t);
			}
		}
		
		return bombShootTiles;
	}

	private List<Tile> allEnemyBombTiles()
	{
		List<Tile> enemyBombTiles = new List<Tile>();
		foreach(Tile t in tileTable.Values)
		{
			if(t.isOthersBomb)
			{
				enemyBombTiles.Add(t);
			}
		}
		
		return enemyBombTiles;
	}
	
	/// <summary>
	/// When there are too few precious tiles, random Normal tiles top them up, so 2 precious with
	/// count 5 adds 3 Normal tiles. Otherwise a random subset of the precious tiles is returned.
	/// The Normal tiles may be fewer than the shortfall, so the result can hold fewer than _count.
	/// </summary>
	private List<Tile> allPreciousTiles(int _count)
	{
		List<Tile> preciousTile = allPreciousTiles();
		if(preciousTile.Count < _count)
		{
			List<Tile> normalTile = GetRandomTilesByType(_count - preciousTile.Count, ETileType.Normal);
			foreach(Tile t in normalTile)
			{
				preciousTile.Add(t);
			}
			return preciousTile;
		}
		else
		{
			return GetRandomTiles(preciousTile, _count);
		}
	}
	
	private List<Tile> allPreciousTiles()
	{
		List<Tile> preciousTile = new List<Tile>();
		foreach(Tile t in tileTable.Values)
		{
			ETileType type = t.getTileType();
			// The RainbowGem to StarGem range depends on how ETileType orders those values.
			if(type == ETileType.Coin || 
			   type == ETileType.Gem ||
			   type >= ETileType.RainbowGem && type <= ETileType.StarGem)
			{
				preciousTile.Add(t);
			}
		}
		return preciousTile;
	}

	private void CheckBliendStopTiles()
	{
	}
	
	public void continuePopupClosed(bool _isAddMoveCount)
	{
		continuePopupClosed(_isAddMoveCount, ETileType.Normal);
	}


	/// <summary>
	/// When moves are added, play resumes: the status goes back to Stopped and NotEnded. A bonus
	/// type lying strictly inside the cannon or firework marker ranges is placed as a bomb and
	/// logged to Facebook with the stage number, which is the map index plus one. When moves are
	/// not added, the fail animation starts after 1.3 s plus any time-bomb delay.
	/// </summary>
	public void continuePopupClosed(bool _isAddMoveCount, ETileType _bonusBombType)
	{
		if(_isAddMoveCount)
		{
            GameManager.Instance.gameStatus = EGameStatus.Stopped;
			GameManager.Instance.endingStatus = EGameEndingStatus.NotEnded;

			if((int)_bonusBombType > (int)ETileType.__Cannon_Start__ && (int)_bonusBombType < (int)ETileType.Invalid
				||(int)_bonusBombType > (int)ETileType.__Firework_Start__ && (int)_bonusBombType < (int)ETileType.__Case_End__)
			{
				makeBombWithAnimation(_bonusBombType);
				MapData mapData = GameManager.mapData;
				int stage = mapData.GetIndex()+1;
				Dictionary<string,object> funcParameters;
				funcParameters = new Dictionary<string,object>();
				funcParameters.Add("stage", stage.ToString());
				funcParameters.Add("status", "buy");
				Facebook.Unity.FB.LogAppEvent("item_use_after_BuyMoveCountSpecial", valueToSum:1, parameters: funcParameters);
			}
            GameSceneSound.Instance.playDefaultBGM();
		}
		else
		{
			float delay = doSometingBeforeFailTileAnimation();

			Invoke("failTileAnimation", 1.3f + delay);
		}
	}
	
	/// <summary>
	/// Adds 0.7 s of delay when removeTimeBombCountdownEnded reports true, and none otherwise.
	/// </summary>
	private float doSometingBeforeFailTileAnimation()
	{
		if(removeTimeBombCountdownEnded())
		{
			return 0.7f;
		}
		
	    return 0.0f;
	}

	/// <summary>
	/// Only two ending states act here. An explosive success goes to moveToResult after 0.4 s. A
	/// failure stops the timer and, except after a boss defeat or over-shuffling, lets
	/// itemUI.gameOver decide whether to skip the tile animation; the option UI is hidden for every
	/// failure.
	/// </summary>
	public void endCurrentGame()
	{
		if(GameManager.Instance.endingStatus == EGameEndingStatus.Succeeded_Explosive)
		{
			Invoke("moveToResult", 0.4f);
		}
		else if(GameManager.Instance.endingStatus == EGameEndingStatus.Failed)
		{
			GameManager.Instance.endTime();

			GameSceneItemUIManager itemUI = FindObjectOfType(typeof(GameSceneItemUIManager)) as GameSceneItemUIManager;

			bool skipFailAnimation = false;
			switch(GameManager.Instance.getGameFailType())
			{
			case EGameFailType.BeatenByBoss:
			case EGameFailType.OverShuffled:
				break;
			default:
				skipFailAnimation = itemUI.gameOver();
				break;
			}

			if(!skipFailAnimation)
			{
				Invoke("failTileAnimation", 1.3f);
			}
			
			SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.HideOptionUI);
		}
	}
	
	/// <summary>
	/// Plays each tile's animation, then moves to the result 1.4 s later, so a failure scheduled by
	/// endCurrentGame reaches the board slide 2.7 s after it.
	/// </summary>
	private void failTileAnimation()
	{
		foreach(Tile t in tileTable.Values)
		{
			t.eachTileAnimation(true, false);
		}
		
		Invoke("moveToResult", 1.4f);
	}

	/// <summary>
	/// Destroys the tiles waiting in removedTileList and winds down the grid, success mode and
	/// treasure data, then slides the tile board off screen. On failure the board moves straight to
	/// 1.1 × the window width in 1.3 s. Otherwise it first pulls back to -0.2 × width in 0.35 s,
	/// and endingBoardMoveEnded finishes the slide; with a 720-wide window these targets are 792
	/// and -144.
	/// </summary>
	private void moveToResult()
	{
		foreach(Tile t in removedTileList)
		{
			Destroy(t.gameObject);
		}
		removedTileList.Clear();
		
		bGridManager.gameEnd();
		targetManager.cancelSuccessMode();
		clearTreasureDic();
		UITweener anim = null;

		Vector2 winSize = Utility.WindowSize;
		
		if(GameManager.Instance.endingStatus == EGameEndingStatus.Failed)
		{
			Vector3 targetPos = new Vector3(winSize.x*1.1f, 0, 0);
			TweenPosition tp = TweenPosition.Begin(this.tileBoard, 1.3f, targetPos);
			tp.method = UITweener.Method.EaseInOut;
			tp.callWhenFinished = "tileBoardAnimationEnded";
			
			anim = tp;
		}
		else
		{
			Vector3 targetPos = new Vector3(winSize.x*-0.2f, 0, 0);
			TweenPosition tp = TweenPosition.Begin(this.tileBoard, 0.35f, targetPos);
			tp.method = UITweener.Method.EaseOut;
			tp.callWhenFinished = "endingBoardMoveEnded";
			
			anim = tp;
		}
		
		if(anim == null)
		{
			tileBoardAnimationEnded();
		}
		else
		{
			// The tween sends its callWhenFinished message to eventReceiver, so this must point at
			// this object for tileBoardAnimationEnded or endingBoardMoveEnded to run.
			anim.eventReceiver = this.gameObject;
		}
	}
	
	private void tileBoardAnimationEnded()
	{
		if(gameEndingManager != null)
		{
			gameEndingManager.endingStart();
		}
	}

	/// <summary>
	/// Second leg of the success slide: from the pull-back position to 1.1 × width in 0.8 s, after
	/// which the ending manager starts.
	/// </summary>
	private void endingBoardMoveEnded()
	{
		Vector2 winSize = Utility.WindowSize;
		
		Vector3 targetPos = new Vector3(winSize.x*1.1f, 0, 0);
		TweenPosition tp = TweenPosition.Begin(this.tileBoard, 0.8f, targetPos);
		tp.method = UITweener.Method.EaseIn;
		tp.callWhenFinished = "tileBoardAnimationEnded";
		tp.steeperCurves = true;
		tp.eventReceiver = this.gameObject;
	}
	
	/// <summary>
	/// Destroys portal objects and basket sprites and clears swamps through both swamp managers.
	/// </summary>
	private void removeMiscellousSprites()
	{
		if(portalObjectDic != null)
		{
			foreach(PortalObject po in portalObjectDic.Values)
			{
				Destroy(po.gameObject);
			}
			portalObjectDic.Clear();
		}
		
		foreach(UISprite bs in basketSpriteDic.Values)
		{
			Destroy(bs.gameObject);
		}
		
		swampManager.removeAllSwamp();
		magicSwampManager.removeAllSwamp();

	}
	
	/// <summary>
	/// Hides every tile by moving it to local position (900, 900) instead of destroying it.
	/// </summary>
	private void removeTilesWhenFail()
	{
		foreach(Tile t in tileTable.Values)
		{
			t.transform.localPosition = new Vector3(900, 900, 0);
		}
		
	}
	
	/// <summary>
	/// Only records that the ending effect has played, and only once. Score goals set it on a call
	/// with _playOnScoreMode true, every other goal type on a call with it false; after that, every
	/// call returns at once.
	/// </summary>
	private void playSuccessEffect(bool _playOnScoreMode)
	{
		if(endingEffectPlayed == true)
		{
			return;
		}
		
		EGameSuccessType type = GameManager.mapData.firstSuccessType;
		
		bool successEndingEffect = false;

		if(type == EGameSuccessType.Score)
		{
			if(_playOnScoreMode == true)
			{
				successEndingEffect = true;
			}
		}
		else
		{
			if(_playOnScoreMode == false)
			{
				successEndingEffect = true;
			}
		}

		if(successEndingEffect)
		{
			endingEffectPlayed = true;
		}
	}
	
	/// <summary>
	/// Sets the ending status and, when no move is in progress (status Stopped), starts the ending
	/// at once through endingWhenTileMoveEnded; in any other status this call does not start it. A
	/// success also marks the boss defeated.
	/// </summary>
	public void endGame(int _finalScore, int _finalMoveCount, bool _isSuccess)
	{
		EventLogManager.SendEvents();
		endingEffectReady();
		if(_isSuccess)
		{
			bossManager.defeated = true;

			playSuccessEffect(false);
			GameManager.Instance.endingStatus = EGameEndingStatus.Succeeded_Initial;
		}
		else
		{
			GameManager.Instance.endingStatus = EGameEndingStatus.Failed;
		}
		
		if(GameManager.Instance.gameStatus == EGameStatus.Stopped)
		{
			endingWhenTileMoveEnded();
		}
		
		CGLog.Normal("END ON TILEMANAGER : " + GameManager.Instance.endingStatus);

	}
	
	/// <summary>
	/// The boss ending animation plays only for non-Score goals on maps with a boss, meaning bossID
	/// 0 or above.
	/// </summary>
	public void goalSucceeded(EGameSuccessType _successType)
	{
		if(_successType != EGameSuccessType.Score)
		{
			if(GameManager.mapData.bossID >= 0)
			{
				bossManager.bossEndingAnimation();
			}
		}
	}
	
	/// <summary>
	/// Ready asks GameManager to use the item, Used runs the item's effect on the board, and
	/// Stocked does nothing.
	/// </summary>
	public void itemAction(EItemType _type, EItemStatus _status)
	{
		switch(_status)
		{
		case EItemStatus.Stocked:
			break;
		case EItemStatus.Ready:
			{
				// use item and wait
				Debug.Log("TileManager.itemAction() - EItemStatus.Ready");
				GameManager.Instance.useItem(_type);
			}break;
		case EItemStatus.Used:
			{
				Debug.Log("TileManager.itemAction() - EItemStatus.Used");
				// item action
				itemUseAction(_type);
			}break;
		}
	}
	
	#region TileManager 시작시 받아놓은 GameManager 관련 delegate
	
	// level data listener
	public void levelChanged(int _level)
	{
		// do nothing
	}
	
	// level exp listener
	public void expChanged(int _curExp, int _maxExp, int _addedExp)
	{
		// do nothing
	}
	
	// heart listener
	public void heartChanged(int _heart)
	{
		// do nothing
	}
	
	// money listener
	public void moneyChanged(int _money)
	{
		// do nothing
	}
	
	// time listener
	public void timeTicked(int _second)
	{
		// do nothing
	}
	
	// score listener
	public void addScore(int _addedScore, int _currentScore)
	{
		// do nothing
	}
	
	// count listener
	public void addCount(int _addedCount, int _currentCount)
	{
		// Each count change lowers every positive gravityCount by one, so none goes below zero.
		foreach(Tile tile in tileTable.Values)
		{
			if(tile.gravityCount > 0)
			{
				tile.gravityCount -= 1;
			}
		}
	}
	
	// phase listener
	public void phaseCountAdded(int _addedPhaseCount, int _currentPhaseCount, ETileType _explosiveType)
	{
		#region for achievement
		// The combo achievement is updated only while the game has not ended; the combo animation
		// plays either way.
		if(GameManager.Instance.endingStatus == EGameEndingStatus.NotEnded)
		{
			AGAchievementManager.sharedManager.setValue(EAchievementType.Combo, _currentPhaseCount);
		}
		#endregion
		
		comboAnimation(_addedPhaseCount, _currentPhaseCount, _explosiveType);
	}
	
	// dwarf count listener
	public void dwarfCountChanged(int _delta, int _dwarfCount, int _reqDwarfCount)
	{
		// do nothing
	}
	
	public void treasureCountChanged(int _treasureCount)
	{
		
	}
	
	public void bombShootCountChanged(int _delta, int _bombCount)
	{
		
	}
	
	public void marbleCountChanged(int _delta, int _marbleCount, int _marbleID)
	{
		
	}
	
	public void shadowCountChanged(int _delta, int _alienCount)
	{
		
	}
	
	public void blockCountChanged(int _delta, int _blockCount)
	{
		
	}
	
	public void blockThrown(int _delta, int _thrownBlockCount)
	{
		
	}
	
	public void stockMoneyChanged(int _delta, int _stockMoney)
	{
		
	}

	public void missionCountChanged(int _curTotalMissionCount, int _maxTotalMissionCount, GameMissionChecker _checker)
	{
	}

    public void mirrorCountChanged(int _currentMirrorCount, int _maxMirrorCount)
    {
    }

    public void endMoveAction()
    {
        
    }

	public void addTimbombCountdown(int _addedCount)
    {
    
    }
	
	#endregion TileManager 시작시 받아놓은 GameManager 관련 delegate
	
	
	#region destory
	
	/// <summary>
	/// Clears the table, destroys the board and unregisters from UserDataManager and GameManager,
	/// so they stop sending updates to this destroyed object.
	/// </summary>
	private void OnDestroy()
	{
		tileTable.Clear();
		Destroy(tileBoard.gameObject);
		UserDataManager.Instance.removeMessageReceiver(this);
		GameManager.Instance.removeGameManagerListener(this);
	}
	
	#endregion destory

	#region cauldron
	/// <summary>
	/// Only logs the tile type.
	/// </summary>
	private void inputCharmBomb(Tile _t)
    {
        Debug.Log("[Cauldron] input charm - " + _t.getTileType());
    }
    #endregion
}
