/*
 * Read-only record of one balance entry parsed from an XML node: index, stage and value as
 * integers and a country code as a string, each read once in the constructor.
 */
using System.Xml;


public class MapBalanceData
{
    private int mIndex;
    private int mStage;
    private int mValue;
    private string mContryCode;


    public MapBalanceData(XmlNode _n)
    {
        mIndex = Utility.XmlParseInt(_n, "index");
        mStage = Utility.XmlParseInt(_n, "stage");
        mValue = Utility.XmlParseInt(_n, "value");
        mContryCode = Utility.XmlParseString(_n, "countrycode");
    }

    public int index
    {
        get { return mIndex; }
    }

    public int stage
    {
        get { return mStage; }
    }

    public int value
    {
        get { return mValue; }
    }

    public string countryCode
    {
        get { return mContryCode; }
    }
}
