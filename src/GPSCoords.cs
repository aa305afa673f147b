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
    /// Mean Earth radius in metres; the Earth is taken as a sphere, which is close enough over the
    /// few kilometres of a map.
    /// </summary>
    public const double EarthRadius = 6371000.0;

    /// <summary>
    /// Metres along a meridian for one degree of latitude (about 111 km).
    /// </summary>
    public const double MetresPerDegree = EarthRadius * Math.PI / 180.0;

    public double latitude;
    public double longitude;
    public double altitude;

    /// <summary>
    /// The point ToVector3() measures from. The coordinate system sets it to the map origin when it
    /// is created; while it is null, ToVector3() measures from latitude 0 and longitude 0.
    /// </summary>
    public static GPSCoords Reference { get; set; }
    #endregion

    #region Constructor

    public GPSCoords()
    {
    }

    public GPSCoords(double pLatitude, double pLongitude, double pAltitude = 0)
    {
        latitude = pLatitude;
        longitude = pLongitude;
        altitude = pAltitude;
    }

    /// <summary>
    /// From [latitude, longitude] or [latitude, longitude, altitude]; latitude 0, longitude 0 when
    /// the node is not such an array.
    /// </summary>
    public GPSCoords(JSONNode pNode)
    {
        GPSCoords lParsed = Parse(pNode);
        if (lParsed == null)
        {
            Debug.LogWarning("Not a GPS position [latitude, longitude] : " + (pNode != null ? pNode.ToString() : "null"));
            return;
        }
        latitude = lParsed.latitude;
        longitude = lParsed.longitude;
        altitude = lParsed.altitude;
    }
    #endregion

    #region publicFunction

    /// <summary>
    /// The position in metres from Reference: x east, y the altitude, z north (a local flat frame
    /// around the reference). The distance between two results is the distance in metres.
    /// </summary>
    public Vector3 ToVector3()
    {
        return ToVector3(Reference);
    }

    /// <summary>
    /// The position in metres from pOrigin: x east, y the altitude, z north. East-west distances
    /// use the origin's latitude, so all points of a map share one flat frame. A null origin is
    /// latitude 0, longitude 0.
    /// </summary>
    public Vector3 ToVector3(GPSCoords pOrigin)
    {
        double lOriginLat = pOrigin != null ? pOrigin.latitude : 0.0;
        double lOriginLon = pOrigin != null ? pOrigin.longitude : 0.0;
        double lEast = (longitude - lOriginLon) * MetresPerDegree * Math.Cos(lOriginLat * Math.PI / 180.0);
        double lNorth = (latitude - lOriginLat) * MetresPerDegree;
        return new Vector3((float)lEast, (float)altitude, (float)lNorth);
    }

    /// <summary>
    /// The inverse of ToVector3(pOrigin): metres east (x), altitude (y) and metres north (z) from
    /// pOrigin back to a GPS position.
    /// </summary>
    public static GPSCoords FromVector3(Vector3 pMetres, GPSCoords pOrigin)
    {
        double lOriginLat = pOrigin != null ? pOrigin.latitude : 0.0;
        double lOriginLon = pOrigin != null ? pOrigin.longitude : 0.0;
        double lCos = Math.Cos(lOriginLat * Math.PI / 180.0);
        double lLat = lOriginLat + pMetres.z / MetresPerDegree;
        // At the poles the east-west scale is zero; the longitude then stays the origin's.
        double lLon = lCos > 1e-9 ? lOriginLon + pMetres.x / (MetresPerDegree * lCos) : lOriginLon;
        return new GPSCoords(lLat, lLon, pMetres.y);
    }

    /// <summary>
    /// Reads [latitude, longitude] or [latitude, longitude, altitude]; null when the node is not
    /// an array of at least two numbers.
    /// </summary>
    public static GPSCoords Parse(JSONNode pNode)
    {
        if (pNode == null || pNode.Count < 2)
        {
            return null;
        }

        double lLat;
        double lLon;
        if (!TryReadNumber(pNode[0], out lLat) || !TryReadNumber(pNode[1], out lLon))
        {
            return null;
        }

        double lAlt;
        if (pNode.Count < 3 || !TryReadNumber(pNode[2], out lAlt))
        {
            lAlt = 0;
        }
        return new GPSCoords(lLat, lLon, lAlt);
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "({0:F6}, {1:F6}, {2:F1} m)", latitude, longitude, altitude);
    }
    #endregion

    #region privateFunction

    /// <summary>
    /// Reads the number's own text so that no precision is lost through a float.
    /// </summary>
    private static bool TryReadNumber(JSONNode pNode, out double pValue)
    {
        pValue = 0;
        if (pNode == null)
        {
            return false;
        }
        return double.TryParse(pNode.Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out pValue);
    }
    #endregion
}
