/*
 * Holds a level's gravity rule, read once from an XML node. The node gives an index, an initial
 * direction and a change type. Unless the type is NoChange, it also gives a value and a step
 * pattern. The value is normally one integer threshold, but for MakeGBlock it may be a
 * count/ignite pair that fills the two gravity-block fields instead.
 */
using System.Xml;
using UnityEngine;

public class GravityData {
    
    private int                        mIndex;
    private EGravityDirection          mInitialDirection;
    private EGravityChangeType         mChangeType;
    private int                        mChangeValue;

    private int                      mGravityBlockCountOnBoard;
    private int                      mGravityBlockIgniteCount;
    private EGravityStepChange         mChangeStep;

    public GravityData(XmlNode _n)
    {
        mIndex = Utility.XmlParseInt(_n, "index");
        mInitialDirection = (EGravityDirection)Utility.XmlParseInt(_n, "initial");
        mChangeType = (EGravityChangeType)Utility.XmlParseInt(_n, "type");

        if(mChangeType != EGravityChangeType.NoChange)
        {
            string value = Utility.XmlParseString(_n, "value");

            // An integer value becomes mChangeValue, even for MakeGBlock, and the block fields are
            // zeroed. Otherwise, for MakeGBlock, "3/5" gives 3 blocks on board and an ignite count
            // of 5, while mChangeValue stays 0 from the failed TryParse. Any other type with a
            // non-integer value also gets 0.
            if(!int.TryParse(value, out mChangeValue) && mChangeType == EGravityChangeType.MakeGBlock)
            {
                string [] parsedValue = value.Split('/');

                if(!int.TryParse(parsedValue[0], out mGravityBlockCountOnBoard))
                    CGLog.Error("PARSE FAILED");
                if(!int.TryParse(parsedValue[1], out mGravityBlockIgniteCount))
                    CGLog.Error("PARSE FAILED");
            }
            else
            {
                mGravityBlockCountOnBoard = 0;
                mGravityBlockIgniteCount = 0;
            }

            mChangeStep = (EGravityStepChange)Utility.XmlParseInt(_n, "step");
        }
        else
        {
            // NoChange zeroes every numeric field and forces step NoChange without reading the
            // value or step attributes.
            mChangeValue = 0; 
            mGravityBlockCountOnBoard = 0;
            mGravityBlockIgniteCount = 0;
            mChangeStep = EGravityStepChange.NoChange;
        }
        
    }

    public int index { get { return mIndex; } }
    public EGravityDirection initialDirection { get { return mInitialDirection; } }
    public int changeValue { get { return mChangeValue; } }
    public int gravityBlockCountOnBoard { get { return mGravityBlockCountOnBoard; } }
    public int gravityBlockIgniteCount { get { return mGravityBlockIgniteCount; } }
    public EGravityChangeType changeType { get { return mChangeType; } }
    public EGravityStepChange changeStep { get { return mChangeStep; } }
}
