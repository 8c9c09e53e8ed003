/*
 * Stores a leaderboard's best score through the achievement manager's serializer under its ID, and
 * Reset writes zero.
 */
using System;

public sealed class Leaderboard {
	public Leaderboard(string id) {
		ID = id;
	}
	
	public string ID { get; private set; }
	
	public void Reset() {
		AchievementManager.Instance.Serializer.SaveLong(ID, 0L);
	}
	
	public long Score {
		get { return AchievementManager.Instance.Serializer.LoadLong(ID, 0L); }
		// Keeps the higher value, so reporting 40 after 50 leaves 50 stored.
		set { AchievementManager.Instance.Serializer.SaveLong(ID, Math.Max(value, Score)); }
	}
	
	public void ReportScore(long score) { Score = score; }

	public void Show() {
		AchievementManager.Instance.ShowLeaderboard(ID);
	}
}
