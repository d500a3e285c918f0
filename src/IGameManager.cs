/// <summary>
/// Listener of GameManager. Parts of the game scene register with
/// GameManager.Instance.addGameManagerListener and get each change of the stage as it happens.
/// </summary>
public interface IGameManager
{
	// time listener: whole seconds left
	void timeTicked(int _second);
	// score listener
	void addScore(int _addedScore, int _currentScore);
	// move count listener: moves spent so far
	void addCount(int _addedCount, int _currentCount);
	// phase (combo) listener
	void phaseCountAdded(int _addedPhaseCount, int _currentPhaseCount, ETileType _explosiveType);
	void treasureCountChanged(int _treasureCount);
	void bombShootCountChanged(int _delta, int _bombCount);
	void marbleCountChanged(int _delta, int _marbleCount, int _marbleID);
	// shadows: health left
	void shadowCountChanged(int _delta, int _alienCount);
	void blockCountChanged(int _delta, int _blockCount);
	void dwarfCountChanged(int _delta, int _dwarfCount, int _reqDwarfCount);
	void blockThrown(int _delta, int _thrownBlockCount);
	void stockMoneyChanged(int _delta, int _stockMoney);
	void endGame(int _finalScore, int _finalMoveCount, bool _isSuccess);
	void goalSucceeded(EGameSuccessType _successType);
	// the last moving tile stopped
	void tileMoveEnded();
	void itemAction(EItemType _type, EItemStatus _status);
	// the board settled after a move
	void endMoveAction();
	void addTimbombCountdown(int _addedCount);
	void missionCountChanged(int _curTotalMissionCount, int _maxTotalMissionCount, GameMissionChecker _checker);
	void mirrorCountChanged(int _currentMirrorCount, int _maxMirrorCount);
	void eachTileMoveEnded(bool isSwitch);
}
