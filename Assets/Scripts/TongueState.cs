/// <summary>
/// Seven tongue states, declared from Inactive to WaitingForReopeningMouth, so their values run 0
/// to 6.
/// </summary>
public enum TongueState
{
    Inactive, WaitingOpeningMouth, IncreasingLength, Active, DecreasingLength, WaitingClosingMouth, WaitingForReopeningMouth
}
