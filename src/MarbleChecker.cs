/*
 * Counts marbles for one stage's marble goal, with data loaded by index: marbles made, collected,
 * and removed this round. isGetAllMarble turns true once the collected total reaches requireCount,
 * e.g. 10 of 10.
 */
using UnityEngine;


public class MarbleChecker {

    private MarbleData data;
    private int mGetMarbleCount;
    private int mRemovedMarbleCount;
    private int mCurrentMarbleCount;

    public MarbleChecker(int _index) {
        data = GameDataManager.Instance.getMarbleData(_index);
        if (data == null) {
            CGLog.Error ("CANNOT FIND MARBLEDATA");
        }
        mGetMarbleCount = 0;
        mRemovedMarbleCount = 0;
        mCurrentMarbleCount = 0;
    }

    public void marbleMake(int _count) {
        mCurrentMarbleCount += _count;
    }

    /// <summary>
    /// The collected total always grows and is returned as the running sum; the on-screen and
    /// removed counts change only while some marbles are on screen, and marbleRemoveEnd clears the
    /// removed count.
    /// </summary>
    public int marbleGet(int _count) {
        if(mCurrentMarbleCount > 0) {
            mCurrentMarbleCount -= _count;
            mRemovedMarbleCount += _count;
        }
        mGetMarbleCount += _count;
        return mGetMarbleCount;
    }

    public bool isGetAllMarble
    {
        get {
            
            if (mGetMarbleCount >= data.requireCount) {
                return true;
            }
            return false;
        }
    }

    public void marbleRemoveEnd() {
        mRemovedMarbleCount = 0;
    }

    public int currentMarbleCount {
        get{
            return mCurrentMarbleCount;
        }
    }

    public int removedMarbleCount {
        get{
            return mRemovedMarbleCount;
        }
    }

    public int getMarbleCount {
        get{
            return mGetMarbleCount;
        }
    }

    public MarbleData marbleData {
        get {
            return data;
        }
    }
}
