using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Localised texts: Get returns the text of a tag (Tags.Text, or its name such as "T_OK") in the
/// language Localization picks. The texts are read on first use from Resources/Localization/<language>
/// ("tag=text" lines, "\n" for a line break), falling back to the default language's table. A tag
/// with no text comes back as its name.
/// </summary>
public class TagManager
{
    private static TagManager mInstance;

    public static TagManager instance
    {
        get { return mInstance ?? (mInstance = new TagManager()); }
    }

    public string defaultLanguage = "en";

    private Dictionary<string, string> mTexts;

    public string Get(Tags.Text Tag)
    {
        return Get(Tag.ToString());
    }

    public string Get(string Tag)
    {
        if (mTexts == null)
        {
            mTexts = new Dictionary<string, string>();
            TextAsset table = Resources.Load("Localization/" + Localization.GetCurrentLanguage().ToLower()) as TextAsset
                              ?? Resources.Load("Localization/" + defaultLanguage) as TextAsset;
            foreach (string line in table.text.Split('\n'))
            {
                int separator = line.IndexOf('=');
                if (separator > 0 && !line.StartsWith("//"))
                {
                    mTexts[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r').Replace("\\n", "\n");
                }
            }
        }
        string text;
        return mTexts.TryGetValue(Tag, out text) ? text : Tag;
    }
}
