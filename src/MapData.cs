/*
 * Holds the settings of one puzzle stage and parses them out of an XML node: grid size, score and
 * move limits, the tile grid and its overlay layers, the goal type with its goal data, items and
 * rewards. The XML constructor keeps the node and calls LoadFromXml, which reads plain values
 * first and then hands each layout string to a private set* parser. Every grid parser sizes its
 * lists as row * col, and the tile-grid parsers check color digits against colorCount, so those
 * three values are read before any grid string. Grid strings are walked cell by cell, a cell at
 * list index i lying at row i % row and col i / row. The getters and properties return the
 * internal lists and dictionaries themselves.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

[System.Serializable]
public class MapData
{

	// variable

	[ SerializeField ]
	private int index;			// index
	[ SerializeField ]
	private int chapter;		// 몇 챕터
	[ SerializeField ]
	private int level;			// 몇 레벨
	[ SerializeField ]
	private EStageType stageType;	// 스테이지 타입
	private int[] scoreLimit;		// 점수 제한
	/// <summary>
	/// Read from the "time" key as a float; the parameterless constructor sets 0.
	/// </summary>
	private float timeLimit;			// 동시간 제한
	private int moveCountLimit;		// 이동횟수 제한
	private int colorCount;			// 몇 개의 색으로 하나?
	private EGameSuccessType successType;
	private int heart;

	private List<ETileType> tileTypeList;		// 타일시트 리스트
	private List<ETileType> finalMapTileTypeList;
	private List<ETileColor> mTileColorList;
	private List<ETileColor> mFinalMapTileColorList;
	/// <summary>
	/// One count per cell, 0 where the countlayer string gives no digit of 1 or more.
	/// </summary>
	private List<int> mTileCountList;			// 타일 횟수 리스트
	private List<ETileType> obsLayerTypeList;	// 타일 out layer 리스트
	private List<StCoordData> swampPosDataList;		// 늪 생성 위치 데이터 리스트
	private List<StCoordData> magicSwampPosDataList;
	/// <summary>
	/// Keyed by the group character from the layout string; each list holds the cells that carry
	/// that character. Left untouched when the string is "-".
	/// </summary>
	private Dictionary<char, List<StCoordData>> dicTileAppearIndex;		// 나중에 나타나는 타일을 위한 특수한 위치 인덱스
	private Dictionary<char, List<StCoordData>> dicTileDisappearIndex;		// 나중에 사라지는 타일을 위한 특수한 위치 인덱스
	/// <summary>
	/// True when the matching layout string was "-", in which case the dictionary is not rebuilt.
	/// </summary>
	private bool isRandomTileAppearIndex;
	private bool isRandomTileDisappearIndex;

	private bool isBlind;			// 블라인드 효과?
	private List<StCoordData> shadowPosDataList;	// 그림자가 있는 위치
	/// <summary>
	/// Running total of the shadow values (1 to 3) added by setShadowList.
	/// </summary>
	private int mShadowCount;
	private int row;		// 가로 갯수
	private int col;		// 세로 갯수
	private bool mIsLocked;
	private List<EItemType> itemBeforeGameIDList; // 게임 전 아이템 사용 가능 리스트
	private List<EItemType> itemInGameIDList;	// 게임 내 부여되는 아이템 리스트
	private List<StCoordData> portalDataList;	// 포탈 데이터 리스트

	private int mGravityDataIndex;		// 중력의 방향
	/// <summary>
	/// Sorted ascending by setMarbleData; emptied whenever the marble or basket part of the goal
	/// data fails to parse.
	/// </summary>
	private List<int> marbleIDList;		// 구슬과 바스켓 아이디가 들어간 리스트
	private List<StCoordData> basketPositionList;	// 포지션 세팅을 해줄 리스트
	private List<StCoordData> mDwarfPositionList;
	/// <summary>
	/// Filled only when the goal type is AchieveMission; keyed by the color index taken from each
	/// goal entry.
	/// </summary>
	private Dictionary<ETileColor, StMissionInfo> mNormalMissionDic;
	private Dictionary<ETileType, StMissionInfo> mCollectionMissionDic;
	private List<StCoordData> mMirrorPositionList;
	private List<StCoordData> mTimebombPositionList;

	/// <summary>
	/// Parsed from the part before '/' in the BreakMirror goal data, falling back to 999 and 0 when
	/// that part cannot be read.
	/// </summary>
	private int mMaxMirrorCount;
	private int mRandomMirrorCount;

	private int mBossID;				// 보스 ID

	private bool mIsPortalStage;			// 포탈 스테이지 여부

	private List<ETileType> appearBombList;		// 등장하는 폭탄 리스트

	// Reward Setting
	private int mExpSuccess;
	private int mExpClearAgain;
	private int mExpFail;
	private int mRewardMoney;
	private int mRewardMoneySuccessAgain;
	private int mTreasureID;

	private int mTimeBombID;

	private int mDropObstacleID;

	private EItemType mRecommandItem;

	/// <summary>
	/// Kept so ReloadMapData and the copy constructor can parse the stage again; only the XML
	/// constructor sets it.
	/// </summary>
	private XmlNode originalXmlNode;

	private int mEventStageNum;

	/// <summary>
	/// Builds a built-in stage without XML. row and col are set to 9 before any layout string is
	/// parsed, because every parser below sizes its lists from row * col.
	/// </summary>
	public MapData()
	{
		index = -1;
		chapter = 0;
		level = 0;
		stageType = EStageType.Normal;
		// Thresholds for one, two and three stars, in that order; starCount and getScoreLimit
		// index this array from 0 to 2.
		scoreLimit = new int[3];
		scoreLimit[0] = 5000;
		scoreLimit[1] = 10000;
		scoreLimit[2] = 200000;
		timeLimit = 0;
		moveCountLimit = 99;
		row = 9;
		col = 9;
		colorCount = 5;

		isBlind = false;
		heart = 0;
		mGravityDataIndex = 0;

		string tempString = "OOOOOGOOOOOOGGGGGOOOOGOGDDOOOODOGOOOOOOGOOGOOOOOOOOOOOO^OO!OOKOO$OO#OOOOvOOO@O,OV";

		setTileDataList(tempString);

		tempString = "OOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOO";
		setObsDataList(tempString);

		// "-" makes setFinalMapTileDataList return at once, so the final-map lists stay null for
		// this stage.
		setFinalMapTileDataList("-");

		tempString = "DDDDDDDDDDDDDDDDDDBDDDDDDDCBBDD0DDCCBBB000CCCBB0A0AACCB0AAAAAAC0AAAAAAAAAAAAAAAAA";
		// These strings are not "-", so both random flags end up false and both index dictionaries
		// are built.
		setTileDisappearIndex(tempString);

		tempString = "ACCCCCCCCAACCCCCCCAAACCCCCBAAAA0CCBBAAA000BBBAA00000BBA0000000B000000000000000000";
		setTileAppearIndex(tempString);

		tempString = "111111111111111111111111111111111111111111111111111111111111111111111111111111111";
		setTileCountList(tempString);

		tempString = "XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX";
		setSwampDataList(tempString);

		tempString = "-";
		setPortalDataList(tempString);

		setAppearBombList(tempString);

		tempString = "XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX";
		setShadowList(tempString);

		tempString = "0,7,2";
		// Dwarf positions are set here even though the goal type below is CollectSomething; the
		// goal data that matches the goal type is the collection data parsed next.
		setDwarfDataList(tempString);


		successType = EGameSuccessType.CollectSomething;

		tempString = "25,1,0";

		setCollectionDataList(tempString);


		mBossID = -1;

		setItemBeforeGameIDList("-");

		setItemInGameList("-");

		mExpSuccess = 1;
		mExpClearAgain = 0;
		mExpFail = 0;

		mRewardMoney = 0;

		mTreasureID = 0;

		mTimeBombID = 1;

		mDropObstacleID = 0;

		mRecommandItem = EItemType.BGame_AddMoveCount;
	}

	/// <summary>
	/// _count is not used; the stage is defined only by the node.
	/// </summary>
	public MapData(XmlNode _n, int _count)
	{
		originalXmlNode = _n;
		// The node is stored first so the same node can be parsed again later by ReloadMapData.
		LoadFromXml(_n);
	}

	/// <summary>
	/// A separate copy of a loaded stage, parsed again from its node (an event stage's own copy).
	/// </summary>
	public MapData(MapData _origin) : this(_origin.originalXmlNode, _origin.index)
	{
	}

	/// <summary>
	/// Parses the stored node again into this same object. Values and lists the new parse does not
	/// assign, such as the goal collections of other goal types or EVENT_STAGE_NUM, keep their
	/// current contents.
	/// </summary>
	public void ReloadMapData()
	{
		LoadFromXml(originalXmlNode);
	}
	
	/// <summary>
	/// Order matters here: row, col and colorCount must be read before the grid strings, and
	/// blockdata must be parsed before the mirror goal data, because setMirrorDataList checks
	/// positions against tileTypeList.
	/// </summary>
	private void LoadFromXml(XmlNode _n)
	{
		index = Utility.XmlParseInt(_n, "index");
		chapter = Utility.XmlParseInt(_n, "chapter");
		level = Utility.XmlParseInt(_n, "level");
		
	
		int scrStageType = Utility.XmlParseInt(_n, "stageType");

		stageType = (EStageType)scrStageType;

		scoreLimit = new int[3];
		scoreLimit[0] = Utility.XmlParseInt(_n, "score");
		scoreLimit[1] = Utility.XmlParseInt(_n, "score2star");
		scoreLimit[2] = Utility.XmlParseInt(_n, "score3star");
		
		
		timeLimit = Utility.XmlParseFloat(_n, "time");
		moveCountLimit = Utility.XmlParseInt (_n, "movecount");
		row = Utility.XmlParseInt(_n, "row");
		col = Utility.XmlParseInt(_n, "col");

		int maxColorCount = 8;

		colorCount = Utility.XmlParseInt (_n, "color_count");

		// Keeps colorCount within 0 to 8: a stored value of 12 or -1 becomes 8, while 0 to 8 pass
		// through unchanged.
		if(colorCount < 0 || colorCount > maxColorCount)
		{
			colorCount = maxColorCount;
		}

		isBlind = Utility.XmlParseBool(_n, "isblind");
		heart = Utility.XmlParseInt (_n, "stamina");

		mGravityDataIndex = Utility.XmlParseInt(_n, "gravity");

		string blockDataString = Utility.XmlParseString(_n, "blockdata");

		setTileDataList(blockDataString);

		string tileCountString = Utility.XmlParseString(_n, "countlayer");

		setTileCountList(tileCountString);

		string obstacleLayerString = Utility.XmlParseString(_n, "obslayer");

		setObsDataList(obstacleLayerString);

		string swampDataString = Utility.XmlParseString(_n, "swampdata");

		setSwampDataList(swampDataString);

		// Cleared before parsing so that a reload of a stage whose portal string is "-" does not
		// keep the flag from an earlier load.
		mIsPortalStage = false;

		string portalDataString;

		portalDataString = Utility.XmlParseString(_n, "portal");

		setPortalDataList(portalDataString);

		string target_type_data = Utility.XmlParseString(_n, "goal_type");

		int type_num = -1;
		mBossID = -1;
		// goal_type is either a plain number ("5" gives type 5, boss -1) or "type,boss" ("5,12"
		// gives type 5, boss 12). A failed TryParse leaves type_num at 0, so if the split parse
		// also fails at its first part the type becomes 0, and a failure at the second part keeps
		// the first part as the type.
		if(!int.TryParse(target_type_data, out type_num))
		{
			try
			{
				string[] l_array = target_type_data.Split (',');
				type_num = int.Parse (l_array[0]);
				mBossID = int.Parse (l_array[1]);
			}
			catch(System.Exception _e)
			{
				CGLog.Error ("Map Data boss parsing error: "+_e);
			}
		}
		// The cast takes any integer; a value with no case in the switch below parses no goal data
		// at all.
		successType = (EGameSuccessType)type_num;

		string target_data = Utility.XmlParseString(_n, "goal_data");

		// Only the parser for the chosen goal type runs, so on a first load the goal collections
		// of all other goal types stay null.
		switch(successType)
		{
		case EGameSuccessType.RemoveShadow:
			setShadowList(target_data);
			break;
		case EGameSuccessType.GatherMarble:
			setMarbleData(target_data);
			break;
		case EGameSuccessType.ShootDwarf:
			setDwarfDataList(target_data);
			break;
		case EGameSuccessType.AchieveMission:
			setMissionDataList(target_data);
			break;
		case EGameSuccessType.BreakMirror:
			setMirrorDataList(target_data);
			break;
		case EGameSuccessType.CollectSomething:
		case EGameSuccessType.MakeExplosiveBomb:
			setCollectionDataList(target_data);
			break;
		default:
			break;
		}

		// Always emptied on load, so isBombAppear reports every bomb type as allowed for XML
		// stages.
		setAppearBombList("-");

		string beforeGameItemIDString = Utility.XmlParseString(_n, "item_b_game");

		setItemBeforeGameIDList(beforeGameItemIDString);

		string inGameItemIDString = Utility.XmlParseString(_n, "item_in_game");

		setItemInGameList (inGameItemIDString);

		mExpSuccess = Utility.XmlParseInt(_n, "exp_suc");
		mExpClearAgain = Utility.XmlParseInt(_n, "exp_suc_again");
		mExpFail = Utility.XmlParseInt(_n, "exp_fail");
		
		mRewardMoney = Utility.XmlParseInt(_n, "reward_money");
		mRewardMoneySuccessAgain = Utility.XmlParseInt(_n, "reward_money_suc");

		mTreasureID = Utility.XmlParseInt(_n, "treasure_id");

		mTimeBombID = Utility.XmlParseInt(_n, "timebomb");

		string timebombDataString = Utility.XmlParseString(_n, "timebomb_data");
		
		setTimebombDataList(timebombDataString);

		string finalMapDataString = Utility.XmlParseString(_n, "amoeba_blockdata");
		setFinalMapTileDataList(finalMapDataString);

		// The "amoeba_disappear_data" key feeds the disappear index and "amoeba_appear_data" feeds
		// the appear index; only the local variable names are crossed.
		string appearIndexString = Utility.XmlParseString(_n, "amoeba_disappear_data");
		setTileDisappearIndex(appearIndexString);

		string disappearIndexString = Utility.XmlParseString(_n, "amoeba_appear_data");
		setTileAppearIndex(disappearIndexString);

		
		mDropObstacleID = Utility.XmlParseInt(_n, "drop_obstacle_id");

		// Stages without the key fall back to the add-move-count item, the same default the
		// parameterless constructor uses.
		if(Utility.XmlHasKey(_n, "item_recommand"))
		{
			int recommadItemID = Utility.XmlParseInt(_n, "item_recommand");
			mRecommandItem = Utility.FindItemType(recommadItemID, EItemKindType.BeforeGame);
		}
		else
		{
			mRecommandItem = EItemType.BGame_AddMoveCount;
		}
	}

	public bool isUnlocked
	{
		get
		{
			// The test flag opens every stage; otherwise a stage opens once its index is at or
			// below the highest stage the player has reached.
			if(UserDataManager.Instance.isTestVersion == true)
				return true;

			if(index <= GameDataManager.Instance.MaxReachedStageNumber)
			{
				return true;
			}

			return ProcessSaveManager.sharedManager.isLockedTicketRemained(index) && false;
		}
	}

	/// <summary>
	/// Expects "ids/positions": comma-separated marble ids before '/', basket coordinates after it.
	/// Any id that is not an integer or is negative empties the id list and returns before the
	/// basket list is parsed.
	/// </summary>
	private void setMarbleData(string _data)
	{
		string[] dataArray = _data.Split('/');
		string marbleString = dataArray[0];
		string basketString = dataArray[1];

		marbleIDList = new List<int>();
		basketPositionList = new List<StCoordData>();

		string[] marbleStringArray = marbleString.Split(',');

		foreach (var element in marbleStringArray) 
		{
			int check = -1;
			if(!int.TryParse(element, out check) || check < 0)
			{
				marbleIDList.Clear();
				return;
			}
			marbleIDList.Add(check);
		}

		marbleIDList.Sort ();

		setBasketPositionList (basketString);
    }

	/// <summary>
	/// An empty basket list also empties the marble ids, so marble goals end up with both lists
	/// filled or no marbles at all.
	/// </summary>
	private void setBasketPositionList(string _input)
	{
		basketPositionList = Utility.CoordDataListFromString(_input);

		if(basketPositionList.Count <= 0)
		{
			marbleIDList.Clear ();
		}
	}

	/// <summary>
	/// Starts every cell as Normal with color Invalid, so "-" or a short string leaves the
	/// remaining cells at those defaults.
	/// </summary>
	private void setTileDataList(string _s)
	{
		tileTypeList = new List<ETileType>();
		mTileColorList = new List<ETileColor>();

		for (int i=0; i < row * col; i++)
		{
			tileTypeList.Add(ETileType.Normal);
			ETileColor tileColor = ETileColor.Invalid;
			mTileColorList.Add(tileColor);
		}

		if(_s.Equals("-"))
		{
			return;
		}

		char[] charArray = Utility.CharListFromString(_s, row, col);
		int currentDataIndex = 0;
		foreach (var element in charArray) 
		{
			ETileType tempTileType = typeWithChar(element);
			// A digit is a Normal tile that also fixes its color, but only below colorCount: with
			// colorCount 5, '3' gives color 3 while '7' leaves the color Invalid.
			if(element >= '0' && element <= '9')
			{
				int colorIndex = element - '0';
				if(colorIndex >= 0 && colorIndex < colorCount)
				{
					ETileColor tileColor = (ETileColor)colorIndex;
					mTileColorList[currentDataIndex] = tileColor;
				}
			}

			// Characters past row * col cells are ignored for the type list.
			if(currentDataIndex < row * col)
			{
				tileTypeList[currentDataIndex] = tempTileType;
				currentDataIndex ++;
			}
		}
	}

	/// <summary>
	/// Unlike setTileDataList, "-" returns before the lists are created, leaving them null on a
	/// first load or as they were on a reload.
	/// </summary>
	private void setFinalMapTileDataList(string _s)
	{
		if(_s.Equals("-"))
		{
			return;
		}

		finalMapTileTypeList = new List<ETileType>();
		mFinalMapTileColorList = new List<ETileColor>();
		
		for (int i=0; i < row * col; i++)
		{
			finalMapTileTypeList.Add(ETileType.Normal);
			ETileColor tileColor = ETileColor.Invalid;
			mFinalMapTileColorList.Add(tileColor);
		}

		char[] charArray = Utility.CharListFromString(_s, row, col);
		int currentDataIndex = 0;
		foreach (var element in charArray) 
		{
			ETileType tempTileType = typeWithChar(element);
			if(element >= '0' && element <= '9')
			{
				int colorIndex = element - '0';
				if(colorIndex >= 0 && colorIndex < colorCount)
				{
					ETileColor tileColor = (ETileColor)colorIndex;
					mFinalMapTileColorList[currentDataIndex] = tileColor;
				}
			}
			
			if(currentDataIndex < row * col)
			{
				finalMapTileTypeList[currentDataIndex ++] = tempTileType;
			}
		}
	}

	/// <summary>
	/// Each character other than '0' names a group; its cell goes into that group's list. With row
	/// 9, the character at index 11 is stored as row 2, col 1.
	/// </summary>
	private void setTileDisappearIndex(string _s)
	{
		if(_s.Equals("-"))
		{
			isRandomTileDisappearIndex = true;
			return;
		}
		
		isRandomTileDisappearIndex = false;

		dicTileDisappearIndex = new Dictionary<char, List<StCoordData>>();

		char[] charArray = Utility.CharListFromString(_s, row, col);
		int currentDataIndex = 0;
		foreach (var element in charArray) 
		{
			// '0' marks a cell outside every group; the index still advances so later cells keep
			// their positions.
			if(element == '0')
			{
				currentDataIndex ++;
				continue;
			}
			// Characters past the grid are skipped without being counted.
			if(currentDataIndex >= row * col)
			{
				continue;
			}

			List<StCoordData> tempList = null;

			if(dicTileDisappearIndex.ContainsKey(element) == false)
			{
				tempList = new List<StCoordData>();
				dicTileDisappearIndex.Add(element, tempList);
			}
			else
			{
				tempList = dicTileDisappearIndex[element];
			}

			StCoordData tempData = new StCoordData();
			tempData.row = currentDataIndex % row;
			tempData.col = currentDataIndex / row;
			tempList.Add(tempData);
			
			currentDataIndex ++;
		}
	}

	/// <summary>
	/// Same layout rules as setTileDisappearIndex, filling the appear dictionary and its random
	/// flag instead.
	/// </summary>
	private void setTileAppearIndex(string _s)
	{
		if(_s.Equals("-"))
		{
			isRandomTileAppearIndex = true;
			return;
		}
		
		isRandomTileAppearIndex = false;

		dicTileAppearIndex = new Dictionary<char, List<StCoordData>>();

		char[] charArray = Utility.CharListFromString(_s, row, col);
		int currentDataIndex = 0;
		foreach (var element in charArray) 
		{
			if(element == '0')
			{
				currentDataIndex ++;
				continue;
			}

			if(currentDataIndex >= row * col)
			{
				continue;
			}

			List<StCoordData> tempList = null;

			if(dicTileAppearIndex.ContainsKey(element) == false)
			{
				tempList = new List<StCoordData>();
				dicTileAppearIndex.Add(element, tempList);
			}
			else
			{
				tempList = dicTileAppearIndex[element];
			}

			StCoordData tempData = new StCoordData();
			tempData.row = currentDataIndex % row;
			tempData.col = currentDataIndex / row;
			tempList.Add(tempData);

			currentDataIndex ++;
		}
	}
	
	/// <summary>
	/// Maps one layout character to a tile type. 'O' and every digit give Normal, and any character
	/// with no branch also falls back to Normal.
	/// </summary>
	private ETileType typeWithChar(char _c)
	{
		ETileType returnType = ETileType.Normal;
		
		if(_c == 'O' || (_c >= '0' && _c <= '9'))
		{
			returnType = ETileType.Normal;
		}
		else if (_c == 'o')
		{
			returnType = ETileType.Normal_SameColor;
		}
		else if (_c == 'X')
		{
			returnType = ETileType.Closed;
		}
		else if (_c == 'x')
		{
			returnType = ETileType.Empty;
		}
		else if (_c == '-')
		{
			returnType = ETileType.EmptyOnStart;
		}
		else if (_c == 'V')
		{
			returnType = ETileType.Virus;
		}
		else if (_c == 'M')
		{
			returnType = ETileType.Metal;
		}
		else if (_c == 'L')
		{
			returnType = ETileType.Torch;
		}
		else if (_c == 'S')
		{
			returnType = ETileType.Stone;
		}
		else if (_c == 'K')
		{
			returnType = ETileType.Rock;
		}
		else if (_c == 'E')
		{
			returnType = ETileType.Wire;
		}
		else if (_c == 'A')
		{
			returnType = ETileType.Bubble;
		}
		else if (_c == 'F')
		{
			returnType = ETileType.Crystal;
		}
		else if (_c == 'v')
		{
			returnType = ETileType.WeakVirus;
		}
		else if (_c == 'U')
		{
			returnType = ETileType.CrystalVirus;
		}
		else if (_c == 'u')
		{
			returnType = ETileType.CrystalWeakVirus;
		}
		else if (_c == 'P' || _c == 'p')
		{
			returnType = ETileType.Treasure;
		}
		else if (_c == 'H')
		{
			returnType = ETileType.Cauldron;
		}
		else if (_c == 'G')
		{
			returnType = ETileType.Egg;
		}
		else if (_c == 'D')
		{
			returnType = ETileType.EggLizard;
		}
		else if (_c == 'C')
		{
			returnType = ETileType.Chicken;
		}
		else if (_c == 'z')
		{
			returnType = ETileType.GearL;
		}
		else if (_c == 'Z')
		{
			returnType = ETileType.GearR;
		}
		else if (_c == ',')
		{
			returnType = ETileType.Bomb_M4;
		}
		else if (_c == '.')
		{
			returnType = ETileType.Bomb_M5;
		}
		else if (_c == '/')
		{
			returnType = ETileType.Bomb_M6;
		}
		else if (_c == '=')
		{
			returnType = ETileType.Gem;
		}
		else if (_c == '!')
		{
			returnType = ETileType.Explosive_Hor;
		}
		else if (_c == '@')
		{
			returnType = ETileType.Explosive_Ver;
		}
		else if (_c == '#')
		{
			returnType = ETileType.Explosive_3COMBO;
		}
		else if (_c == '$')
		{
			returnType = ETileType.Explosive_CrossDiagonal;
		}
		else if (_c == '%')
		{
			returnType = ETileType.Explosive_Chess;
		}
		else if (_c == '^')
		{
			returnType = ETileType.Explosive_5COMBO;
		}
		else if (_c == '*')
		{
			returnType = ETileType.Explosive_7COMBO;
		}
		else if (_c == 'r')
		{
			returnType = ETileType.Bomb_Explosive_3COMBO;
		}
		else if (_c == 'R')
		{
			returnType = ETileType.Bomb_Explosive_CrossDiagonal;
		}
		else if (_c == 't')
		{
			returnType = ETileType.Bomb_Explosive_Chess;
		}
		else if (_c == 'T')
		{
			returnType = ETileType.Bomb_Explosive_5COMBO;
		}
		else if (_c == 'y')
		{
			returnType = ETileType.Bomb_Explosive_7COMBO;
		}
		else if (_c == 'Y')
		{
			returnType = ETileType.Bomb_Explosive_Clear;
		}
		
		return returnType;
	}

	/// <summary>
	/// Each character is parsed as a single digit; only values of 1 or more are stored, so '3'
	/// gives 3 while a letter or '0' leaves 0.
	/// </summary>
	private void setTileCountList(string _data)
	{
		mTileCountList = new List<int>();

		int defaultCount = 0;

		for (int i=0; i < row * col; i++)
		{
			mTileCountList.Add(defaultCount);
		}

		if(_data.Equals("-"))
		{
			return;
		}
		
		char[] charArray = Utility.CharListFromString(_data, row, col);
		int currentDataIndex = 0;
		foreach (var element in charArray) 
		{
			int tempTileCount = defaultCount;
			if(int.TryParse(element.ToString(), out tempTileCount) && tempTileCount >= 1)
			{
				mTileCountList[currentDataIndex] = tempTileCount;
			}
			
			currentDataIndex ++;
		}
		
	}

	/// <summary>
	/// Builds the obstacle overlay from the same character set as the tile grid, filtered by
	/// obsLayerTypeWithChar.
	/// </summary>
	private void setObsDataList(string _data)
	{
		obsLayerTypeList = new List<ETileType>();
		
		for (int i=0; i < row * col; i++)
		{
			obsLayerTypeList.Add(ETileType.Normal);
		}

		if(_data.Equals("-"))
		{
			return;
		}

		char[] charArray = Utility.CharListFromString(_data, row, col);
		int currentDataIndex = 0;
		foreach (var element in charArray) 
		{
			obsLayerTypeList[currentDataIndex ++] = obsLayerTypeWithChar(element);
		}

	}
	
	/// <summary>
	/// Empty-looking characters map straight to Normal; otherwise the tile-grid mapping is used,
	/// and any result whose enum value lies from 3 to 14 is also turned into Normal so only the
	/// remaining types appear on this layer.
	/// </summary>
	private ETileType obsLayerTypeWithChar(char _c)
	{
		ETileType returnType = ETileType.Normal;

		if( _c == '-' || _c == 'O' || _c == 'X' || _c == 'x' )
		{
			return ETileType.Normal;
		}

		returnType = typeWithChar (_c);

		if((int)returnType > 2 && (int)returnType < 15)
		{
			returnType = ETileType.Normal;
		}
		return returnType;
	}
	
	/// <summary>
	/// "-" makes a random layout instead: each of the row * col cells gets "1" or "X" with equal
	/// chance, since Random.Range with int bounds excludes the upper one.
	/// </summary>
	private void setShadowList(string _data)
	{
		string newData = _data;
		if(_data.Equals("-"))
		{
			newData = string.Empty;
			for (int i=0; i < row * col; i++)
			{
				int ran = Random.Range (0,2);
				
				if(ran == 0)
				{
					newData += "1";
				}
				else
				{
					newData += "X";
				}
			}
		}
		
		char[] charArray = Utility.CharListFromString(newData, row, col);
		int currentRow = 0;
		int currentCol = 0;
		shadowPosDataList = new List<StCoordData>();
		foreach (var element in charArray) 
		{
			
			// Only digits 1 to 3 make a shadow, with the digit stored as the shadow's id; other
			// characters give values outside that range and are skipped.
			int shadowCount = element - '0';
			
			if(shadowCount >= 1 && shadowCount <= 3)
			{
				StCoordData shadowData = new StCoordData();
				shadowData.id = shadowCount;
				shadowData.row = currentRow;
				shadowData.col = currentCol;
				shadowPosDataList.Add (shadowData);
				mShadowCount += shadowCount;
			}
			
			// Walks the grid a line of this.row cells at a time: with row 9 the tenth character
			// lands at row 0, col 1.
			currentRow ++;
			
			if(currentRow >= this.row)
			{
				currentRow -= this.row;
				currentCol ++;
			}
		}
	}
	
	/// <summary>
	/// 'o' or 'O' marks a swamp cell and 'M' or 'm' a magic swamp cell; both lists start empty, so
	/// "-" yields no swamps.
	/// </summary>
	private void setSwampDataList(string _data)
	{
		swampPosDataList = new List<StCoordData>();
		magicSwampPosDataList = new List<StCoordData>();

		if(_data.Equals("-"))
		{
			return;
		}

		char[] charArray = Utility.CharListFromString(_data, row, col);
		int currentRow = 0;
		int currentCol = 0;
		foreach (var element in charArray) 
		{
			if(element == 'o' || element == 'O')
			{
				StCoordData swampData = new StCoordData();
				swampData.id = 0;
				swampData.row = currentRow;
				swampData.col = currentCol;
				swampPosDataList.Add (swampData);
			}
			else if(element == 'M' || element == 'm')
			{
				StCoordData swampData = new StCoordData();
				swampData.id = 0;
				swampData.row = currentRow;
				swampData.col = currentCol;
				magicSwampPosDataList.Add (swampData);
			}
			
			currentRow ++;
			
			if(currentRow >= this.row)
			{
				currentRow -= this.row;
				currentCol ++;
			}
		}
	}
	
	/// <summary>
	/// Expects pairs split by '/', the two ends of a pair split by '-', each end as "row,col".
	/// "0,0-1,4/5,0-4,4" gives (0,0) id -1, (1,4) id 1, (5,0) id -2, (4,4) id 2, so the two ends of
	/// pair n share n with opposite signs.
	/// </summary>
	private void setPortalDataList(string _data)
	{
		portalDataList = new List<StCoordData>();
		
		if(string.Equals(_data, "-"))
		{
			return;
		}
		
		// Any string other than "-" marks the stage as a portal stage, even if no end parses.
		mIsPortalStage = true;
		
		int randomOne = 1;
		bool isCheckRandom = false;
		
		string[] portalSetArray = _data.Split(new char[]{'/'});
		foreach (var setElement in portalSetArray) 
		{
			string[] portalArray = setElement.Split ('-');
			foreach (var pairElement in portalArray) 
			{
				StCoordData tempData = new StCoordData();
				
				string[] elementArray = pairElement.Split(new char[]{','});
				if(int.TryParse(elementArray[0], out tempData.row) &&
				   int.TryParse(elementArray[1], out tempData.col))
				{
					if(!isCheckRandom)
					{
						tempData.id = randomOne * -1;
					}
					else
					{
						tempData.id = randomOne;
					}
					portalDataList.Add(tempData);
				}
				
				// The sign flips after every end, parsed or not, and is not reset between pairs.
				isCheckRandom = !isCheckRandom;
			}

			randomOne ++;
		}
	}

	/// <summary>
	/// Drops coordinates whose cell index (col * row + row) falls outside the grid or whose tile
	/// type in tileTypeList is negative, so tileTypeList must already be built.
	/// </summary>
	private void verifyCoordDataList(List<StCoordData> _coordList)
	{
		List<StCoordData> removeList = new List<StCoordData>();
		foreach (var element in _coordList) 
		{
			int index = element.col * row + element.row;
			
			if(index >= col * row)
			{
				removeList.Add (element);
			}
			else
			{
				ETileType tileType = tileTypeList[index];
				if(tileType < 0)
				{
					removeList.Add (element);
				}
			}
		}

		// Removal happens after the first loop because a list cannot be changed while a foreach
		// walks it.
		foreach (var element in removeList) 
		{
			_coordList.Remove (element);
		}
		
		removeList.Clear ();
	}

	/// <summary>
	/// "-" returns without touching the list, leaving it null on a first XML load.
	/// </summary>
	private void setDwarfDataList(string _data)
	{
		if(string.Equals(_data, "-"))
		{
			return;
		}
		
		mDwarfPositionList = Utility.CoordDataListFromString(_data);

	}

	/// <summary>
	/// Each entry's row is a color index (entries outside 0 to 7 are skipped), col is the count and
	/// id the hidden flag. Entries (2,5,0) and (2,3,1) merge into color 2 with count 8 and hidden
	/// 0, the first entry's flag.
	/// </summary>
	private void setMissionDataList(string _data)
	{
		mNormalMissionDic = new Dictionary<ETileColor, StMissionInfo>();

		List<StCoordData> targetList = Utility.CoordDataListFromString(_data);

		foreach (var element in targetList)
		{
			if(element.row >= 8 || element.row < 0)
			{
				continue;
			}

			ETileColor tileColor = (ETileColor)element.row;
			int addCount = element.col;
			int isHidden = element.id;

			if(mNormalMissionDic.ContainsKey(tileColor) == true)
			{
				int prevCount = mNormalMissionDic[tileColor].count;
				// Assigning through the indexer changes the stored object itself, which compiles
				// only because StMissionInfo is a reference type.
				mNormalMissionDic[tileColor].count = prevCount + addCount;
			}
			else
			{
				StMissionInfo missionInfo = new StMissionInfo();
				missionInfo.count = addCount;
				missionInfo.hidden = isHidden;
				missionInfo.temp = 0;
				mNormalMissionDic.Add(tileColor, missionInfo);
			}
		}

	}

	/// <summary>
	/// Expects "max,random/positions". Each half is parsed in its own try, so a bad count still
	/// lets the positions load and a bad position part keeps the counts.
	/// </summary>
	private void setMirrorDataList(string _data)
	{
		if(string.Equals(_data, "-"))
		{
			return;
		}

		string[] dataArray = _data.Split(new char[]{'/'});

		try
		{
			string[] maxCountItem = dataArray[0].Split(new char[]{','});
			mMaxMirrorCount = int.Parse(maxCountItem[0]);
			mRandomMirrorCount = int.Parse(maxCountItem[1]);
		}
		catch(System.Exception _e)
		{
			CGLog.Warning ("Input string properly / "+_e+" / "+_data);
			mMaxMirrorCount = 999;
			mRandomMirrorCount = 0;
		}

		try
		{
			mMirrorPositionList = Utility.CoordDataListFromString(dataArray[1]);

			verifyCoordDataList(mMirrorPositionList);
		}
		catch(System.Exception _e)
		{
			Debug.LogError("Input string properly / "+_e+" / "+_data);
		}
	}

	/// <summary>
	/// Each entry's row is a collection id turned into a tile type; ids that map to Invalid are
	/// skipped. col is the count, summed over duplicates, and id goes into temp from the first
	/// entry of a type.
	/// </summary>
	private void setCollectionDataList(string _data)
	{
		mCollectionMissionDic = new Dictionary<ETileType, StMissionInfo>();

		List<StCoordData> targetList = Utility.CoordDataListFromString(_data);
		
		foreach (var element in targetList)
		{
			int tileId = element.row;
			ETileType tileType = Utility.FindTileTypeFromCollectionId(tileId);
			
			if(tileType == ETileType.Invalid)
			{
				continue;
			}
			
			int addCount = element.col;
			int temp = element.id;
			
			if(mCollectionMissionDic.ContainsKey(tileType) == true)
			{
				int prevCount = mCollectionMissionDic[tileType].count;
				
				mCollectionMissionDic[tileType].count = prevCount + addCount;
			}
			else
			{
				StMissionInfo missionInfo = new StMissionInfo();
				missionInfo.count = addCount;
				missionInfo.hidden = 0;
				
				missionInfo.temp = temp;
				
				mCollectionMissionDic.Add(tileType, missionInfo);
			}
		}
	}
	
	private void setFakePortal()
	{
		StCoordData tempData = new StCoordData();
		tempData.row = 0;
		tempData.col = 0;
		tempData.id = -1;
		
		StCoordData tempData1 = new StCoordData();
		tempData1.row = 1;
		tempData1.col = 4;
		tempData1.id = 1;
		
		StCoordData tempData2 = new StCoordData();
		tempData2.row = 5;
		tempData2.col = 0;
		tempData2.id = -2;
		
		StCoordData tempData3 = new StCoordData();
		tempData3.row = 4;
		tempData3.col = 4;
		tempData3.id = 2;
		
		portalDataList.Add(tempData);
		portalDataList.Add(tempData2);
		portalDataList.Add(tempData1);
		portalDataList.Add(tempData3);
		
		mIsPortalStage = true;
	}
	
	/// <summary>
	/// Comma-separated bomb numbers; entries that are not non-negative integers are skipped.
	/// </summary>
	private void setAppearBombList(string _data)
	{
		appearBombList = new List<ETileType>();

		if(_data == null || _data.Equals("-"))
		{
			return;
		}

		string[] tempString = _data.Split(new char[]{','});
		foreach (var element in tempString) 
		{
			int tempType = -1;
			if(int.TryParse(element, out tempType) && tempType >= 0)
			{
				appearBombList.Add (appearBombType(tempType));
			}
		}
	}
	
	/// <summary>
	/// 0, 1 and 2 map to the three bomb sizes; any other number gives Normal.
	/// </summary>
	private ETileType appearBombType(int _bombNumber)
	{
		ETileType returnType = ETileType.Normal;
		
		switch(_bombNumber)
		{
		case 0:
			returnType = ETileType.Bomb_M4;
			break;
		case 1:
			returnType = ETileType.Bomb_M5;
			break;
		case 2:
			returnType = ETileType.Bomb_M6;
			break;
		}
		
		return returnType;
	}
	
	/// <summary>
	/// Ids are converted as before-game items and kept only when the resulting enum value is below
	/// 7.
	/// </summary>
	private void setItemBeforeGameIDList(string _data)
	{
		itemBeforeGameIDList = new List<EItemType>();
		
		if(_data == null || _data.Equals("-"))
		{
			return;
		}
		
		string[] tempString = _data.Split(new char[]{','});
		
		foreach (var element in tempString) {
			
			int id = -1;
			if(int.TryParse(element, out id))
			{
				EItemType itemType = Utility.FindItemType(id, EItemKindType.BeforeGame);
				
				if((int)itemType < 7)
				{
					itemBeforeGameIDList.Add (itemType);
				}
			}
		}
	}
	
	/// <summary>
	/// Ids are converted as in-game items and kept only when the resulting enum value is below 107.
	/// </summary>
	private void setItemInGameList(string _data)
	{
		itemInGameIDList = new List<EItemType>();
		
		if(_data == null || _data.Equals("-"))
		{
			return;
		}
		
		string[] tempString = _data.Split(new char[]{','});
		
		foreach (var element in tempString) {
			
			int id = -1;
			if(int.TryParse(element, out id))
			{
				EItemType itemType = Utility.FindItemType(id, EItemKindType.InGame);
				
				if((int)itemType < 107)
				{
					itemInGameIDList.Add (itemType);
				}
			}
		}
	}

	/// <summary>
	/// "-" leaves the list unchanged, null on a first load.
	/// </summary>
	private void setTimebombDataList(string _data)
	{
		if(string.Equals(_data, "-"))
		{
			return;
		}
		
		mTimebombPositionList = Utility.CoordDataListFromString(_data);
	}

	public EGameSuccessType firstSuccessType
	{
		get
		{
			return successType;
		}
	}

	/// <summary>
	/// Counts thresholds reached in order. With 5000, 10000 and 200000, a score of 7000 passes the
	/// first and stops at the second, giving 1; 250000 passes all three and gives 3; zero or less
	/// gives 0.
	/// </summary>
	public int starCount(int _score)
	{
		if(_score <= 0)
		{
			return 0;
		}

		for (int i = 0; i < 3; i++) 
		{
			int limit = scoreLimit[i];

			if(_score < limit)
			{
				return i;
			}
		}

		return 3;
	}

	/// <summary>
	/// A null or empty list means no restriction, so every bomb type is reported as appearing.
	/// </summary>
	public bool isBombAppear(ETileType _bombType)
	{
		if(appearBombList == null || appearBombList.Count <= 0)
		{
			return true;
		}

		return appearBombList.Contains(_bombType);
	}
	
	public int GetIndex()
	{
		return index;
	}

	public int GetChapterNumber()
	{
		return chapter;
	}

	public int GetLevel()
	{
		return level;
	}

	public EStageType getStageType()
	{
		return stageType;
	}

	public void setStageType(EStageType stageType)
	{
		this.stageType = stageType;
	}
	
	public int getScoreLimit()
	{
		return getScoreLimit(1);
	}

	/// <summary>
	/// Clamps the star count to 1 to 3 before indexing, so 0 returns the one-star threshold and 5
	/// the three-star one.
	/// </summary>
	public int getScoreLimit(int _starCount)
	{
		int starCount = _starCount;
		if(starCount < 1)
		{
			starCount = 1;
		}
		if(starCount > 3)
		{
			starCount = 3;
		}

		return scoreLimit[starCount - 1];
	}

	public float getTimeLimit()
	{
		return timeLimit;
	}

	public int getMoveCountLimit()
	{
		return moveCountLimit;
	}
	
	public int getColorCount()
	{
		return colorCount;
	}

	public void setColorCount(int count)
	{
		colorCount = count;
	}

	/// <summary>
	/// Returns the internal list itself; changes made by the caller change this stage.
	/// </summary>
	public List<ETileType> getTileDataList()
	{
		return tileTypeList;
	}

	public List<ETileColor> tileColorList
	{
		get{	return mTileColorList;	}
	}

	public List<ETileType> getFinalMapTileDataList()
	{
		return finalMapTileTypeList;
	}

	public List<ETileColor> finalMapTileColorList
	{
		get{	return mFinalMapTileColorList;	}
	}

	public List<int> tileCountList
	{
		get{	return mTileCountList;	}
	}

	public List<ETileType> obstacleLayerDataList
	{
		get{	return obsLayerTypeList;	}
	}

	public List<StCoordData> getSwampPosDataList()
	{
		return swampPosDataList;
	}

	public List<StCoordData> getMagicSwampPosDataList()
	{
		return magicSwampPosDataList;
	}
	
	public bool getIsBlind()
	{
		return isBlind;
	}
	
	public List<StCoordData> shadowCoordDataList
	{
		get{	return shadowPosDataList;	}
	}
	
	public int getRow()
	{
		return row;
	}

	public int getCol()
	{
		return col;
	}
	
	/// <summary>
	/// True when the grid holds any EmptyOnStart cell, that is any '-' in the block data.
	/// </summary>
	public bool getIsDropBlock()
	{
		return tileTypeList.Contains(ETileType.EmptyOnStart);
	}

	public int getTutorialIndex()
	{
		return -1;
	}

	public int getHeart()
	{
		return this.heart;
	}
	
	public int gravityDataindex
	{
		get{	return mGravityDataIndex;	}
	}

	public List<StCoordData> getAllPortalData()
	{
		return portalDataList;
	}

	public List<int> allMarbleIndex
	{
		get{	return marbleIDList;	}
	}

	public List<StCoordData> allBasketPosition
	{
		get{	return basketPositionList;	}
	}

	public int bossID
	{
		get{	return mBossID;	}
	}

	public bool isPortalStage
	{
		get{	return mIsPortalStage;	}
	}
	
	public List<EItemType> itemBeforeGameList
	{
		get{	return itemBeforeGameIDList;	}
	}
	
	public List<EItemType> itemInGameList
	{
		get{	return itemInGameIDList;	}
	}

	public int expSuccess
	{
		get{	return mExpSuccess;	}
	}
	public int expClearAgain
	{
		get{	return mExpClearAgain;	}
	}
	
	public int expFail
	{
		get{	return mExpFail;	}
	}
	
	public int rewardMoney
	{
		get{	return mRewardMoney;	}
	}
	
	public int rewardMoneySuccessAgain
	{
		get{	return mRewardMoneySuccessAgain;	}
	}

	public int treasureID
	{
		get{	return mTreasureID;	}
	}

	public int timeBombID
	{
		get{	return mTimeBombID;	}
	}

	public List<StCoordData> dwarfPositionList
	{
		get{	return mDwarfPositionList;	}
	}

	public Dictionary<ETileColor, StMissionInfo> missionDictionary
	{
		get{	return mNormalMissionDic;	}
	}

	public List<StCoordData> mirrorPositionList
	{
		get{	return mMirrorPositionList;	}
	}

	public Dictionary<ETileType, StMissionInfo> collectionMissionDictionary
	{
		get{	return mCollectionMissionDic;	}
	}

	public int maxMirrorCount
	{
		get{	return mMaxMirrorCount;	}
	}

	public int randomMirrorCount
	{
		get{	return mRandomMirrorCount;	}
	}
	
	public List<StCoordData> timebombPositionList
	{
		get{	return mTimebombPositionList;	}
	}
	
	public bool IsRandomTileAppear()
	{
		return isRandomTileAppearIndex;
	}

	public bool IsRandomTileDisappear()
	{
		return isRandomTileDisappearIndex;
	}

	/// <summary>
	/// Returns null when the appear dictionary was never built (random mode) or no cell used this
	/// group character.
	/// </summary>
	public List<StCoordData> GetAppearTileListWithIndex(char index)
	{
		if(dicTileAppearIndex == null)
		{
			return null;
		}

		if(dicTileAppearIndex.ContainsKey(index) == false)
		{
			return null;
		}

		return dicTileAppearIndex[index];
	}

	public List<StCoordData> GetDisappearTileListWithIndex(char index)
	{
		if(dicTileDisappearIndex == null)
		{
			return null;
		}
		
		if(dicTileDisappearIndex.ContainsKey(index) == false)
		{
			return null;
		}
		
		return dicTileDisappearIndex[index];
	}

	public int dropObstacleID
	{
		get{	return mDropObstacleID;	}
	}

	public EItemType recommandItem
	{
		get{	return mRecommandItem;	}
	}

	// Stage number on the event map, from 1.
	public int EVENT_STAGE_NUM
	{
		get{	return mEventStageNum;	}
		set{	mEventStageNum = value;	}
	}

	/// <summary>
	/// Pairs an index with a count that Decrease lowers by one each call, with no lower bound.
	/// </summary>
	class AlienMaker{
		public int index;
		public int count;

		public AlienMaker(int _index, int _count)
		{
			index = _index;
			count = _count;
		}

		public void Decrease()
		{
			count --;
		}
	}
}
