/*
 * Sends game-server requests as HTTP POSTs and hands each parsed reply to a callback supplied by
 * the caller. The call's parameters travel as JSON in a single "token" form field. Each public
 * request method builds a parameter dictionary, seeds it with getDefaultParam (platform, user id,
 * game version, session token), adds its own keys, logs the JSON through hideSessionToken, and
 * registers its callback in dicTransaction under a fresh id from the static counter.
 * coroutineNetworkHandler then posts to SERVER_IP plus the endpoint name, waits for the reply,
 * looks the callback up by id, invokes it and drops the entry. Some methods call back at once with
 * code "999" when the device reports no network. selectUserDataForMobile and the three
 * update...ForMobile methods return silently, with no callback, when no session token is held.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.MiniJSON;

/// <summary>
/// Requests run as coroutines on this MonoBehaviour, so if the object is destroyed or its
/// GameObject deactivated mid-request, Unity stops the coroutine and that request's callback is
/// never called.
/// </summary>
public class NetworkHandlerEx : SceneSingleton<NetworkHandlerEx>
{
    public static string CDN_URL = "https://cdn.gamestudio.example/wickedsw";
    /// <summary>
    /// coroutineNetworkHandler appends endpoint names such as "version.jsp" directly to this value,
    /// so it must keep its trailing slash: SERVER_IP + "access.jsp" yields the api path followed by
    /// access.jsp.
    /// </summary>
    public static string SERVER_IP = "https://api.gamestudio.example/wickedsw/api/";

    /// <summary>
    /// Pending callbacks keyed by transaction id. Each request method adds an entry just before
    /// starting its coroutine, and coroutineNetworkHandler removes it after invoking the callback,
    /// so an entry exists only while its request is in flight.
    /// </summary>
    protected Dictionary<int, OnNetworkResult> dicTransaction = new Dictionary<int, OnNetworkResult>();
    /// <summary>
    /// Static, so ids are shared by every instance. Post-increment gives the first request 0 and
    /// the next 1. Keys must not repeat, because Dictionary.Add throws on a duplicate.
    /// </summary>
    protected static int _transation_id = 0;

    private void Awake()
    {
    }
    void Start()
    {

    }

    void Update()
    {
    }

    private static string hideSessionToken(string token)
    {
        string sessionToken = UserDataManager.Instance.sessionToken;
        // String.Replace throws on an empty search value, so an empty session token returns the
        // text unchanged. A null or empty token is also returned as is.
        if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(sessionToken))
        {
            return token;
        }
        // Masks every occurrence of the token. With session token abc, {"session_token":"abc"}
        // becomes {"session_token":"***"} in the log, while the request itself still sends the
        // real value.
        return token.Replace(sessionToken, "***");
    }

    /// <summary>
    /// Seeds the dictionary with the keys that requests share. It uses Add, so it must run before
    /// any of platform, fbid, version or session_token are present. Callers wanting a different
    /// value afterwards must overwrite the key with the indexer, or remove it and add it again.
    /// </summary>
    private void getDefaultParam(Dictionary<String, object> dicParam)
    {
        //platform
        if (Utility.ANDROID_GOOGLE_PLAY)
        {
            // GL is sent only when Utility.ANDROID_GOOGLE_PLAY is true; every other build falls to
            // AZ below.
            dicParam.Add("platform", "GL");
        }
        else
        {
            dicParam.Add("platform", "AZ");
        }

        //fbid;
        string fbid = UserDataManager.Instance.uid;
        // The stored uid wins. The FBManager id is a fallback used only while logged in. With
        // neither, the fbid key is left out entirely.
        if (!string.IsNullOrEmpty(fbid))
        {
            dicParam.Add("fbid", fbid);
        }
        else if (FBManager.sharedManager.IsLogin())
        {
            dicParam.Add("fbid", FBManager.sharedManager.fb_id);
        }

        dicParam.Add("version", GameDataManager.GAME_VERSION);

        // session_token is omitted rather than sent empty when no session exists; hideSessionToken
        // reads the same value to mask logs.
        if (!string.IsNullOrEmpty(UserDataManager.Instance.sessionToken))
        {
            dicParam.Add("session_token", UserDataManager.Instance.sessionToken);
        }
    }
    /**************[ 인트로/글작 ]******************/
    public void version(OnNetworkResult responseCallback)
    {
        // Asks version.jsp about this client. There is no reachability check here, so offline it
        // still goes through coroutineNetworkHandler rather than answering 999.
        Debug.Log("NetworkHandler::version()");

        Dictionary<String, object> dicParam = new Dictionary<String, object>();

        getDefaultParam(dicParam);

        // Maps the device language to a three-letter code. Any language not listed goes out as
        // ETC. That includes SystemLanguage.ChineseSimplified and ChineseTraditional, which are
        // enum values separate from Chinese.
        string language = "ENG";

        if (Application.systemLanguage == SystemLanguage.English)
        {

            language = "ENG";
        }
        else if (Application.systemLanguage == SystemLanguage.Russian)
        {

            language = "RUS";
        }
        else if (Application.systemLanguage == SystemLanguage.Korean)
        {

            language = "KOR";
        }

        else if (Application.systemLanguage == SystemLanguage.Japanese)
        {

            language = "JPN";
        }
        else if (Application.systemLanguage == SystemLanguage.Chinese)
        {

            language = "CHN";
        }
        else if (Application.systemLanguage == SystemLanguage.German)
        {

            language = "GER";
        }
        else if (Application.systemLanguage == SystemLanguage.French)
        {

            language = "FRA";
        }
        else
        {
            language = "ETC";
        }
        dicParam.Add("language", language);
        //------
        string token = Json.Serialize(dicParam);
        // Logs the JSON with the session token masked. The form below serializes the dictionary
        // again, so the masking affects only the log, never the sent text.
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        // Every request carries this same fixed d field next to token.
        wwwForm.AddField("d", "y");

        // The callback is registered under the new id before the coroutine starts.
        // coroutineNetworkHandler finds it again after the reply; an id absent from dicTransaction
        // means the reply is dropped with no callback.
        int tid = _transation_id++;

        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "version.jsp", wwwForm));
    }

    public void push_token(String push_token, string device_id, string version, OnNetworkResult responseCallback)
    {
        // Registers the device's push token with insertPushToken.jsp. When the device reports no
        // network it calls back at once, synchronously, with code 999 and sends no request.
        Debug.Log("NetworkHandler::push_token()");

        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Please check network connection!!");
            NetworkResult result = new NetworkResult();
            result._code = "999";
            result._success = false;

            responseCallback(result);

            return;
        }

        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        // Uses the indexer rather than Add because getDefaultParam already set version to
        // GAME_VERSION, and Add would throw on the existing key. The caller's version string
        // replaces it.
        dicParam["version"] = version;
        dicParam.Add("device_id", device_id);
        dicParam.Add("push_token", push_token);

        // This mapping is narrower than the one in version(). Only Japanese and Korean get their
        // own codes; every other language, Russian included, is sent as ENG.
        string language = "ENG";

        if(Application.systemLanguage == SystemLanguage.Japanese)
        {
            language = "JPN";
        }
        else if(Application.systemLanguage == SystemLanguage.Korean)
        {
            language = "KOR";
        }
        else
        {
            language = "ENG";
        }

        dicParam.Add("language", language);

        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "insertPushToken.jsp", wwwForm));
    }

    //access
    public void access(string access_token, string fb_id, string fb_name, string fb_photo, OnNetworkResult responseCallback)
    {
        // Sends the login identity to access.jsp, with the same offline 999 shortcut as
        // push_token.
        Debug.Log("NetworkHandler::access()");

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Please check network connection!!");
            NetworkResult result = new NetworkResult();
            result._code = "999";
            result._success = false;

            responseCallback(result);

            return;
        }

        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        // The caller's fb_id must replace whatever getDefaultParam chose, and Add would throw if
        // fbid were already present, so it is removed first.
        if (dicParam.ContainsKey("fbid"))
        {
            dicParam.Remove("fbid");
        }
        dicParam.Add("fbid", fb_id);
        // fbname and fbphoto are sent as given; MiniJSON writes a null argument as JSON null.
        dicParam.Add("fbname", fb_name);
        dicParam.Add("fbphoto", fb_photo);
        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "access.jsp", wwwForm));
    }

    //selectUserData
    public void selectUserData(OnNetworkResult responseCallback)
    {
        // Fetches the player record from selectUserData.jsp. It always keys the request by
        // FBManager.sharedManager.fb_id. The fbid from getDefaultParam, which may be the stored
        // uid, is removed and replaced even when the user is not logged in.
        Debug.Log("NetworkHandler::selectUserData()");

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Please check network connection!!");
            NetworkResult result = new NetworkResult();
            result._code = "999";
            result._success = false;

            responseCallback(result);

            return;
        }

        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        if (dicParam.ContainsKey("fbid"))
        {
            dicParam.Remove("fbid");
        }
        dicParam.Add("fbid", FBManager.sharedManager.fb_id);
        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "selectUserData.jsp", wwwForm));
    }

    //selectFriends
    public void selectFriends(List<Buddy> friends, OnNetworkResult responseCallback)
    {
        // Asks selectFriends.jsp about the player's friends. friends must not be null, since the
        // foreach below would throw.
        Debug.Log("NetworkHandler::selectFriends()");

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Please check network connection!!");
            NetworkResult result = new NetworkResult();
            result._code = "999";
            result._success = false;

            responseCallback(result);

            return;
        }
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        List<string> listIds = new List<string>();

        // Only TYPE_FACEBOOK buddies contribute ids and the rest are skipped, so a list with none
        // of them still sends ffbids as an empty JSON array.
        foreach (Buddy buddy in friends)
        {
            if (buddy.buddy_type == Buddy.BuddyType.TYPE_FACEBOOK)
            {
                listIds.Add(buddy.id);
            }
        }

        dicParam.Add("ffbids", listIds);
        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "selectFriends.jsp", wwwForm));
    }

    //dailybonus
    public void dailybonus(OnNetworkResult responseCallback)
    {
        // Claims the daily bonus from getDailyBonus.jsp, with the offline 999 shortcut.
        Debug.Log("NetworkHandler::dailybonus()");

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Please check network connection!!");
            NetworkResult result = new NetworkResult();
            result._code = "999";
            result._success = false;

            responseCallback(result);

            return;
        }
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        // Sends the device's own clock, converted by ServerTimeManager.ToUnixTime, rather than any
        // time received from the server, so the value follows the device's clock setting.
        DateTime localTime = DateTime.Now;
        dicParam.Add("localtime", ServerTimeManager.ToUnixTime(localTime));
        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "getDailyBonus.jsp", wwwForm));
    }

    //before game
    public void beforeGame(int useHeartCnt, int stageIndex, OnNetworkResult responseCallback)
    {
        // Reports a game start to beforeGame.jsp with no reachability check. useheartcnt and stage
        // go in before getDefaultParam; this works because the default keys never share their
        // names.
        Debug.Log("NetworkHandler::beforeGame");

        int stage = stageIndex + 1;
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        dicParam.Add("useheartcnt", useHeartCnt);
        // The server receives the zero-based stageIndex, so the first stage is sent as 0.
        dicParam.Add("stage", stageIndex);
        getDefaultParam(dicParam);

        // Each item currently Stocked is translated to its index in the BeforeGame item table via
        // Utility.FindItemIndex. The indices go out as a JSON number array, which is empty when
        // nothing is stocked.
        List<EItemType> itemTypes = GameManager.Instance.getItemsByStatus(EItemStatus.Stocked);

        List<int> usingItems = new List<int>();
        foreach (EItemType itemType in itemTypes)
        {
            int index = Utility.FindItemIndex(EItemKindType.BeforeGame, itemType);
            usingItems.Add(index);
        }

        dicParam.Add("beforeGameItems", usingItems);
    
        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "beforeGame.jsp", wwwForm));
    }
    
    //after game
    public void afterGame(bool clear, bool gameplayed, int chapterNumber, int stageIndex, int score, int rewardmoney, bool wickedstage, int useHeartCnt, OnNetworkResult responseCallback)
    {
        // Reports a finished game to afterGame.jsp. Flags go out as 1 or 0 rather than JSON
        // booleans. Chapter is shifted to zero-based, so chapterNumber 3 is sent as 2, while
        // stageIndex passes unchanged.
        int stage = stageIndex + 1;
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        // This inner token key holds the game token from UserDataManager. It sits inside the JSON
        // that is itself posted under the outer token form field, so the two carry different
        // values.
        dicParam.Add("token", UserDataManager.Instance.gametoken); //2015.11.19
        dicParam.Add("clear", clear ? 1 : 0);                //boolean
        dicParam.Add("gameplayed", gameplayed ? 1 : 0);      //boolean
        dicParam.Add("chapter", chapterNumber-1);               //integer  : 0부터 시작
        dicParam.Add("stage", stageIndex);                   //integer  : 0~9 (로컬 파일에서 스테이지는 0부터 시작) -> 2015.11.19
        dicParam.Add("score", score);                        //integer
        dicParam.Add("rewardmoney", rewardmoney);            //integer
        dicParam.Add("wickedstage", wickedstage ? 1 : 0);    //boolean
        dicParam.Add("useheartcnt", useHeartCnt);
        // totalstar is read from UserDataManager, not passed in, so the value sent is whatever it
        // holds at the moment afterGame is called.
        dicParam.Add("totalstar", UserDataManager.Instance.totalStarCount);

        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "afterGame.jsp", wwwForm));
    }

    //selectscore
    public void selectStageScores(int stage, OnNetworkResult responseCallback)
    {
        // Requests stage scores from selectStageScores.jsp; stage is passed through with no offset
        // applied here.
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        dicParam.Add("stage", stage);
        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "selectStageScores.jsp", wwwForm));
    }

    //unlockChapter
    public void unlockChapter(OnNetworkResult responseCallback)
    {
        // unlockChapter and unlockChapterUsingStar carry only the default parameters; no chapter
        // number is part of either request.
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "unlockChapter.jsp", wwwForm));
    }

    //unlockChapterUsingStar
    public void unlockChapterUsingStar(OnNetworkResult responseCallback)
    {
        // The payload is the same as unlockChapter's; only the endpoint differs.
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "unlockChapterUsingStar.jsp", wwwForm));
    }

    //buyItem
    public void buyItem(EItemKindType itemtype, int itemindex, bool free, OnNetworkResult responseCallback)
    {
        // Buys an item at buyItem.jsp. kind is whatever ItemMetaData.itemtypeForParse returns for
        // the item kind, and itemindex is sent as a JSON number.
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        dicParam.Add("kind", ItemMetaData.itemtypeForParse(itemtype));
        dicParam.Add("itemindex", itemindex);
        // free is added as a C# bool, so MiniJSON writes true or false here, unlike afterGame,
        // which converts its flags to 1 or 0.
        dicParam.Add("free", free);
        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "buyItem.jsp", wwwForm));
    }

    //use item
    public void useItem(EItemKindType itemtype, int itemindex, OnNetworkResult responseCallback)
    {
        // Posts to useItem.jsp using the same kind and itemindex encoding as buyItem, without the
        // free flag.
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        dicParam.Add("kind", ItemMetaData.itemtypeForParse(itemtype));
        dicParam.Add("itemindex", itemindex);
        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "useItem.jsp", wwwForm));
    }

    //purchaseCashItem
    public void purchaseCashItem(PurchaseType purchaseType, string skuid, string paymentid, OnNetworkResult responseCallback)
    {
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        // purchaseType is cast to its integer value, so renumbering or reordering the PurchaseType
        // enum changes what the server receives.
        dicParam.Add("purchaseType", (int)purchaseType);
        dicParam.Add("skuid", skuid);
        dicParam.Add("paymentid", paymentid);

        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "purchaseCashItem.jsp", wwwForm));
    }

    //Select Iap List
    public void selectIapList(OnNetworkResult responseCallback)
    {
        // Posts only the default parameters to selectIapList.jsp, so the list returned can depend
        // only on platform, user, version and session.
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "selectIapList.jsp", wwwForm));
    }

    //Select Mailbox
    public void selectMailBox(OnNetworkResult responseCallback)
    {
        // selectMailBox, getRouletteItem, resetRoulette and selectAchievement all post only the
        // default parameters and differ just in endpoint.
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "selectMailBox.jsp", wwwForm));
    }

    //receive Mail
    public void receiveMail(string messageid, OnNetworkResult responseCallback)
    {
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        // message_id is sent as the given string; receiveMailForMobile builds the identical
        // payload for a different endpoint.
        dicParam.Add("message_id", messageid);

        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "receiveMail.jsp", wwwForm));
    }

    //send Mail
    public void sendMail(List<string> target_fbids, MessageItem.MessageType message_type, int chapter, OnNetworkResult responseCallback)
    {
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        // target_fbids goes out as a JSON string array, empty if the list is empty.
        dicParam.Add("target_fbids", target_fbids);
        // message_type is sent as the string of the enum's integer value, so a member with value 2
        // becomes "2", while chapter stays a JSON number.
        dicParam.Add("message_type", ((int)message_type).ToString());
        dicParam.Add("chapter", chapter);

        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "sendMail.jsp", wwwForm));
    }

    /// GEMS TREASURE RAUJLETTE
    // Get Roulette Items
    public void getRouletteItem(OnNetworkResult responseCallback)
    {
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "getRouletteItem.jsp", wwwForm));
    }

    // Gem Roulette Star Count Reset
    public void resetRoulette(OnNetworkResult responseCallback)
    {
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "resetRoulette.jsp", wwwForm));
    }

    //Select chpapter ticket
    public void selectChapterTicket(int chapter_index, OnNetworkResult responseCallback)
    {
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        // chapter_index is sent unchanged under the chapter key; unlike afterGame, no offset is
        // applied, so the caller decides its base.
        dicParam.Add("chapter", chapter_index);

        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "selectChapterTicket.jsp", wwwForm));
    }

    /*********************************************************************************
    *
    * MOBILE sync API
    *
    * *******************************************************************************/
    public void selectUserDataForMobile(OnNetworkResult responseCallback)
    {
        // Builds the same payload as selectUserData but sends it to selectUserDataForMobile.jsp,
        // and it also requires a session token.
        Debug.Log("NetworkHandler::selectUserDataForMobile()");

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Please check network connection!!");
            NetworkResult result = new NetworkResult();
            result._code = "999";
            result._success = false;

            responseCallback(result);

            return;
        }

        // Without a session token it returns silently and never invokes responseCallback, so a
        // caller waiting on the callback gets nothing. The offline check above runs first and does
        // call back with 999.
        if(string.IsNullOrEmpty(UserDataManager.Instance.sessionToken))
        {
            return;
        }

        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        if (dicParam.ContainsKey("fbid"))
        {
            dicParam.Remove("fbid");
        }
        dicParam.Add("fbid", FBManager.sharedManager.fb_id);
        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "selectUserDataForMobile.jsp", wwwForm));
    }

    public void updateStageScoreForMobile(string fbid, List<Score> listStageScore, OnNetworkResult responseCallback)
    {
        // Like the other update...ForMobile methods, this returns without any callback when no
        // session token is held, and it makes no reachability check.
        if (string.IsNullOrEmpty(UserDataManager.Instance.sessionToken))
        {
            return;
        }

        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        // Flattens the scores into two parallel arrays matched by position. Scores of 500 for
        // stage 1 and 300 for stage 2 become stages [1,2] and scores [500,300]. An empty list
        // sends two empty arrays.
        List<int> stages = new List<int>();
        List<int> scores = new List<int>();
        foreach(Score score in listStageScore)
        {
            stages.Add(score.stage);
            scores.Add(score.score);
        }

        dicParam.Add("stages", stages);
        dicParam.Add("scores", scores);

        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "updateStageScoreForMobile.jsp", wwwForm));
    }

    public void updateStageProgressForMobile(string fbid, int clearstage, int chapter, int totalStar, OnNetworkResult responseCallback)
    {
        if (string.IsNullOrEmpty(UserDataManager.Instance.sessionToken))
        {
            return;
        }

        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        // clearstage, chapter and totalstar are sent exactly as passed. Unlike afterGame, no
        // chapter offset is applied, and totalstar comes from the argument rather than from
        // UserDataManager.
        dicParam.Add("clearstage", clearstage);
        dicParam.Add("chapter", chapter);
        dicParam.Add("totalstar", totalStar);

        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "updateStageProgressForMobile.jsp", wwwForm));
    }

    public void updatePropertyForMobile(string fbid, int coin, OnNetworkResult responseCallback)
    {
        if (string.IsNullOrEmpty(UserDataManager.Instance.sessionToken))
        {
            return;
        }

        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        // coin is the only added key. With no reachability check, an offline call still goes
        // through the coroutine instead of answering 999.
        dicParam.Add("coin", coin);

        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "updatePropertyForMobile.jsp", wwwForm));
    }

    /*
    *
    *  ACHIEVEMENT PROCESS
    *
    * */
    //Select Achievement
    public void selectAchievement(OnNetworkResult responseCallback)
    {
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "selectAchievement.jsp", wwwForm));
    }

    //Collect Achievement Reward
    public void collectAchievement(string category, int phase, OnNetworkResult responseCallback)
    {
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        // category is sent as a JSON string and phase as a JSON number; together they name the
        // reward to collect at collectAchievement.jsp.
        dicParam.Add("category", category);
        dicParam.Add("phase", phase);

        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "collectAchievement.jsp", wwwForm));
    }

    //Update Achievement
    public void updateAchievement(string statusJson, OnNetworkResult responseCallback)
    {
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        // statusJson is added as a string, so it is embedded as an escaped JSON string inside the
        // outer JSON. The server receives text to parse again, not a nested object.
        dicParam.Add("status", statusJson);

        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "updateAchievement.jsp", wwwForm));
    }

    //receive Mail
    public void receiveMailForMobile(string messageid, OnNetworkResult responseCallback)
    {
        Dictionary<String, object> dicParam = new Dictionary<String, object>();
        getDefaultParam(dicParam);

        // Builds the same payload as receiveMail. Unlike selectUserDataForMobile and the
        // update...ForMobile methods, this one does not require a session token.
        dicParam.Add("message_id", messageid);

        string token = Json.Serialize(dicParam);
        Debug.Log("Token = " + hideSessionToken(token));

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", Json.Serialize(dicParam));
        wwwForm.AddField("d", "y");

        int tid = _transation_id++;
        dicTransaction.Add(tid, responseCallback);

        StartCoroutine(coroutineNetworkHandler(tid, "receiveMailForMobile.jsp", wwwForm));
    }

    IEnumerator coroutineNetworkHandler(int tid, string method, WWWForm wwwForm)
    {
        // Runs one request: posts the form to SERVER_IP plus the endpoint name, waits for
        // completion, then resolves the callback registered under tid.
        string target_url = SERVER_IP + method;

        // Passing a WWWForm makes WWW send a POST; the yield below suspends this coroutine until
        // the download finishes or fails.
        WWW www = new WWW(target_url, wwwForm);

        yield return www;
        string response = www.text;

        // A reply whose id is no longer registered is discarded silently.
        if (dicTransaction.ContainsKey(tid))
        {
            OnNetworkResult responseCallback = dicTransaction[tid];

            // A non-empty body is trimmed of surrounding whitespace and handed to NetworkResult
            // for parsing. An empty body, including a failed request that returned no text, is
            // reported as code 500 with _success false.
            if (!string.IsNullOrEmpty(response))
            {
                NetworkResult result = new NetworkResult(response.Trim());

                responseCallback(result);
            }
            else
            {
                NetworkResult result = new NetworkResult();
                result._code = "500";
                result._success = false;

                responseCallback(result);
            }

            // The entry is removed only after the callback returns. A callback that starts a new
            // request still works normally, because that request gets its own fresh id.
            dicTransaction.Remove(tid);
        }
    }
}
