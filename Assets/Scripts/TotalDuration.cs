/*
 * Adds up play time over Start and Stop pairs toward targetTime and stores the total as a float
 * under the ID. Calling Stop without a Start adds the time since startup, because startTime begins
 * at zero.
 */
using System;

public class TotalDuration : Achievement {
	public TotalDuration(string id, float targetTime, bool hidden) : base(id, hidden) {
		startTime = 0f;
		this.targetTime = targetTime;
		totalTime = AchievementManager.Instance.Serializer.LoadFloat(ID, 0f);
	}
	
	public float totalTime { get; protected set; }

	public float startTime { get; protected set; }

	public float targetTime { get; protected set; }

	public void Start() {
		startTime = UnityEngine.Time.time;
	}

	public void Stop() {
		totalTime += UnityEngine.Time.time - startTime;
		// Capping keeps progress at or below 100.
		totalTime = Math.Min(totalTime, targetTime);
	}

	public override float GetProgress() {
		// For example, 30 seconds of a 120-second target gives 25.
		return totalTime/targetTime*100f;
	}

	/// <summary>
	/// Leaves startTime as it is, so a Stop after a reset still counts from the last Start.
	/// </summary>
	public override void Reset() {
		totalTime = 0f;
	}

	public override void SaveToProfile() { AchievementManager.Instance.Serializer.SaveFloat(ID, totalTime); }

	public override void RestoreProgress(float progress) {
		// Turns a percentage back into seconds, so 50 with target 120 gives 60.
		if (progress == 100f) totalTime = targetTime;
		else totalTime = progress*targetTime*.01f;
	}
	
	protected override string Describe() { return string.Format("totalTime={0}, startTime={1}, targetTime={2}", totalTime, startTime, targetTime); }
}
