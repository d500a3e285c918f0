/// <summary>
/// Whether an Effect is running.
/// </summary>
public enum EEffectStatus {
	Stopped = 0,
	Playing,
}
