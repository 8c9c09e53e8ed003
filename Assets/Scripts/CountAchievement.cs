/*
 * Counts toward a target, restored from the Serializer when built and saved through
 * ReportProgress; AchievementManager.Init must run first, since the constructor reads its
 * Serializer.
 */
using System;

/// <summary>
/// Completed once the count, kept across levels and sessions, reaches the target.
/// </summary>
public class CountAchievement : Achievement {
	public CountAchievement(string id, int target, bool hidden) : base(id, hidden) {
		this.target = target;
		count = AchievementManager.Instance.Serializer.LoadInt(ID, 0);
	}

	public int target { get; protected set; }

	public int count { get; protected set; }

	/// <summary>
	/// Clamped at target: with count 8 and target 10, adding 5 gives 10.
	/// </summary>
	public void AddToCount(int value) { count = Math.Min(count + value, target); }

	public override float GetProgress() {
		if (count >= target) return 100f;
		return (float)count/target*100f;
	}

	public override void Reset() { count = 0; }

	public override void SaveToProfile() { AchievementManager.Instance.Serializer.SaveInt(ID, count); }

	public override void RestoreProgress(float progress) {
		// Truncates: 37.5 percent of a target of 8 gives a count of 3.
		if (progress == 100f) count = target;
		else count = (int)(progress*target*.01f);
	}

	protected override string Describe() { return string.Format("count={0}, target={1}", count, target); }
}
