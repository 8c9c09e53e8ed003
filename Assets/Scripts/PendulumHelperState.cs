/// <summary>
/// Inactive is 0, the default, OpportunityWindow is 1 and BestZone is 2.
/// </summary>
public enum PendulumHelperState
{
    Inactive, OpportunityWindow, BestZone
}
