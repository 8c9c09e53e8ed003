/// <summary>
/// Active is 0, so an unset field of this type reads Active, not Inactive.
/// </summary>
public enum LinkedElementActiveStatus
{
    Active, Inactive
}
