/*
 * Holds one event map parsed from an XML node: its index, reward index and background number, plus
 * exactly five map ids read from the fields mapdata1 through mapdata5.
 */
using System.Xml;
using System.Collections.Generic;

public class EventStageData{

	private int index;
	private int reward;
	private int backGround;
	private List<int> mapDataList = new List<int>();
	public EventStageData(XmlNode _n)
	{
		this.index = Utility.XmlParseInt (_n,"index");
		this.reward = Utility.XmlParseInt (_n,"reward");
		this.backGround = Utility.XmlParseInt (_n,"background");

		for (int i = 0; i < 5; i++) {
			this.mapDataList.Add (Utility.XmlParseInt (_n, "mapdata" + (i + 1)));
		}
	}

	public int INDEX{
		get{ return this.index; }
	}

	public int REWARD{
		get{ return this.reward; }
	}

	public int BG{
		get{ return this.backGround; }
	}

	public List<int> MAPDATA_LIST{
		get{ return this.mapDataList; }
	}
}
