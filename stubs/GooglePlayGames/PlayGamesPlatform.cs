// Google Play Games plugin stand-in (GooglePlayGames.PlayGamesPlatform): Activate makes it Social.Active; it keeps scores and progress like the engine's local platform.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform instance;

		// what it keeps (tests read the scores, progress and UI calls here)
		public readonly LocalSocialPlatform local = new LocalSocialPlatform();

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PlayGamesPlatform();
				}
				return instance;
			}
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser
		{
			get { return local.localUser; }
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			local.ReportScore(score, board, callback);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			local.ReportProgress(achievementID, progress, callback);
		}

		public void LoadScores(string leaderboardID, Action<IScore[]> callback)
		{
			local.LoadScores(leaderboardID, callback);
		}

		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			local.LoadUsers(userIDs, callback);
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log("PlayGamesPlatform.ShowLeaderboardUI");
			local.ShowLeaderboardUI();
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("PlayGamesPlatform.ShowAchievementsUI");
			local.ShowAchievementsUI();
		}
	}
}
