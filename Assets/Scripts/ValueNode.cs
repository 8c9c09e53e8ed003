/// <summary>
/// A config entry that holds a value.
/// </summary>
public class ValueNode : Node
{
    public string value;
}
