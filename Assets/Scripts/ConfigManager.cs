using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads a config text: one "name = value" entry a line, for example
/// "ASSET_SERVER_REVISION = 1234". Empty lines and lines starting with '#' are skipped; a line
/// without '=' gives a Node with no value.
/// </summary>
public static class ConfigManager
{
    public static List<Node> getConfig(TextAsset Config)
    {
        List<Node> nodes = new List<Node>();
        if (Config == null)
        {
            return nodes;
        }
        foreach (string line in Config.text.Split('\n'))
        {
            string entry = line.Trim();
            if (entry.Length == 0 || entry.StartsWith("#"))
            {
                continue;
            }
            int separator = entry.IndexOf('=');
            if (separator < 0)
            {
                nodes.Add(new Node { name = entry });
            }
            else
            {
                nodes.Add(new ValueNode { name = entry.Substring(0, separator).Trim(), value = entry.Substring(separator + 1).Trim() });
            }
        }
        return nodes;
    }
}
