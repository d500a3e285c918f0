/// <summary>
/// What makes the gravity change; read as a number from the gravity data.
/// </summary>
public enum EGravityChangeType {
	NoChange = 0,
	MoveCount,
	BombShoot,
	MakeGBlock,
	BossAttacked,
	CrownGet,
	EnemyBombAttack,
}
