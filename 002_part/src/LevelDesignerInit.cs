/// <summary>
/// Level-editor set-up: registers the move handles of the elements and checks the platforms.
/// Declared from its callers; no behaviour yet.
/// </summary>
public static class LevelDesignerInit
{
    public static void AddComponents(MoveComponent Component)
    {
    }

    public static void RemoveComponents(MoveComponent Component)
    {
    }

    /// <summary>
    /// Checks that no two platforms of the loaded level overlap.
    /// </summary>
    public static void ValidatePlatformOverstacking()
    {
    }
}
