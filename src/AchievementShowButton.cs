/*
 * Opens the leaderboards overlay through AGSLeaderboardsClient when clicked.
 */
using UnityEngine;

public class AchievementShowButton : MonoBehaviour 
{

	void OnClick()
	{
		AGSLeaderboardsClient.ShowLeaderboardsOverlay();
	}

}
