using SimpleJSON;
using UnityEngine;

/// <summary>
/// A flat map around an origin: world x grows east, z grows north, y is the altitude; one metre is
/// Scale world units. The origin is world (0, 0, 0) and the terrain grid's south-west corner.
/// Configuration (config.json): "map": {"origin": [latitude, longitude], "scale": world units per metre}.
/// </summary>
public class FlatCoordinatesSystem : ICoordinatesSystem
{
    #region Variable

    private readonly GPSCoords mOrigin;
    private readonly float mScale;

    public float Scale { get { return mScale; } }

    /// <summary>
    /// The GPS position of world (0, 0, 0).
    /// </summary>
    public GPSCoords Origin { get { return mOrigin; } }
    #endregion

    #region Constructor

    /// <summary>
    /// Reads "map" from the configuration. Without an origin the kiosk's position (TabCoord) is
    /// the origin; without a positive scale one world unit is one metre.
    /// </summary>
    public FlatCoordinatesSystem() : this(ReadOrigin(), ReadScale())
    {
    }

    public FlatCoordinatesSystem(GPSCoords pOrigin, float pScale)
    {
        mOrigin = pOrigin ?? new GPSCoords(0, 0);
        mScale = pScale > 0 ? pScale : 1f;
        // GPSCoords.ToVector3() measures from the map origin too, so its metres match the world's.
        GPSCoords.Reference = mOrigin;
    }
    #endregion

    #region publicFunction

    public Vector3 GPSToWorld(GPSCoords pCoords)
    {
        if (pCoords == null)
        {
            return Vector3.zero;
        }
        return pCoords.ToVector3(mOrigin) * mScale;
    }

    public GPSCoords[] WorldToGPS(Vector3[] pPositions)
    {
        if (pPositions == null)
        {
            return new GPSCoords[0];
        }

        GPSCoords[] lResult = new GPSCoords[pPositions.Length];
        for (int i = 0; i < pPositions.Length; i++)
        {
            lResult[i] = GPSCoords.FromVector3(pPositions[i] / mScale, mOrigin);
        }
        return lResult;
    }
    #endregion

    #region privateFunction

    private static GPSCoords ReadOrigin()
    {
        JSONNode lMap = ConfigurationManager.GetValue("map");
        GPSCoords lOrigin = lMap != null ? GPSCoords.Parse(lMap["origin"]) : null;
        if (lOrigin == null)
        {
            Debug.LogWarning("config.json has no map origin: the kiosk position is the origin.");
            lOrigin = ConfigurationManager.TabCoord;
        }
        if (lOrigin != null)
        {
            // The origin is a ground position; its altitude has no meaning for the frame.
            lOrigin = new GPSCoords(lOrigin.latitude, lOrigin.longitude, 0);
        }
        return lOrigin;
    }

    private static float ReadScale()
    {
        JSONNode lMap = ConfigurationManager.GetValue("map");
        if (lMap != null && lMap["scale"] != null && lMap["scale"].AsFloat > 0)
        {
            return lMap["scale"].AsFloat;
        }
        Debug.LogWarning("config.json has no map scale: one world unit is one metre.");
        return 1f;
    }
    #endregion
}
