using System.Xml;

/// <summary>
/// 시간폭탄 정보 구조체.
/// </summary>
public class TimeBombData {
    private int mIndex;
    private int mMaxCount;
    private int mFrequency;
    private int mCountdown;

    /// <summary>
    /// 시간폭탄 정보를 가진 구조체.
    /// </summary>
    /// <param name="_n">XML.</param>
    public TimeBombData(XmlNode _n) {
        // Every field is read as an int; the max count is read from the "map_count" attribute, not
        // "max_count".
        mIndex = Utility.XmlParseInt(_n, "index");
        mMaxCount = Utility.XmlParseInt(_n, "map_count");
        mFrequency = Utility.XmlParseInt(_n, "frequency");
        mCountdown = Utility.XmlParseInt(_n, "countdown");
    }

    /// <summary>
    /// 목록 번호.
    /// </summary>
    public int index {

        get {
            return mIndex;
        }

    }

    /// <summary>
    /// 최대 개수.
    /// </summary>
    public int maxCount {
        get {
            return mMaxCount;
        }
    }

    /// <summary>
    /// 발생 빈도.
    /// </summary>
    public int frequency {
        get {
            return mFrequency;
        }
    }

    /// <summary>
    /// 카운트 다운 시간.
    /// </summary>
    public int countdown {
        get {
            return mCountdown;
        }
    }

}
