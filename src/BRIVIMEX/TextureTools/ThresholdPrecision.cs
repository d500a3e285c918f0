namespace BRIVIMEX.TextureTools {
	/// <summary>
	/// How a threshold is applied to a channel; BLEND is the default of TextureInfo.
	/// </summary>
	public enum ThresholdPrecision {
		BLEND
	}
}
