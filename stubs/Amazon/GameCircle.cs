// Amazon GameCircle stand-in (AGS* clients, GameCircleManager, GameCircleSocial): the service is ready at once; scores and achievement progress are kept.
#pragma warning disable CS0067 // events the game subscribes to that this stand-in never raises
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AGSClient
{
	static bool ready;

	public static event Action ServiceReadyEvent;
	public static event Action<string> ServiceNotReadyEvent;

	public static void Init(bool supportsLeaderboards, bool supportsAchievements, bool supportsWhispersync)
	{
		ready = true;
		if (ServiceReadyEvent != null)
		{
			ServiceReadyEvent();
		}
	}

	public static bool IsServiceReady()
	{
		return ready;
	}
}

public static class AGSPlayerClient
{
	public static void Initialize()
	{
	}
}

public static class AGSWhispersyncClient
{
	public static void Initialize()
	{
	}
}

public static class AGSLeaderboardsClient
{
	// Best score per leaderboard id.
	public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

	public static event Action<string> SubmitScoreSucceededEvent;
	public static event Action<string, string> SubmitScoreFailedEvent;

	public static void Initialize()
	{
	}

	public static void SubmitScore(string leaderboardId, long score)
	{
		if (!Scores.ContainsKey(leaderboardId) || Scores[leaderboardId] < score)
		{
			Scores[leaderboardId] = score;
		}
		if (SubmitScoreSucceededEvent != null)
		{
			SubmitScoreSucceededEvent(leaderboardId);
		}
	}

	public static void ShowLeaderboardsOverlay()
	{
		Debug.Log("AGSLeaderboardsClient.ShowLeaderboardsOverlay");
	}
}

public static class AGSAchievementsClient
{
	// Progress (percent) per achievement id.
	public static readonly Dictionary<string, float> Progress = new Dictionary<string, float>();

	public static void Initialize()
	{
	}

	public static void UpdateAchievementProgress(string achievementId, float progress)
	{
		Progress[achievementId] = progress;
	}

	public static void ShowAchievementsOverlay()
	{
		Debug.Log("AGSAchievementsClient.ShowAchievementsOverlay");
	}
}

// The plugin's scene object; nothing to do here.
public class GameCircleManager : MonoBehaviour
{
}

// GameCircle's Social platform: the engine's local one (signed-in local user, kept scores).
public static class GameCircleSocial
{
	static UnityEngine.SocialPlatforms.ISocialPlatform instance;

	public static UnityEngine.SocialPlatforms.ISocialPlatform Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new UnityEngine.SocialPlatforms.LocalSocialPlatform();
			}
			return instance;
		}
	}
}
