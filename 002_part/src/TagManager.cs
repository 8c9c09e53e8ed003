/// <summary>
/// Localised texts: Get returns the text of a tag (Tags.Text, or its name such as "T_OK") in the
/// current language. Declared from its callers; no behaviour yet.
/// </summary>
public class TagManager
{
    private static TagManager mInstance;

    public static TagManager instance
    {
        get { return mInstance ?? (mInstance = new TagManager()); }
    }

    public string defaultLanguage = "en";

    public string Get(Tags.Text Tag)
    {
        return Get(Tag.ToString());
    }

    public string Get(string Tag)
    {
        return string.Empty;
    }
}
