using UnityEngine;
using System.Xml;

/// <summary>
/// The experience needed to finish one player level, read from the exp table.
/// </summary>
public class ExpData {
	int mLevel;
	int mMaxExp;

	public ExpData (XmlNode _n) {
		mLevel = Utility.XmlParseInt(_n, "level");
		mMaxExp = Utility.XmlParseInt(_n, "maxExp");
	}

	// Property
	public int level {
		get { return mLevel; }
	}
	public int maxExp {
		get { return mMaxExp; }
	}
}
