/*
 * Drives gravity changes during a level as a game-manager listener. Awake loads the level's
 * GravityData and the TileManager, and Start registers with GameManager and sets the initial
 * direction. Game events feed changeGravity, which adds up values of the level's change type until
 * a threshold, then turns gravity by the step pattern. Move-count changes are queued in
 * nextDirection for changeGravityPrepared to apply; other types apply at once. It also caps
 * gravity blocks on the board and keeps a freeze counter that suspends changes for some moves.
 */
using UnityEngine;

public class GravityManager : MonoBehaviour, IGameManager {

    private TileManager tManager;

    private GravityData currentGravityData;

    /// <summary>
    /// Moves left during which changes are ignored. disableGravity adds to it, each addCount takes
    /// one, and it is clamped at zero.
    /// </summary>
    private int gravityDisableCount;

    /// <summary>
    /// Queued direction for a deferred change; Invalid means none is queued.
    /// </summary>
    private EGravityDirection nextDirection;
    EGravityDirection mCurrentDirection;


    /// <summary>
    /// Progress toward the next change. Each change subtracts the threshold, so any excess carries
    /// over.
    /// </summary>
    private int currentActivateValue;
    private int mCurrentGravityBlockCount;

    private float timer;
    private float arrowMovingTime;
    private float arrowShowingAlpha;

    private bool isArrowMoving;

	

    private EGravityDirection currentDirection
    {
        get { return mCurrentDirection; }
        // Any direct assignment discards a queued direction.
        set { mCurrentDirection = value; nextDirection = EGravityDirection.Invalid; }
    }

    private float initialAngle;
    private float nextAngle;

    void Awake()
    {
        int gravityIndex = GameManager.mapData.gravityDataindex;

		currentGravityData = GameDataManager.Instance.getGravityData(gravityIndex);

        // Without data, Awake stops here; Start falls back to Down, and changeGravity and
        // changeGravityPrepared return early.
        if (currentGravityData == null)
        {
            CGLog.Error("CANNOT SETTING DATA");
            return;
        }

        tManager = TileManager.Instance;

        if (tManager == null)
        {
            CGLog.Error("CANNOT FIND TILE MANAGER");
            return;
        }

        currentActivateValue = 0;
        gravityDisableCount = 0;

        CGLog.Normal(currentGravityData.changeType + " / " + currentGravityData.changeStep + " / " + currentGravityData.changeValue);

        arrowMovingTime = 0.54f;
        arrowShowingAlpha = 1f;
        isArrowMoving = false;
    }

	/// <summary>
	/// Set by an immediate change and cleared in tileMoveEnded, so at most one immediate change
	/// happens per tile move.
	/// </summary>
	bool gravityChanged = false;

    void Start()
    {
        GameManager.Instance.addGameManagerListener(this);

        if (currentGravityData != null)
            currentDirection = currentGravityData.initialDirection;
        else
            currentDirection = EGravityDirection.Down;
    }

    EGravityDirection findNextGravityDirection()
    {
        if (currentGravityData.changeType == EGravityChangeType.NoChange)
            return currentDirection;

        EGravityDirection next = currentDirection;
        int nextInt = (int)currentDirection;

        switch (currentGravityData.changeStep)
        {
            case EGravityStepChange.RandomChange:
                // Range excludes its upper bound, so this draws current+1 to current+3 mod 4,
                // which is any other direction; from 2 it yields 3, 0 or 1.
                nextInt = Random.Range((int)currentDirection + 1, (int)currentDirection + 4) % 4;
                break;
            case EGravityStepChange.ClockWise:
                // In integer values this cycles 0→2→1→3→0.
                if (nextInt < 2) nextInt += 2;
                else nextInt = 3 - nextInt;
                break;
            case EGravityStepChange.CounterClockWise:
                // The reverse cycle: 0→3→1→2→0.
                if (nextInt < 2) nextInt = 3 - nextInt;
                else nextInt -= 2;
                break;
            case EGravityStepChange.UpAndDown:
                // Every value other than 0 maps to 0, so repeated changes alternate 0 and 1.
                if (nextInt == 0) nextInt = 1;
                else nextInt = 0;
                break;
            case EGravityStepChange.LeftAndRight:
                // Every value other than 2 maps to 2, so repeated changes alternate 2 and 3.
                if (nextInt == 2) nextInt = 3;
                else nextInt = 2;
                break;
            case EGravityStepChange.DownStable:
                return EGravityDirection.Down;
            case EGravityStepChange.UpStable:
                return EGravityDirection.Up;
            case EGravityStepChange.LeftStable:
                return EGravityDirection.Left;
            case EGravityStepChange.RightStable:
                return EGravityDirection.Right;
        }

        next = (EGravityDirection)nextInt;

        return next;
    }

    /// <summary>
    /// Applies a direction queued by a move-count change; with nothing queued it does nothing.
    /// </summary>
    public void changeGravityPrepared()
    {
        if (currentGravityData == null ||
            currentGravityData.changeType == EGravityChangeType.NoChange ||
            nextDirection == EGravityDirection.Invalid)
            return;

        currentDirection = nextDirection;
        tManager.setGravityDirType(currentDirection);
    }

    public void changeGravityWhenBossAttacked(int _reducedHp)
    {
        changeGravity(EGravityChangeType.BossAttacked, _reducedHp, false);
    }

    void changeGravity(EGravityChangeType _type, int _value, bool _changeLate)
    {
        // Queued (late) changes bypass the one-per-move limit.
        if (gravityChanged && _changeLate == false)
            return;
        // Only events matching the level's change type count, and none count while frozen.
        if (currentGravityData == null ||
       currentGravityData.changeType == EGravityChangeType.NoChange ||
       currentGravityData.changeType != _type ||
       gravityDisableCount > 0)
            return;

        currentActivateValue += _value;

        CGLog.Normal("ADDED " + _value + " / CHANGE READY : " + currentActivateValue + " / " + currentGravityData.changeValue);

        // A threshold of 0 changes gravity on every matching event. For example, with threshold 3
        // and two events of 2, the second reaches 4, changes gravity and leaves 1.
        if (currentGravityData.changeValue == 0 || currentGravityData.changeValue <= currentActivateValue)
        {
            currentActivateValue -= currentGravityData.changeValue;

            // A late change only queues when nothing is queued. If a direction is already queued,
            // it applies a new direction at once instead.
            if (_changeLate && nextDirection == EGravityDirection.Invalid)
            {
                nextDirection = findNextGravityDirection();
            }
            else
            {
                currentDirection = findNextGravityDirection();
                gravityChanged = true;
                tManager.setGravityDirType(currentDirection);
            }
        }
    }

    public void makeGravityBombIfPossible(Tile _t)
    {
        // For example, with a cap of 2 and 2 blocks on board, nothing is made. A new block gets
        // the next step-pattern direction and the configured ignite count.
        int remainingGBlockCount = currentGravityData.gravityBlockCountOnBoard - mCurrentGravityBlockCount;

        if (remainingGBlockCount <= 0)
            return;

        _t.gravityDirection = findNextGravityDirection();
        _t.gravityCount = currentGravityData.gravityBlockIgniteCount;
        mCurrentGravityBlockCount++;
    }

    public void gravityBombRemoved(Tile _t, bool _isChangeGravity)
    {
        // The count always drops. The switch to the block's stored direction skips the threshold
        // and freeze checks.
        mCurrentGravityBlockCount--;

        if (_isChangeGravity && _t.gravityDirection != EGravityDirection.Invalid)
        {
            currentDirection = _t.gravityDirection;
            tManager.setGravityDirType(currentDirection);
        }
    }

    public void addCrownCount(int _count)
    {
        changeGravity(EGravityChangeType.CrownGet, _count, false);
    }

    public void addBombStealCount(int _count)
    {
        changeGravity(EGravityChangeType.EnemyBombAttack, _count, false);
    }

    public int currentGravityBlockCount
    {
        get { return mCurrentGravityBlockCount; }
    }

    public void disableGravity(int _count)
    {
        // Negative counts are ignored; positive ones add to any freeze already running.
        if (_count < 0) return;

        gravityDisableCount += _count;
    }

    // Interface functions
    public void timeTicked(int _second      ) {}
    public void addScore(int _addedScore     , int _currentScore     ) { }
    public void addCount(int _addedCount     , int _currentCount     )
    {
        // Each move spends one freeze move. At zero, the tile manager ends the freeze item, which
        // also repeats on unfrozen moves because the counter is clamped back to 0.
        gravityDisableCount--;

        if(gravityDisableCount <= 0)
        {
            gravityDisableCount = 0;

            if(tManager!=null)
            {
                tManager.afterItemUseAction( EItemType.InGame_FreezeGravity );
            }
            
        }

        // Runs after the freeze update, so the move that ends a freeze already counts toward a
        // change.
        changeGravity(EGravityChangeType.MoveCount, _addedCount, true);
    }
    public void treasureCountChanged(int _treasureCount) { }
    public void bombShootCountChanged(int _delta, int _bombCount)
    {
        changeGravity(EGravityChangeType.BombShoot, _delta, false);
    }
    public void phaseCountAdded(int _addedPhaseCount, int _currentPhaseCount, ETileType _explosiveType) { }
    public void marbleCountChanged(int _delta, int _marbleCount, int _marbleID) { }
    public void shadowCountChanged(int _delta, int _alienCount) { }
    public void blockCountChanged(int _delta, int _blockCount) { }
    public void dwarfCountChanged(int _delta, int _dwarfCount, int _reqDwarfCount) { }
    public void blockThrown(int _delta, int _thrownBlockCount) { }
    public void stockMoneyChanged(int _delta, int _stockMoney) { }
    public void endGame(int _finalScore, int _finalMoveCount, bool _isSuccess) { }
    public void missionCountChanged(int _curTotalMissionCount, int _maxTotalMissionCount, GameMissionChecker _checker) { }

    public void tileMoveEnded()
    {
		// Clears the one-change-per-move guard.
		gravityChanged = false;
	}

    public void itemAction(EItemType _type, EItemStatus _status) { }

    void OnDestroy()
    {
        GameManager.Instance.removeGameManagerListener(this);
    }
    public void goalSucceeded(EGameSuccessType _successType) { }
    public void mirrorCountChanged(int _currentMirrorCount, int _maxMirrorCount) { }
    public void eachTileMoveEnded(bool isSwitch)
    {
    }
    public void endMoveAction()
    {
    }
    public void addTimbombCountdown(int _addedCount)
    {
    }
}
