// Stand-in for the Unity engine (UnityEngine.Social, Game Center): sign-in answers signed in; progress, scores and shown screens are recorded (stand-in only: ReportedProgress, ReportedScores, ShownUI).
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
	public static class Social {
		sealed class LocalUser : ILocalUser {
			public bool authenticated { get; set; }
			public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
		}
		sealed class GameCenterPlatform : ISocialPlatform {
			public readonly LocalUser user = new LocalUser();
			public ILocalUser localUser => user;
			public override string ToString() => "UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform";
		}
		static readonly GameCenterPlatform platform = new GameCenterPlatform();

		/// <summary>
		/// Unity's Social.Active also has a setter for swapping in another platform; here it is
		/// read-only and always returns the one built-in platform.
		/// </summary>
		public static ISocialPlatform Active => platform;
		public static ILocalUser localUser => platform.user;

		public static readonly List<(string id, double progress)> ReportedProgress = new List<(string, double)>();
		public static readonly List<(long score, string board)> ReportedScores = new List<(long, string)>();
		/// <summary>"Achievements" or "Leaderboard" per screen shown.</summary>
		public static readonly List<string> ShownUI = new List<string>();

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { ReportedProgress.Add((achievementID, progress)); callback?.Invoke(true); }
		public static void ReportScore(long score, string board, Action<bool> callback) { ReportedScores.Add((score, board)); callback?.Invoke(true); }
		public static void ShowAchievementsUI() { ShownUI.Add("Achievements"); }
		public static void ShowLeaderboardUI() { ShownUI.Add("Leaderboard"); }

		internal static void Reset() { ReportedProgress.Clear(); ReportedScores.Clear(); ShownUI.Clear(); platform.user.authenticated = false; }
	}
}

namespace UnityEngine.SocialPlatforms {
	public interface ILocalUser {
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform {
		ILocalUser localUser { get; }
	}
}
