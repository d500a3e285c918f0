/// <summary>
/// What a ResetButton resets.
/// </summary>
public enum EResetType {
	MapString,
	HeartString,
}
