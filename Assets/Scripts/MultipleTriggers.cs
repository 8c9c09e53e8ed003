using System;

/// <summary>
/// Completed once triggered target times between two Restart calls (Restart keeps the count
/// when cumulative). Only the success is saved, and it latches.
/// </summary>
public class MultipleTriggers : Achievement {
	public MultipleTriggers(string id, int target, bool cumulative, bool hidden) : base(id, hidden) {
		this.target = target;
		this.cumulative = cumulative;
		succeeded = AchievementManager.Instance.Serializer.LoadBool(ID, false);
	}

	public int target { get; protected set; }

	public int count { get; protected set; }

	public bool cumulative { get; protected set; }

	bool succeeded { get; set; }

	public void Trigger() {
		count = Math.Min(count + 1, target);
		if (count == target) succeeded = true;
	}

	public void Restart() {
		if (!cumulative) count = 0;
	}

	public override float GetProgress() {
		if (succeeded || count >= target) return 100f;
		return (float)count/target*100f;
	}

	public override void Reset() {
		count = 0;
		succeeded = false;
	}

	public override void SaveToProfile() { AchievementManager.Instance.Serializer.SaveBool(ID, succeeded); }

	public override void RestoreProgress(float progress) { succeeded = progress == 100f; }

	protected override string Describe() { return string.Format("count={0}, target={1}, succeeded={2}", count, target, succeeded); }
}
