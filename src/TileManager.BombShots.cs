/*
 * Works out which tiles a bomb or explosive tile hits and drives the aiming preview, the removal
 * and the tile-removal bookkeeping for one shot. TileAimingAction is the entry point: it resets
 * the chain state, calls GatherTileForAnimation to choose a shape gatherer, and each gatherer adds
 * cells through GatherOneTileForAnimation into animationTileDic, keyed by chain phase. Bombs
 * caught in the blast are queued in aniBombQueue and expanded one after another. The collected
 * tiles are then either highlighted (Check) or handed to tileAnimationMaker, whose animation is
 * started by WhenBombShootStarted. isTileRemoved marks cells in tileStatusTable, and
 * removeMatchedTiles later clears every marked cell.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

#pragma warning disable 0162

public partial class TileManager : MonoBehaviour, IGameManager, IUserDataManager
{
    #region PUBLIC_TILE_ACTION
	/// <summary>
	/// Picks the tile type a match leaves behind. An Egg becomes EggLizard and an EggLizard becomes
	/// Lizard, each with a new colour. Any other tile turns into a bomb based on match size: 6 or
	/// more gives Bomb_Clear, and exactly 5 or 4 gives Bomb_M5 or Bomb_M4, but only if the map
	/// allows that bomb. Anything else stays Normal. For example, a 5-match on a map without
	/// Bomb_M5 returns Normal.
	/// </summary>
	private ETileType tileBombStatus(Tile _t, int _count, EMovingDirection _d)
    {
        ETileType resultType = ETileType.Normal;
        EAchievementType achievementType = EAchievementType.Invalid;

        if (_t.getTileType() == ETileType.Egg)
        {
            resultType = ETileType.EggLizard;
            _t.SetTileColor(ETileColor.EggLizard);
        }
        else if (_t.getTileType() == ETileType.EggLizard)
        {
            resultType = ETileType.Lizard;
            _t.SetTileColor(ETileColor.Gold);
        }
        else
        {
            if (_count >= 6)
            {
                resultType = ETileType.Bomb_Clear;
                achievementType = EAchievementType.MakeBigM6;
            }
            else if (_count == 5 && GameManager.mapData.isBombAppear(ETileType.Bomb_M5))
            {
                resultType = ETileType.Bomb_M5;
                achievementType = EAchievementType.MakeM5;
            }
            else if (_count == 4 && GameManager.mapData.isBombAppear(ETileType.Bomb_M4))
            {
                resultType = ETileType.Bomb_M4;
                achievementType = EAchievementType.MakeM4;
            }
            // Reached for every non-egg tile. When no bomb was made, achievementType is still
            // Invalid here.
            AGAchievementManager.sharedManager.addValue(achievementType, 1);
        }
        return resultType;
    }
	
	private void GatherTileForAnimation(Tile _target, Tile _aiming, ETileActionType _actionType)
    {
        // The aiming tile's own type picks the shape unless the two tiles combine into a special
        // type, in which case the combined type wins.
        ETileType type = _aiming.getTileType();
        ETileType newType = Utility.FindCombineType(_target, _aiming);
        if (ETileType.Normal != newType) type = newType;

        if(type == ETileType.Bomb_Edge)
        {
            tileAimingActionEdge(_target, _aiming, _actionType, 1);
        }
		else if (type == ETileType.Bomb_Cross
			|| type == ETileType.Explosive_3COMBO
			|| type == ETileType.Bomb_Explosive_3COMBO)
        {
			// Both directions with depth 1 give the full row and the full column through the
			// target.
			tileAimingActionLine(_target, _aiming, _actionType, EMovingDirection.Both, 1);
        }
		else if (type == ETileType.Bomb_Clear
			|| type == ETileType.Explosive_AllBomb
			|| type == ETileType.Bomb_Explosive_Clear)
        {
			tileAimingActionClear(_target, _aiming, _actionType);
        }
		else if (type == ETileType.Bomb_Special
			|| type == ETileType.Explosive_CrossDiagonal
			|| type == ETileType.Bomb_Explosive_CrossDiagonal)
        {
			tileAimingActionSpecial(_target, _aiming, _actionType);
		}
		else if (type == ETileType.Bomb_M4
			|| type == ETileType.Explosive_SmallBomb)
		{
			tileAimingActionM4(_target, _aiming, _actionType);
		}
		else if (type == ETileType.Bomb_M5)
		{
			tileAimingActionM5(_target, _aiming, _actionType);
		}
		else if (type == ETileType.Bomb_M6)
        {
			tileAimingActionM6(_target, _aiming, _actionType);
		}
		else if (type == ETileType.Bomb_BigM4)
		{
			tileAimingActionLaser(_target, _aiming, _actionType);
			// Called twice with the roles swapped, so the ray runs from each tile through the
			// other and covers both directions of the line they form.
			tileAimingActionLaser(_aiming, _target, _actionType);
		}

		else if (type == ETileType.Explosive_BigBomb
			|| type == ETileType.Explosive_5COMBO
			|| type == ETileType.Bomb_Explosive_5COMBO)
		{
			// Power 2 with a diagonal reduction of 1 skips only cells at Manhattan distance 4.
			// This gives a 5x5 square without its four corners, 21 cells.
			tileAimingActionBombShape(_target, _aiming, _actionType, 2, 1);
		}
		else if (type == ETileType.Explosive_Hor)
		{
			tileAimingActionLine(_target, _aiming, _actionType, EMovingDirection.Horizontal, 1);
		}
		else if (type == ETileType.Explosive_Ver)
		{
			tileAimingActionLine(_target, _aiming, _actionType, EMovingDirection.Vertical, 1);
		}
		else if (type == ETileType.Explosive_Chess
			|| type == ETileType.Bomb_Explosive_Chess)
		{
			tileAimingActionChess(_target, _aiming, _actionType);
		}
		else if (type == ETileType.Explosive_7COMBO
			|| type == ETileType.Bomb_Explosive_7COMBO)
		{
			tileAimingActionLine(_target, _aiming, _actionType, EMovingDirection.Both, 3);
		}

        // For actions ordered below Remove, bombs caught in this blast are expanded as a chain.
        // Each pop raises bombAnimationPhase so their tiles light up later. The recursive call
        // pops the next bomb, so the queue drains fully, and each queued bomb fires from its own
        // cell (target equals aiming).
        if ((int)_actionType < (int)ETileActionType.Remove)
        {
			if (aniBombQueue.Count > 0)
			{
				bombAnimationPhase ++;
				Tile target = aniBombQueue[0];
                aniBombQueue.Remove(target);
				GatherTileForAnimation(target, target, _actionType);
            }
        }
    }

	private TileAnimationObject TileAimingAction(Tile _target, Tile _aiming, ETileActionType _actionType)
    {
        // Handles one shot or preview from _aiming onto _target. Removal-class actions return the
        // started animation object; Check and Uncheck return null.
        if (null == _target) return null;

        ETileType type = _aiming.getTileType();
        ETileType newType = Utility.FindCombineType(_target, _aiming);
        
        // A second removal pass on an ignited tile that sits in a swamp only clears the ignite
        // flag and does nothing else.
        if ((int)_actionType >= (int)ETileActionType.Remove && swampManager.isSwampExist (_target.getRow (), _target.getCol ()) && _target.ignited) {
			_target.ignited = false;
			return null;
		}

        scoringTime = normalScoringTime;
		if (ETileActionType.Remove == _actionType && !_aiming.ignited) GameManager.Instance.addPhase();
		// The chain phase and bomb queue must be reset before gathering, because
		// GatherTileForAnimation reads and grows them.
		bombAnimationPhase = 0;
		aniBombQueue.Clear ();
		GatherTileForAnimation(_target, _aiming, _actionType);
        bool isAnimating = false;
        bool hasDecay = false;
        bool center = false;
        // Scans the gathered set: any decayed tile sets hasDecay (and, for removals,
        // decayTileRemoving), and any explosive tile sets isAnimating, which picks the combo aim
        // sound and highlight.
        foreach (Tile tile in animationTileDic.Keys)
        {
            if (tile.decayed)
            {
                hasDecay = true;
                if ((int) _actionType >= (int) ETileActionType.Remove)
                    decayTileRemoving = true;
            }
            if (tile.isTileExplosive)
            {
                isAnimating = true;
            }
        }
        if ((int) _actionType >= (int) ETileActionType.Remove)
        {
            bool aimedHasDecay = false;
            if (InstantCheckAimedTilesHasDecay(_target, _aiming))
            {
                aimedHasDecay = true;
            }
            if (decayTileRemoving)
            {
                aimedHasDecay = true;
            }
            // M6 and Bomb_Explosive_5COMBO shots turn the target into a bomb of the same type
            // instead of just clearing it. This needs the target to be a plain cell: no block, no
            // dwarf, tileCount below 2, and none of the listed special types.
            if (type == ETileType.Bomb_M6 || type == ETileType.Bomb_Explosive_5COMBO)
            {
                if (_target.BlockID < 0 &&
                    _target.DwarfID == 0 &&
                    _target.tileCount < 2 &&
                    _target.getTileType() != ETileType.Treasure &&
                    _target.getTileType() != ETileType.Cauldron &&
                    _target.getTileType() != ETileType.Bubble &&
                    _target.getTileType() != ETileType.GearL &&
                    _target.getTileType() != ETileType.GearR &&
                    _target.getTileType() != ETileType.Chicken)
                {
                    // On the recursive pass over an already ignited target, the flag is only
                    // cleared.
                    if (_target.ignited)
                    {
                        _target.ignited = false;
                    }
                    else if (_target != _aiming || _target.getTileType() == ETileType.Bomb_M6 || _target.getTileType() == ETileType.Bomb_Explosive_5COMBO)
                    {
                        // When the target was itself a bomb or explosive, a copy with its old type
                        // is made in the same cell and marked ignited. This keeps that bomb to be
                        // fired, since the target is about to be overwritten with the shot's type.
                        // Only one such copy is kept at a time.
                        if (igniteAimedTile == null)
                        {
                            if (true == _target.isTileBombCanShoot(true) || _target.isTileExplosive)
                            {
                                if (_aiming != _target)
                                {
                                    igniteAimedTile = makeOneTile(_target.getRow(), _target.getCol(), false, false);
                                    igniteAimedTile.SetTileType(_target.getTileType());
                                    igniteAimedTile.ignited = true;
                                }
                            }
                        }
                        CGLog.Normal("IGNITE " + type);
                        _target.ignited = true;
                        GameSceneTargetManager.Instance.getTarget(EGameSuccessType.AchieveMission,
                                                                  _target, 1, false);
                        GameSceneTargetManager.Instance.getTarget(EGameSuccessType.CollectSomething,
                                                                  _target, 1, true);
                        if (_target.getTileType() == ETileType.TimeBomb)
                        {
                            timeBombManager.attack(_target);
                        }
                        // The target becomes the shot's bomb type with one hit left and
                        // protection, so the current removal pass can't clear it.
                        _target.SetTileType(type);
                        _target.tileCount = 1;
                        _target.isProtected = true;
                    }
                }
                else if (igniteAimedTile == null)
                {
                    // If the target can't be converted, a fresh ignited tile of the shot's type is
                    // made in its cell instead.
                    igniteAimedTile = makeOneTile(_target.getRow(), _target.getCol(), false, false);
                    igniteAimedTile.SetTileType(type);
                    igniteAimedTile.ignited = true;
                }
            }
            tileAnimationMaker.ReadyAnimation(_target, _aiming, aimedHasDecay);
            if (_aiming.isTileExplosive)
            {
                AGAchievementManager.sharedManager.addValue(EAchievementType.UseExplosive, 1);
            }
            
        }
        else if (ETileActionType.Uncheck == _actionType)
        {
            resetIsAimed();
        }
        else if (ETileActionType.Check == _actionType)
        {
            if (isAnimating)
            {
                sound.playSound(EGameSceneSound.AimCombo);
            }
            else
            {
                sound.playSound(EGameSceneSound.AimNormal);
            }
        }
        foreach (Tile tile in animationTileDic.Keys)
        {
            // A negative combined type skips this whole loop, so no tile is highlighted or queued
            // for removal.
            if ((int)newType < 0) break;
            if ((int)_actionType == (int)ETileActionType.Check)
            {
                if (_target == tile)
                {
                    center = true;
                }
                else
                {
                    center = false;
                }
                int curAnimPhase = animationTileDic[tile];
                // Phase-0 tiles are highlighted at once. Tiles from chained bombs wait 0.05 s per
                // phase, so phase 3 waits 0.15 s, which gives the preview a rippling look.
                if (curAnimPhase <= 0)
                {
                    setIsAimed(tile, type, isAnimating, hasDecay, center);
                }
                else
                {
                    float dealy = 0.05f * curAnimPhase;
                    setIsAimedDelay(tile, type, isAnimating, hasDecay, center, dealy);
                }
            }
            else tileAnimationMaker.AddTile(tile);
        }
        // Cleared so the next shot starts from an empty set; the tiles now live in
        // tileAnimationMaker or carry their aim state.
        animationTileDic.Clear();

        if ((int)_actionType >= (int)ETileActionType.Remove)
        {
            tileAimingEnd();
            return WhenBombShootStarted(_aiming, _target);
        }
        return null;
    }

    /// <summary>
    /// Tells whether the blast would reach a decayed tile without disturbing the current gather. It
    /// swaps in a fresh dictionary, gathers as a Check, then puts the old one back. Only the
    /// dictionary is swapped: aniBombQueue and bombAnimationPhase are shared with the caller's
    /// gather.
    /// </summary>
    bool InstantCheckAimedTilesHasDecay(Tile _target, Tile _aiming)
    {
        Dictionary<Tile, int> oriAnimTileDic = animationTileDic;
        animationTileDic = new Dictionary<Tile, int>();
        GatherTileForAnimation(_target, _aiming, ETileActionType.Check);
        bool hasDecay = false;
        foreach (Tile tile in animationTileDic.Keys)
        {
            if (tile.decayed)
            {
                hasDecay = true;
            }
        }
        animationTileDic = oriAnimTileDic;
        return hasDecay;
    }

    private TileAnimationObject WhenBombShootStarted(Tile _aiming, Tile _target)
	{
		// A bomb or explosive that fired is re-rolled until its colour differs from the target's.
		// When it fired on itself, the loop stops after a single shuffle.
		if (true == _aiming.isTileExplosive || true == _aiming.isTileBombCanShoot(true)) {
			while (true) {
				_aiming.ShuffleTile ();
				if (_aiming == _target)
					break;
				if (_aiming.getTileColor () != _target.getTileColor ())
					break;
			}
		}

        GameManager.Instance.gameStatus = EGameStatus.Animating;

        // The animation starts from the target's position, and the game is flagged as animating
        // first so other input is held off.
        return tileAnimationMaker.StartAnimation(_target.transform.localPosition);
    }

	/// <summary>
	/// Applies one hit to a tile caught in a finished blast. Removed tiles, bombs, dwarfs, and
	/// every tile during a decay removal lose a TileBombSheild if they have one. The removal mark
	/// is then cleared, so the shield takes the hit in place of the tile. Tiles that survived are
	/// restored from their animation state.
	/// </summary>
	public void eachTileAction(Tile tile)
	{
		bool t = isTileRemoved(tile, EMovingDirection.Neutral);
		if (t || tile.isTileBombCanShoot(false) || tile.getTileType() == ETileType.DWARF || decayTileRemoving)
		{
		    TileBombSheild bomb = tile.gameObject.GetComponent<TileBombSheild>();
		    if (bomb != null)
		    {
		        bomb.removeSheild();
		        restoreAbsolutelyRemovedTile(tile);
		    }
		}
		else
		{
			tile.restoreFromTileAnimation();
		}
	}

	/// <summary>
	/// Fires every bomb and/or explosive on the board as a self-aimed RemoveRecursive shot. It
	/// returns false when both flags are off or nothing qualifies. A tile that is both a bomb and
	/// explosive is added once per matching flag when both flags are set.
	/// </summary>
	private bool igniteAllRestBomb (bool _bomb, bool _explosive) {
		Debug.Log ("TileManager.igniteAllResetBomb()");

		List<Tile> tileList = new List<Tile> ();
		if (!_bomb && !_explosive) {
			return false;
		}

		foreach(Tile tile in tileTable.Values)
		{
			if (_bomb && tile.isTileBombCanShoot (true)) {
				tileList.Add (tile);
			}
			if (_explosive && tile.isTileExplosive) {
				tileList.Add (tile);
			}
		}
		if (null == tileList || 0 >= tileList.Count)
			return false;
		foreach(Tile tile in tileList)
		{
		    Debug.Log("7");
			TileAimingAction (tile, tile, ETileActionType.RemoveRecursive);
		}
		return true;
	}

    private void tileAimingActionM4(Tile _target, Tile _aiming, ETileActionType _actionType)
    {
        // Power 1 with a negative diagonal value keeps only cells within Manhattan distance 1: the
        // target plus its four orthogonal neighbours.
        tileAimingActionBombShape(_target, _aiming, _actionType, 1, -1);
    }

    /// <summary>
    /// Colour bomb: clears every matchable tile, or dwarf, of one colour. The colour is the
    /// target's, or a random tile's colour when the bomb is fired on itself.
    /// </summary>
    private void tileAimingActionM5(Tile _target, Tile _aiming, ETileActionType _actionType)
	{
		ETileColor tileColor = _target.getTileColor ();
		if (_target == _aiming) {
			// hit himself -> random tileColor
			if (null == randomTileForM5Match) randomTileForM5Match = randomTileForRandomColor ();
				tileColor = randomTileForM5Match.getTileColor ();

			_aiming.restoreFromTileAnimation ();
		}
		// An Invalid colour at this point is replaced by a fresh random colour from GameManager.
		if (ETileColor.Invalid == tileColor)
		{
		    tileColor = GameManager.Instance.MakeRandomColor();
		}

        if (!_target.isTileCanBeRemoved) return;
        // A target that can't be matched, isn't a dwarf and isn't itself an M5 bomb is hit alone.
        // The exception is Mirror_Target, where every mirror target on the board is hit together.
        if (!_target.IsTileCanBeMatched && _target.DwarfID == 0 && _target.getTileType() != ETileType.Bomb_M5)
        {
            if (_target.getTileType() == ETileType.Mirror_Target)
            {
                foreach (Tile tile in tileTable.Values)
                {
                    if (tile.getTileType() == ETileType.Mirror_Target)
                    {
                        GatherOneTileForAnimation(tile, _target, _aiming, _actionType);
                    }
                }
            }
            else
            {
                GatherOneTileForAnimation(_target, _target, _aiming, _actionType);
            }
        }
        else
        {
            if (_target.getTileColor () == ETileColor.Invalid)
            {
                GatherOneTileForAnimation(_target, _target, _aiming, _actionType);
            }
            else
            {
                foreach (Tile tile in tileTable.Values)
                {
                    if (tile.getTileColor() == tileColor)
                    {
                        if (tile.IsTileCanBeMatched || tile.DwarfID > 0)
                        {
                            GatherOneTileForAnimation(tile, _target, _aiming, _actionType);
                        }
                    }
                }
            }
        }
    }

    private void tileAimingActionM6(Tile _target, Tile _aiming, ETileActionType _actionType)
	{
		// Power 1 with no diagonal reduction allows Manhattan distance up to 2, which covers the
		// full 3x3 square around the target.
		tileAimingActionBombShape (_target, _aiming, _actionType, 1, 0);
	}

    /// <summary>
    /// Tries up to 20 random cell indices in [0, maxRow*maxCol) and returns the first Normal tile
    /// found. If all tries miss, it returns the last existing tile seen, which may not be Normal,
    /// or null when none was hit.
    /// </summary>
    Tile randomTileForRandomColor()
    {
        Tile tile = null;
        for (int i = 0; i < 20; i++)
        {
            int sn = UnityEngine.Random.Range(0, maxRow * maxCol);
            string hashKey = makeHashKey(sn);
            if (tileTable.ContainsKey(hashKey) == false)
            {
                continue;
            }
            tile = tileTable[hashKey];
            if ((int) tile.getTileType() != (int) ETileType.Normal)
            {
                continue;
            }
            break;
        }
        return tile;
    }

    /// <summary>
    /// Collects tiles in the square of radius _bombPower around the target, trimmed by Manhattan
    /// distance. A negative _diagReduceValue keeps distance &lt;= power; otherwise distance &lt;=
    /// 2*power - _diagReduceValue is kept. Cells off the board or empty are skipped by the table
    /// lookup.
    /// </summary>
    private void tileAimingActionBombShape(Tile _target, Tile _aiming, ETileActionType _actionType, int _bombPower, int _diagReduceValue)
    {
        int row = _target.getRow();
        int col = _target.getCol();

        int power = _bombPower;

        for (int j = power * -1; j < power + 1; ++j)
        {
            for (int i = power * -1; i < power + 1; ++i)
            {
				int gab = Mathf.Abs(i) + Mathf.Abs(j);
				if (gab > power && _diagReduceValue < 0) {
					continue;
				}
				if (gab > power * 2 - _diagReduceValue) {
					continue;
				}
				string hashKey = makeHashKey(row + i, col + j);
				if (tileTable.ContainsKey(hashKey))
				{
					Tile tile = tileTable[hashKey];
					GatherOneTileForAnimation(tile, _target, _aiming, _actionType);
				}
			}
        }
    }

    private void tileAimingActionEdge(Tile _target, Tile _aiming, ETileActionType _actionType, int _borderWidth)
    {
        int currentRow = _target.getRow();
        int currentCol = _target.getCol();

        // diff becomes the target's distance to the nearest border, so the blast is the square
        // ring through the target, _borderWidth cells thick.
        int diff = 100;

        if (diff > currentRow)
            diff = currentRow;

        if (diff > currentCol)
            diff = currentCol;

        if (diff > maxRow - currentRow - 1)
            diff = maxRow - currentRow - 1;

        if (diff > maxCol - currentCol - 1)
            diff = maxCol - currentCol - 1;

        // Worked example: on a 9x9 board with the target at (2,5), diff is 2. With width 1 this
        // gives minRow=2, lastRow=6 and minCol=6, so cells in rows or columns 2 and 6 of the 2..6
        // square are hit.
        int minRow = diff + _borderWidth - 1;
        int lastRow = this.maxRow - diff - _borderWidth;
        int minCol = this.maxCol - diff - _borderWidth;

        for (int j = diff; j < maxCol - diff; ++j)
        {
            for (int i = diff; i < this.maxRow - diff; ++i)
            {
                if (j <= minRow || i <= minRow || j >= minCol || i >= lastRow)
                {
                    string hashKey = makeHashKey(i, j);

                    if (tileTable.ContainsKey(hashKey))
                    {
                        Tile tile = tileTable[hashKey];
                        GatherOneTileForAnimation(tile, _target, _aiming, _actionType);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hits the target and its four diagonal neighbours, the cells where the row and column offsets
    /// are equal in size.
    /// </summary>
    private void tileAimingActionX(Tile _target, Tile _aiming, ETileActionType _actionType)
    {
        int d = 1;
        int row = _target.getRow();
        int col = _target.getCol();

        for (int j = d * -1; j <= d; ++j)
        {
            for (int i = d * -1; i <= d; ++i)
            {
                if (Mathf.Abs(j) == Mathf.Abs(i))
                {
                    string hashKey = makeHashKey(row + i, col + j);
                    if (tileTable.ContainsKey(hashKey) == false) continue;
                    Tile tile = tileTable[hashKey];
                    GatherOneTileForAnimation(tile, _target, _aiming, _actionType);
                }
            }
        }
    }

    private void tileAimingActionSpecial(Tile _target, Tile _aiming, ETileActionType _actionType)
    {
        int row = _target.getRow();
        int col = _target.getCol();

        for (int j = 0; j < maxCol; ++j)
        {
            for (int i = 0; i < maxRow; ++i)
            {
                // Full row, full column and both full diagonals through the target. j-i is
                // constant along one diagonal and j+i along the other.
                if (i == row || j == col || j - i == col - row || j + i == col + row)
                {
                    string hashKey = makeHashKey(i, j);
                    if (tileTable.ContainsKey(hashKey))
                    {
                        Tile tile = tileTable[hashKey];
                        GatherOneTileForAnimation(tile, _target, _aiming, _actionType);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hits the target plus lines through it. The first loop walks a column and is skipped for
    /// Vertical. The second walks a row and is skipped for Horizontal, so Vertical yields only the
    /// row and Horizontal only the column.
    /// </summary>
    private void tileAimingActionLine(Tile _target, Tile _aiming, ETileActionType _actionType, EMovingDirection _dir, int _depth)
    {
        int row = _target.getRow();
        int col = _target.getCol();

        GatherOneTileForAnimation(_target, _target, _aiming, _actionType);

        for (int r = 0; r < maxRow; ++r)
        {
			for (int d = 0; d < _depth; ++d) {
				// _depth sets how many parallel lines there are, centred by integer division.
				// Depth 3 gives offsets -1, 0 and 1; depth 1 gives 0; an even depth such as 2
				// gives 0 and 1.
				int rcStart = (_depth - 1)/ 2;
				int diff = d - rcStart;
				string hashKey = makeHashKey (r, col + diff);
				if (false == tileTable.ContainsKey (hashKey) || _dir == EMovingDirection.Vertical)
					continue;
				Tile tile = tileTable [hashKey];
				GatherOneTileForAnimation (tile, _target, _aiming, _actionType);
			}
        }

        for (int c = 0; c < maxCol; ++c)
        {
			for (int d = 0; d < _depth; ++d) {
				int rcStart = (_depth - 1)/ 2;
				int diff = d - rcStart;
				string hashKey = makeHashKey (row + diff, c);
				if (false == tileTable.ContainsKey (hashKey) || _dir == EMovingDirection.Horizontal)
					continue;
				Tile tile = tileTable [hashKey];
				GatherOneTileForAnimation (tile, _target, _aiming, _actionType);
			}
        }
    }

    private void tileAimingActionLaser(Tile _target, Tile _aiming, ETileActionType _actionType)
    {
        // The ray steps from the aiming cell by the aiming-to-target offset until it leaves the
        // board, with at most 20 steps. For aiming (4,4) and target (4,5) it visits (4,4), (4,5),
        // (4,6) and so on.
        int rowDif = _target.getRow() - _aiming.getRow();
        int colDif = _target.getCol() - _aiming.getCol();

        if (rowDif == 0 && colDif == 0)
        {
            GatherOneTileForAnimation(_target, _target, _aiming, _actionType);
            return;
        }

        int currentRow = _aiming.getRow();
        int currentCol = _aiming.getCol();
        for (int count = 0; count < 20; ++count)
        {
            string hashKey = makeHashKey(currentRow, currentCol);
            if (tileTable.ContainsKey(hashKey))
            {
                Tile tile = tileTable[hashKey];
                GatherOneTileForAnimation(tile, _target, _aiming, _actionType);
            }
            // When a step is 2 or more in either axis, the halfway cell (offset/2, truncated
            // toward zero) is also hit, so cells aren't skipped between steps.
            if (Mathf.Abs(rowDif) >= 2 || Mathf.Abs(colDif) >= 2)
            {
                int gabRow = rowDif / 2;
                int gabCol = colDif / 2;
                string midHashKey = makeHashKey(currentRow + gabRow, currentCol + gabCol);
                if (tileTable.ContainsKey(midHashKey))
                {
                    Tile tile = tileTable[midHashKey];
                    GatherOneTileForAnimation(tile, _target, _aiming, _actionType);
                }
            }
            currentRow += rowDif;
            currentCol += colDif;
            if (currentRow >= maxRow || currentCol >= maxCol || currentRow < 0 || currentCol < 0)
            {
                break;
            }
        }
    }
	/// <summary>
	/// Hits every existing tile on the board, column by column.
	/// </summary>
	private void tileAimingActionClear(Tile _target, Tile _aiming, ETileActionType _actionType)
	{
		for (int c = 0; c < maxCol; ++c) {
			for (int r = 0; r < maxRow; ++r) {
				string hashKey = makeHashKey(r, c);
				if (false == tileTable.ContainsKey (hashKey))
					continue;
				Tile tile = tileTable [hashKey];
				GatherOneTileForAnimation (tile, _target, _aiming, _actionType);
			}
		}
	}

	private void tileAimingActionChess(Tile _target, Tile _aiming, ETileActionType _actionType)
	{
	    // Hits every tile whose row+col parity matches the target's, a checkerboard that contains
	    // the target.
	    int type = (_target.getRow() + _target.getCol())%2;
	    foreach (Tile tile in tileTable.Values)
	    {
	        int row = tile.getRow();
	        int col = tile.getCol();
	        if ((row + col)%2 == type)
	        {
                GatherOneTileForAnimation(tile, _target, _aiming, _actionType);
	        }
	    }
	}

    /// <summary>
    /// Applies one hit to each random Normal tile returned for _count and plays the removal
    /// animation on those that were actually removed.
    /// </summary>
    public void crashRandomTile(int _count)
    {
        List<Tile> tileList =  GetRandomTilesByType(_count, ETileType.Normal);
        foreach (Tile item in tileList)
        {
            if (isTileRemoved(item, EMovingDirection.Neutral))
            {
                item.eachTileAnimation();
            }
        }
    }

    private void GatherOneTileForAnimation(Tile _t, Tile _target, Tile _aiming, ETileActionType _actionType)
    {
        if (null == _target)
        {
            return;
        }

        // The first gather of a tile wins, so it keeps the earliest chain phase and isn't queued
        // twice.
        if (animationTileDic.ContainsKey(_t))
        {
            return;
        }

        if (!_t.isTileCanBeRemoved)
        {
            return;
        }

        // Tiles under a swamp are never caught by a blast.
        if (swampManager.isSwampExist(_t.getRow(), _t.getCol()))
        {
            return;
        }

        animationTileDic.Add(_t, bombAnimationPhase);

        ETileType type = _t.getTileType();
        // Bombs and explosives other than the shooter and the touched tile are queued, so
        // GatherTileForAnimation can chain their blasts.
        if (true == _t.isTileBombCanShoot(true) || _t.isTileExplosive)
        {
            if (null == _aiming || _t != _aiming)
            {
            	if (_t != touchedTile){
					aniBombQueue.Add (_t);
				}
            }
        }
    }

	/// <summary>
	/// Applies one hit and says whether the tile is removed. The tile is removed only if it's
	/// unprotected and its count lands exactly on 0. The first matching special case then overrides
	/// this; most of them trigger a side effect and keep the tile. Removed tiles are marked in
	/// tileStatusTable and picked up by removeMatchedTiles.
	/// </summary>
	private bool isTileRemoved(Tile _t, EMovingDirection _d)
	{
		ETileType type = _t.getTileType();
		// The count drops even when a later branch keeps the tile, so multi-hit tiles wear down
		// over several blasts.
		_t.tileCount -= 1;
		bool flag = (_t.isProtected == false && _t.tileCount == 0);
		if (_t.isTileCanBeRemoved == false) {
			flag = false;
		} else if (null != igniteAimedTile && _t == igniteAimedTile) {
			flag = false;
		} else if (type == ETileType.Wire)
		{
            _t.setTileSavedType();
            flag = false;
			int addScore = GameDataManager.scoreManager.score(EScoreAddType.RemoveWire);
			pushScore(_t, addScore);
		}
		else if (type == ETileType.Bubble)
		{
            // A bubble whose saved type value lies strictly between 2 and 15 gets a new colour
            // before it reverts to that saved type.
            if ((int)_t.savedTileType > 2 && (int)_t.savedTileType < 15) {
				_t.ShuffleTile ();
			}
            _t.setTileSavedType();
            flag = false;
            int addScore = GameDataManager.scoreManager.score(EScoreAddType.RemoveWire);
            pushScore(_t, addScore);
        }
		else if (type == ETileType.WeakVirus)
		{
			// Only records the hit; the tile is still removed if its count reached zero.
			weakVirusAttacked = true;
		}
		else if (type == ETileType.DWARF)
		{
            flag = false;
		}
        else if (_t.crystalOpenType != ETileType.Invalid)
        {
            targetManager.getTarget(EGameSuccessType.CollectSomething, _t, 1, false);
            removeCrystalToBush(_t);
            flag = false;
        }
		else if (_t.getTileType() == ETileType.Mirror_Target)
        {
            flag = false;
			// Fixed score shown for the mirror target hit.
			int addScore = 7777;
			pushScore(_t, addScore);
		}
        else if (type == ETileType.Treasure)
        {
            openTreasure(_t);
            flag = false;
        }
        else if (type == ETileType.Cauldron)
        {
            inputCharmBomb(_t);
            flag = false;
        }
        else if (type == ETileType.GearL || type == ETileType.GearR)
        {
            flag = false;
        }
        else if (_t.getTileType() == ETileType.Chicken)
        {
            // Fixed score for the chicken, which stays and makes an egg instead.
            int addScore = 9999;
            pushScore (_t, addScore);
            flag = false;
            MakeEggAndReadyToMove (_t);
        }
		else if (_t.gravityDirection != EGravityDirection.Invalid)
        {
		    // (큰)폭탄 파괴 시 중력 생성하는 것 처리 
		    gManager.gravityBombRemoved(_t, false);
        }

		// A decayed tile that is removed also notifies the boss manager.
		if (flag)
		{
		    removeTileAbsolutely(_t, _d);
            if (_t.decayed)
		    {
		        bossManager.decayTileRemoved(_t);
		    }        
		}
        return flag;
    }

    /// <summary>
    /// Marks the cell for removal by writing the direction as its status. removeMatchedTiles clears
    /// every cell with a positive status value. Off-board coordinates are ignored.
    /// </summary>
    private void removeTileAbsolutely(Tile _t, EMovingDirection _d)
    {
        if (_t.getRow() < 0) return;
        if (_t.getRow() >= maxRow) return;
        if (_t.getCol() < 0) return;
        if (_t.getCol() >= maxCol) return;
        if (_t != null)
        {
            tileStatusTable[_t.getRow(), _t.getCol()] = (ETileStatus)_d;
        }
    }

    /// <summary>
    /// Undoes a removal mark by setting the cell back to Normal, for example when a shield absorbed
    /// the hit.
    /// </summary>
    private void restoreAbsolutelyRemovedTile(Tile _t)
    {
        if (_t.getRow() < 0) return;
        if (_t.getRow() >= maxRow) return;
        if (_t.getCol() < 0) return;
        if (_t.getCol() >= maxCol) return;
        if (_t != null)
        {
        	tileStatusTable[_t.getRow(), _t.getCol()] = ETileStatus.Normal;
        }
    }

	/// <summary>
	/// Turns a crystal into the tile type it hides, with Normal saved as the type to return to.
	/// Wire shows the plain bush effect and every other type the virus bush effect.
	/// </summary>
	private void removeCrystalToBush(Tile _t)
	{
		ETileType type = _t.crystalOpenType;
		if (type == ETileType.Invalid) return;
		_t.saveTileTypeForce(ETileType.Normal);
		_t.SetTileType(type);

		ParticleSystem effect = effectMgr.removeBush;
		if (type != ETileType.Wire)
			effect = effectMgr.removeVirusBush;
		effectMgr.ShowEffect (effect, _t.transform.localPosition, 0);

		SoundManager.playGameSceneSound(EGameSceneSound.ObstacleBush);

        // In collection missions, the first all-collection checker for the revealed type has its
        // goal raised by one. Mission counts are then refreshed from the board.
        if (GameManager.mapData.firstSuccessType == EGameSuccessType.CollectSomething)
        {
            List<GameMissionChecker> infoList = GameManager.Instance.getGameMissionCheckerList();
            foreach (GameMissionChecker item in infoList)
            {
                if (item.checkTileType == type)
                {
                    if (item.allCollectionMission)
                    {
                        item.increaseMaxCount(1);
                        break;
                    }
                }
            }
            GameManager.Instance.refreshCollectionMissionCount(tileTable);
        }
	}

    /// <summary>
    /// Applies a near-blast to the tile and its four orthogonal neighbours; Manhattan distance 0
    /// includes the tile itself.
    /// </summary>
    public void removeNearTile(Tile _t)
    {
        int row = _t.getRow();
        int col = _t.getCol();

        for (int j = -1; j < 2; ++j)
        {
            for (int i = -1; i < 2; ++i)
            {
                if (Mathf.Abs(j) + Mathf.Abs(i) > 1)
                    continue;
                
                string hashKey = makeHashKey(row + i, col + j);

                if (tileTable.ContainsKey(hashKey) == false) continue;
                    
                Tile tile = tileTable[hashKey];
                
                if (tile.isTileCanBeNearBroken)
                {
                    // Mirror targets always animate here, even when isTileRemoved kept them.
                    // Removed viruses and rocks add their own score.
                    if (isTileRemoved(tile, EMovingDirection.Neutral) ||
                        tile.getTileType() == ETileType.Mirror_Target)
                    {
                        tile.eachTileAnimation();

                        int addScore = 0;
                        if (tile.getTileType() == ETileType.Virus ||
                            tile.getTileType() == ETileType.WeakVirus)
                        {
                            addScore = GameDataManager.scoreManager.score(EScoreAddType.RemoveOil);
                            if(tile.getTileType() == ETileType.WeakVirus)
                                weakVirusAttacked = true;
                        }
                        else if (tile.getTileType() == ETileType.Rock)
                        {
                            addScore = GameDataManager.scoreManager.score(EScoreAddType.RemoveStone);
                        }
                        else if (breakMirror(tile, false))
                        {
                            tile.restoreFromTileAnimation();
                        }
                        
                        if (addScore > 0)
                        {
                            pushScore(tile, addScore);
                        }

						targetManager.getTarget(EGameSuccessType.CollectSomething, tile, 1, false);
                        // Tiles handled above skip the treasure, chicken and crystal checks below.
                        // Tiles that aren't near-breakable, or survived the hit, still get those
                        // checks.
                        continue;
                    }
			    }

                if (tile.getTileType() == ETileType.Treasure)
                {
                    openTreasure(tile);
                }
                else if (tile.getTileType() == ETileType.Chicken)
                {
                    MakeEggAndReadyToMove(tile);
                }
                else if (tile.crystalOpenType != ETileType.Invalid)
                {
                    targetManager.getTarget(EGameSuccessType.CollectSomething, tile, 1, false);
                    removeCrystalToBush(tile);
                }
            }
        }
    }

    /// <summary>
    /// Clears every cell marked for removal and returns whether any tile was taken off the board.
    /// Scores are popped first. Each removed tile is reset, moved 600 units up out of view, dropped
    /// from tileTable and pooled in removedTileList.
    /// </summary>
    private bool removeMatchedTiles()
    {
        bool movingFlag = false;
        int pieces = 0;
        Vector3 farAway = new Vector3(0.0f, 600.0f, 0.0f);

        popAllScore();

        for (int c = 0; c < maxCol; ++c)
        {
            for (int r = 0; r < maxRow; ++r)
            {
                ETileStatus status = tileStatus(r, c);
                if ((int) status > 0)
                {
                    string hashKey = makeHashKey(r, c);
                    if (tileTable.ContainsKey(hashKey))
                    {
                        Tile tile = tileTable[hashKey];
						tile.resetTile();
                        tile.transform.localPosition = farAway;
                        tileTable.Remove(hashKey);
                        removedTileList.Add(tile);
                        movingFlag = true;
                    }
                    // The mark is cleared and counted as a piece even when the cell has no tile,
                    // so achievement counts can include empty marked cells.
                    tileStatusTable[r, c] = ETileStatus.Normal;
                    pieces += 1;
                }
            }
        }
        
        // Block-bust achievements are only counted while the game hasn't ended.
        if (GameManager.Instance.endingStatus == EGameEndingStatus.NotEnded)
        {
            AGAchievementManager.sharedManager.addValue(EAchievementType.BlockBust, pieces);
            AGAchievementManager.sharedManager.addValue(EAchievementType.BlockBustInOnePhase, pieces);
        }
		printTileStatus("after removeMatchedTiles");
        return movingFlag;
    }

    /// <summary>
    /// Returns the tile at a cell only if the cell is on the board, its status isn't negative, it
    /// holds a tile and that tile is allowed to fall; otherwise null.
    /// </summary>
    private Tile tileCanMoveDown(int _row, int _col)
    {
        if (_row < 0 || _row >= maxRow || _col < 0 || _col >= maxCol)
            return null;

        if((int) tileStatus(_row, _col) < 0)
            return null;

        string hashKey = makeHashKey(_row, _col);
        if (tileTable.ContainsKey(hashKey) == false)
            return null;

        Tile tile = tileTable[hashKey];
        if (tile.isTileCanBeMoveDown == false)
            return null;

        return tile;
    }

    /// <summary>
    /// Scans from the given cell against gravity for the first tile that can fall. Horizontal
    /// varies the row with the column fixed, otherwise the column varies. By default the scan stops
    /// at -1, and at maxRow or maxCol when the matching gravity value is negative. With
    /// xGravityValue=1 and yGravityValue=0, Horizontal from row 5 checks rows 5 down to 0.
    /// </summary>
    private Tile tileCanMoveDownInUpperArea(int _row, int _col, EMovingDirection _dir)
    {
		int index = _dir == EMovingDirection.Horizontal ? _row : _col;
	    int endValue = -1;
	    if (xGravityValue < 0)
	    {
	        endValue = maxRow;
	    }
	    if (yGravityValue < 0)
	    {
	        endValue = maxCol;
	    }
		// The step is the sum of both gravity values, so it must be nonzero and land exactly on
		// endValue for the loop to end.
		for (int i = index; i != endValue; i -= xGravityValue + yGravityValue)
		{
			int nr = _dir == EMovingDirection.Horizontal ? i : _row;
			int nc = _dir == EMovingDirection.Horizontal ? _col : i;
			Tile tile = tileCanMoveDown (nr, nc);
			if (null != tile)
				return tile;
		}
        return null;
    }
	#endregion

}
