/// <summary>
/// None has the value 0, so an unset field of this type reads None.
/// </summary>
public enum InputRecorded
{
    None, Tap, Trace
}
