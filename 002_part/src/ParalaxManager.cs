/// <summary>
/// Shows the parallax background group of the level being played ("Chapter_c-n").
/// Declared from its callers; no behaviour yet.
/// </summary>
public class ParalaxManager
{
    private static ParalaxManager mInstance;

    public static ParalaxManager Instance
    {
        get { return mInstance ?? (mInstance = new ParalaxManager()); }
    }

    public void SetCurrentGroup(string GroupName)
    {
    }
}
