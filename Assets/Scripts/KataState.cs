/// <summary>
/// None is 0, the default, and Intro, Kata and Outro take the values 1 to 3 in order.
/// </summary>
public enum KataState
{
    None, Intro, Kata, Outro
}
