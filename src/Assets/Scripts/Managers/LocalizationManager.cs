/*
 * Loads the "Localization" text resource once, on first use of Instance, into a key-to-text
 * dictionary. Lookups of an unknown key return the key itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizationManager
{
    private static LocalizationManager _instance;
    private Dictionary<string, string> _resourceStrings;

    public LocalizationManager()
    {
        // One "Key=Text" a line
        _resourceStrings = new Dictionary<string, string>();
        foreach (var line in Resources.Load<TextAsset>("Localization").text.Split('\n'))
        {
            // Splits on the first '=', so the text may contain '='. Lines without '=' or starting
            // with it are skipped, a later duplicate key overwrites an earlier one, and Trim
            // removes a trailing '\r'.
            int separatorIndex = line.IndexOf('=');
            if (separatorIndex > 0)
            {
                _resourceStrings[line.Substring(0, separatorIndex).Trim()] = line.Substring(separatorIndex + 1).Trim();
            }
        }
    }

    public static LocalizationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LocalizationManager();
            }
            return _instance;
        }
    }

    public string GetResourceString(string key)
    {
        string resourceString;
        return _resourceStrings.TryGetValue(key, out resourceString) ? resourceString : key;
    }
}
