/*
 * Handles touch input on the tile board and the match-resolution pass that follows a move. OnPress
 * and OnDrag read the shared GameManager status and do one of three things: swap two neighbouring
 * tiles by dragging, run an aiming mode where a bomb tile steers a crosshair onto a target, or
 * pass the touch to the pickaxe item handlers. clearTile scans every column and row for runs of
 * three or more same-colored tiles and joins overlapping runs into TileMatchMaker groups. It then
 * turns each group's chosen tile into a bomb, scores the groups and starts removal effects. Update
 * moves the Scoring status on once scoringTime has passed, and shows hints after the board sits
 * idle in Stopped. The fields touchedTile, aimRow, aimCol, positionStarted and timer carry state
 * between these calls.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Linq;

public partial class TileManager : MonoBehaviour, IGameManager, IUserDataManager
{
    /// <summary>
    /// Turns the tile at (row, col) into the given enchant bomb, or into a normal tile for other
    /// types. Its sprite then grows, spins and fades in. Afterwards clearTile runs once, so any
    /// match this creates starts the Scoring status.
    /// </summary>
    public void MakeEnachantBombAniamtion(int row, int col, ETileType enchantBombType)
    {
        // Duration and start delay shared by the three tweens below, so scale, rotation and alpha
        // finish together.
        float time = 1.5f;
        float delay = 0.2f;

        // 일반 타일 보내기
        Tile tile = getTile(row, col);

        if (tile != null)
        {
            // 폭발 효과
            tile.tSprite.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
            // The sprite is set to 10% size first, so the tween grows it from 0.1 to 1 rather than
            // from its current scale.
            TweenScale ts = TweenScale.Begin(tile.tSprite.gameObject, time, new Vector3(1f, 1f, 1f));
            ts.steeperCurves = true;
            ts.method = UITweener.Method.EaseIn;
            ts.delay = delay;

            Quaternion quat = Quaternion.Euler(new Vector3(0, 0, 359));
            TweenRotation tr = TweenRotation.Begin(tile.tSprite.gameObject, time, quat);
            tr.steeperCurves = true;
            tr.method = UITweener.Method.EaseIn;
            tr.delay = delay;

            // Alpha is set to 0 first, so the alpha tween fades the sprite in from fully
            // transparent.
            tile.tSprite.alpha = 0;
            TweenAlpha ta = TweenAlpha.Begin(tile.tSprite.gameObject, time, 1);
            ta.steeperCurves = true;
            ta.method = UITweener.Method.EaseIn;
            ta.delay = delay;

            // Any type at or above Bomb_M4 in the enum, plus Bomb_Clear, is kept as a protected
            // bomb. Every other type resets to an unprotected Normal tile. Both paths clear
            // ignited.
            if (enchantBombType >= ETileType.Bomb_M4 || enchantBombType == ETileType.Bomb_Clear)
            {
                tile.SetTileType(enchantBombType);
                tile.isProtected = true;
                tile.ignited = false;
            }
            else
            {
                tile.SetTileType(ETileType.Normal);
                tile.isProtected = false;
                tile.ignited = false;
            }

            // Removes the TilePurchased component, if present, once the tile has been rebuilt.
            TilePurchased purchaseDeco = tile.gameObject.GetComponent<TilePurchased>();
            if (purchaseDeco != null)
                Destroy(purchaseDeco);
        }

        // 폭탄 효과
        if (clearTile() > 0)
        {
            // clearTile returns the number of match groups. Any group switches to Scoring and
            // restarts timer, so Update waits a full scoringTime before moving tiles down.
            GameManager.Instance.gameStatus = EGameStatus.Scoring;
            timer = 0;
        }
    }

    /// <summary>
    /// Removes every tile whose DwarfID is negative. Each is reset to an unprotected Normal tile
    /// before removeTileAbsolutely, then animated. Returns true when at least one was removed.
    /// </summary>
    private bool removeClearedDwarf()
    {
        bool rmDwarf = false;
        foreach (Tile tile in tileTable.Values)
        {
            if (tile.DwarfID < 0)
            {
                tile.SetTileType(ETileType.Normal);
                tile.isProtected = false;
                rmDwarf = true;
                removeTileAbsolutely(tile, EMovingDirection.Neutral);
                tile.eachTileAnimation();
            }
        }

        return rmDwarf;
    }

    /// <summary>
    /// Tween-finished callback that destroys the object the finished TweenScale was animating.
    /// </summary>
    private void scaleAniEnded(TweenScale _smaller)
    {
        Destroy(_smaller.cachedTransform.gameObject);
    }

    /// <summary>
    /// A call with only a tile argument binds to this overload rather than the one with an optional
    /// parameter, so it forwards with an explicit false.
    /// </summary>
    public bool igniteOneBomb(Tile _t)
    {
        return igniteOneBomb(_t, false);
    }

    /// <summary>
    /// Fires a bomb in place. A tile that is neither shootable nor explosive is rejected with
    /// false. Otherwise the tile aims at itself and runs the Remove action.
    /// </summary>
    public bool igniteOneBomb( Tile tile, bool _decayed = false )
    {
        if (!tile.isTileBombCanShoot(true) && !tile.isTileExplosive ) return false;

        
        TileAimingAction(tile, tile, ETileActionType.Remove);

        return true;
    }

    /// <summary>
    /// Chooses a praise animation from the combo count (phaseCount): 7 or more gives Welldone, 4 to
    /// 6 Hooray, 2 or 3 Nice, and below 2 nothing. For example, phaseCount 5 plays Hooray. When one
    /// plays, the status becomes Shuffling and each tile that can move down gets
    /// tileGravityChangeAction. Returns whether an animation was chosen, and false once the game
    /// has ended.
    /// </summary>
    private bool biggerScoreAnimation()
    {
        if (GameManager.Instance.endingStatus != EGameEndingStatus.NotEnded)
            return false;

        int combo = GameManager.Instance.phaseCount;
        bool doAnimation = true;
        EEffectAfterMatchType match = EEffectAfterMatchType._ERROR_;
        if (combo >= 7)
            match = EEffectAfterMatchType.Welldone;
        else if (combo >= 4)
            match = EEffectAfterMatchType.Hooray;
        else if (combo >= 2)
            match = EEffectAfterMatchType.Nice;
        else
        {
            doAnimation = false;
        }

        if (match != EEffectAfterMatchType._ERROR_)
        {
            GameManager.Instance.gameStatus = EGameStatus.Shuffling;
            foreach (Tile t in tileTable.Values)
            {
                if (t.isTileCanBeMoveDown)
                {
                    tileGravityChangeAction(t);
                }
            }
            EffectManager.Instance.playAfterMatchAnimation(match);
        }
        return doAnimation;
    }

    /// <summary>
    /// Asks tilesCanBeMatched(true) for a possible move. When it returns null or an empty list, the
    /// board is shuffled and true is returned. Returns false after the game has ended.
    /// </summary>
    private bool willBeShuffled()
    {
        if (GameManager.Instance.endingStatus != EGameEndingStatus.NotEnded)
            return false;

        List<Tile> tileWillBeSwitch = tilesCanBeMatched(true);
        if (tileWillBeSwitch == null || tileWillBeSwitch.Count <= 0)
        {
            // 더 이상 진행이 불가하여 셔플을 진행합니다.
            shuffleAllTile();
            return true;
        }

        return false;
    }

    /// <summary>
    /// NGUI drag callback. It re-reads the current touch position and acts according to the game
    /// status.
    /// </summary>
    private void OnDrag(Vector2 delta)
    {
        if (GameManager.Instance.endingStatus != EGameEndingStatus.NotEnded)
            return;

        touchedPos = Utility.TouchedPosition();
        // In Aiming and Stopped a drag needs a touched tile that can move down. The branches below
        // dereference touchedTile without checking it again.
        if (GameManager.Instance.gameStatus == EGameStatus.Aiming || GameManager.Instance.gameStatus == EGameStatus.Stopped)
        {
            if (touchedTile == null)
                return;
            if (touchedTile.isTileCanBeMoveDown == false)
                return;
        }
        
        // Aiming: the crosshair follows the finger, raised by upperHeight, but is held within
        // cHair.range of the bomb tile.
        if (GameManager.Instance.gameStatus == EGameStatus.Aiming)
        {
            Vector3 touchedTilePosition = touchedTile.transform.localPosition;

            // The offsets run from the touch toward the tile, so the tile position minus them
            // gives the touch point raised by upperHeight. Example: touch at (0,0), tile at (0,50)
            // and upperHeight 30 give dy2 = 20 and a new y of 30.
            float dx2 = touchedTilePosition.x - touchedPos.x;
            float dy2 = touchedTilePosition.y - touchedPos.y - cHair.upperHeight;

            float distance = Mathf.Sqrt((dx2) * (dx2) + (dy2) * (dy2));

            float crosshairRange = cHair.range;

            // Beyond the range, the offset is scaled back onto the range circle. With range 100
            // and distance 200, both components are halved, so the crosshair sits 100 from the
            // tile in the same direction.
            if (distance > crosshairRange)
            {
                dx2 = dx2 * crosshairRange / distance;
                dy2 = dy2 * crosshairRange / distance;
            }

            Vector3 newPosition = touchedTilePosition - new Vector3(dx2, dy2, 0);

            cHair.crosshairDragged(newPosition);

            // Finds the cell under the crosshair. dist runs from the bomb tile to that cell's
            // centre, so a cell whose centre lies outside the range is never aimed, even with the
            // crosshair inside it.
            Vector2 currentRowNCol = Utility.RowNCol(newPosition);
            int row = (int)currentRowNCol.x;
            int col = (int)currentRowNCol.y;

            float dist = Vector3.Distance(touchedTilePosition, Utility.PositionWithRowNCol(row, col));

            // row column이 변경되었을 경우에 명령이 실행되야 함.
            if (aimRow != row || aimCol != col)
            {
                if (dist <= crosshairRange)
                {
                    // 타이머 초기화
                    timer = 0;
                    // Work happens only when the aimed cell changes. The previous cell is
                    // unchecked before aimRow and aimCol are overwritten, and a missing tile is
                    // passed to TileAimingAction as null.
                    string strKey = makeHashKey(aimRow, aimCol);
                    Tile aimedTile = null;
                    if (tileTable.ContainsKey(strKey))
                        aimedTile = tileTable[strKey];
                    TileAimingAction(aimedTile, touchedTile, ETileActionType.Uncheck);

                    aimRow = row;
                    aimCol = col;

                    strKey = makeHashKey(row, col);
                    Tile newTile = null;
                    if (tileTable.ContainsKey(strKey))
                        newTile = tileTable[strKey];

                    // The new cell is checked only if it holds a tile that is not the bomb itself
                    // and has no swamp or magic swamp. When a tutorial target is set, the tile
                    // must also be that target.
                    if(newTile != null)
                    {
                        if(newTile.getRow() != touchedTile.getRow() || newTile.getCol() != touchedTile.getCol())
                        {
                            if(!(swampManager.isSwampExist(newTile.getRow(), newTile.getCol()) || magicSwampManager.isSwampExist(newTile.getRow(), newTile.getCol())))
                            {
                                if (tutorialManager.targetTile == null || newTile == tutorialManager.targetTile)
                                {
                                    TileAimingAction(newTile, touchedTile, ETileActionType.Check);
                                }
                            }
                        }
                    }
                }
            }
        }
        else if(GameManager.Instance.gameStatus == EGameStatus.TouchItemUsing)
        {
            // During item use the drag is handed to the pickaxe code.
            pickaxeTouchMoved(touchedPos);
        }
        else if (GameManager.Instance.gameStatus == EGameStatus.Stopped && touchedTile != null && !touchedTile.isTileBombCanShoot(true))
        {
            // 폭탄을 가지고 있지 않은 타일일때만 드래그를 허용한다.

            TimeManager.sharedManager.setDragTime(EDragTimeType.NormalDrag);

            // Deltas are measured from positionStarted, recorded on press, so the threshold in
            // moveTileByDrag applies to the whole gesture, not to one drag event.
            float yDelta = touchedPos.y - positionStarted.y;
            float xDelta = touchedPos.x - positionStarted.x;

            if (moveTileByDrag(xDelta, yDelta)) {
                printTileStatus("switched");
            }
        }
    }

    /// <summary>
    /// Hides the crosshair and restores the touched tile's alpha only. Other tiles and the game
    /// status are left as they are.
    /// </summary>
    private void crosshairMoveUpCanceled()
    {
        cHair.setCrosshairType(ECrosshairType.Disabled);

        if (touchedTile != null)
            touchedTile.tileAlpha = 1;
    }

    /// <summary>
    /// Turns a drag into a swap with one orthogonal neighbour once it passes 35% of a tile on
    /// either axis. Example: tile width 80 gives a threshold of 28, so xDelta 30 with yDelta 10
    /// yields xDirection +1 and yDirection 0. When the absolute deltas are equal, the y axis wins.
    /// xDirection and yDirection stay in their fields after the call.
    /// </summary>
    private bool moveTileByDrag(float _xDelta, float _yDelta)
    {
        if (touchedTile == null)
            return false;

        Vector3 tileSize = GameManager.Instance.GetTileSize();
        float xError = tileSize.x * 0.35f;
        float yError = tileSize.y * 0.35f;

        if (Mathf.Abs(_xDelta) > xError || Mathf.Abs(_yDelta) > yError)
        {
            if (Mathf.Abs(_xDelta) > Mathf.Abs(_yDelta))
            { // x direction
                xDirection = (int)(_xDelta / Mathf.Abs(_xDelta));
                yDirection = 0;
            }
            else
            { // y direction
                xDirection = 0;
                yDirection = (int)(_yDelta / Mathf.Abs(_yDelta));
            }

            // swapTile adds xDirection to the row index and yDirection to the column index.
            willSwitchedTile = swapTile(touchedTile, xDirection, yDirection);

            // Both tiles must be able to move, and the tutorial must allow the pair. Positions are
            // saved before the two tiles move in opposite directions. The Moving status then stops
            // later drag events from swapping again.
            if (willSwitchedTile != null &&
                willSwitchedTile.isTileCanBeMoveDown && touchedTile.isTileCanBeMoveDown && 
                tutorialWillAllowDrag(touchedTile, willSwitchedTile))
            {
                touchedTile.saveTilePrevPosition();
                willSwitchedTile.saveTilePrevPosition();

                moveTile(touchedTile, xDirection, yDirection, true, true);
                moveTile(willSwitchedTile, xDirection * -1, yDirection * -1, true, true);

                GameManager.Instance.gameStatus = EGameStatus.Moving;

                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Any drag is allowed when there is no tutorial manager, or when either the held tile or the
    /// target tile is unset. Otherwise only the exact held/target pair is allowed, in either order.
    /// </summary>
    private bool tutorialWillAllowDrag(Tile _touched, Tile _switched)
    {
        if (tutorialManager == null)
            return true;
        if (tutorialManager.holdedTile == null || tutorialManager.targetTile == null)
            return true;

        if (tutorialManager.holdedTile == _touched && tutorialManager.targetTile == _switched)
            return true;
        if (tutorialManager.holdedTile == _switched && tutorialManager.targetTile == _touched)
            return true;
        return false;
    }

    /// <summary>
    /// Returns the tile offset from _target by the given row and column steps, or null when the
    /// table has no entry at that key.
    /// </summary>
    private Tile swapTile(Tile _target, int _xDirection, int _yDirection)
    {
        if (_target == null)
            return null;

        string hashKey = makeHashKey(_target.getRow() + _xDirection, _target.getCol() + _yDirection);

        if (!tileTable.ContainsKey(hashKey))
            return null;

        Tile retTile = tileTable[hashKey];

        return retTile;
    }

    /// <summary>
    /// NGUI press callback. On press it skips the opening during Appearing. In Stopped or item-use
    /// status, with the game still running, it records the start position and touched tile and
    /// starts the pickaxe or aiming. On release it finishes the pickaxe use, or resolves the aim as
    /// a shot or a cancel.
    /// </summary>
    private void OnPress(bool isDown)
    {
        touchedPos = Utility.TouchedPosition();

        // 기기 버튼이 눌렸을때 호출됨
        if (isDown)
        {
            if (GameManager.Instance.gameStatus == EGameStatus.Appearing)
            {
                if (gameEndingManager != null)
                {
                    gameEndingManager.openingSkip();
                }
                else
                {
                    GameManager.Instance.gameStatus = EGameStatus.Stopped;
                }
                // The press that skips the opening does nothing else.
                return;
            }
            if (GameManager.Instance.gameStatus != EGameStatus.Stopped && GameManager.Instance.gameStatus != EGameStatus.TouchItemUsing)
                return;

            if (GameManager.Instance.endingStatus != EGameEndingStatus.NotEnded)
                return;

            positionStarted = touchedPos;

            Vector2 rowNCol = Utility.RowNCol(touchedPos);
            aimRow = (int)rowNCol.x;
            aimCol = (int)rowNCol.y;

            // An index equal to maxRow or maxCol is pulled back to the last row or column. Other
            // values go straight to the table lookup.
            if (aimRow == maxRow)
                aimRow = maxRow - 1;
            if (aimCol == maxCol)
                aimCol = maxCol - 1;

            string strKey = makeHashKey(aimRow, aimCol);

            // Touches on a cell with no tile return here, leaving touchedTile at its previous
            // value.
            if (!tileTable.ContainsKey(strKey))
                return;

            touchedTile = tileTable[strKey];
            // Item use comes first. Otherwise only a shootable bomb starts aiming, and any other
            // tile waits for OnDrag to swap it.
            if (GameManager.Instance.gameStatus == EGameStatus.TouchItemUsing)
            {
                pickaxeTouchBegan(touchedPos);
            }
            else if (touchedTile.isTileBombCanShoot(true))
            { // 폭탄일 경우
                tileAimingStart();
            }
        }
        else // 손을 땠을때 호출됨
        {
            // Release always hides the combo label, whatever the status.
            uiManager.comboLabel.alpha = 0;

            if (GameManager.Instance.gameStatus == EGameStatus.TouchItemUsing)
            {
                pickaxeTouchEnded(touchedPos);
                touchedTile = null;
            }
            else if (GameManager.Instance.gameStatus == EGameStatus.Aiming)
            {
                float aimTime = UserDataManager.Instance.aimReadyTime;

                // The aim overlay ends before the outcome is decided. A shot needs a tile in the
                // aim cell that is not the bomb itself, has no swamp or magic swamp, and equals
                // the tutorial target when one is set.
                aimObject.aimEnd();

                string strKey = makeHashKey(aimRow, aimCol);
                Tile target = null;
                if (tileTable.ContainsKey(strKey))
                    target = tileTable[strKey];
                if (target != null && target != touchedTile && !(swampManager.isSwampExist(target.getRow(), target.getCol()) || magicSwampManager.isSwampExist(target.getRow(), target.getCol()))) // 매직 스왐프이면 크래커 폭파 불가
                {
                    if (tutorialManager.targetTile == null || target == tutorialManager.targetTile)
                    {
                        // A shot runs in this order: notify the tutorial, start the phase, call
                        // stockMoveCount(1), reset aim marks, remove the target with the bomb as
                        // source, then hide the crosshair.
                        tutorialManager.bombShooted();
                        GameManager.Instance.startPhase();
                        GameManager.Instance.stockMoveCount(1);
                        resetIsAimed();
                        TileAimingAction(target, touchedTile, ETileActionType.Remove);
                        cHair.setCrosshairType(ECrosshairType.Disabled);
                        return;
                    }
                }
                // Any other release unchecks the aim cell and returns to Stopped with tile alphas
                // restored.
                TileAimingAction(target, touchedTile, ETileActionType.Uncheck);
                tileAimingEnd();

            }
        }


    }

    /// <summary>
    /// Enters aiming for touchedTile. All tiles and their mirror shadows dim to half alpha, and
    /// removable tiles within reach are marked on aimObject. Reach is up to 2 rows and 2 columns
    /// away with at most 3 steps in total. This excludes the four corners two rows and two columns
    /// off, leaving 21 cells including the bomb.
    /// </summary>
    private void tileAimingStart()
    {
        aimObject.aimStart(touchedTile.getRow(), touchedTile.getCol());

        List<Tile> tiles = tileTable.Values.ToList<Tile>();
        for (int i = 0; i < tiles.Count; i++)
        {
            Tile tile = tiles[i];

            tile.tileAlpha = 0.5f;
            UISprite shadow = mirrorManager.shadowSprite(tile.getRow(), tile.getCol());

            if (shadow != null)
            {
                shadow.alpha = 0.5f;
            }

            int width = Mathf.Abs(touchedTile.getRow() - tile.getRow());
            int height = Mathf.Abs(touchedTile.getCol() - tile.getCol());

            if (width <= 2 && height <= 2 && width + height <= 3)
            {
                if (tile.isTileCanBeRemoved)
                {
                    aimObject.setVisible(tile.getRow(), tile.getCol(), true);
                }
            }
        }

        // Resets the hint timer and randomTileForM5Match, then places the crosshair on the bomb
        // tile.
        timer = 0;
        randomTileForM5Match = null;

        Vector3 touchedTilePosition = touchedTile.transform.localPosition;
        cHair.transform.localPosition = touchedTilePosition;
        cHair.setCrosshairType(ECrosshairType.Bomb, touchedTile);

        tileAnimationMaker.aimingStartAction(cHair.transform.localPosition, touchedTile);

        startAiming(touchedTile, true);

        // The status must be Aiming before the OnDrag call below. OnDrag then runs its aiming
        // branch once, so the crosshair and first aimed cell follow the current touch without
        // waiting for a drag event.
        GameManager.Instance.gameStatus = EGameStatus.Aiming;

        OnDrag(new Vector2());
    }

    /// <summary>
    /// Leaves aiming: hides the aim overlay and crosshair, returns to Stopped, and restores full
    /// alpha on every tile and mirror shadow.
    /// </summary>
    private void tileAimingEnd()
    {
        aimObject.aimEnd();
        cHair.setCrosshairType(ECrosshairType.Disabled);

        GameManager.Instance.gameStatus = EGameStatus.Stopped;

        foreach (Tile tile in tileTable.Values)
        {
            tile.tileAlpha = 1;
            UISprite shadow = mirrorManager.shadowSprite(tile.getRow(), tile.getCol());
            if (shadow != null)
            {
                shadow.alpha = 1;
            }
        }

        // 값 초기 화를 실시해줌
        timer = 0;
    }

    /// <summary>
    /// Unity per-frame update. GameManager.update runs only when there is no tutorial, or the
    /// tutorial is completed or processing. Apart from Stopped and Scoring, the status branches do
    /// nothing here.
    /// </summary>
    private void Update()
    {
        EGameStatus gameStatus = GameManager.Instance.gameStatus;

        if(tutorialManager.tutorialStatus == ETutorialStatus.NotExist || tutorialManager.tutorialStatus == ETutorialStatus.Completed || tutorialManager.tutorialStatus == ETutorialStatus.Processing)
        {
            GameManager.Instance.update(Time.deltaTime);
        }

        // Idle hint: after more than 2.7 seconds in Stopped while the game runs, hints are shown
        // unless the map index is 1. timer resets only on that path, so on map index 1 it keeps
        // growing.
        if (gameStatus == EGameStatus.Stopped && GameManager.Instance.endingStatus == EGameEndingStatus.NotEnded)
        {
            timer += Time.deltaTime;

            if (timer > 2.7f && GameManager.mapData.GetIndex() != 1)
            {
                List<Tile> t = tilesCanBeMatched(true);
                if (t != null && t.Count > 0)
                {
                    foreach (Tile tile in t)
                    {
                        // When several tiles are returned, the first is skipped and the rest get
                        // the hint effect. A single tile gets the effect on its own.
                        if (t.IndexOf(tile) == 0 && t.Count > 1)
                            continue;

                        effectMgr.ShowEffect(effectMgr.hintEffect, tile.transform.localPosition );
                    }
                }
                timer = 0;
            }
        }

        if (gameStatus == EGameStatus.Moving)
        {
        }
        else if (gameStatus == EGameStatus.Scoring)
        {
            // Scoring waits scoringTime, which clearTile sets: longer when a bomb was made, 0.1
            // seconds for a decayed match. It then restores alpha on every tile and calls
            // moveTileDown.
            timer += Time.deltaTime;

            if (timer > scoringTime)
            {
                timer = 0;

                // 애니메이션 도중에 타일의 Alpha 값을 조절해주는 코드라서 게임이 끝나버리면 에러 발생함
                // NGUI의 Bug로 추정중
                List<Tile> tiles = tileTable.Values.ToList<Tile>();
                for (int i = 0; i < tiles.Count; i++)
                {
                    tiles[i].tileAlpha = 1;
                }

                moveTileDown();
            }
        }
        else if (gameStatus == EGameStatus.Adjusting)
        {
        }
        else if (gameStatus == EGameStatus.Shuffling)
        {
        }
        else if (gameStatus == EGameStatus.Hinting)
        {
        }
        else if (gameStatus == EGameStatus.Breaking)
        {
        }
    }

    /// <summary>
    /// Returns the first tile in list order whose decayed flag is set, or null. The list itself
    /// must not be null.
    /// </summary>
    public static Tile getDecayedTile(List<Tile> _tiles)
    {
        Tile decayedTile = null;
        for (int j = 0; j < _tiles.Count; j++)
        {
            Tile tileTemp = _tiles[j];
            if (tileTemp.decayed)
            {
                decayedTile = tileTemp;
                break;
            }
        }
        return decayedTile;
    }

    /// <summary>
    /// Finds every run of three or more matchable same-colored tiles and builds match groups from
    /// them. It then converts bomb tiles, scores each group and starts removal effects. Returns the
    /// number of groups, not tiles. The Horizontal pass walks down each column and the Vertical
    /// pass walks across each row, matching the column and row checks in bothTileCanMatch.
    /// </summary>
    private int clearTile()
    {
        tileMatchMakerList.Clear();

        List<Tile> matchableBlockList = null;
        int totalTileNum = maxRow * maxCol;

        // Horizontal pass: row = i % maxRow and col = i / maxRow. With maxRow 9, i from 0 to 8
        // covers rows 0 to 8 of column 0, and i = 9 is row 0 of column 1. The Vertical pass uses
        // maxCol to walk row by row.
        for (EMovingDirection direction = EMovingDirection.Horizontal; direction <= EMovingDirection.Vertical; direction++)
        { // both x, y direction
            Tile prev = null;
            // prevLC holds the column (Horizontal) or row (Vertical) of the last visited cell.
            // When a cell starts a new line, the pending run is flushed, so runs never wrap across
            // lines.
            int prevLC = 0;
            for (int i = 0; i < totalTileNum; i++)
            {
                int row = 0, col = 0;
                if (direction != EMovingDirection.Horizontal)
                {
                    row = i / maxCol;
                    col = i % maxCol;
                }
                else
                {
                    row = i % maxRow;
                    col = i / maxRow;
                }

                if (direction == EMovingDirection.Horizontal && prevLC != col ||
                    direction == EMovingDirection.Vertical && prevLC != row)
                {
                    setTileListStatus(matchableBlockList, direction);
                }

                Tile next = null; // next

                string strKey = makeHashKey(row, col);

                if (tileTable.ContainsKey(strKey))
                    next = tileTable[strKey];

                // matchableBlockList is created on the first matchable cell. After that
                // setTileListStatus only clears it and never sets it back to null, so this branch
                // stops running. Until then, non-matchable cells are skipped with continue.
                if (matchableBlockList == null)
                {
                    if (oneTileCanMatch(next))
                    {
                        matchableBlockList = new List<Tile>();
                        prev = next;
                    }
                    else
                    {
                        continue;
                    }
                }

                // A break in color or line ends the current run. setTileListStatus keeps the run
                // if it has 3 or more tiles and empties the list either way. On the first cell
                // prev equals next, so the check passes.
                if (!bothTileCanMatch(prev, next, direction))
                {
                    setTileListStatus(matchableBlockList, direction);
                }

                // Each matchable cell starts or extends the run, so after a break the current tile
                // begins the next run.
                if (oneTileCanMatch(next))
                {
                    matchableBlockList.Add(next);

                    // This flushes the final run of the whole grid. It fires only on the last cell
                    // of the Vertical pass. In the Horizontal pass the last run is flushed at the
                    // top of the next iteration or after the pass ends.
                    if (row == maxRow - 1 && col == maxCol - 1 && direction == EMovingDirection.Vertical)
                    {
                        setTileListStatus(matchableBlockList, direction);
                    }
                }

                prev = next;
                if (direction == EMovingDirection.Horizontal)
                    prevLC = col;
                else if (direction == EMovingDirection.Vertical)
                    prevLC = row;
            }
            // Flushes the last run of each pass.
            setTileListStatus(matchableBlockList, direction);
        }

        // scoringTime starts at normalScoringTime and is raised to bombMakeScoringTime when any
        // group makes a bomb.
        scoringTime = normalScoringTime;

        bool isTileMatched = false;
        for (int i = 0; i < tileMatchMakerList.Count; i++)
        {
            TileMatchMaker tileMatchMaker = tileMatchMakerList[i];

            // Groups containing a decayed tile make no bomb.
            Tile decayedTileInBust = getDecayedTile(tileMatchMaker.mergeTiles);
            if (decayedTileInBust != null)
            {
                continue;
            }

            ETileType bombType = tileMatchMaker.bombType;

            // Bomb-making types are those strictly between Mirror and Clock in the enum, plus
            // EggLizard and Lizard. The bomb tile's old type is saved before conversion, and every
            // new bomb except Lizard is protected.
            if (bombType > ETileType.Mirror && bombType < ETileType.Clock ||
                bombType == ETileType.EggLizard || bombType == ETileType.Lizard) // Lizard
            {
                Tile bomb = tileMatchMaker.bombTile;
                GameSceneTargetManager.Instance.getTarget(EGameSuccessType.AchieveMission, bomb);
                GameSceneTargetManager.Instance.getTarget(EGameSuccessType.CollectSomething, bomb);

                // 블럭을 먼저 변화 시킨
                bomb.saveTileType();
                bomb.SetTileType(tileMatchMaker.bombType);

                if (bombType != ETileType.Lizard)
                    bomb.isProtected = true;

                isTileMatched = true;
                scoringTime = bombMakeScoringTime;
            }
        }

        int scoredNum = 0;
        // When a bomb was made, all tiles dim to 0.7 alpha. Tiles of groups that leave a bomb are
        // set back to 1 below.
        if (isTileMatched)
        {
            List<Tile> tiles = tileTable.Values.ToList<Tile>();
            for (int i = 0; i < tiles.Count; i++)
            {
                tiles[i].tileAlpha = 0.7f;
            }
        }

        foreach (TileMatchMaker tmm in tileMatchMakerList)
        {
            // bombType is read again from the bomb tile, so groups converted above score as their
            // new bomb type.
            ETileType bombType = tmm.bombTile.getTileType();
            EScoreAddType scoreType = Utility.scoreTypeWithTileType(bombType);
            Tile decayedTileInMatch = getDecayedTile(tmm.mergeTiles);
            // A group with a decayed tile scores nothing. The phase ends and its tiles are added
            // to animationTileDic once each. The decayed tile is removed through TileAimingAction,
            // and scoring waits only 0.1 seconds.
            if (decayedTileInMatch != null)
            {
                GameManager.Instance.endPhase();

                for (int j = 0; j < tmm.mergeTiles.Count; j++)
                {
                    Tile tileMatched = tmm.mergeTiles[j];
                    if (!animationTileDic.ContainsKey(tileMatched))
                        animationTileDic.Add(tileMatched, 0); // Add to 애니메이션 Dictionary
                }

                TileAimingAction(decayedTileInMatch, decayedTileInMatch, ETileActionType.Remove);

                scoringTime = 0.1f;

            }
            else
            {
                // score
                int scorePerMatch = (GameDataManager.scoreManager.score(scoreType)) * (GameManager.Instance.phaseCount + 1);
                // Score is the per-type base from scoreManager times phaseCount + 1. A base of 10
                // in phase 2 pushes 30 at the bomb tile, and popAllScore releases it at the end.
                pushScore(tmm.bombTile, scorePerMatch);

                // get numbers
                bool bombLeft = false;
                // bombLeft marks a group whose bomb tile is now a shootable bomb or a lizard. Such
                // groups skip the scheduled removal effect. Where tileStatus is positive, their
                // tiles slide toward the bomb instead.
                if (tmm.bombTile != null)
                {
                    if (tmm.bombTile.isTileBombCanShoot(false) || tmm.bombTile.getTileType() == ETileType.EggLizard || tmm.bombTile.getTileType() == ETileType.Lizard) // Lizard
                    {
                        bombLeft = true;
                    }
                }

                for (int j = 0; j < tmm.mergeTiles.Count; j++)
                {
                    Tile tileMatched = tmm.mergeTiles[j];
                    bool tileRemoved = isTileRemoved(tileMatched, tmm.direction);
                    bool bombAnimationPlayed = false;

                    if (bombLeft)
                    {
                        if (isTileMatched)
                        {
                            tileMatched.tileAlpha = 1;
                        }
                    }

                    // For removed tiles without a bomb, the removal effect is scheduled through
                    // Invoke at 65% of scoringTime, using the tile's position at this moment.
                    // Every removed tile counts toward targets.
                    if (tileRemoved)
                    {
                        if (!bombLeft)
                        {
                            tileMatched.eachTileAnimation(false, true);
                            System.Action<Vector3> removeAnimation = tileRemovingAnimation;
                            this.Invoke(removeAnimation.Method.Name, (object)tileMatched.transform.localPosition, scoringTime * 0.65f);
                        }
                        scoredNum++;
                        targetManager.getTarget(EGameSuccessType.AchieveMission, tileMatched);
                        targetManager.getTarget(EGameSuccessType.CollectSomething, tileMatched);
                    }
                    // removeNearTile runs for every tile in the group, removed or not.
                    removeNearTile(tileMatched);

                    // For a tile with positive tileStatus in a bomb-leaving group, the tile slides
                    // to the bomb over 90% of scoringTime. The removal effect plays at once, and
                    // bombMakeAnimation runs unless the group's type is Lizard.
                    if (tileStatus(tileMatched.getRow(), tileMatched.getCol()) > 0) // 스왐프가 상하좌우에 있으면
                    { // there's swamp at t

                        if (bombLeft)
                        {
                            TweenPosition tp = TweenPosition.Begin(tileMatched.gameObject, scoringTime * 0.9f, tmm.bombTile.transform.localPosition);
                            tp.method = UITweener.Method.EaseIn;
                            tileRemovingAnimation(tileMatched.transform.localPosition);
                            if (!bombAnimationPlayed)
                            {
                                bombAnimationPlayed = true;
                                if (tmm.bombType != ETileType.Lizard)
                                    bombMakeAnimation(tmm.bombTile);
                            }
                        }
                    }

                    // mirrorManager and timeBombManager attacks run for each removed tile and for
                    // each shootable bomb tile in the group.
                    if (tileRemoved || tileMatched.isTileBombCanShoot(false))
                    {
                        mirrorManager.attack(tileMatched, 1);
                        timeBombManager.attack(tileMatched);
                    }
                }

                // Plays the creation sound for M4, M5 or M6 bombs. Every other bomb-leaving type,
                // lizards included, gets the generic bomb sound.
                if (bombLeft)
                {
                    if (tmm.bombTile.getTileType() == ETileType.Bomb_M4)
                        sound.playSound(EGameSceneSound.CreateM4);
                    else if (tmm.bombTile.getTileType() == ETileType.Bomb_M5)
                        sound.playSound(EGameSceneSound.CreateM5);
                    else if (tmm.bombTile.getTileType() == ETileType.Bomb_M6)
                        sound.playSound(EGameSceneSound.CreateM6);
                    else
                        sound.playSound(EGameSceneSound.CreateBomb);
                }

                // An EggLizard bomb tile has its protection and its IsDestoryedByMatchForEgg flag
                // cleared here.
                if (tmm.bombTile != null && tmm.bombTile.getTileType() == ETileType.EggLizard)
                {
                    tmm.bombTile.isProtected = false;
                    tmm.bombTile.IsDestoryedByMatchForEgg = false;
                }
            }
        }

        // Any group advances the phase, and the match sound is chosen from the new phaseCount.
        if (tileMatchMakerList.Count > 0)
        {
            GameManager.Instance.addPhase();

            int phase = GameManager.Instance.phaseCount;
            sound.playBlockMatchSound(phase);
        }

        // Score labels pushed during this pass are released together.
        popAllScore();
        return tileMatchMakerList.Count;
    }

    private void tileRemovingAnimation(Vector3 position)
    {
        effectMgr.ShowEffect(effectMgr.m3Effect, position, 0);
    }

    /// <summary>
    /// Pops a copy of the new bomb's sprite 20 depth levels above it and grows it to 1.4 times tile
    /// size over half of scoringTime. An 80 by 80 tile grows to 112 by 112. NGUI then calls
    /// bombMakeAnimationEnded on this object. M4, M5, M6 and Clear bombs also get their own
    /// creation effect.
    /// </summary>
    private void bombMakeAnimation(Tile _bomb)
    {
        UISprite tileSprite = NGUITools.AddSprite(tileBoard, atlas, _bomb.src);
        tileSprite.width = GameManager.Instance.tileWidth;
        tileSprite.height = GameManager.Instance.tileHeight;

        tileSprite.transform.localPosition = _bomb.transform.localPosition;
        tileSprite.depth = _bomb.tSprite.depth + 20;
        int width = (int)(tileSprite.width * 1.4f);
        int height = (int)(tileSprite.height * 1.4f);

        TweenSize ts = TweenSize.Begin(tileSprite, scoringTime * 0.5f, width, height);
        ts.method = UITweener.Method.EaseOut;
        ts.callWhenFinished = "bombMakeAnimationEnded";
        ts.eventReceiver = gameObject;

        if (_bomb.getTileType() == ETileType.Bomb_M4)
        {
            effectMgr.ShowEffect( effectMgr.m4MakeEffect, _bomb.transform.localPosition );
        }
        else if (_bomb.getTileType() == ETileType.Bomb_M5)
        {
            effectMgr.makeEffectObj(effectMgr.objM5MakeEffect, _bomb.transform.localPosition, effectMgr.gameObject);
        }
        else if (_bomb.getTileType() == ETileType.Bomb_M6)
        {
            effectMgr.makeEffectObj(effectMgr.objM6MakeEffect, _bomb.transform.localPosition, effectMgr.gameObject);
        }
        else if (_bomb.getTileType() == ETileType.Bomb_Clear)
        {
            effectMgr.makeEffectObj(effectMgr.objNuclearMakeEffect, _bomb.transform.localPosition, effectMgr.gameObject);
        }
    }

    /// <summary>
    /// Destroys the widget the finished tween resized, 0.35 seconds later, through
    /// destroyBombAnimationSprite.
    /// </summary>
    private void bombMakeAnimationEnded(TweenSize _bigger)
    {
        this.Invoke("destroyBombAnimationSprite", (object)_bigger.cachedWidget.gameObject, 0.35f);
    }

    private void destroyBombAnimationSprite(GameObject _g)
    {
        Destroy(_g);
    }

    /// <summary>
    /// Consumes a run and discards it if it is shorter than 3. A run sharing a tile with an
    /// existing group is merged into that group, which joins crossing runs such as L and T shapes.
    /// Otherwise a new group gets a bomb tile from findTileWillBeChanged and a bomb type from
    /// tileBombStatus, based on run length and direction. The list is cleared at the end because
    /// clearTile keeps reusing it.
    /// </summary>
    private void setTileListStatus(List<Tile> matchableBlockList, EMovingDirection _d)
    {
        if (matchableBlockList == null)
            return;

        if (matchableBlockList.Count < 3)
        {
            matchableBlockList.Clear();
            return;
        }

        TileMatchMaker tileMatched = null;

        if (tileMatchMakerList.Count > 0)
        {
            foreach (Tile T in matchableBlockList)
            {
                foreach (TileMatchMaker TMM in tileMatchMakerList)
                {
                    if (TMM.HasTile(T) == true)
                    {
                        tileMatched = TMM;
                        break;
                    }
                }

                if (tileMatched != null)
                    break;
            }
        }

        if (tileMatched != null)
        {
            tileMatched.Merge(matchableBlockList, _d);
        }
        else
        {
            tileMatched = new TileMatchMaker(matchableBlockList, _d);
            Tile bombTile = findTileWillBeChanged(matchableBlockList.ToArray(), _d);

            // If the chosen bomb tile is an Egg or EggLizard, every tile of the run is flagged
            // IsDestoryedByMatchForEgg.
            if (bombTile.getTileType() == ETileType.Egg || bombTile.getTileType() == ETileType.EggLizard)
            {
                foreach (Tile T in matchableBlockList)
                {
                    T.IsDestoryedByMatchForEgg = true;
                }
            }

            tileMatched.bombType = tileBombStatus(bombTile, matchableBlockList.Count, _d);
            tileMatched.bombTile = bombTile;

            tileMatchMakerList.Add(tileMatched);
        }

        matchableBlockList.Clear();
    }

    /// <summary>
    /// Two tiles continue a run only if each passes oneTileCanMatch, their colors are equal, and
    /// they share the column (Horizontal) or row (Vertical).
    /// </summary>
    private bool bothTileCanMatch(Tile _prev, Tile _next, EMovingDirection _d)
    {
        if (!oneTileCanMatch(_prev) || !oneTileCanMatch(_next))
            return false;

        if (_prev.getTileColor() != _next.getTileColor())
            return false;

        if (_d == EMovingDirection.Horizontal && _prev.getCol() != _next.getCol())
            return false;

        if (_d == EMovingDirection.Vertical && _prev.getRow() != _next.getRow())
            return false;

        return true;
    }

    /// <summary>
    /// A tile is matchable when it exists and allows matching, lies within its row's column limit
    /// in maxColList, and has a color that is not Invalid and comes no later than Violet in the
    /// enum.
    /// </summary>
    private bool oneTileCanMatch(Tile _t)
    {
        if (_t == null)
            return false;

        if (!_t.IsTileCanBeMatched)
            return false;

        if (_t.getCol() > maxColList[_t.getRow()])
            return false;

        if (_t.getTileColor() > ETileColor.Violet || _t.getTileColor() == ETileColor.Invalid)
            return false;

        return true;
    }

    /// <summary>
    /// Picks the group's bomb tile. With a touched tile, it is the first run tile that is the
    /// touched tile, lies on its row in a Horizontal run, or lies on its column in a Vertical run.
    /// Otherwise the tile is random. With no touched tile, index stays 0, Random.Range(0, 0) gives
    /// 0, and the first tile is used. With a touched tile off a 4-tile run, an index from 0 to 3 is
    /// drawn. A null pick falls back to index / 2.
    /// </summary>
    private Tile findTileWillBeChanged(Tile[] _tileList, EMovingDirection _d)
    {
        int index = 0;

        foreach (Tile t in _tileList)
        {
            if (touchedTile == null) continue;

            if (touchedTile.getRow() == t.getRow() && touchedTile.getCol() == t.getCol())
                return t;
            if (touchedTile.getRow() == t.getRow() && _d == EMovingDirection.Horizontal)
                return t;
            if (touchedTile.getCol() == t.getCol() && _d == EMovingDirection.Vertical)
                return t;

            index++;
        }

        int randIdx = Random.Range(0, index);

        Tile retTile = _tileList[randIdx];
        if (retTile == null)
        {
            CGLog.Normal("CANNOT FIND TILE!!");
            return _tileList[index / 2];
        }

        return retTile;
    }
}
