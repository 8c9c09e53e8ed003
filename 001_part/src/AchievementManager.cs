using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the achievements and leaderboards by id and talks to the platform's achievement service.
/// Declared from its callers: ReportProgress, ReportScore, the Show* calls and
/// AuthenticatePlayerIfPossible have no behaviour yet.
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

	public void Init(AchievementSerializer serializer) { Serializer = serializer; }

	public void SetAchievements(Dictionary<string, Achievement> achievements) { mAchievements = achievements; }

	public void SetLeaderboards(Dictionary<string, Leaderboard> leaderboards) { mLeaderboards = leaderboards; }

	public T Get<T>(string id) where T : Achievement { return mAchievements[id] as T; }

	public void ReportProgress(Achievement achievement) { }

	public void ReportScore(string leaderboardID, long score) { }

	public void AuthenticatePlayerIfPossible() { }

	public void ShowAchievements() { }

	public void ShowDefaultLeaderboard() { }

	public void ShowLeaderboard(string leaderboardID) { }
}
