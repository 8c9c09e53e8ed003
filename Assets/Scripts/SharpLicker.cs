/*
 * Counts triggers toward a target, and Miss voids the count until Reset. The earned state is kept
 * in succeeded, which is loaded and saved as a bool under the ID and set only when a level
 * completes at full progress.
 */
using System;

public class SharpLicker : Achievement {
	public SharpLicker(string id, int target, bool hidden) : base(id, hidden) {
		succeeded = AchievementManager.Instance.Serializer.LoadBool(ID, false);
		missed = false;
		this.target = target;
	}
	
	public int target { get; protected set; }

	public int count { get; protected set; }

	public bool missed { get; protected set; }

	bool succeeded { get; set; }

	public virtual void Trigger() {
		// The count stops at target, and triggers after a miss are ignored.
		if (!missed) count = Math.Min(count + 1, target);
	}

	public void Miss() {
		missed = true;
	}

	public override float GetProgress() {
		// Earned comes first, so a later miss still reports 100.
		if (succeeded) return 100f;
		if (missed) return 0f;
		if (count == target) return 100f;
		// For example, count 3 with target 4 gives 75.
		return (float)count/target*100f;
	}
	
	/// <summary>
	/// Clears only the count and the miss, so an earned result stays.
	/// </summary>
	public override void Reset() {
		count = 0;
		missed = false;
	}

	public void OnLevelCompleted() {
		if (GetProgress() == 100f) succeeded = true;
		ReportProgress();
	}

	public override void SaveToProfile() {
		AchievementManager.Instance.Serializer.SaveBool(ID, succeeded);
	}
	
	public override void RestoreProgress(float progress) {
		succeeded = progress == 100f;
	}
	
	protected override string Describe() {
		return string.Format("count={0}, target={1}, missed={2}, succeeded={3}", count, target, missed, succeeded);
	}
}
