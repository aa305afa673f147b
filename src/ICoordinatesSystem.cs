using UnityEngine;

/// <summary>
/// Converts between GPS positions and world positions of the 3D map.
/// </summary>
public interface ICoordinatesSystem
{
    /// <summary>
    /// World units per metre.
    /// </summary>
    float Scale { get; }

    /// <summary>
    /// The world position of a GPS position; y is its altitude times Scale.
    /// </summary>
    Vector3 GPSToWorld(GPSCoords pCoords);

    /// <summary>
    /// The GPS positions of world positions, in the same order; the altitude is y divided by Scale.
    /// </summary>
    GPSCoords[] WorldToGPS(Vector3[] pPositions);
}
