using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Reads config/config.json from the streaming assets once: the template, the languages (the first
/// is the default), the inactivity timeout, the kiosk's GPS position and the other settings.
/// </summary>
public static class ConfigurationManager
{
    private const string cConfigPath = "config/config.json";

    private static JSONNode mConfig;

    private static JSONNode Config
    {
        get
        {
            if (mConfig == null)
            {
                mConfig = JSON.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, cConfigPath)));
            }
            return mConfig;
        }
    }

    public static string GetTemplate()
    {
        return Config["template"].Value;
    }

    public static List<string> GetLanguages()
    {
        return Utils.CreateListFromJSONTable(Config["languages"]);
    }

    /// <summary>
    /// Seconds without input before the menu goes home.
    /// </summary>
    public static float Timeout
    {
        get { return Config["timeout"].AsFloat; }
    }

    /// <summary>
    /// Where the kiosk stands: "tabCoord" as [latitude, longitude].
    /// </summary>
    public static GPSCoords TabCoord
    {
        get { return new GPSCoords(Config["tabCoord"]); }
    }

    /// <summary>
    /// Any other top-level setting (map, terrain, camera, data, modules, openClose).
    /// </summary>
    public static JSONNode GetValue(string pKey)
    {
        return Config[pKey];
    }
}
