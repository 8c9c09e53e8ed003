/// <summary>
/// Either done or not: Trigger sets the flag, progress reads 100 or 0, and the flag is loaded and
/// saved as a bool under the ID. RestoreProgress treats only exactly 100 as done.
/// </summary>
public class SingleTrigger : Achievement {
	public SingleTrigger(string id, bool hidden) : base(id, hidden) {
		trigerred = AchievementManager.Instance.Serializer.LoadBool(ID, false);
	}
	
	public bool trigerred { get; protected set; }
	
	public virtual void Trigger() { trigerred = true; }
	public override float GetProgress() { return trigerred ? 100f : 0f; }
	public override void Reset() {	trigerred = false; }

	public override void SaveToProfile() { AchievementManager.Instance.Serializer.SaveBool(ID, trigerred); }
	public override void RestoreProgress(float progress) { trigerred = progress == 100f; }
	protected override string Describe() { return string.Format("trigerred={0}", trigerred); }
}
