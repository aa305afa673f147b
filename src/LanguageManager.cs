using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The current language and its strings, read from languages/&lt;code&gt;.json.
/// </summary>
public static class LanguageManager
{
    private const string cLanguageFolder = "languages";

    private static string mCurrentLanguage;
    private static Dictionary<string, JSONNode> mStrings = new Dictionary<string, JSONNode>();

    /// <summary>
    /// Starts as the first configured language.
    /// </summary>
    public static string CurrentLanguage
    {
        get
        {
            if (mCurrentLanguage == null)
            {
                mCurrentLanguage = ConfigurationManager.GetLanguages()[0];
            }
            return mCurrentLanguage;
        }
        set { mCurrentLanguage = value; }
    }

    /// <summary>
    /// The string of that key in the current language; a missing key gives the key itself.
    /// </summary>
    public static string GetValue(string pKey)
    {
        string lLanguage = CurrentLanguage;
        if (!mStrings.ContainsKey(lLanguage))
        {
            string lPath = Path.Combine(Application.streamingAssetsPath, cLanguageFolder, lLanguage + ".json");
            mStrings[lLanguage] = File.Exists(lPath) ? JSON.Parse(File.ReadAllText(lPath)) : JSON.Parse("{}");
        }

        JSONNode lValue = mStrings[lLanguage][pKey];
        if (lValue == null)
        {
            Debug.LogWarning("No string for " + pKey + " in " + lLanguage);
            return pKey;
        }
        return lValue.Value;
    }
}
