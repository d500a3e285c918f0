/*
 * Tracks the time bomb tiles on the board and counts their countdowns down once per qualifying
 * move. Awake reads the stage's time bomb settings, and Start creates the id-to-tile dictionary
 * and registers this object as a game listener. Tiles enter through add and leave through attack,
 * which also pushes a time bomb score. A move that reports added count sets a pending flag in
 * addCount, and endMoveAction then drops one stale entry, decrements every countdown and records
 * whether any reached zero; addTimbombCountdown can instead raise low countdowns.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 시간폭탄 관련 처리.
/// </summary>
public class TimeBombManager : MonoBehaviour, IGameManager {
    TimeBombData targetTimeBombData;

    public GameObject tileBoard;

    int mTimeBombIndex;
    public int timeBombIndex {
        get {
            // Each read increments first, so successive reads give 1, 2, 3 and so on.
            return ++mTimeBombIndex;
        }
    }

    bool mIsTimeBombActionActivated;
    public bool isTimeBombActionActivated {
        get {
            return mIsTimeBombActionActivated;
        }
    }

    int mMaxTimeBombCount;
    public int maxTimeBombCount {
        get {
            return mMaxTimeBombCount;
        }
    }

    int mTimeBombFrequency;
    public int timeBombFrequency {
        get {
            return mTimeBombFrequency;
        }
    }

    /// <summary>
    /// Stays at 10, with count and frequency at 0, when Awake leaves early because the id is 0 or
    /// below or no data is found.
    /// </summary>
    int mTimeBombCountdown = 10;
    public int timeBombCountdown {
        get {
            return mTimeBombCountdown;
        }
    }

    bool mWillBeDecreaseCountdown = false;

    bool mExistCountdownEndedTimeBomb = false;
    public bool existCountdownEndedTimeBomb {
        get {
            return mExistCountdownEndedTimeBomb;
        }
    }

    void Awake() {
        int timebombID = GameManager.mapData.timeBombID;
        if (timebombID <= 0) {
            mIsTimeBombActionActivated = false;
            return;
        }

        targetTimeBombData = GameDataManager.Instance.getTimeBombData(timebombID);
        if (targetTimeBombData == null) {
            mIsTimeBombActionActivated = false;
            return;
        }

        mMaxTimeBombCount = targetTimeBombData.maxCount;
        mTimeBombFrequency = targetTimeBombData.frequency;
        mTimeBombCountdown = targetTimeBombData.countdown;
        mIsTimeBombActionActivated = true;
    }

    Dictionary<int, Tile> tileBombDic;

    void Start() {
        // Made in Start, after Awake, so add, attack and GetTimeBombCount return false or 0 when
        // called earlier.
        tileBombDic = new Dictionary<int, Tile>();

        GameManager.Instance.addGameManagerListener(this);
    }

    /// <summary>
    /// 타일 추가(매치시).
    /// </summary>
    /// <param name="_t">타일.</param>
    /// <returns>true.</returns>
    public bool add(Tile _t) {
        if (tileBombDic == null) {
            return false;
        }

        int id = _t.TimeBombID;
        if (id == 0) {
            return false;
        }

        if (_t.getTileType() != ETileType.TimeBomb) {
            return false;
        }

        // A duplicate id still returns true but keeps the tile stored first.
        if (tileBombDic.ContainsKey(id)) {
            return true;
        }

        tileBombDic.Add(_t.TimeBombID, _t);
        return true;
    }

    /// <summary>
    /// 공격.
    /// </summary>
    /// <param name="_t">타일.</param>
    public bool attack(Tile _t) {
        if (tileBombDic == null) {
            return false;
        }

        int id = _t.TimeBombID;
        if (id == 0) {
            return false;
        }

        if (!tileBombDic.ContainsKey(id)) {
            return false;
        }

        Tile attackedTimeBombTile = tileBombDic[id];
        if (attackedTimeBombTile == null) {
            return false;
        }

        TileManager tileManager = TileManager.Instance;
        if (tileManager != null) {
            // The score is pushed at the passed tile, then the id is removed, so a second attack
            // on the same id returns false.
            int score = GameDataManager.scoreManager.score(EScoreAddType.TimeBomb);
            tileManager.pushScore(_t, score);
        }

        tileBombDic.Remove(id);
        return true;
    }

    public int GetTimeBombCount() {
        if (tileBombDic == null) {
            return 0;
        }

        return tileBombDic.Count;
    }

    public void gameEnd() {
        if (tileBombDic != null) {
            tileBombDic.Clear();
        }
    }

    /// <summary>
    /// 폭탄 마그넷 타겟이 된 시한폭탄 찾기.
    /// </summary>
    /// <returns>O:발견, X:찾지 못함.</returns>
    public bool findCountdownEndedTimeBomb() {
        foreach (KeyValuePair<int, Tile> tileTimeBomb in tileBombDic) {
            // Entries whose countdown equals -999 are skipped; any other value of 0 or below
            // counts as ended.
            if (tileTimeBomb.Value.TimeBombCountdown <= 0 && tileTimeBomb.Value.TimeBombCountdown != -999) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 시간폭탄 상태 처리.
    /// </summary>
    /// <param name="_addedCount">폭탄.</param>
    /// <param name="_currentCount">현재콤보.</param>
    public void addCount(int _addedCount, int _currentCount) {
        // Clears the ended flag on each report; only a non-zero added count arms the decrement
        // that endMoveAction applies.
        mExistCountdownEndedTimeBomb = false;
        if (_addedCount == 0) {
            return;
        }
        mWillBeDecreaseCountdown = true;
    }

    /// <summary>
    /// 더 이상 아무 처리도 없을 때. 폭탄 마그넷의 타겟으로 설정.
    /// </summary>    
    public void endMoveAction() {
        if (!mWillBeDecreaseCountdown) {
            return;
        }

        // At most one entry is removed, and the loop breaks right after because changing a
        // Dictionary during foreach throws on the next step. A tile turned into a bubble that
        // saved the TimeBomb type keeps its entry.
        foreach (KeyValuePair<int, Tile> tileTimeBomb in tileBombDic) {
            if (tileTimeBomb.Value.getTileType() != ETileType.TimeBomb) {
                if (tileTimeBomb.Value.getTileType() == ETileType.Bubble && tileTimeBomb.Value.savedTileType == ETileType.TimeBomb) {
                    continue;
                }
                tileBombDic.Remove(tileTimeBomb.Key);
                break;
            }
        }

        foreach (KeyValuePair<int, Tile> tileTimeBomb in tileBombDic) {
            // Every remaining entry loses one; a countdown of 1 becomes 0 and makes the next line
            // report an ended bomb.
            tileTimeBomb.Value.TimeBombCountdown -= 1;
        }

        mExistCountdownEndedTimeBomb = findCountdownEndedTimeBomb();

        mWillBeDecreaseCountdown = false;
    }

    /// <summary>
    /// 카운트다운이 되지 않는 폭탄에 현재 콤보 값을 부여.
    /// </summary>
    public void addTimbombCountdown(int _addedCount) {
        if (_addedCount <= 0) {
            return;
        }
        foreach (KeyValuePair<int, Tile> tileTimeBomb in tileBombDic) {
            // Raises only lower values: with _addedCount 3, countdowns 1 and 5 become 3 and 5.
            // Clearing the pending flag cancels the decrement of this move.
            if (tileTimeBomb.Value.TimeBombCountdown < _addedCount) {
                tileTimeBomb.Value.TimeBombCountdown = _addedCount;
            }
        }
        mExistCountdownEndedTimeBomb = findCountdownEndedTimeBomb();
        mWillBeDecreaseCountdown = false;
    }

    public void timeTicked(int _second) {
    }

    public void phaseCountAdded(int _addedPhaseCount, int _currentPhaseCount, ETileType _explosiveType){
    }

    public void addScore(int _addedScore, int _currentScore) {
    }

    public void treasureCountChanged(int _treasureCount) {
    }

    public void bombShootCountChanged(int _delta, int _bombCount) {
    }

    public void shadowCountChanged(int _delta, int _alienCount) {
    }

    public void blockCountChanged(int _delta, int _blockCount) {
    }

    public void blockThrown(int _delta, int _thrownBlockCount) {
    }

    public void stockMoneyChanged(int _delta, int _stockMoney) {
    }

    public void marbleCountChanged(int _delta, int _marbleCount, int _marbleID) {
    }

    public void goalSucceeded(EGameSuccessType _successType) {
    }

    public void endGame(int _finalScore, int _finalMoveCount, bool _isSuccess) {
    }

    public void tileMoveEnded() {
    }

    public void itemAction(EItemType _type, EItemStatus _status) {
    }

    public void dwarfCountChanged(int _delta, int _dwarfCount, int _reqDwarfCount){
    }

    public void missionCountChanged(int _curTotalMissionCount, int _maxTotalMissionCount, GameMissionChecker _checker){
    }

    public void mirrorCountChanged(int _currentMirrorCount, int _maxMirrorCount ){
    }

    public void eachTileMoveEnded(bool isSwitch){
    }
}
