/// <summary>
/// What the board is doing. GameManager sets Initiated when a stage is readied and started;
/// TileManager and the other game-scene parts move it on from there.
/// </summary>
public enum EGameStatus{
	Initiated,
	Stopped,
	Moving,
	Adjusting,
	Scoring,
	Animating,
	ItemAnimating,
	Shuffling,
	Aiming,
	TouchItemUsing,
	Attacking,
	Appearing,
	Hinting,
	Breaking,
};
