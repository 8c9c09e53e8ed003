/// <summary>
/// Base of the achievements: an id, a hidden flag and a progress in percent (100 = completed).
/// ReportProgress saves the progress and hands it to the AchievementManager.
/// </summary>
public abstract class Achievement {
	protected Achievement(string id, bool hidden) {
		ID = id;
		this.hidden = hidden;
	}

	public string ID { get; private set; }

	public bool hidden { get; private set; }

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
