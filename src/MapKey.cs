/// <summary>
/// Dictionary key of a stage: chapter and level. Two keys with the same values are equal.
/// </summary>
public class MapKey {
	int mChapter;
	int mLevel;

	public MapKey (int _chapter, int _level) {
		mChapter = _chapter;
		mLevel = _level;
	}

	public override bool Equals (object _obj) {
		MapKey other = _obj as MapKey;
		if (other == null) {
			return false;
		}
		return mChapter == other.mChapter && mLevel == other.mLevel;
	}

	public override int GetHashCode () {
		return mChapter * 10000 + mLevel;
	}
}
