// Android Native plugin stand-in (GooglePlayManager): the player-centered score request is only logged.
using UnityEngine;

public enum GPBoardTimeSpan
{
	ALL_TIME
}

public enum GPCollectionType
{
	FRIENDS
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public void LoadPlayerCenteredScores(string leaderboardId, GPBoardTimeSpan span, GPCollectionType collection, int maxResults)
	{
		Debug.Log("GooglePlayManager.LoadPlayerCenteredScores " + leaderboardId + " " + span + " " + collection + " " + maxResults);
	}
}
