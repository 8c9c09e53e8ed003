/// <summary>
/// Base of the achievements: an id and a progress in percent (100 = completed). The hidden flag is
/// for the platform's achievement page, which this build has not (AchievementManager).
/// ReportProgress saves the progress and hands it to the AchievementManager.
/// </summary>
public abstract class Achievement {
	protected Achievement(string id, bool hidden) {
		ID = id;
	}

	public string ID { get; private set; }

	public bool Completed { get { return GetProgress() >= 100f; } }

	public abstract float GetProgress();
	public abstract void Reset();
	public abstract void SaveToProfile();
	public abstract void RestoreProgress(float progress);
	protected abstract string Describe();

	public void ReportProgress() {
		SaveToProfile();
		AchievementManager.Instance.ReportProgress(this);
	}

	public override string ToString() { return string.Format("[{0}: {1}]", ID, Describe()); }
}
