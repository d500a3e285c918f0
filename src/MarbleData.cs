/*
 * Holds one marble configuration read from an XML node: counts for requirement, on-map and start,
 * plus two coordinate lists parsed from strings for the start layout and new-marble drops. All
 * values are read once in the constructor and exposed read-only, though the getters return the
 * same list objects.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class MarbleData {
    
    private int mIndex;
    private int mMarbleID;
    private int mRequireCount;
    private int mOnMapCount;
    private int mStartCount;

    private List <StCoordData> mStartMap;
    private List <StCoordData> mNewMarbleDropMap;

    public MarbleData (XmlNode _n) {
        mIndex = Utility.XmlParseInt(_n, "index");
        mMarbleID = Utility.XmlParseInt(_n, "marbleid");
        mRequireCount = Utility.XmlParseInt(_n, "req_count");
        mOnMapCount = Utility.XmlParseInt(_n, "onmap_count");
        mStartCount = Utility.XmlParseInt(_n, "start_count");
        
        string startMapString = Utility.XmlParseString(_n, "start_map");
        mStartMap = Utility.CoordDataListFromString(startMapString);
        // E.g. start_count 5 with three coordinates in start_map gives a start count of 3.
        if(mStartMap.Count > 0) {
            //맵이 있다면 시작 갯수를 맵에 있는 갯수로 설정함. count라는 불필요한 정보를 없앰.
            mStartCount = mStartMap.Count;
        }

        string newDropMap = Utility.XmlParseString(_n, "drop_new");
        mNewMarbleDropMap = Utility.CoordDataListFromString(newDropMap);

    }

    public int index {
        get{
            return mIndex;
        }
    }

    public int marbleID {
        get{
            return mMarbleID;
        }
    }

    public string name {
        get{
            // IDs 0 to 3 have fixed names; any other ID gives "Unknown" plus the number, e.g. 7
            // gives "Unknown7".
            switch (mMarbleID) {
                case 0: return "Frog";
                case 1: return "Hat";
                case 2: return "Pumpkin";
                case 3: return "Paw";
                default : return "Unknown" + mMarbleID;

            }
        }
    }

    public int requireCount {
        get{
            return mRequireCount;
        }
    }

    public int onMapCount {
        get{ 
            return mOnMapCount;
        }
    }
    public int startCount {
        get{
            return mStartCount;
        }
    }

    public List <StCoordData> startMap {
        get {
            return mStartMap;
        }
    }

    public List <StCoordData> newMarbleDropMap {
        get {
            return mNewMarbleDropMap;
        }
    }

}
