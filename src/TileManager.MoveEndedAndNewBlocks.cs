/*
 * Handles the end of every tile move. It computes per-row and per-column playable bounds from the
 * map data and builds the "row,col" keys used by tileTable. After a drop it decides whether to
 * remove special tiles, keep dropping, score a clear, ignite bombs, roll back a failed swap, or
 * run the end-of-turn effects before the board is marked Stopped. The drop path is moveTileDown,
 * then after a 0.08 s Invoke afterRemovedMatchedTiles, which either decorates the freshly spawned
 * tiles in newbieTileList or calls tileMoveEnded. Every step reads and writes
 * GameManager.Instance.gameStatus, and per-move flags limit gears, virus and gravity to one run
 * per completed move.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class TileManager : MonoBehaviour , IGameManager , IUserDataManager {

    /// <summary>
    /// Allocates the four bound arrays and fills them. For row i, maxColList[i] and minColList[i]
    /// hold the largest and smallest column with a board cell. For column j, maxRowList[j] and
    /// minRowList[j] hold the largest and smallest row. It must run before resetMaxRows, which
    /// reuses these arrays without resizing them.
    /// </summary>
    private void makeMaxRows()
    {
        maxColList = new int[maxRow];
        minColList = new int[maxRow];
        maxRowList = new int[maxCol];
        minRowList = new int[maxCol];

        for (int i = 0; i < maxRow; ++i)
        {
            maxColList[i] = 0;
            // minColList starts one past the last column so any real column lowers it. A row with
            // no cell keeps max 0 and min maxCol, so min > max marks it as empty.
            minColList[i] = maxCol;
        }
        for (int i = 0; i < maxCol; ++i)
        {
            maxRowList[i] = 0;
            minRowList[i] = maxRow;
        }

        List<ETileType> mapTileTypeDataList = GameManager.mapData.getTileDataList();

        for (int i = 0; i < maxRow; ++i)
        {
            for (int j = 0; j < maxCol; ++j)
            {
                // Map data is column-major. For example, with maxRow 9, row 2 and column 3 give
                // index 3 * 9 + 2 = 29.
                int index = j * maxRow + i;

                // A cell counts toward the bounds when its type value is non-negative, and
                // EmptyOnStart cells count as well whatever their value. Every other negative type
                // is left out of the bounds.
                if ((int)(mapTileTypeDataList[index]) >= 0 ||
                   mapTileTypeDataList[index] == ETileType.EmptyOnStart)
                {
                    if (j > maxColList[i])
                    {
                        maxColList[i] = j;
                    }

                    if (j < minColList[i])
                    {
                        minColList[i] = j;
                    }

                    if (i > maxRowList[j])
                    {
                        maxRowList[j] = i;
                    }

                    if (i < minRowList[j])
                    {
                        minRowList[j] = i;
                    }
                }
            }//for
        }//for
    }

    /// <summary>
    /// Recomputes the same bounds as makeMaxRows into the existing arrays. The amoeba map change
    /// calls it so that the bounds follow the new layout. The arrays must already exist with
    /// lengths maxRow and maxCol.
    /// </summary>
    private void resetMaxRows()
    {
        for (int i = 0; i < maxRow; ++i)
        {
            maxColList[i] = 0;
            minColList[i] = maxCol;
        }
        for (int i = 0; i < maxCol; ++i)
        {
            maxRowList[i] = 0;
            minRowList[i] = maxRow;
        }

        List<ETileType> mapTileTypeDataList = GameManager.mapData.getTileDataList();

        for (int i = 0; i < maxRow; ++i)
        {
            for (int j = 0; j < maxCol; ++j)
            {
                int index = j * maxRow + i;

                if ((int)(mapTileTypeDataList[index]) >= 0 ||
                   mapTileTypeDataList[index] == ETileType.EmptyOnStart)
                {
                    if (j > maxColList[i])
                    {
                        maxColList[i] = j;
                    }

                    if (j < minColList[i])
                    {
                        minColList[i] = j;
                    }

                    if (i > maxRowList[j])
                    {
                        maxRowList[j] = i;
                    }

                    if (i < minRowList[j])
                    {
                        minRowList[j] = i;
                    }
                }
            }
        }

    }

    /// <summary>
    /// For example, row 4 and column 7 give "4,7". tileTable and basketSpriteDic are both looked up
    /// with keys in this form.
    /// </summary>
    private string makeHashKey(int _row , int _col)
    {
        string returnKey = _row.ToString() + "," + _col.ToString();
        return returnKey;
    }
    /// <summary>
    /// Splits a column-major flat index into row and column. For example, with maxRow 9, index 29
    /// gives row 29 % 9 = 2 and column 29 / 9 = 3, so the key is "2,3".
    /// </summary>
    private string makeHashKey(int _index)
    {
        int row = _index % maxRow;
        int col = _index / maxRow;
        return makeHashKey(row, col);
    }
    /// <summary>
    /// Reverses makeHashKey. The first non-negative number becomes row and any later one becomes
    /// col, so with three parts the last one wins. A part that fails to parse is logged and skipped
    /// because its value stays -1. For example, "3,x" sets only row 3 and leaves col at its
    /// default.
    /// </summary>
    private StCoordData coordDataFromKey(string _key)
    {
        string[] keyArray = _key.Split(',');
        StCoordData cData = new StCoordData();
        int countTemp = 0;

        foreach (string strData in keyArray)
        {
            int value = -1;
            try
            {
                value = int.Parse(strData);
            }
            catch (System.Exception e)
            {
                CGLog.Normal("PARSE ERROR : " + e.ToString());
            }
            finally
            {
                if (value >= 0)
                {
                    if (countTemp++ == 0)
                    {
                        cData.row = value;
                    }
                    else
                    {
                        cData.col = value;
                    }
                }
            }
        }
        return cData;
    }

    /// <summary>
    /// Runs once every tile animation is over. It pays out the pending scores, flushes the
    /// animation maker and empties each tile's animation list and animationTileDic. It then moves
    /// the game to Scoring and clears decayTileRemoving.
    /// </summary>
    public void tileAllAnimationEnded()
    {
        popAllScore();
        printTileStatus("tileAnimationEnded");

        tileAnimationMaker.flush();
        foreach (Tile tile in tileTable.Values)
        {
            tile.playableAnimationObjectList.Clear();
        }
        animationTileDic.Clear();

        GameManager.Instance.gameStatus = EGameStatus.Scoring;
        decayTileRemoving = false;
    }

    /// <summary>
    /// Handles igniteAimedTile, which is kept apart from tileTable. If the tile is ignited and its
    /// coordinate key still exists, it fires a Remove action on itself, clears ignited and returns
    /// true. In every other case the object is destroyed, the reference is cleared and the method
    /// returns false. The key check tests only that some tile sits at that position.
    /// </summary>
    private bool igniteSavedTileForM6()
    {
        if (igniteAimedTile != null)
        {
            if (igniteAimedTile.ignited)
            {
                string aimedTileKey = makeHashKey(igniteAimedTile.getRow(), igniteAimedTile.getCol());

                if (tileTable.ContainsKey(aimedTileKey) == false)
                {
                    Destroy(igniteAimedTile.gameObject);
                    igniteAimedTile = null;
                    return false;
                }
                TileAimingAction(igniteAimedTile, igniteAimedTile, ETileActionType.Remove);
                igniteAimedTile.ignited = false;
                return true;
            }
            else
            {
                Destroy(igniteAimedTile.gameObject);
                igniteAimedTile = null;
            }
        }
        return false;
    }

    private void moveTileDown()
    {
        // newbieTileList is emptied only when a matched tile was removed, so the fill-up that
        // follows records just the tiles it spawns.
        if (removeMatchedTiles() == true)
        {
            newbieTileList.Clear();
        }

        // 해당 항목의 지연 연출이 필요하므로 한박자 쉬어준다. 
        Invoke("afterRemovedMatchedTiles", 0.08f);
    }

    /// <summary>
    /// Called through Invoke by its method name, so renaming it breaks the delayed call. If tiles
    /// fell, the new tiles are decorated in a fixed order. The time bomb and obstacle steps only
    /// touch tiles that are still Normal, so they skip tiles an earlier step has already converted.
    /// If nothing fell, the move ends at once.
    /// </summary>
    private void afterRemovedMatchedTiles()
    {
        if (moveTilesDown() == true)
        {
            GameManager.Instance.gameStatus = EGameStatus.Adjusting;
            makeNewComboExplosive();
            makeNewGravityBlock();
            makeNewTimeBombBlock();
            makeNewObstacleBlock();
        }
        else
        {
            tileMoveEnded();
        }
    }

    private void makeNewComboExplosive()
    {
        // Once the game has ended, a pending combo explosive is thrown away by resetting it to
        // Normal.
        if (GameManager.Instance.endingStatus != EGameEndingStatus.NotEnded)
        {
            GameManager.Instance.currentExplosiveType = ETileType.Normal;
            return;
        }

        ETileType t = GameManager.Instance.currentExplosiveType;

        // Only types strictly between ExplosiveMarbleLine and TriColorMarble, by enum value, are
        // placed. Any other pending type stays pending, as it does when no new tile exists.
        if ((int)t > (int)ETileType.ExplosiveMarbleLine &&
           (int)t < (int)ETileType.TriColorMarble &&
           (newbieTileList.Count > 0))
        {
            // The integer Random.Range excludes its upper bound, so the pick is 0 to Count - 1.
            // The chosen tile is protected before its type changes.
            int blockIndex = Random.Range(0, newbieTileList.Count);
            Tile explosiveBlock = newbieTileList[blockIndex];

            explosiveBlock.isProtected = true;
            explosiveBlock.SetTileType(t);

            GameManager.Instance.resetExplosiveType();
            sound.playSound(EGameSceneSound.ExplosiveAppear);
        }
    }
    private void makeNewGravityBlock()
    {
        foreach (Tile tile in newbieTileList)
        {
            gManager.makeGravityBombIfPossible(tile);
        }
    }
    private void makeNewObstacleBlock()
    {
        // A dropObstacleID of 0 turns falling obstacles off for this map.
        if (GameManager.mapData.dropObstacleID == 0)
        {
            return;
        }
        // 생성 데이터 확보 
        DropObstacleProbData dropObstacleData = GameDataManager.Instance.getDropObstacleProbData(GameManager.mapData.dropObstacleID);

        if (dropObstacleData == null) { return; }

        int frequency = dropObstacleData.frequency;

        // Asking for the full count shuffles all new tiles, so the conversion order is random.
        List<Tile> randomList = GetRandomTiles(newbieTileList, newbieTileList.Count);
        // 방해블럭 생성확률 반영
        foreach (Tile every in randomList)
        {
            if (every.getTileType() == ETileType.Normal)
            {
                // dice runs from 0 to 99, and a Normal tile converts when dice <= frequency. A
                // frequency of 0 therefore gives a 1% chance, 49 gives 50%, and 99 or more
                // converts every Normal tile.
                int dice = UnityEngine.Random.Range(0, 100);
                if (dice > frequency) { continue; }

                ETileType obstacle = dropObstacleData.randomTileType;
                every.SetTileType(obstacle);
            }
        }
    }
    private void makeNewTimeBombBlock()
    {
        if (timeBombManager.isTimeBombActionActivated == false) { return; }

        // The number of free time bomb slots. For example, a maximum of 3 with 1 active gives 2
        // candidates, and a value of 0 or less adds nothing.
        int exceptCount = timeBombManager.maxTimeBombCount - timeBombManager.GetTimeBombCount();

        if (exceptCount > 0)
        {
            List<Tile> randomList = GetRandomTiles(newbieTileList, exceptCount);

            foreach (Tile every in randomList)
            {
                if (every.getTileType() == ETileType.Normal)
                {
                    // A result of 0 comes with odds of 1 in timeBombFrequency, so a frequency of 4
                    // makes each Normal candidate a time bomb 25% of the time. The candidate count
                    // caps how many can be added in one fill.
                    int dice = UnityEngine.Random.Range(0, timeBombManager.timeBombFrequency);

                    if (dice == 0)
                    {
                        every.saveTileType();
                        every.TimeBombID = timeBombManager.timeBombIndex;
                        every.TimeBombCountdown = timeBombManager.timeBombCountdown + 1;
                        timeBombManager.add(every);
                    }
                }
            }
        }
    }

    private bool existCountdownEndedTimeBomb()
    {
        if (timeBombManager.isTimeBombActionActivated == false) { return false; }

        // Returns false while a swap is in progress, even if a countdown has ended.
        if (GameManager.Instance.gameStatus == EGameStatus.Moving) { return false; }

        return timeBombManager.existCountdownEndedTimeBomb;
    }

    private bool igniteBombIfPossible()
    {
        // A bomb sitting on a swamp or magic swamp blocks all ignition in this pass. tileMoveEnded
        // deals with those bombs later through removeBombOnSwamp and removeBombOnMagicSwamp.
        if (bombOnSwamp()) { return false; }
        if (bombOnMagicSwamp()) { return false; }

        bool effectApplied = false;

        foreach (Tile tile in tileTable.Values)
        {
            // Every ignited bomb or explosive is unprotected and fired as a Remove action on its
            // own position. Its ignited flag is cleared so it fires only once.
            if (tile.isTileBombCanShoot(true) == true || tile.isTileExplosive == true)
            {
                if (tile.ignited)
                {
                    tile.isProtected = false;
                    TileAimingAction(tile, tile, ETileActionType.Remove);
                    tile.ignited = false;
                    effectApplied = true;
                }
            }
        }

        // The saved aimed tile is tried even when nothing in tileTable fired. A true result makes
        // tileMoveEnded wait for the blast instead of ending the move.
        if (igniteSavedTileForM6())
        {
            effectApplied = true;
        }
        return effectApplied;
    }

    // 예약된 moveTiles 가 없고 fill-up 할 영역이 남았는지 확인하여 유동 및 종료 처리
    //  매 move End 시 호출됨 
    public void tileMoveEnded()
    {
        EGameStatus gStatus = GameManager.Instance.gameStatus;
        if (torchTileList != null) resetBlackDensity();

        // The || short-circuits, so each pass runs removals in order and stops at the first one
        // that removes something. That removal restarts the remove, delay and drop cycle, and a
        // later move end comes back here.
        if (removeClearedDwarf() || removeMarbleIfPossible() || removeGravityChangingBlock())
        {
            CGLog.Normal("REMOVE SOMETHING");
            moveTileDown();
            return;
        }
        // While a swap is moving, dropping is skipped unless decay removal is under way. If tiles
        // fell during Adjusting, Initiated or decay, the method returns and waits for the next
        // move end. Under any other status it carries on.
        if (gStatus != EGameStatus.Moving || decayTileRemoving)
        {
            if (moveTilesDown())
            {
                if (gStatus == EGameStatus.Adjusting ||
                   gStatus == EGameStatus.Initiated || decayTileRemoving)
                {
                    CGLog.Normal("MOVING");
                    return;
                }
            }
            setRestTilesWithTreasureDic();
        }


        // 게임으로 인하여 이동이 일어났을때 강제로 들어올 경우 끊어줌
        if (gStatus == EGameStatus.Adjusting ||
           gStatus == EGameStatus.Initiated)
        {
            // Scans cells in column-major order. At the first empty cell where a drop happens it
            // switches to Adjusting and returns. An empty cell that cannot be filled sets Stopped,
            // and the scan goes on.
            for (int i = 0; i < maxRow * maxCol; ++i)
            {
                int r = i % maxRow;
                int c = (int)(i / maxRow);

                if (isEmpty(r, c) == true)
                {
                    bool isMoved = moveTilesDown();

                    if (isMoved == true)
                    {
                        GameManager.Instance.gameStatus = EGameStatus.Adjusting;
                        CGLog.Normal("FILL EMPTY AREA");
                        return;
                    }
                    else
                    {
                        GameManager.Instance.gameStatus = EGameStatus.Stopped;
                    }
                }
            }

            // 떨어짐 및 Fill-up 이 다 못끝나서 중간에 게임 시작이 된 경우를 대비 
            foreach (Tile t in tileTable.Values)
            {
                t.transform.localPosition = Utility.PositionWithRowNCol(t.getRow(), t.getCol());
            }
        }

        // This is read before clearTile, which can move a swap into Animating, so the decay branch
        // can still tell that the clear came from a swap.
        bool swapped = GameManager.Instance.gameStatus == EGameStatus.Moving;
        if (clearTile() > 0)
        {
            timer = 0.0f;
            // A clear while still Moving means the swap matched. One move is stocked, a phase
            // starts, the tutorial is told, and the swapped pair is forgotten.
            if (GameManager.Instance.gameStatus == EGameStatus.Moving)
            {
                GameManager.Instance.stockMoveCount(1);
                GameManager.Instance.startPhase();

                if (tutorialManager.tutorialStatus == ETutorialStatus.Processing)
                {
                    tutorialManager.blockMatched();
                }

                touchedTile = willSwitchedTile = null;
            }

            if (decayTileRemoving)
            {
                // A decayed tile in the match made the clear a blast (Moving -> Animating), so the
                // swap's move is stocked here; a cascade's decayed match costs none.
                if (swapped) GameManager.Instance.stockMoveCount(1);
            }
            else
            {
                // Only a plain clear goes to Scoring. A decay-driven clear keeps the status that
                // clearTile set.
                GameManager.Instance.gameStatus = EGameStatus.Scoring;
            }
            decayTileRemoving = false;
        }
        // 이부분에서 fill-up 으로 인해 더이상 Clear 가 회수가 0 이라도 Shuffle 하지 말고 기다려야 함 
        else if (igniteBombIfPossible())
        {

        }
        else
        {
            CGLog.Normal("NORMAL DROP ENDED");
            // 스위치 후 아무일도 없음 -> Normal 
            if (GameManager.Instance.gameStatus == EGameStatus.Moving)
            {
                // A non-zero direction means the swap made no match. Both tiles move back and are
                // stored again under their restored keys. The status stays Moving and no move is
                // stocked.
                if (xDirection != 0 || yDirection != 0)
                {
                    touchedTile.moveTileBack();
                    willSwitchedTile.moveTileBack();
                    xDirection = yDirection = 0;
                    tileTable[makeHashKey(touchedTile.getRow(), touchedTile.getCol())] = touchedTile;
                    tileTable[makeHashKey(willSwitchedTile.getRow(), willSwitchedTile.getCol())] = willSwitchedTile;

                    printTileStatus("rollback");

                    GameManager.Instance.gameStatus = EGameStatus.Moving;
                }
                else
                {
                    // This is a Moving status with no swap direction. If willBeShuffled returns
                    // true, the method returns at once and neither Stopped nor endPhase is set
                    // here.
                    if (willBeShuffled())
                    {
                        CGLog.Normal("SHUFFLE BLOCK");
                        return;
                    }

                    GameManager.Instance.gameStatus = EGameStatus.Stopped;
                    GameManager.Instance.endPhase();
                }

                touchedTile = willSwitchedTile = null;
            }
            else
            {
                // A positive released count means a real move has finished. Resetting the three
                // flags lets gears, virus and gravity each act once for that move.
                int currentMoveCount = GameManager.Instance.releaseStockedMoveCount();
                if (currentMoveCount > 0)
                {
                    gearMoved = virusInfested = gravityChanged = false;
                }

                if (GameManager.mapData.firstSuccessType == EGameSuccessType.CollectSomething)
                {
                    GameManager.Instance.refreshCollectionMissionCount(tileTable);
                    GameManager.Instance.addAllCheckedMission();
                    GameManager.Instance.checkNextMissionEable();
                }

                GameManager.Instance.endMoveAction();


                // forceGameOver does not return, so the checks below still run in the same pass.
                if (existCountdownEndedTimeBomb())
                {
                    GameManager.Instance.forceGameOver(EGameFailType.TimeBombCountdownEnded);
                }

                if (willBeShuffled())
                {
                    // Game over is forced once the consecutive shuffle counter reaches 5. The
                    // counter is reset to 0 below whenever no shuffle is needed.
                    if (continiousShuffleCountTemp >= 5)
                    {
                        GameManager.Instance.forceGameOver(EGameFailType.OverShuffled);
                    }
                    CGLog.Normal("OVER SHUFFLED");
                    return;
                }

                continiousShuffleCountTemp = 0;

                if (GameManager.mapData.getIsDropBlock())
                {
                    useBeforeGameItem();
                    useMagicBrush();
                    tutorialManager.tutorialStart();
                }

                multiplyDamageEnded();

                // Each board effect below follows the same pattern. If it acts, an ignition or a
                // clear makes the method return, and the next move end resumes here. Otherwise the
                // status is set to Stopped and the next effect is tried.
                if (removeBombOnSwamp())
                {
                    // 업적 기록
                    AchievementExManager.sharedManager.addValue(AchievementExManager.ACHIV_CATEGORY_SWAMP, 1);

                    if (igniteBombIfPossible())
                    {
                        CGLog.Normal("IGNITE BEFORE SWAMP");
                        return;
                    }
                    else if (clearTile() > 0)
                    {
                        GameManager.Instance.gameStatus = EGameStatus.Scoring;
                        timer = 0.0f;
                        return;
                    }
                    else
                    {
                        GameManager.Instance.gameStatus = EGameStatus.Stopped;
                    }
                }

                // Magic swamp bombs are collected for the enchant popup by removeBombOnMagicSwamp.
                // The follow-up is the same as for ordinary swamps but records no achievement.
                if (removeBombOnMagicSwamp())
                {
                    if (igniteBombIfPossible())
                    {
                        CGLog.Normal("IGNITE BEFORE SWAMP");
                        return;
                    }
                    else if (clearTile() > 0)
                    {
                        GameManager.Instance.gameStatus = EGameStatus.Scoring;
                        timer = 0.0f;
                        return;
                    }
                    else
                    {
                        GameManager.Instance.gameStatus = EGameStatus.Stopped;
                    }
                }

                if (GameManager.mapData.getFinalMapTileDataList() != null &&
                   GameManager.mapData.getFinalMapTileDataList().Count > 0)
                {
                    EAmoebaChangeResult changedResult = CheckAmoebaTileChange();
                    if (changedResult == EAmoebaChangeResult.NotExistAmoebaTiles)
                    {
                        // amoebaMapChangeIndex is stepped as a character. '[' is the character
                        // after 'Z', so the sequence goes from 'Z' to 'a'.
                        GameManager.Instance.amoebaMapChangeIndex++;
                        if (GameManager.Instance.amoebaMapChangeIndex == '[')
                        {
                            GameManager.Instance.amoebaMapChangeIndex = 'a';
                        }
                    }
                    else if (changedResult == EAmoebaChangeResult.AmoebaTileChanged)
                    {
                        GameManager.Instance.amoebaMapChangeIndex++;
                        if (GameManager.Instance.amoebaMapChangeIndex == '[')
                        {
                            GameManager.Instance.amoebaMapChangeIndex = 'a';
                        }

                        // After a real amoeba change, the background grid, the row and column
                        // bounds and the edge blink are rebuilt. This happens before looking for
                        // matches that the new layout created.
                        BackgroundGridMaker.Instance.ResetGrid();

                        resetMaxRows();
                        resetEdgeBlink();

                        if (clearTile() > 0)
                        {
                            GameManager.Instance.gameStatus = EGameStatus.Scoring;
                            timer = 0.0f;
                            return;
                        }
                        else
                        {
                            GameManager.Instance.gameStatus = EGameStatus.Stopped;
                            timer = 0.0f;
                        }
                    }
                }

                if (removeBombOnCauldron())
                {
                    if (clearTile() > 0)
                    {
                        GameManager.Instance.gameStatus = EGameStatus.Scoring;
                        timer = 0.0f;
                        return;
                    }
                    else
                    {
                        GameManager.Instance.gameStatus = EGameStatus.Stopped;
                    }
                }

                if (MoveAllDamagedChickens())
                {
                    if (clearTile() > 0)
                    {
                        GameManager.Instance.gameStatus = EGameStatus.Scoring;
                        timer = 0.0f;
                        return;
                    }
                    else
                    {
                        GameManager.Instance.gameStatus = EGameStatus.Stopped;
                    }
                }
                // Gears act at most once per move. Setting the flag before returning keeps the
                // next pass from moving them again.
                if (gearMoved == false && moveNearGearTiles())
                {
                    gearMoved = true;
                    GameManager.Instance.gameStatus = EGameStatus.Animating;
                    return;
                }

                // The virus spreads once per move and never while shuffling. Ordinary Virus
                // spreads only when WeakVirus could not.
                if (virusInfested == false && GameManager.Instance.gameStatus != EGameStatus.Shuffling)
                {
                    virusInfested = true;
                    if (spreadVirusIfPossible(ETileType.WeakVirus) == false)
                    {
                        spreadVirusIfPossible(ETileType.Virus);
                    }
                }

                if (gravityChanged == false)
                {
                    gravityChanged = true;
                    gManager.changeGravityPrepared();
                }

                // When either boss call returns true, the status is left as it is here. Only when
                // neither acts does the turn stop. startWithDecaying is tried only on drop-block
                // maps, and decayOneBlock only when that first test fails.
                if (GameManager.mapData.getIsDropBlock() && bossManager.startWithDecaying())
                {

                }
                else if (bossManager.decayOneBlock())
                {

                }
                else
                {
                    // 모든 이동 종료 
                    GameManager.Instance.gameStatus = EGameStatus.Stopped;
                }

                GameManager.Instance.endPhase();

                if (tutorialManager.tutorialStatus == ETutorialStatus.Processing)
                {
                    tutorialManager.blockMoveEnded();
                }
            }
            // These run on both the swap and the cascade branches when nothing cleared or ignited,
            // unless an earlier return skipped them.
            makeNewMarble();
            comboAnimationEnd();
            endingWhenTileMoveEnded();
        }//else
    }

    /// <summary>
    /// Called for each tile that finishes moving. The drop sound plays only for falls, not for swap
    /// moves.
    /// </summary>
    public void eachTileMoveEnded(bool isSwitch)
    {
        if (isSwitch == false)
        {
            sound.playSound(EGameSceneSound.BlockDrop);
        }
    }

    /// <summary>
    /// Failed ends the game right away. Succeeded_Initial clears decay marks, stops the timer,
    /// schedules the party effect for 0.4 s later, converts blocks using the remaining count, and
    /// raises the color count to at least 5.
    /// </summary>
    public void endingWhenTileMoveEnded()
    {
        if (GameManager.Instance.endingStatus == EGameEndingStatus.NotEnded)
        {
            // Do nothing 
        }
        else if (GameManager.Instance.endingStatus == EGameEndingStatus.Failed)
        {
            endCurrentGame();
        }
        else if (GameManager.Instance.endingStatus == EGameEndingStatus.Succeeded_Initial)
        {
            foreach (Tile tile in tileTable.Values)
            {
                if (tile.decayed)
                {
                    tile.decayed = false;
                }
            }
            GameManager.Instance.endTime();
            Invoke("playSuccessEndingEffect", 0.4f);
            replaceNormalBlockToExplosiveWithRestCount();

            if (GameManager.mapData.getColorCount() < 5)
            {
                GameManager.mapData.setColorCount(5);
            }
        }
        // This is a separate if, not an else, so a status of Succeeded_Explosive is also handled
        // in the same call. Each move end ignites more ending explosives until none are left, and
        // then the game ends.
        if (GameManager.Instance.endingStatus == EGameEndingStatus.Succeeded_Explosive)
        {
            // 추가적으로 빻을 폭탄이 없으면 엔딩 처리 
            if (igniteEndingExplosive() == false)
            {
                endCurrentGame();
            }
        }
    }

    /// <summary>
    /// Called through Invoke by its method name from endingWhenTileMoveEnded.
    /// </summary>
    private void playSuccessEndingEffect()
    {
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.HideOptionUI);
        sound.playSound(EGameSceneSound.PartyTime);
        EffectManager.Instance.playAfterMatchAnimation(EEffectAfterMatchType.PartyTime_Ending);
    }

    /// <summary>
    /// Removes every gravity tile whose gravityCount has reached 0 and reports each one to
    /// gManager. lastGDirection only serves as a flag, so the method returns true when at least one
    /// tile was removed.
    /// </summary>
    private bool removeGravityChangingBlock()
    {
        EGravityDirection lastGDirection = EGravityDirection.Invalid;

        foreach (Tile every in tileTable.Values)
        {
            if (every.gravityDirection != EGravityDirection.Invalid && every.gravityCount == 0)
            {
                lastGDirection = every.gravityDirection;

                removeTileAbsolutely(every, EMovingDirection.Neutral);
                every.eachTileAnimation();

                gManager.gravityBombRemoved(every, true);
            }
        }
        if (lastGDirection != EGravityDirection.Invalid)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Skipped during a swap. A marble counts as collected when its BlockID is non-negative,
    /// GameManager says that marble belongs there, and a basket sprite shares its key. Each
    /// collected marble adds to the target, scores, is removed and bounces the basket.
    /// </summary>
    private bool removeMarbleIfPossible()
    {
        if (GameManager.Instance.gameStatus == EGameStatus.Moving) { return false; }

        bool removeEvent = false;

        for (int i = 0; i < maxCol; ++i)
        {
            for (int j = 0; j < maxRow; ++j)
            {
                string key = makeHashKey(j, i);
                if (tileTable.ContainsKey(key) == false) { continue; }

                Tile targetTile = tileTable[key];

                if (targetTile.BlockID < 0) { continue; }

                if (GameManager.Instance.isMarbleMustBeHere(targetTile.BlockID) == false) { continue; }

                if (basketSpriteDic.ContainsKey(key))
                {
                    UISprite sprite = basketSpriteDic[key];

                    targetManager.getTarget(EGameSuccessType.GatherMarble, targetTile, 1, false);

                    int score = GameDataManager.scoreManager.score(EScoreAddType.BasketIn);
                    pushScore(targetTile, score);

                    removeTileAbsolutely(targetTile, EMovingDirection.Neutral);

                    // removeEvent 통해서 나중에 Shuffle 이 일어나게 됨 
                    removeEvent = true;

                    basketGetMarbleAnimation(sprite);
                }
            }
        }
        return removeEvent;
    }

    // 바구니에 마블이 들어가면 약간 바운스되는 효과
    private void basketGetMarbleAnimation(UISprite _basketSprite)
    {
        // First step of a three-step bounce: 1.65x the tile size over 0.26 s, then 0.76x over 0.14
        // s, then 1x over 0.15 s, for 0.55 s in all. Each step names the next by its method
        // string, so renaming a step breaks the chain.
        Vector3 destScale = GameManager.Instance.GetTileSize() * 1.65f;

        TweenScale aniObj = TweenScale.Begin(_basketSprite.gameObject, 0.26f, destScale);
        aniObj.method = UITweener.Method.EaseIn;
        aniObj.callWhenFinished = "basketAnimationSmaller";
        aniObj.eventReceiver = this.gameObject;
    }

    private void basketAnimationSmaller(TweenScale _scale)
    {
        Vector3 destScale = GameManager.Instance.GetTileSize() * 0.76f;

        TweenScale aniObj = TweenScale.Begin(_scale.cachedTransform.gameObject, 0.14f, destScale);
        aniObj.method = UITweener.Method.EaseOut;
        aniObj.callWhenFinished = "basketAnimationOriginSize";
        aniObj.eventReceiver = this.gameObject;
    }

    private void basketAnimationOriginSize(TweenScale _scale)
    {
        Vector3 destScale = GameManager.Instance.GetTileSize();

        TweenScale aniObj = TweenScale.Begin(_scale.cachedTransform.gameObject, 0.15f, destScale);
        aniObj.method = UITweener.Method.EaseInOut;
    }

    /// <summary>
    /// Looks for tiles with a positive TimeBombID and a countdown of 0 or less. It shows the
    /// explosion and hides the sprites of each such tile. The tile is removed only when
    /// timeBombManager.attack returns true, and a hidden tile stays on the board otherwise.
    /// </summary>
    private bool removeTimeBombCountdownEnded()
    {
        if (GameManager.Instance.gameStatus == EGameStatus.Moving) { return false; }

        bool removeEvent = false;

        for (int i = 0; i < maxCol; ++i)
        {
            for (int j = 0; j < maxRow; ++j)
            {
                string key = makeHashKey(j, i);
                if (tileTable.ContainsKey(key) == false) { continue; }

                Tile targetTile = tileTable[key];

                if (targetTile.TimeBombID <= 0) { continue; }

                if (targetTile.TimeBombCountdown > 0) { continue; }

                effectMgr.ShowEffect(effectMgr.objTimeBombEndEffect, targetTile.transform.localPosition, 0);
                SoundManager.playGameSceneSound(EGameSceneSound.ItemBomb);

                targetTile.tSprite.alpha = 0.0f;
                targetTile.oSprite.alpha = 0.0f;

                TileTimeBombComponent timeBombComp = targetTile.GetComponent<TileTimeBombComponent>();
                if (timeBombComp != null)
                {
                    timeBombComp.alpha = 0.0f;
                }

                if (timeBombManager.attack(targetTile))
                {
                    removeTileAbsolutely(targetTile, EMovingDirection.Neutral);
                    // removeEvent 통해서 나중에 Shuffle 이 일어나게 됨 
                    removeEvent = true;
                }
            }
        }
        return removeEvent;
    }

    private bool bombOnSwamp()
    {
        List<Tile> bombList = allBombTiles(false);

        foreach (Tile tile in bombList)
        {
            if (swampManager.isSwampExist(tile.getRow(), tile.getCol()))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only types at or below WoodBox or at or above Konbu, by enum order, count here.
    /// removeBombOnMagicSwamp uses the same filter, and the two must agree or ignition could stay
    /// blocked.
    /// </summary>
    private bool bombOnMagicSwamp()
    {
        List<Tile> bombList = allBombTiles(false);

        foreach (Tile tile in bombList)
        {
            if (magicSwampManager.isSwampExist(tile.getRow(), tile.getCol()))
            {
                if (tile.getTileType() <= ETileType.WoodBox || tile.getTileType() >= ETileType.Konbu)
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Each bomb or explosive on a swamp gets a copy sprite at 1.3x tile size. The copy shrinks to
    /// 0.5, turns and fades over 1.5 s before calling scaleAniEnded by name. The real tile is
    /// turned into a Normal tile, unprotected and unignited, and regrows from 0.5 scale and alpha 0
    /// after a 0.2 s delay.
    /// </summary>
    private bool removeBombOnSwamp()
    {
        // 폭탄중에 스웜프 위에 있는 것을 제거 
        bool effectApplied = false;

        Vector3 tileSize = GameManager.Instance.GetTileSize();

        foreach (Tile tile in tileTable.Values)
        {
            int row = tile.getRow();
            int col = tile.getCol();

            if (tile.isTileBombCanShoot(false) == true || tile.isTileExplosive == true)
            {
                if (swampManager.isSwampExist(row, col))
                {
                    UISprite introSprite = NGUITools.AddSprite(tileBoard, atlas, tile.src);

                    Vector3 origScale = tileSize * 1.3f;

                    introSprite.width = (int)(origScale.x);
                    introSprite.height = (int)(origScale.y);
                    introSprite.depth = 9;
                    introSprite.transform.localPosition = tile.transform.localPosition;

                    float animDuration = 1.5f;
                    float regenDelay = 0.2f;

                    TweenScale tScale = TweenScale.Begin(introSprite.gameObject, animDuration, new Vector3(0.5f, 0.5f, 1.0f));

                    tScale.steeperCurves = true;
                    tScale.method = UITweener.Method.EaseIn;
                    tScale.callWhenFinished = "scaleAniEnded";
                    tScale.eventReceiver = this.gameObject;

                    Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, 359));
                    TweenRotation tRotation = TweenRotation.Begin(introSprite.gameObject, animDuration, rotation);
                    tRotation.steeperCurves = true;
                    tRotation.method = UITweener.Method.EaseIn;

                    TweenAlpha fadeSprite = TweenAlpha.Begin(introSprite.gameObject, animDuration, 0.0f);
                    fadeSprite.steeperCurves = true;
                    fadeSprite.method = UITweener.Method.EaseIn;

                    // 본체 폭감하기 
                    tile.SetTileType(ETileType.Normal);
                    tile.isProtected = false;
                    tile.ignited = false;


                    // 본체 확성장 및 회전
                    tile.tSprite.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);

                    TweenScale regenScale = TweenScale.Begin(tile.tSprite.gameObject, animDuration, new Vector3(1.0f, 1.0f, 1.0f));
                    regenScale.steeperCurves = true;
                    regenScale.method = UITweener.Method.EaseIn;
                    regenScale.delay = regenDelay;

                    TweenRotation regenRotation = TweenRotation.Begin(tile.tSprite.gameObject, animDuration, rotation);
                    regenRotation.steeperCurves = true;
                    regenRotation.method = UITweener.Method.EaseIn;
                    regenRotation.delay = regenDelay;

                    tile.tSprite.alpha = 0;
                    TweenAlpha regenAlpha = TweenAlpha.Begin(tile.tSprite.gameObject, animDuration, 1.0f);
                    regenAlpha.steeperCurves = true;
                    regenAlpha.method = UITweener.Method.EaseIn;
                    regenAlpha.delay = regenDelay;

                    // purchased 컴포넌트가 첨부 되어 있다면 떼어서 구매 상태를 무시함 
                    TilePurchased targetComp = tile.gameObject.GetComponent<TilePurchased>();

                    if (targetComp != null)
                    {
                        GameObject.Destroy(targetComp);
                    }

                    effectApplied = true;
                }
            }
        }
        return effectApplied;
    }

    private bool removeBombOnMagicSwamp()
    {
        // 폭탄중에 스웜프 위에 있는 것을 제거 
        bool effectApplied = false;
        float animDuration = 1.5f;

        Vector3 tileSize = GameManager.Instance.GetTileSize();

        foreach (Tile tile in tileTable.Values)
        {
            int row = tile.getRow();
            int col = tile.getCol();

            if (tile.isTileBombCanShoot(false) == true || tile.isTileExplosive == true)
            {
                if (magicSwampManager.isSwampExist(row, col))
                {
                    if (tile.getTileType() <= ETileType.WoodBox || tile.getTileType() >= ETileType.Konbu)
                    {
                        // The bomb's position and type are stored in magicSwampManager before the
                        // tile is hidden. The tile keeps its type and only its sprite alpha drops
                        // to 0.
                        magicSwampManager.PushBomb(row, col, tile.getTileType());
                        UISprite introSprite = NGUITools.AddSprite(tileBoard, atlas, tile.src);

                        Vector3 origScale = tileSize * 1.3f;

                        introSprite.width = (int)(origScale.x);
                        introSprite.height = (int)(origScale.y);
                        introSprite.depth = 9;
                        introSprite.transform.localPosition = tile.transform.localPosition;

                        TweenScale tScale = TweenScale.Begin(introSprite.gameObject, animDuration, new Vector3(0.5f, 0.5f, 1.0f));

                        tScale.steeperCurves = true;
                        tScale.method = UITweener.Method.EaseIn;
                        tScale.callWhenFinished = "scaleAniEnded";
                        tScale.eventReceiver = this.gameObject;

                        Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, 359));
                        TweenRotation tRotation = TweenRotation.Begin(introSprite.gameObject, animDuration, rotation);
                        tRotation.steeperCurves = true;
                        tRotation.method = UITweener.Method.EaseIn;

                        TweenAlpha fadeSprite = TweenAlpha.Begin(introSprite.gameObject, animDuration, 0.0f);
                        fadeSprite.steeperCurves = true;
                        fadeSprite.method = UITweener.Method.EaseIn;

                        // 폭탄 날리기 
                        tile.isProtected = false;
                        tile.ignited = false;

                        tile.tSprite.alpha = 0f;
                        effectApplied = true;
                    }
                }
            }
        }
        // The delay equals the 1.5 s shrink animation, so the popup appears after it. Any stored
        // candidate triggers it, including bombs stored in earlier passes.
        if (magicSwampManager.IsExistCandidateBomb() == true)
        {
            Invoke("MakeEnchantPopupDelay", animDuration);
        }
        return effectApplied;
    }

    /// <summary>
    /// Called through Invoke by its method name. While the game runs, the enchant popup is shown.
    /// Once it has ended, every stored bomb is popped until PopBomb returns null and replayed as
    /// Normal. The returned itemType is not used.
    /// </summary>
    private void MakeEnchantPopupDelay()
    {
        if (GameManager.Instance.endingStatus == EGameEndingStatus.NotEnded)
        {
            magicSwampManager.MakeEnchantPopup();
        }
        else
        {
            ETileType itemType = ETileType.Normal;
            StCoordData bombData = magicSwampManager.PopBomb(out itemType);

            while (bombData != null)
            {
                MakeEnachantBombAniamtion(bombData.row, bombData.col, ETileType.Normal);
                itemType = ETileType.Normal;
                bombData = magicSwampManager.PopBomb(out itemType);
            }
        }
    }
}
