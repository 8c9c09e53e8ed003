/// <summary>
/// Fires when a time beats timeToBeat by less than tolerance. With timeToBeat 60 and tolerance 3, a
/// time of 58 gives delta 2 and triggers, while 61 gives -1 and 57 gives 3, and neither triggers.
/// </summary>
public class ThatWasClose : SingleTrigger {
	public ThatWasClose(string id, float tolerance, bool hidden) : base(id, hidden) {
		this.tolerance = tolerance;
	}
	
	public float tolerance { get; protected set; }

	public void TryBeatingAchieve(int time, int timeToBeat) {
		var delta = timeToBeat - time;
		if (delta < tolerance && delta >= 0) {
			Trigger();
		}
	}

	public override string ToString() { return string.Format("[ThatWasClose: tolerance={0}]", tolerance) + base.ToString(); }
	
	protected override string Describe() { return string.Format("tolerance={0} {1}", tolerance, base.Describe()); }
}
