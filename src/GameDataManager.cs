/*
 * Loads the game's data tables from XML rows into in-memory dictionaries and lists, and keeps the
 * player's stage progress in saved values. The single instance is built on first use of Instance.
 * Its constructor fixes the ordered list of table names, reads stored progress, then loads every
 * table, either from bundled resources or from XML text saved earlier under each name. Each table
 * name reaches its loader through loadData, which turns the name's position in that list into an
 * ELoadingDataType, so the list's order decides which parser a table gets. After loading, the
 * getters answer lookups by index, key or map ID, mostly returning null when nothing matches.
 * SaveStageNumber, SaveWickedStageIndexKey and setUserMapIndexFromServer update progress both in
 * memory and in storage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;

public class GameDataManager
{
    /// <summary>
    /// Created lazily by Instance. Every static shortcut in this class goes through it, so the
    /// first such access runs the whole load.
    /// </summary>
    private static GameDataManager singletonInstance;
    /// <summary>
    /// The constructor sets this value again before it is read, so this initializer never decides
    /// the branch.
    /// </summary>
    private EGameDataLoadingType dataLoadingType = EGameDataLoadingType.InResource;

    /// <summary>
    /// Ordered table names, filled once by setSrcList. loadData and loadConfigData cast a name's
    /// position to ELoadingDataType, so this order is part of how each table reaches its loader.
    /// </summary>
    private List<string> fileSrcList = null;
    /// <summary>
    /// Result of the constructor's load. False means a table was missing, or empty, or (in the
    /// saved-XML path) threw while parsed. Tables read before that point keep their rows.
    /// </summary>
    private bool mIsDataLoaded = false;
    public static string GAME_VERSION = "1.53";

    /// <summary>
    /// Rows added by loadAllMapData since its last reset. mapDataCount returns this counter, while
    /// MapDataCount returns the dictionary's own count.
    /// </summary>
    private int mapCount = 0;
    /// <summary>
    /// Held in memory and mirrored to saved values under the names set in LoadPlayedStageNumber.
    /// </summary>
    private int mLastPlayedStageNumber;
    private int mMaxReachedStageNumber;
    /// <summary>
    /// Set only by loadMapDataConfig. It stays null until then, and getMapDataVersion reports that
    /// as "0".
    /// </summary>
    private String mapDataVersion;
    /// <summary>
    /// Normal map rows keyed by (chapter, level). mapDataWithChapterDict holds the same MapData
    /// objects grouped by chapter in file order.
    /// </summary>
    private Dictionary<MapKey, MapData> mapDataTable;
    private Dictionary<int, List<MapData>> mapDataWithChapterDict;
    /// <summary>
    /// Filled with Insert at each row's own index, so a row's position in the list equals its
    /// index.
    /// </summary>
    private List<TreasureProbData> treasureProbDataList;
    private List<DropObstacleProbData> dropObstacleProbDataList;
    /// <summary>
    /// Item metadata split in two by kind. getTargetDic picks a dictionary by kind at load time, or
    /// by EItemType range at lookup.
    /// </summary>
    private Dictionary<EItemType, ItemMetaData> itemBeforeGameDic;
    private Dictionary<EItemType, ItemMetaData> itemInGameDic;
    private Dictionary<int, ItemGemData> itemCurrencyDic;
    private Dictionary<int, ItemEtcData> itemETCDic;
    private ScoreManager mScoreManager;
    private Dictionary<int, BossData> bossDataDic;
    private Dictionary<int, GravityData> gravityDataDic;
    private Dictionary<int, MarbleData> marbleDataDic;
    private Dictionary<int, OnMapRewardData> onMapRewardDic;
    private Dictionary<int, ExpData> expTableDic;
    private Dictionary<EGameRewardType, int> rewardDic;
    private EtcGameData etcData;
    private Dictionary<int, TicketData> ticketDataDic;
    private Dictionary<int, AchievementData> achievementDataDic;
    private Dictionary<int, AchievementExData> achievementExDataDic;
    private Dictionary<int, DailyBonusData> dailyBonusDic;
    /// <summary>
    /// Tutorial steps grouped per map ID. Each list is sorted by step index after loading.
    /// </summary>
    private Dictionary<int, List<TutorialData>> tutorialDataListDic;
    private Dictionary<int, StageEventData> stageEventDataDic;
    public static int MAX_CHAPTER_COUNT = 45;
    public static int STAGE_EVENT_INDEX_LAST_TICKET_POPUP_START = 99999;

    private String currentIndexFileName;
    private String maxIndexFileName;
    private int wickedStageMapCount;
    /// <summary>
    /// Wicked stage rows, kept apart from mapDataTable. Their load indexes start again at 0.
    /// </summary>
    private Dictionary<MapKey, MapData> wickedStageMapDataTable;

    /// <summary>
    /// -1 means no wicked stage cleared. LoadPlayedStageNumber sets and saves -1 when nothing is
    /// stored yet.
    /// </summary>
    private int mMaxClearedWickedStageIndexKey;
    private String maxWickedStageIndexFileName;

    private Dictionary<int, TimeBombData> timeBombDataDic;
    private Dictionary<int, AdRewardData> adRewardDataDic;

    private Dictionary<MapBalanceKey, MapBalanceData> mapBalanceDataDic;

    /// <summary>
    /// Score bonus per star count, where slot 0 is one star.
    /// </summary>
    private List<int> stageScoreBonusValueList;

    private Dictionary<int, EventStageData> eventStageDataDic;
    /// <summary>
    /// Copies of normal map rows made by GetEventMapData, keyed by map index. Filled on demand, not
    /// by the table loaders.
    /// </summary>
    private Dictionary<int, MapData> eventMapDataDic;

    /// <summary>
    /// Order matters here. setSrcList must run before either load path, because both walk
    /// fileSrcList, and the containers must exist before loadData fills them. Progress is read
    /// before the tables, so it does not depend on the map table. In the resource path a loader
    /// exception is not caught, so it escapes the constructor and therefore the first Instance
    /// access.
    /// </summary>
    public GameDataManager()
    {
        setSrcList();
        mapDataTable = new Dictionary<MapKey, MapData>();
        mapDataWithChapterDict = new Dictionary<int, List<MapData>>();
        treasureProbDataList = new List<TreasureProbData>();
        dropObstacleProbDataList = new List<DropObstacleProbData>();
        itemBeforeGameDic = new Dictionary<EItemType, ItemMetaData>();
        itemInGameDic = new Dictionary<EItemType, ItemMetaData>();
        itemCurrencyDic = new Dictionary<int, ItemGemData>();
        itemETCDic = new Dictionary<int, ItemEtcData>();
        bossDataDic = new Dictionary<int, BossData>();
        gravityDataDic = new Dictionary<int, GravityData>();
        marbleDataDic = new Dictionary<int, MarbleData>();
        rewardDic = new Dictionary<EGameRewardType, int>();
        mScoreManager = new ScoreManager();
        onMapRewardDic = new Dictionary<int, OnMapRewardData>();
        expTableDic = new Dictionary<int, ExpData>();
        etcData = new EtcGameData();
        ticketDataDic = new Dictionary<int, TicketData>();
        achievementDataDic = new Dictionary<int, AchievementData>();
        achievementExDataDic = new Dictionary<int, AchievementExData>();
        dailyBonusDic = new Dictionary<int, DailyBonusData>();
        tutorialDataListDic = new Dictionary<int, List<TutorialData>>();
        stageEventDataDic = new Dictionary<int, StageEventData>();
        wickedStageMapDataTable = new Dictionary<MapKey, MapData>();
        timeBombDataDic = new Dictionary<int, TimeBombData>();
        adRewardDataDic = new Dictionary<int, AdRewardData>();
        mapBalanceDataDic = new Dictionary<MapBalanceKey, MapBalanceData>();
        stageScoreBonusValueList = new List<int>();
        eventStageDataDic = new Dictionary<int, EventStageData>();
        eventMapDataDic = new Dictionary<int, MapData>();

        LoadPlayedStageNumber();
        LoadStageScoreBonusValue();

        // This assignment fixes the branch below to the resource path. The InWeb path would
        // instead read text stored under each table name and report any failure through
        // mIsDataLoaded.
        dataLoadingType = EGameDataLoadingType.InResource;

        if (dataLoadingType == EGameDataLoadingType.InWeb) {
            mIsDataLoaded = loadAllDataInSavedXML();
        } else if (dataLoadingType == EGameDataLoadingType.InResource) {
            mIsDataLoaded = loadAllDataInResource();
        }
    }

    #region property & getters/setters
    /// <summary>
    /// Builds the instance on first access. The constructor loads every table synchronously, so the
    /// first caller pays that cost. If construction throws, the field stays null and the next
    /// access tries again.
    /// </summary>
    public static GameDataManager Instance
    {
        get
        {
            if(singletonInstance == null)
            {
                singletonInstance = new GameDataManager();
                if(singletonInstance == null)
                    CGLog.Normal("GameDataManager make FAIL.");
            }
            return singletonInstance;
        }
    }

    public EGameDataLoadingType gameDataLoadingType {
        get {
            return dataLoadingType;
        }
    }

    public ScoreManager _getScoreManager {
        get {
            return mScoreManager;
        }
    }

    /// <summary>
    /// Static shortcut. Touching it constructs and loads the manager if that has not happened yet.
    /// </summary>
    public static ScoreManager scoreManager {
        get {
            return GameDataManager.Instance._getScoreManager;
        }
    }

    public bool isDataLoaded {
        get {
            return mIsDataLoaded;
        }
    }

    /// <summary>
    /// Returns at once if the list already exists. The Add order must match the ELoadingDataType
    /// member order, because loadData casts each name's index to that enum. The four item tables
    /// are added only on the two Android store builds. On any other build they are absent, so every
    /// later name sits four places lower in the list.
    /// </summary>
    private void setSrcList() {
        if (fileSrcList != null) {
            return;
        }
        fileSrcList = new List<string>();
        //mapdata
        fileSrcList.Add("mapdata-table");
        //tresure-table
        fileSrcList.Add("treasure-table");
        //item
        if (Utility.ANDROID_GOOGLE_PLAY) {
            fileSrcList.Add("beforegame-table");
            fileSrcList.Add("ingame-table");
            fileSrcList.Add("currency-android-table");
            fileSrcList.Add("otheritem-android-table");
        } else if (Utility.ANDROID_AMAZON) {
            fileSrcList.Add("beforegame-table");
            fileSrcList.Add("ingame-table");
            fileSrcList.Add("currency-table");
            fileSrcList.Add("otheritem-table");
        }
        //score-table
        fileSrcList.Add("score-table");
        //boss-table
        fileSrcList.Add("boss-table");
        //gravity-table
        fileSrcList.Add("gravity-table");
        //marble-table
        fileSrcList.Add("marble-table");
        //map-reward-table
        fileSrcList.Add("mapreward-table");
        //exp-table
        fileSrcList.Add("exp-table");
        //etc-table
        fileSrcList.Add("etc-table");
        //ticket-table
        fileSrcList.Add("ticket-table");
        //achievement-table
        fileSrcList.Add("achievement-table");
        //achievement-ex-table
        fileSrcList.Add("achievement-ex-table");
        //daily-table
        fileSrcList.Add("daily-table");
        //tutorial-table
        fileSrcList.Add("tutorial-table");
        //stage-event-table
        fileSrcList.Add("stage-event-table");
        //wicked-stage-table
        fileSrcList.Add("wickedstage-table");
        //time-bomb-table
        fileSrcList.Add("timebomb-table");
        //ad-reward-table
        fileSrcList.Add("adreward-table");
        //mapdata-balance-table
        fileSrcList.Add("mapdata-balance-table");
        //drop-obstacle-table
        fileSrcList.Add("drop-obstacle-table");
        // These two tables are parsed by BalanceAutomationManager, not by this class, through the
        // dispatch in loadData.
        fileSrcList.Add("map-balance-tier-table");
        fileSrcList.Add("tier-select-table");
        //event-stage-table
        fileSrcList.Add("eventstage-table");
    }

    /// <summary>
    /// Exposes the list itself, not a copy. A caller that changes it changes how loadData maps
    /// names to loaders.
    /// </summary>
    public List<string> allDataSrcList {
        get {
            return fileSrcList;
        }
    }

    /// <summary>
    /// Reads the last played and highest reached stage numbers from storage, then the wicked stage
    /// maximum.
    /// </summary>
    private void LoadPlayedStageNumber() {
        currentIndexFileName = "cur_index";
        maxIndexFileName = "masjfkgjjxadfjgkasf_djfgibdghnfix";

        mLastPlayedStageNumber = Utility.loadValue<int>(currentIndexFileName);
        mMaxReachedStageNumber = Utility.loadValue<int>(maxIndexFileName);
        // If either number is 0 or below, SaveStageNumber(0, true) always sets the last played
        // stage to 0. It writes 0 as the maximum only when the stored maximum was also 0 or below.
        // Example: stored last 0 and max 5 gives a failed 5 <= 0 test, so max stays 5 and only
        // last becomes 0.
        if (mLastPlayedStageNumber <= 0 || mMaxReachedStageNumber <= 0) {
            SaveStageNumber(0, true);
        }

        // When no wicked value is stored yet, the field is set to -1 first so that
        // SaveWickedStageIndexKey's -1 <= -1 test passes and -1 is written.
        maxWickedStageIndexFileName = "testestest";
        if (!Utility.isValueStored(maxWickedStageIndexFileName))
        {
            mMaxClearedWickedStageIndexKey = -1;
            SaveWickedStageIndexKey(-1, true);
        }
        else
        {
            mMaxClearedWickedStageIndexKey = Utility.loadValue<int>(maxWickedStageIndexFileName);
        }
    }

    public int LastPlayedStageNumber{
        get{
            return mLastPlayedStageNumber;
        }
    }

    public int MaxReachedStageNumber {
        get
        {
            return mMaxReachedStageNumber;
        }
    }

    public int MaxClearedWickedStageIndexKey
    {
        get
        {
            return mMaxClearedWickedStageIndexKey;
        }
    }

    /// <summary>
    /// Returns the map table's size. The null check covers only the field, which the constructor
    /// always fills.
    /// </summary>
    public int MapDataCount
    {
        get
        {
            if (mapDataTable != null)
                return mapDataTable.Count;
            return 0;
        }
    }

    #endregion

    /// <summary>
    /// Walks the names in list order and stops at the first one whose stored text is missing or
    /// empty, or whose parse throws. The catch swallows that exception and returns false. Tables
    /// handled before the failure keep their new rows.
    /// </summary>
    private bool loadAllDataInSavedXML() {
        foreach (string src in fileSrcList) {
            String xmlText = Utility.loadValue<String>(src);
            if ((xmlText == null) || (xmlText.Equals(string.Empty))) {
                return false;
            }
            XmlNodeList nodeList = Utility.GetXmlNodeListWithString(xmlText, "Row");
            try {
                loadData(src, nodeList);
            } catch {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Uses the same name-to-enum cast as loadData. Only a name whose position equals MapDataConfig
    /// is handled; names not in the list are ignored.
    /// </summary>
    public void loadConfigData(string _src, XmlNodeList _nodeList) {
        if (!fileSrcList.Contains(_src)) {
            return;
        }

        ELoadingDataType dataType = (ELoadingDataType)fileSrcList.IndexOf(_src);
        CGLog.Normal("LOADCONFIGDATA " + dataType);
        //mapdata-config-table
        if (dataType == ELoadingDataType.MapDataConfig) {
            loadMapDataConfig(_nodeList);
        }
    }

    /// <summary>
    /// Entry point for one table. A name not in fileSrcList is ignored; otherwise its list position
    /// is cast to ELoadingDataType and the matching loader runs. Most loaders clear their container
    /// first, so calling this again for a name replaces that table. Loader exceptions, such as
    /// duplicate keys, pass to the caller.
    /// </summary>
    public void loadData(string _src, XmlNodeList _nodeList) {
        if (!fileSrcList.Contains(_src)) {
            return;
        }

        // Example: with the Android lists, "score-table" is at position 6, so it becomes the enum
        // member with value 6, which has to be ScoreTable for the score loader to run.
        ELoadingDataType dataType = (ELoadingDataType)fileSrcList.IndexOf(_src);
        CGLog.Normal("LOADDATA " + dataType);
        //mapdata
        if (dataType == ELoadingDataType.MapData) {
            loadAllMapData(_nodeList);
        //treasuer-table
        } else if (dataType == ELoadingDataType.TreasureProb) {
            loadAllTreasureProbData(_nodeList);
        //item
        } else if (dataType == ELoadingDataType.ItemBeforeGame) {
            loadItemData(EItemKindType.BeforeGame, _nodeList);
        } else if (dataType == ELoadingDataType.ItemInGame) {
            loadItemData(EItemKindType.InGame, _nodeList);
        } else if (dataType == ELoadingDataType.ItemCurrency) {
            loadCurrencyData(_nodeList);
        } else if (dataType == ELoadingDataType.ItemETC) {
            loadEtcItemData(_nodeList);
        //score-table
        } else if (dataType == ELoadingDataType.ScoreTable) {
            loadScoreTable(_nodeList);
        //boss-table
        } else if (dataType == ELoadingDataType.BossData) {
            loadAllBossData(_nodeList);
        //gravity-table
        } else if (dataType == ELoadingDataType.GravityData) {
            loadAllGravityData(_nodeList);
        //marble-table
        } else if (dataType == ELoadingDataType.MarbleData) {
            loadAllMarbleData(_nodeList);
        //map-reward-table
        } else if (dataType == ELoadingDataType.OnMapRewardData) {
            loadAllOnMapRewardData(_nodeList);
        //exp-table
        } else if (dataType == ELoadingDataType.ExpTable) {
            loadAllExpData(_nodeList);
        //etc-table
        } else if (dataType == ELoadingDataType.EtcGameData) {
            loadEtcGameData(_nodeList);
        //ticket-table
        } else if (dataType == ELoadingDataType.TicketData) {
            loadAllTicketData(_nodeList);
        //achievement-table
        } else if (dataType == ELoadingDataType.AchievementData) {
            loadAllAchieveData(_nodeList);
        //achievement-ex-table
        } else if (dataType == ELoadingDataType.AchievementExData) {
            loadAllAchieveExData(_nodeList);
        //daily-table
        } else if (dataType == ELoadingDataType.DailyBonusData) {
            loadAllDailyBonusData(_nodeList);
        //tutorial-table
        } else if (dataType == ELoadingDataType.TutorialData) {
            loadAllTutorialData(_nodeList);
        //stage-event-table
        } else if (dataType == ELoadingDataType.StageEventData) {
            loadAllStageEventData(_nodeList);
        //wicked-stage-map
        } else if (dataType == ELoadingDataType.WickedStageMapData) {
            loadAllWickedStageMapData(_nodeList);
        //time-bomb-table
        } else if (dataType == ELoadingDataType.TimeBombData) {
            loadAllTimeBombData(_nodeList);
        //ad-reward-table
        } else if (dataType == ELoadingDataType.AdRewardData) {
            loadAllAdRewardData(_nodeList);
        //map-balance-data
        } else if (dataType == ELoadingDataType.MapBalanceData) {
            loadAllMapBalanceData(_nodeList);
        } else if (dataType == ELoadingDataType.DropObstacleProb) {
            loadAllDropObstacleProbData(_nodeList);
        } else if (dataType == ELoadingDataType.MapBalanceTierData) {
            BalanceAutomationManager.Instance.loadAllMapBalanceTierData(_nodeList);
        } else if (dataType == ELoadingDataType.TierSelectData) {
            BalanceAutomationManager.Instance.loadAllMapBalanceTierSelectData(_nodeList);
        //event-stage-table
        } else if (dataType == ELoadingDataType.EventStageData) {
            loadAllEventStageData(_nodeList);
        }
    }

    /// <summary>
    /// Reads each bundled table's Row nodes. A null node list for any name returns false and skips
    /// the remaining names. Unlike the saved-XML path, there is no try/catch here, so a loader's
    /// exception leaves this method.
    /// </summary>
    private bool loadAllDataInResource() {
        foreach (string src in fileSrcList) {
            XmlNodeList nodeList = Utility.GetXmlNodeListAt(src, "Row");
            if (nodeList == null) {
                return false;
            }
            loadData(src, nodeList);
        }
        return true;
    }

    /// <summary>
    /// Clears the stored maximum stage and sets it to 0. SaveStageNumber(0, true) then writes 0 for
    /// both values, because 0 &lt;= 0 holds. The wicked value is reset in storage and set to -1 in
    /// memory.
    /// </summary>
    public void resetSavedMap() {
        Utility.resetSavedData(maxIndexFileName);
        mMaxReachedStageNumber = 0;
        SaveStageNumber(0, true);
        Utility.resetSavedData(maxWickedStageIndexFileName);
        mMaxClearedWickedStageIndexKey = -1;
    }

    /// <summary>
    /// The maximum only moves up, and only for a cleared stage, while the last played number is
    /// always overwritten and saved. Example: with max 10, (12, false) sets last to 12 and keeps
    /// max at 10. (12, true) sets both to 12. (8, true) keeps max at 10 and sets last to 8.
    /// </summary>
    public void SaveStageNumber(int _stageNumber, bool _isCleared) {
        if (mMaxReachedStageNumber <= _stageNumber) {
            if (_isCleared) {
                mMaxReachedStageNumber = _stageNumber;
                Utility.saveValue<int>(maxIndexFileName, mMaxReachedStageNumber);
            }
        }
        mLastPlayedStageNumber = _stageNumber;
        Utility.saveValue<int>(currentIndexFileName, mLastPlayedStageNumber);
    }

    /// <summary>
    /// Keeps the same rule as SaveStageNumber for the maximum: it only rises, and only when
    /// cleared. Equal keys pass the &lt;= test, so saving the current value writes it again. No
    /// last-played wicked value is kept.
    /// </summary>
    public void SaveWickedStageIndexKey(int _indexKey, bool _isCleared)
    {
        if(mMaxClearedWickedStageIndexKey <= _indexKey)
        {
            if (_isCleared)
            {
                mMaxClearedWickedStageIndexKey = _indexKey;
                Utility.saveValue<int>(maxWickedStageIndexFileName, mMaxClearedWickedStageIndexKey);
            }
        }
    }

    /// <summary>
    /// The (chapter, level) key must be unique, since Dictionary.Add throws on a repeat and stops
    /// the load at that row. Each row is also appended to its chapter's list, so chapter lists keep
    /// file order.
    /// </summary>
    private void loadAllMapData(XmlNodeList _nodeList) {
        mapCount = 0;
        mapDataTable.Clear();
        int loadIndx = 0;
        foreach(XmlNode node in _nodeList){
            // loadIndx++ passes the current value and then increments it, so the first row gets 0,
            // the next 1, and so on.
            MapData tdata = new MapData(node, loadIndx++);
            MapKey tKey = new MapKey(tdata.GetChapterNumber(), tdata.GetLevel());
            mapDataTable.Add(tKey, tdata);
            mapCount++;

            List<MapData> mapDatas;
            int chapter = tdata.GetChapterNumber();
            if (!mapDataWithChapterDict.ContainsKey(chapter))
            {
                mapDatas = new List<MapData>();
                mapDataWithChapterDict.Add(chapter, mapDatas);
            }
            else
            {
                mapDatas = mapDataWithChapterDict[chapter];
            }

            mapDatas.Add(tdata);
        }
    }

    /// <summary>
    /// List.Insert needs each row's index to be at most the current count. Rows listed with indexes
    /// 0, 1, 2 in order land at those positions. An index above the count, such as 0 then 2,
    /// throws; a lower index read later shifts earlier rows up one place.
    /// </summary>
    private void loadAllTreasureProbData(XmlNodeList _nodeList) {
        treasureProbDataList.Clear();
        foreach(XmlNode node in _nodeList){
            TreasureProbData tdata = new TreasureProbData(node);
            treasureProbDataList.Insert(tdata.index, tdata);
        }
    }

    /// <summary>
    /// Uses the same Insert rule as the treasure table: each row's index must not exceed the rows
    /// already inserted.
    /// </summary>
    private void loadAllDropObstacleProbData(XmlNodeList _nodeList)
    {
        dropObstacleProbDataList.Clear();
        foreach(XmlNode node in _nodeList)
        {
            DropObstacleProbData tdata = new DropObstacleProbData(node);
            dropObstacleProbDataList.Insert(tdata.index, tdata);
        }
    }

    /// <summary>
    /// Any kind other than BeforeGame maps to the in-game dictionary.
    /// </summary>
    private Dictionary<EItemType, ItemMetaData> getTargetDic(EItemKindType _kindType) {
        Dictionary<EItemType, ItemMetaData> targetDic = (_kindType == EItemKindType.BeforeGame) ? itemBeforeGameDic : itemInGameDic;
        return targetDic;
    }

    /// <summary>
    /// Chooses by the EItemType range markers, exclusive at both ends. A marker value itself, or a
    /// value outside both ranges, gives null, which getItemData turns into a null result.
    /// </summary>
    private Dictionary<EItemType, ItemMetaData> getTargetDic(EItemType _type) {
        Dictionary<EItemType, ItemMetaData> targetDic = null;

        if (_type > EItemType.BeforeGameIndexStart && _type < EItemType.BeforeGameIndexEnd) {
            targetDic = itemBeforeGameDic;
        } else if (_type > EItemType.InGameIndexStart && _type < EItemType.InGameIndexEnd) {
            targetDic = itemInGameDic;
        }

        return targetDic;
    }

    /// <summary>
    /// Clears only the dictionary for this kind. A repeated item type throws from Add.
    /// </summary>
    private void loadItemData(EItemKindType _kindType, XmlNodeList _nodeList) {
        Dictionary<EItemType, ItemMetaData> targetDic = getTargetDic(_kindType);
        targetDic.Clear();
        foreach(XmlNode node in _nodeList){
            ItemMetaData tdata = new ItemMetaData(node, _kindType);
            EItemType tType = tdata.itemType;
            targetDic.Add(tType, tdata);
        }
    }

    private void loadCurrencyData(XmlNodeList _nodeList) {
        itemCurrencyDic.Clear();
        foreach(XmlNode node in _nodeList){
            ItemGemData tdata = new ItemGemData(node);
            int tKey = tdata.id;
            itemCurrencyDic.Add(tKey, tdata);
        }
    }

    private void loadEtcItemData(XmlNodeList _nodeList) {
        itemETCDic.Clear();
        foreach(XmlNode node in _nodeList){
            ItemEtcData tdata = new ItemEtcData(node);
            int tKey = tdata.index;
            itemETCDic.Add(tKey, tdata);
        }
    }

    /// <summary>
    /// Only the first row is passed to the score manager, because the break ends the loop after it.
    /// An empty list leaves the score manager as it was.
    /// </summary>
    private void loadScoreTable(XmlNodeList _nodeList) {
        foreach(XmlNode node in _nodeList){
            if (mScoreManager != null) {
                mScoreManager.setData(node);
                break;
            }
        }
    }

    /// <summary>
    /// Keyed by each row's index. A repeated index throws from Add, as in the other index-keyed
    /// loaders below.
    /// </summary>
    private void loadAllBossData(XmlNodeList _nodeList) {
        bossDataDic.Clear();
        foreach (XmlNode node in _nodeList)
        {
            BossData tdata = new BossData(node);
            int tKey = tdata.index;
            bossDataDic.Add(tKey, tdata);
        }
    }

    private void loadAllGravityData(XmlNodeList _nodeList) {
        gravityDataDic.Clear();
        foreach (XmlNode node in _nodeList)
        {
            GravityData tdata = new GravityData(node);
            int tKey = tdata.index;
            gravityDataDic.Add(tKey, tdata);
        }
    }

    private void loadAllMarbleData(XmlNodeList _nodeList) {
        marbleDataDic.Clear();
        foreach (XmlNode node in _nodeList)
        {
            MarbleData tdata = new MarbleData(node);
            int tKey = tdata.index;
            marbleDataDic.Add(tKey, tdata);
        }
    }

    private void loadAllOnMapRewardData(XmlNodeList _nodeList) {
        onMapRewardDic.Clear();
        foreach (XmlNode node in _nodeList)
        {
            OnMapRewardData tdata = new OnMapRewardData(node);
            int tKey = tdata.index;
            onMapRewardDic.Add(tKey, tdata);
        }
    }

    /// <summary>
    /// Keyed by level, so getExpData takes a level, not a row index.
    /// </summary>
    private void loadAllExpData(XmlNodeList _nodeList) {
        expTableDic.Clear();
        foreach (XmlNode node in _nodeList) {
            ExpData tdata = new ExpData(node);
            int tKey = tdata.level;
            expTableDic.Add(tKey, tdata);
        }
    }

    /// <summary>
    /// Only the first row is read, into the existing EtcGameData object. An empty or null list logs
    /// an error and keeps the previous values.
    /// </summary>
    private void loadEtcGameData(XmlNodeList _nodeList) {
        if (_nodeList == null || _nodeList.Count <= 0) {
            CGLog.Error("CANNOT FIND NODELIST FOR EtcGameData");
            return;
        }

        if (etcData == null) {
            CGLog.Error("EtcGameData ISN'T INITIALIZED");
            return;
        }

        XmlNode tNode = _nodeList[0];
        etcData.setDataByXmlNode(tNode);
    }

    /// <summary>
    /// Keyed by map ID. When two rows share a map ID, the first row read is kept and the later one
    /// is only logged.
    /// </summary>
    private void loadAllTicketData(XmlNodeList _nodeList) {
        ticketDataDic.Clear();
        foreach (XmlNode node in _nodeList) {
            TicketData tdata = new TicketData(node);
            int tKey = tdata.mapID;
            if (ticketDataDic.ContainsKey(tKey))
            {
                CGLog.Warning("TicketData Conflict in MapID " + tdata.mapID + ": Indexes is " + tdata.index + " and " + ticketDataDic[tdata.mapID].index);
            }
            else
            {
                ticketDataDic.Add(tKey, tdata);
            }
        }
    }

    private void loadAllAchieveData(XmlNodeList _nodeList) {
        achievementDataDic.Clear();
        foreach (XmlNode node in _nodeList)
        {
            AchievementData tdata = new AchievementData(node);
            int tKey = tdata.index;
            achievementDataDic.Add(tKey, tdata);
        }
    }

    private void loadAllAchieveExData(XmlNodeList _nodeList) {
        achievementExDataDic.Clear();
        foreach (XmlNode node in _nodeList)
        {
            AchievementExData tdata = new AchievementExData(node);
            int tKey = tdata.index;
            achievementExDataDic.Add(tKey, tdata);
        }
    }

    /// <summary>
    /// Caps each phase at 7 rows. getAllDailyBonusData counts the rows already added for this row's
    /// phase, and a row met when 7 exist is dropped without a log. Example: eight rows in phase 2
    /// keep the first seven read. A repeated index still throws from Add.
    /// </summary>
    private void loadAllDailyBonusData(XmlNodeList _nodeList) {
        dailyBonusDic.Clear();
        foreach (XmlNode node in _nodeList){
            DailyBonusData tData = new DailyBonusData(node);
            List<DailyBonusData> temp = getAllDailyBonusData(tData.phase);
            if (temp.Count < 7) {
                int tKey = tData.index;
                dailyBonusDic.Add(tKey, tData);
            }
        }
    }

    /// <summary>
    /// Rebuilds the map-ID groups from scratch, then sorts each group by step index ascending. The
    /// comparer puts null entries first. Equal indexes keep no set order, because List.Sort is not
    /// stable.
    /// </summary>
    private void loadAllTutorialData(XmlNodeList _nodeList) {
        foreach (List<TutorialData> list in tutorialDataListDic.Values) {
            list.Clear();
        }
        tutorialDataListDic.Clear();
        foreach (XmlNode node in _nodeList) {
            TutorialData tdata = new TutorialData(node);
            // An existing group is fetched and appended to, while a new map ID starts a one-item
            // list.
            List<TutorialData> list = tutorialDataListDic.ContainsKey(tdata.mapID) ? tutorialDataListDic[tdata.mapID] : null;
            if (list == null) {
                list = new List<TutorialData>();
                list.Add(tdata);
                tutorialDataListDic.Add(tdata.mapID, list);
            } else {
                list.Add(tdata);
                tutorialDataListDic[tdata.mapID] = list;
            }
        }

        foreach (List<TutorialData> list in tutorialDataListDic.Values) {
            list.Sort( (_left, _right) => {
                if (_left == null && _right == null)
                    return 0;
                if (_left == null && _right != null)
                    return -1;
                if (_left != null && _right == null)
                    return 1;

                return _left.index == _right.index ? 0 : _left.index < _right.index ? -1 : 1;
            });
        }
    }

    /// <summary>
    /// Keyed by map ID, and the first row per map ID wins, as in the ticket table.
    /// </summary>
    private void loadAllStageEventData(XmlNodeList _nodeList) {
        stageEventDataDic.Clear();
        foreach(XmlNode node in _nodeList) {
            StageEventData tdata = new StageEventData(node);
            if (stageEventDataDic.ContainsKey(tdata.mapID) ) {
                CGLog.Warning("StageEventData Conflict in MapID " + tdata.mapID + ": Indexes is " + tdata.index + " and " + stageEventDataDic[tdata.mapID].index);
            } else {
                stageEventDataDic.Add(tdata.mapID, tdata);
            }
        }
    }

    /// <summary>
    /// Rows are tagged as wicked stages and numbered from 0 on their own, so a wicked stage's index
    /// can equal a normal stage's. Lookups for these rows go through the wicked methods below.
    /// </summary>
    private void loadAllWickedStageMapData(XmlNodeList _nodeList)
    {
        wickedStageMapCount = 0;
        wickedStageMapDataTable.Clear();
        int loadIndx = 0;
        foreach (XmlNode node in _nodeList)
        {
            MapData tdata = new MapData(node, loadIndx++);
            tdata.setStageType(EStageType.WickedStage);
            MapKey tKey = new MapKey(tdata.GetChapterNumber(), tdata.GetLevel());
            wickedStageMapDataTable.Add(tKey, tdata);
            wickedStageMapCount++;
        }
    }

    private void loadAllTimeBombData(XmlNodeList _nodeList) {
        timeBombDataDic.Clear();
        foreach(XmlNode node in _nodeList)
        {
            TimeBombData tData = new TimeBombData(node);
            int tKey = tData.index;
            timeBombDataDic.Add(tKey, tData);
        }
    }

    private void loadAllAdRewardData(XmlNodeList _nodeList)
    {
        adRewardDataDic.Clear();
        foreach(XmlNode node in _nodeList)
        {
            AdRewardData tData = new AdRewardData(node);
            int tKey = tData.index;
            adRewardDataDic.Add(tKey, tData);
        }
    }

    /// <summary>
    /// Keyed by country code and stage together, so one stage can have a row per country. A
    /// repeated pair throws.
    /// </summary>
    private void loadAllMapBalanceData(XmlNodeList _nodeList) {
        mapBalanceDataDic.Clear();
        foreach(XmlNode node in _nodeList) {
            MapBalanceData mapBalance = new MapBalanceData(node);
            MapBalanceKey tKey = new MapBalanceKey(mapBalance.countryCode, mapBalance.stage);
            mapBalanceDataDic.Add(tKey, mapBalance);
        }
    }

    /// <summary>
    /// Keyed by the row's INDEX field; a repeated value throws from Add.
    /// </summary>
    private void loadAllEventStageData(XmlNodeList _nodeList) {
        eventStageDataDic.Clear();
        foreach (XmlNode node in _nodeList) {
            EventStageData tdata = new EventStageData(node);
            int tKey = tdata.INDEX;
            eventStageDataDic.Add(tKey, tdata);
        }
    }

    /// <summary>
    /// Keyed lookup that logs and returns null for an unknown (chapter, level) pair.
    /// </summary>
    public MapData getMapData(int _chapter, int _level) {
        MapKey tKey = new MapKey(_chapter, _level);
        if(!mapDataTable.ContainsKey(tKey)) {
            CGLog.Normal("Cannot find map data in chapter " + _chapter + " and level " + _level);
            return null;
        }
        MapData tData = mapDataTable[tKey];
        return tData;
    }

    /// <summary>
    /// Linear scan over the map rows for a matching index. Returns null when none matches.
    /// </summary>
    public MapData getMapData(int _index) {
        foreach (MapData data in mapDataTable.Values) {
            if (data.GetIndex() == _index)
                return data;
        }
        return null;
    }

    /// <summary>
    /// Resolves the key to the row's index, then returns the row whose index is one higher.
    /// </summary>
    public MapData getNextMapData(int _chapter, int _level) {
        MapKey tKey = new MapKey(_chapter, _level);
        if (!mapDataTable.ContainsKey(tKey)) {
            CGLog.Warning("Input Correct Chapter " + _chapter + "-" + _level);
            return null;
        }
        MapData tData = mapDataTable[tKey];
        return getNextMapData(tData.GetIndex());
    }

    /// <summary>
    /// Scans for index + 1. The highest-index row has no successor, so that case logs and returns
    /// null.
    /// </summary>
    public MapData getNextMapData(int _index) {
        foreach (MapData data in mapDataTable.Values) {
            if (data.GetIndex() == _index + 1)
                return data;
        }
        CGLog.Normal("Cannot find mapdata by index " + _index);
        return null;
    }

    public string getMapDataVersion() {
        if(mapDataVersion != null){
            return mapDataVersion;
        } else {
            return "0";
        }
    }

    /// <summary>
    /// Returns a new list in the dictionary's enumeration order.
    /// </summary>
    public List<MapData> getAllMapData() {
        return mapDataTable.Values.ToList<MapData>();
    }

    /// <summary>
    /// Returns the stored chapter list itself, so changes made by callers affect later lookups. An
    /// unknown chapter gets chapter 1's list.
    /// </summary>
    public List<MapData> GetMapDataListByChapter(int chapter) {
        if (mapDataWithChapterDict.ContainsKey(chapter))
        {
            return mapDataWithChapterDict[chapter];
        }
        return GetMapDataListByChapter(1);

    }

    /// <summary>
    /// Callers must pass an index inside the loaded list. An index outside it throws
    /// ArgumentOutOfRangeException, since nothing here checks bounds.
    /// </summary>
    public TreasureProbData getProbData(int _index) {
        return treasureProbDataList[_index];
    }

    /// <summary>
    /// Position 0 and anything below give null, as does an index at or past the list's count.
    /// </summary>
    public DropObstacleProbData getDropObstacleProbData(int _index)
    {
        if (_index <= 0)
        {
            return null;
        }
        if (dropObstacleProbDataList.Count > _index)
        {
            return dropObstacleProbDataList[_index];
        }


        return null;
    }

    /// <summary>
    /// Counter kept by loadAllMapData. After a load that completes, it equals MapDataCount.
    /// </summary>
    public int mapDataCount() {
        return mapCount;
    }

    /// <summary>
    /// Returns null for a type outside both item ranges, or for a type with no row.
    /// </summary>
    public ItemMetaData getItemData(EItemType _item) {
        Dictionary<EItemType, ItemMetaData> targetDic = getTargetDic(_item);
        if (targetDic == null) {
            return null;
        }
        if(!targetDic.ContainsKey(_item)){
            return null;
        }
        return targetDic[_item];
    }

    /// <summary>
    /// Null-returning lookup by row index. The gravity, marble, reward, achievement, time bomb and
    /// ad reward getters below follow the same pattern.
    /// </summary>
    public BossData getBossData(int _index) {
        if(!bossDataDic.ContainsKey(_index)){
            return null;
        }
        return bossDataDic[_index];
    }

    public GravityData getGravityData(int _index) {
        if(!gravityDataDic.ContainsKey(_index)){
            return null;
        }
        return gravityDataDic[_index];
    }

    public MarbleData getMarbleData(int _index) {
        if(!marbleDataDic.ContainsKey(_index)){
            return null;
        }
        return marbleDataDic[_index];
    }

    public OnMapRewardData getOnMapRewardData(int _index) {
        if (!onMapRewardDic.ContainsKey(_index)) {
            return null;
        }
        return onMapRewardDic[_index];
    }

    /// <summary>
    /// Scans all rewards and gathers those for one map. Returns an empty list, not null, when none
    /// match.
    /// </summary>
    public List<OnMapRewardData> getOnMapRewardDatasWithMapID(int _mapID) {
        List<OnMapRewardData> tList = new List<OnMapRewardData>();

        foreach (OnMapRewardData data in onMapRewardDic.Values) {
            if (data.mapID == _mapID) {
                tList.Add(data);
            }
        }

        return tList;
    }

    public ExpData getExpData(int _level) {
        if (!expTableDic.ContainsKey(_level)) {
            return null;
        }
        return expTableDic[_level];
    }

    /// <summary>
    /// Each access builds a new list from the currency dictionary.
    /// </summary>
    public List<ItemGemData> allGemData {
        get {
            return itemCurrencyDic.Values.ToList<ItemGemData>();
        }
    }
    public ItemGemData getGemData(int _index) {
        if (!itemCurrencyDic.ContainsKey(_index)) {
            return null;
        }
        return itemCurrencyDic[_index];
    }

    /// <summary>
    /// Filters etc items by type into a new list, which is empty when none match.
    /// </summary>
    public List<ItemEtcData> getAllEtcItemDatas(EEtcItemType _etcType) {
        List<ItemEtcData> list = new List<ItemEtcData>();
        foreach (ItemEtcData data in itemETCDic.Values) {
            if (data.etcItemType == _etcType) {
                list.Add(data);
            }
        }
        return list;
    }

    public EtcGameData gettingEtcGameData {
        get {
            return etcData;
        }
    }

    /// <summary>
    /// Static shortcut that also triggers construction on first use.
    /// </summary>
    public static EtcGameData EtcGameData {
        get {
            return Instance.gettingEtcGameData;
        }
    }

    /// <summary>
    /// Keyed by map ID, holding the first row per map ID kept at load.
    /// </summary>
    public TicketData GetTicketData(int _mapID) {
        if (!ticketDataDic.ContainsKey(_mapID)) {
            return null;
        }
        return ticketDataDic[_mapID];
    }

    /// <summary>
    /// Looks up the ticket keyed by the map ID one above the given map's index. Example: a map with
    /// index 29 looks up map ID 30.
    /// </summary>
    public TicketData GetTicketData(MapData lastMapData) {
        int mapID = lastMapData.GetIndex() + 1;

        if (!ticketDataDic.ContainsKey(mapID)) {
            return null;
        }
        return ticketDataDic[mapID];
    }

    /// <summary>
    /// Takes the last row of the chapter's list, which is that chapter's last row in file order,
    /// and finds the ticket keyed one index after it. An unknown chapter goes through the chapter 1
    /// fallback.
    /// </summary>
    public TicketData GetTicketDataByChapterNumber(int chapterNumber)
    {
        List<MapData> mdList = GetMapDataListByChapter(chapterNumber);
        MapData tMapData = mdList[mdList.Count - 1];
        return GetTicketData(tMapData);
    }

    /// <summary>
    /// Ticket index is not the dictionary key, so this scans every ticket and returns the first
    /// match.
    /// </summary>
    public TicketData GetTicketDataWithTicketIndex(int _ticketIndex) {
        foreach (KeyValuePair<int, TicketData> kvData in ticketDataDic) {
            if (kvData.Value.index == _ticketIndex) {
                return kvData.Value;
            }
        }
        return null;
    }

    public StageEventData getStageEventData(int _mapID) {
        if (!stageEventDataDic.ContainsKey(_mapID)) {
            return null;
        }
        return stageEventDataDic[_mapID];
    }

    public List<StageEventData> getAllStageEventData() {
        return stageEventDataDic.Values.ToList<StageEventData>();
    }

    public List<TicketData> getAllTicketDatas() {
        return ticketDataDic.Values.ToList<TicketData>();
    }

    public AchievementData getAchievementData(int _index) {
        if (!achievementDataDic.ContainsKey(_index)) {
            return null;
        }
        return achievementDataDic[_index];
    }

    public List<AchievementData> getAchievementDataList(EAchievementType _type) {
        List<AchievementData> tList = new List<AchievementData>();
        foreach (AchievementData data in achievementDataDic.Values) {
            if (data.type == _type) {
                tList.Add(data);
            }
        }
        return tList;
    }

    public int getAchievementExCount() {
        if (achievementDataDic == null) {
            return 0;
        }
        return achievementExDataDic.Count;
    }

    public AchievementExData getAchievementExData(int _index) {
        if (!achievementExDataDic.ContainsKey(_index)) {
            return null;
        }
        return achievementExDataDic[_index];
    }

    /// <summary>
    /// Filters by category first, then returns the first row with the given step, or null.
    /// </summary>
    public AchievementExData getAchievementExData(string _category, int _step) {
        List<AchievementExData> tList = getAchievementExDataList(_category);
        foreach (AchievementExData data in tList) {
            if (data.step == _step) {
                return data;
            }
        }
        return null;
    }

    public List<AchievementExData> getAchievementExDataList(string _category) {
        List<AchievementExData> tList = new List<AchievementExData>();
        foreach (AchievementExData data in achievementExDataDic.Values) {
            if (data.category == _category) {
                tList.Add(data);
            }
        }
        return tList;
    }

    /// <summary>
    /// Lists distinct categories in the order first met while enumerating the dictionary.
    /// </summary>
    public List<string> getAchievementExCategoryList() {
        List<string> tList = new List<string>();

        foreach (AchievementExData data in achievementExDataDic.Values) {
            if (!tList.Contains(data.category)) {
                tList.Add(data.category);
            }
        }

        return tList;
    }

    /// <summary>
    /// Keyed by row index across all phases; rows dropped by the per-phase cap are absent.
    /// </summary>
    public DailyBonusData getDailyBonusData(int _index) {
        if (!dailyBonusDic.ContainsKey(_index)) {
            return null;
        }
        return dailyBonusDic[_index];
    }

    /// <summary>
    /// Returns one phase's rows, sorted by index ascending, in a new list. loadAllDailyBonusData
    /// also calls this during loading to cap each phase.
    /// </summary>
    public List<DailyBonusData> getAllDailyBonusData(int _phase) {
        List<DailyBonusData> tList = new List<DailyBonusData>();
        foreach (KeyValuePair<int, DailyBonusData> kvData in dailyBonusDic) {
            if (kvData.Value.phase == _phase) {
                tList.Add(kvData.Value);
            }
        }
        // Uses the same comparer as the tutorial sort: nulls first, then ascending index.
        tList.Sort( (_left, _right) => {
            if (_left == null && _right == null)
                return 0;
            if (_left == null && _right != null)
                return -1;
            if (_left != null && _right == null)
                return 1;

            return _left.index == _right.index ? 0 : _left.index < _right.index ? -1 : 1;
        });
        return tList;
    }

    /// <summary>
    /// Returns null when the map has no tutorial; otherwise the stored, sorted list itself.
    /// </summary>
    public List<TutorialData> getTutorialDataList(int _mapID) {
        if (!isTutorialExist(_mapID)) {
            return null;
        }

        return tutorialDataListDic[_mapID];
    }

    public bool isTutorialExist(int _mapID) {
        return tutorialDataListDic.ContainsKey(_mapID);
    }

    /// <summary>
    /// Calls translate on every tutorial, ticket and stage event row; no other table is covered.
    /// Rows created by a later reload are new objects that this has not yet reached.
    /// </summary>
    public void translateAllData() {
        foreach (List<TutorialData> list in tutorialDataListDic.Values) {
            foreach (TutorialData data in list) {
                data.translate();
            }
        }
        foreach (TicketData data in ticketDataDic.Values) {
            data.translate();
        }
        foreach (StageEventData data in stageEventDataDic.Values) {
            data.translate();
        }
    }

    /// <summary>
    /// Event chapters in table order; EventStageManager counts cleared chapters into this list.
    /// </summary>
    public List<EventStageData> GetAllEventStageData() {
        return eventStageDataDic.Values.ToList<EventStageData>();
    }

    public EventStageData GetEventStageData(int _index) {
        if (!eventStageDataDic.ContainsKey(_index)) {
            return null;
        }
        return eventStageDataDic[_index];
    }

    /// <summary>
    /// An event stage plays a row of the map table. It gets its own copy of that row, kept per
    /// index, because the event map marks it as an event stage and numbers it, which must not
    /// change the stage on the normal map.
    /// </summary>
    public MapData GetEventMapData(int _index) {
        if (eventMapDataDic.ContainsKey(_index)) {
            return eventMapDataDic[_index];
        }
        // The origin comes from the index scan, so _index is a normal map's index, not a chapter
        // or level.
        MapData origin = getMapData(_index);
        if (origin == null) {
            return null;
        }
        MapData tData = new MapData(origin);
        // Later calls for this index return this same object, including any changes the event map
        // made to it.
        eventMapDataDic.Add(_index, tData);
        return tData;
    }

    /// <summary>
    /// Event rewards are rows of the daily table, found by their index.
    /// </summary>
    public DailyBonusData GetEventRewardData(int _index) {
        return getDailyBonusData(_index);
    }

    /// <summary>
    /// Keyed lookup against the wicked table only. It logs and returns null for an unknown pair.
    /// </summary>
    public MapData getWickedStageMapData(int _chapter, int _level)
    {
        MapKey tKey = new MapKey(_chapter, _level);
        if (!wickedStageMapDataTable.ContainsKey(tKey))
        {
            CGLog.Normal("Cannot find wicked stage map data in chapter " + _chapter + " and level " + _level);
            return null;
        }
        MapData tData = wickedStageMapDataTable[tKey];
        return tData;
    }

    public MapData getWickedStageMapData(int _index)
    {
        foreach (MapData data in wickedStageMapDataTable.Values)
        {
            if (data.GetIndex() == _index)
                return data;
        }
        return null;
    }

    public MapData getWickedStageNextMapData(int _chapter, int _level)
    {
        MapKey tKey = new MapKey(_chapter, _level);
        if (!wickedStageMapDataTable.ContainsKey(tKey))
        {
            CGLog.Warning("Input Correct Chapter " + _chapter + "-" + _level);
            return null;
        }
        MapData tData = wickedStageMapDataTable[tKey];
        return getNextWickecStageMapData(tData.GetIndex());
    }

    /// <summary>
    /// Scans for index + 1 within the wicked table. It logs and returns null at the highest index.
    /// </summary>
    public MapData getNextWickecStageMapData(int _index)
    {
        foreach (MapData data in wickedStageMapDataTable.Values)
        {
            if (data.GetIndex() == _index + 1)
                return data;
        }
        CGLog.Normal("Cannot find mapdata by index " + _index);
        return null;
    }

    public List<MapData> getAllWickedStageMapData()
    {
        return wickedStageMapDataTable.Values.ToList<MapData>();
    }

    public TimeBombData getTimeBombData(int _index)
    {
        if (!timeBombDataDic.ContainsKey(_index))
        {
            return null;
        }
        return timeBombDataDic[_index];
    }

    public AdRewardData getAdRewardData(int _index)
    {
        if (!adRewardDataDic.ContainsKey(_index))
        {
            return null;
        }
        return adRewardDataDic[_index];
    }

    /// <summary>
    /// Reads the version from the first row only. A version of exactly "-" is stored as "0".
    /// </summary>
    private void loadMapDataConfig(XmlNodeList _nodeList) {
        XmlNode tNode = _nodeList[0];
        string xmlVersion = Utility.XmlParseString(tNode, "version");
        if (xmlVersion.CompareTo("-") == 0) {
            xmlVersion = "0";
        }
        mapDataVersion = xmlVersion;
        Debug.Log("[CONFIG] loadMapDataConfig :: version = " + xmlVersion);
    }

    /// <summary>
    /// Needs both the country code and the stage to match a loaded row; otherwise returns null.
    /// </summary>
    public MapBalanceData getMapBalanceData(string _countrycode, int _stage) {
        MapBalanceKey key = new MapBalanceKey(_countrycode, _stage);
        if (!mapBalanceDataDic.ContainsKey(key)) {
            return null;
        }
        MapBalanceData tdata = mapBalanceDataDic[key];
        return tdata;
    }

    /// <summary>
    /// Takes progress reported by a server and overwrites both stage numbers, even downward, unlike
    /// SaveStageNumber. The map table must hold at least one row, because Last() throws on an empty
    /// sequence. The maximum becomes clear stage + 1, capped at highest index + 1. Example: highest
    /// index 299 with clear stage 150 gives 151; clear stage 298 or 400 gives 300. The last played
    /// number is _index + 1, with no cap.
    /// </summary>
    public void setUserMapIndexFromServer(int _index, int _clearStage)
    {
        MapData tmaxMapData = mapDataTable.Last().Value;
        // Scans every row for the highest index instead of relying on Last(), since dictionary
        // enumeration order need not follow index order.
        foreach (MapData tdata in mapDataTable.Values)
        {
            if (tmaxMapData.GetIndex() < tdata.GetIndex())
            {
                tmaxMapData = tdata;
            }
        }
        mMaxReachedStageNumber = _clearStage + 1;

        int tmax_stage_index = tmaxMapData.GetIndex();
        mLastPlayedStageNumber = _index + 1;

        if (mMaxReachedStageNumber >= tmax_stage_index)
        {
            mMaxReachedStageNumber = tmax_stage_index + 1;
        }

        Utility.saveValue<int>(maxIndexFileName, mMaxReachedStageNumber);
        Utility.saveValue<int>(currentIndexFileName, mLastPlayedStageNumber);
    }

    /// <summary>
    /// Fixed bonus values in star order, added once from the constructor.
    /// </summary>
    private void LoadStageScoreBonusValue()
    {
        stageScoreBonusValueList.Add(120);
        stageScoreBonusValueList.Add(150);
        stageScoreBonusValueList.Add(150);
    }

    /// <summary>
    /// A starCount of 1 reads slot 0 (120), and 2 or 3 read 150. A count above the list size
    /// returns the last value, 150. A count of 0 or less indexes below 0 and throws, so callers
    /// pass at least 1.
    /// </summary>
    public int GetStageScoreBonusValue(int starCount)
    {
        if(stageScoreBonusValueList.Count < starCount)
        {
            return stageScoreBonusValueList[stageScoreBonusValueList.Count - 1];
        }
        return stageScoreBonusValueList[starCount - 1];
    }
}
