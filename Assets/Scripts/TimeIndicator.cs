/// <summary>
/// The state of the level timer of the in-game HUD: stopped until the intro's cinematic bars are
/// gone, running after, stopped again by Reset when a level starts or ends.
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

    public TimerState State { get; private set; }

    public void ChangeState(TimerState State)
    {
        this.State = State;
    }

    public void Reset()
    {
        State = TimerState.Stopped;
    }
}
