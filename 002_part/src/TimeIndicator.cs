/// <summary>
/// The level timer of the in-game HUD; it runs once the intro's cinematic bars are gone.
/// Declared from its callers; no behaviour yet.
/// </summary>
public class TimeIndicator
{
    public enum TimerState
    {
        Stopped, TimeRunning
    }

    private static TimeIndicator mInstance;

    public static TimeIndicator Instance
    {
        get { return mInstance ?? (mInstance = new TimeIndicator()); }
    }

    public void ChangeState(TimerState State)
    {
    }

    public void Reset()
    {
    }
}
