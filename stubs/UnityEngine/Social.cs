// Engine stand-in (UnityEngine.Social, UnityEngine.SocialPlatforms): Social hands on to Social.Active; the
// default platform is local: one signed-in user whose scores and achievement progress are kept.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
		string userName { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface IScore
	{
		string userID { get; }
		string formattedValue { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadScores(string leaderboardID, Action<IScore[]> callback);
		void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
		void ShowLeaderboardUI();
		void ShowAchievementsUI();
	}

	public sealed class LocalSocialPlatform : ISocialPlatform
	{
		sealed class LocalUser : ILocalUser
		{
			public string id { get { return "local"; } }
			public string userName { get { return "Player"; } }
			public Texture2D image { get; } = new Texture2D(2, 2);
			public bool authenticated { get; private set; }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				callback?.Invoke(true);
			}
		}

		sealed class Score : IScore
		{
			public string userID { get; set; }
			public long value { get; set; }
			public string formattedValue { get { return value.ToString(); } }
		}

		readonly LocalUser user = new LocalUser();

		public readonly Dictionary<string, Dictionary<string, long>> scores = new Dictionary<string, Dictionary<string, long>>();
		public readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
		public int leaderboardUIShown, achievementsUIShown;

		public ILocalUser localUser { get { return user; } }

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (!user.authenticated)
			{
				callback?.Invoke(false);
				return;
			}
			Dictionary<string, long> board_;
			if (!scores.TryGetValue(board, out board_))
				scores[board] = board_ = new Dictionary<string, long>();
			long old;
			if (!board_.TryGetValue(user.id, out old) || score > old)
				board_[user.id] = score;
			callback?.Invoke(true);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (!user.authenticated)
			{
				callback?.Invoke(false);
				return;
			}
			double old;
			if (!achievements.TryGetValue(achievementID, out old) || progress > old)
				achievements[achievementID] = progress;
			callback?.Invoke(true);
		}

		public void LoadScores(string leaderboardID, Action<IScore[]> callback)
		{
			List<IScore> list = new List<IScore>();
			Dictionary<string, long> board;
			if (scores.TryGetValue(leaderboardID, out board))
				foreach (KeyValuePair<string, long> kv in board)
					list.Add(new Score { userID = kv.Key, value = kv.Value });
			callback?.Invoke(list.ToArray());
		}

		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			List<IUserProfile> list = new List<IUserProfile>();
			foreach (string id in userIDs)
				if (id == user.id)
					list.Add(user);
			callback?.Invoke(list.ToArray());
		}

		/// <summary>
		/// This only counts calls and shows nothing, unlike Unity's Social, which opens the
		/// platform's leaderboard screen where the platform has one.
		/// </summary>
		public void ShowLeaderboardUI() { leaderboardUIShown++; }

		public void ShowAchievementsUI() { achievementsUIShown++; }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
		/// <summary>
		/// An empty body ignores the setting, whereas on iOS Unity's version chooses whether Game
		/// Center shows its own banner when an achievement completes.
		/// </summary>
		public static void ShowDefaultAchievementCompletionBanner(bool value) { }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform active;

		public static ISocialPlatform Active
		{
			get { return active ?? (active = new LocalSocialPlatform()); }
			set { active = value; }
		}

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }

		public static void LoadScores(string leaderboardID, Action<IScore[]> callback) { Active.LoadScores(leaderboardID, callback); }

		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { Active.LoadUsers(userIDs, callback); }

		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }

		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
	}
}
