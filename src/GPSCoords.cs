using System;
using System.Globalization;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// A GPS position: latitude and longitude in degrees, altitude in metres. In JSON it is an array
/// [latitude, longitude] or [latitude, longitude, altitude].
/// </summary>
public class GPSCoords
{
    #region Variable

    /// <summary>
    /// Metres along a meridian for one degree of latitude (the Earth as a sphere of radius 6371 km).
    /// </summary>
    private const double cMetresPerDegree = 6371000.0 * Math.PI / 180.0;

    public double latitude;
    public double longitude;
    public double altitude;

    /// <summary>
    /// The point ToVector3() measures from: the map origin, set by the coordinate system.
    /// </summary>
    public static GPSCoords Reference;
    #endregion

    #region Constructor

    public GPSCoords(double pLatitude, double pLongitude, double pAltitude)
    {
        latitude = pLatitude;
        longitude = pLongitude;
        altitude = pAltitude;
    }

    public GPSCoords(JSONNode pNode) : this(ReadNumber(pNode[0]), ReadNumber(pNode[1]), ReadNumber(pNode[2]))
    {
    }
    #endregion

    #region publicFunction

    /// <summary>
    /// The position in metres from Reference: x east, y the altitude, z north.
    /// </summary>
    public Vector3 ToVector3()
    {
        return ToVector3(Reference);
    }

    /// <summary>
    /// The position in metres from pOrigin: x east, y the altitude, z north. East-west distances
    /// use the origin's latitude, so all points of a map share one flat frame.
    /// </summary>
    public Vector3 ToVector3(GPSCoords pOrigin)
    {
        double lEast = (longitude - pOrigin.longitude) * cMetresPerDegree * Math.Cos(pOrigin.latitude * Math.PI / 180.0);
        double lNorth = (latitude - pOrigin.latitude) * cMetresPerDegree;
        return new Vector3((float)lEast, (float)altitude, (float)lNorth);
    }

    /// <summary>
    /// The inverse of ToVector3(pOrigin).
    /// </summary>
    public static GPSCoords FromVector3(Vector3 pMetres, GPSCoords pOrigin)
    {
        double lLat = pOrigin.latitude + pMetres.z / cMetresPerDegree;
        double lLon = pOrigin.longitude + pMetres.x / (cMetresPerDegree * Math.Cos(pOrigin.latitude * Math.PI / 180.0));
        return new GPSCoords(lLat, lLon, pMetres.y);
    }
    #endregion

    #region privateFunction

    /// <summary>
    /// The number's own text, so that no precision is lost through a float; 0 when missing.
    /// </summary>
    private static double ReadNumber(JSONNode pNode)
    {
        double lValue;
        double.TryParse(pNode.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out lValue);
        return lValue;
    }
    #endregion
}
