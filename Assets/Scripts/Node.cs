/// <summary>
/// An entry of a config file read by ConfigManager.
/// </summary>
public class Node
{
    public string name;
}
