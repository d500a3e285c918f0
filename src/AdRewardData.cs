/*
 * Builds an ad reward record from one XML node, reading four integer fields once in the
 * constructor and exposing them read-only through properties.
 */
using System.Xml;
using UnityEngine;

public class AdRewardData
{
    int mIndex;
    EAdRewardType mType;
    int mRewardValue;
    int mMaxCount;

    public AdRewardData(XmlNode _n)
    {
        mIndex = Utility.XmlParseInt(_n, "index");
        // Any integer is cast straight to the enum.
        mType = (EAdRewardType)Utility.XmlParseInt(_n, "type");

        mRewardValue = Utility.XmlParseInt(_n, "value");
        mMaxCount = Utility.XmlParseInt(_n, "maxcount");
    }

    public int index { get { return mIndex; } }
    public EAdRewardType type { get { return mType; } }
    public int rewardValue { get { return mRewardValue; } }
    public int maxCount { get { return mMaxCount; } }
}
