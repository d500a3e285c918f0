/// <summary>
/// Dictionary key of a balance value: country code and stage. Two keys with the same values are
/// equal.
/// </summary>
public class MapBalanceKey {
	string mCountryCode;
	int mStage;

	public MapBalanceKey (string _countryCode, int _stage) {
		mCountryCode = _countryCode;
		mStage = _stage;
	}

	public override bool Equals (object _obj) {
		MapBalanceKey other = _obj as MapBalanceKey;
		if (other == null) {
			return false;
		}
		return mCountryCode == other.mCountryCode && mStage == other.mStage;
	}

	public override int GetHashCode () {
		int codeHash = (mCountryCode == null) ? 0 : mCountryCode.GetHashCode();
		return codeHash * 31 + mStage;
	}
}
