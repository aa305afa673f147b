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

    public float Scale { get; private set; }
    #endregion

    #region Constructor

    public FlatCoordinatesSystem()
    {
        JSONNode lMap = ConfigurationManager.GetValue("map");
        mOrigin = new GPSCoords(lMap["origin"]);
        Scale = lMap["scale"].AsFloat;
        // GPSCoords.ToVector3() measures from the map origin too, so its metres match the world's.
        GPSCoords.Reference = mOrigin;
    }
    #endregion

    #region publicFunction

    public Vector3 GPSToWorld(GPSCoords pCoords)
    {
        return pCoords.ToVector3(mOrigin) * Scale;
    }

    public GPSCoords[] WorldToGPS(Vector3[] pPositions)
    {
        GPSCoords[] lResult = new GPSCoords[pPositions.Length];
        for (int i = 0; i < pPositions.Length; i++)
        {
            lResult[i] = GPSCoords.FromVector3(pPositions[i] / Scale, mOrigin);
        }
        return lResult;
    }
    #endregion
}
