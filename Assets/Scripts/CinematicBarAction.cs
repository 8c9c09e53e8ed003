/// <summary>
/// Inactive is listed first, so an unset field of this type holds it.
/// </summary>
public enum CinematicBarAction
{
    Inactive, In, Active, Out
}
