/// <summary>
/// The three katas; KataController picks one at random, uses it as an index into its three-slot
/// arrays and plays the clip of the same name.
/// </summary>
public enum Kata
{
    Kata1, Kata2, Kata3
}
