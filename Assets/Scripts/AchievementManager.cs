using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the achievements and leaderboards by id. The achievements keep their progress and the
/// leaderboards their best score through the Serializer; ReportProgress raises AchievementCompleted
/// once per achievement that reaches 100. The platform's achievement service (sign-in, its
/// achievement and leaderboard pages) is a sign-in service this build has not: those calls log.
/// Nothing in the game resets the achievements, so ResetAchievementsFinished is never raised.
/// </summary>
public class AchievementManager {
	static AchievementManager mInstance;

	public static AchievementManager Instance {
		get { return mInstance ?? (mInstance = new AchievementManager()); }
	}

	public event Action<string> AchievementCompleted;
	public event Action ResetAchievementsFinished;

	public AchievementSerializer Serializer { get; private set; }

	Dictionary<string, Achievement> mAchievements = new Dictionary<string, Achievement>();
	Dictionary<string, Leaderboard> mLeaderboards = new Dictionary<string, Leaderboard>();
	HashSet<string> mCompleted = new HashSet<string>();

	public void Init(AchievementSerializer serializer) { Serializer = serializer; }

	/// <summary>
	/// The achievements restored complete are known as such: they raise no AchievementCompleted.
	/// </summary>
	public void SetAchievements(Dictionary<string, Achievement> achievements) {
		mAchievements = achievements;
		mCompleted.Clear();
		foreach (Achievement achievement in achievements.Values) {
			if (achievement.Completed) mCompleted.Add(achievement.ID);
		}
	}

	public void SetLeaderboards(Dictionary<string, Leaderboard> leaderboards) { mLeaderboards = leaderboards; }

	public T Get<T>(string id) where T : Achievement { return mAchievements[id] as T; }

	public void ReportProgress(Achievement achievement) {
		if (achievement.Completed && mCompleted.Add(achievement.ID)) {
			Debug.Log("Achievement completed: " + achievement);
			if (AchievementCompleted != null) AchievementCompleted(achievement.ID);
		}
	}

	public void ReportScore(string leaderboardID, long score) { mLeaderboards[leaderboardID].ReportScore(score); }

	public void AuthenticatePlayerIfPossible() { Debug.Log("Achievements: no platform sign-in here, progress stays on this device"); }

	public void ShowAchievements() {
		Debug.Log("Achievements (the platform's page is not available here):");
		foreach (Achievement achievement in mAchievements.Values) {
			Debug.Log(string.Format("  {0} {1}%", achievement, achievement.GetProgress()));
		}
	}

	public void ShowDefaultLeaderboard() {
		foreach (Leaderboard leaderboard in mLeaderboards.Values) leaderboard.Show();
	}

	public void ShowLeaderboard(string leaderboardID) {
		Debug.Log(string.Format("Leaderboard {0} (the platform's page is not available here): best {1}", leaderboardID, mLeaderboards[leaderboardID].Score));
	}
}
