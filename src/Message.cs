/*
 * A central table of string keys for messages passed around the program, grouped by area: social
 * accounts and friends, achievements, debug, option UI, the wicked stage, popups, ads, loading,
 * notifications and login. Senders and listeners must use the same string, so both should refer to
 * these fields rather than literals.
 */
using UnityEngine;

public class Message
{
    /// <summary>
    /// The fields are static but neither readonly nor const, so any code can reassign a key at run
    /// time.
    /// </summary>
    public static string FacebookConnected = "FacebookConnected";
    public static string FacebookDisconnected = "FacebookDisconnected";
    public static string FacebookMyInfoLoaded = "FacebookMyInfoLoaded";
    public static string FacebookFriendsLoaded = "FacebookFriendsLoaded";
    public static string FacebookPictureDownloaded = "FacebookPictureDownloaded";
    public static string FacebookInvitableFriendsLoaded = "FacebookInvitableFriendsLoaded";
    public static string BuddyListUpdated = "BuddyListUpdated";

    public static string AchievementAcceptReward = "AchievementAcceptReward";
    /// <summary>
    /// This is the only entry whose value differs from its field name: the key is "AchieveNew".
    /// </summary>
    public static string AchievementAchieveNew = "AchieveNew";

    public static string DebugMessage = "DebugMessage";

    public static string ShowOptionUI = "ShowOptionUI";
    public static string HideOptionUI = "HideOptionUI";

    public static string ClickWickedStage = "ClickWickedStage";
    public static string ShowWickedStageTutorial = "ShowWickedStageTutorial";

    public static string PopupWindowCreated = "PopupWindowCreated";
    public static string PopupWindowClosed = "PopupWindowClosed";

    /// <summary>
    /// Listeners must match this key exactly as spelled, including "Stauts".
    /// </summary>
    public static string ADAvailableStautsChanged = "ADAvailableStautsChanged";
    public static string ADVideoFinished = "ADVideoFinished";
    public static string ADVideoCanceled = "ADVideoCanceled";

    public static string ADRewardReceived = "ADRewardReceived";

    public static string AlertPopupClosed = "AlertPopupClosed";

    public static string FriendsItemSelected = "FriendsItemSelected";

    public static string LoadingStatusUpdated = "LoadingStatusUpdated";
    public static string AssetsBundleLoaded = "AssetsBundleLoaded";

    public static string RecommandItemSelected = "RecommandItemSelected";

    public static string RemoveMessageItem = "RemoveMessageItem";

    public static string UpdateNotificationAlert = "UpdateNotificationAlert";
    public static string UpdateStoryBookNotificationAlert = "UpdateStoryBookNotificationAlert";

    public static string OptionBundleShow = "OptionBundleShow";
    public static string OptionBundleHide = "OptionBundleHide";

    public static string EventButtonActiveChanged = "EventButtonActiveChanged";

    public static string NetworkHandler_LoginCompleted = "NetworkHandler_LoginCompleted";
}
