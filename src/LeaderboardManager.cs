/*
 * Submits the total star count to a Google Play or Amazon leaderboard, depending on the platform
 * flags. The static SubmitStarCount finds the instance in the scene, and the score is dropped when
 * there is none. Amazon result handlers are attached in Awake and detached in OnDestroy, in each
 * case only if the service is ready at that moment.
 */
using UnityEngine;

public class LeaderboardManager : MonoBehaviour
{
    public static string leaderboard_id = "leaderboard_rank_totalstar";

    private string id;

    void Awake()
    {
        // Copies the static id at Awake, so changing leaderboard_id later does not affect this
        // instance.
        id = leaderboard_id;

        if (AGSClient.IsServiceReady())
        {
            AGSLeaderboardsClient.SubmitScoreSucceededEvent += submitScoreSucceeded;
            AGSLeaderboardsClient.SubmitScoreFailedEvent += submitScoreFailed;
        }
    }

    public static void SubmitStarCount(int _starCount)
    {
        LeaderboardManager lm = FindObjectOfType(typeof(LeaderboardManager)) as LeaderboardManager;
        if (lm != null)
        {
            lm._submitStarCount(_starCount);
        }
    }

    public void _submitStarCount(int _starCount)
    {
        Debug.Log("Submit Start Count : " + _starCount);
        // Any exception is logged as a warning instead of reaching the caller.
        try
        {
            if (Utility.ANDROID_GOOGLE_PLAY)
            {
                // The Google leaderboard name is mapped to its id. An empty or null id skips the
                // report, and the report's result callback is ignored.
                string leaderBoardId = GooglePlayGameUtil.LeaderBoardIdFromName(id);
                if (!string.IsNullOrEmpty(leaderBoardId))
                {
                    UnityEngine.Social.ReportScore(_starCount, leaderBoardId, (bool success) =>
                    {
                    });
                }
            }
            else if (Utility.ANDROID_AMAZON)
            {
                AGSLeaderboardsClient.SubmitScore(id, _starCount);
            }
        }
        catch (System.Exception e)
        {
            CGLog.Warning("LEADERBOARD FAILED: " + e);
        }
    }

    private void submitScoreSucceeded(string leaderboardId)
    {
        CGLog.Normal(leaderboardId + " SUBMIT SUCCEEDED!!!!!");
    }

    private void submitScoreFailed(string leaderboardId, string error)
    {
        CGLog.Warning(leaderboardId + " SUBMIT FAILED: " + error);
    }

    void OnDestroy()
    {
        if (AGSClient.IsServiceReady())
        {
            AGSLeaderboardsClient.SubmitScoreSucceededEvent -= submitScoreSucceeded;
            AGSLeaderboardsClient.SubmitScoreFailedEvent -= submitScoreFailed;
        }
    }
}
