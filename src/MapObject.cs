using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The 3D object of a data node on the map, made from the node's "geometry" (GPS coordinates):
/// {"type": "point", "coordinates": [lat, lon]}, {"type": "track", "coordinates": [[lat, lon], ...]},
/// {"type": "multitrack", "coordinates": [[[lat, lon], ...], ...]} or {"type": "zone",
/// "coordinates": [[lat, lon], ...]}. The nodes of every language that share a Url share one
/// object, whose Data is the first of them.
/// </summary>
public abstract class MapObject
{
    #region Variable

    /// <summary>
    /// Modes of the object's look; the simulation also sets 2 while it plays.
    /// </summary>
    public enum IdObjectMode
    {
        NORMAL = 0,
        HIGHLIGHT = 1
    }

    /// <summary>
    /// Smallest radius framed, in metres (a point is framed as a circle of that radius).
    /// </summary>
    private const float cMinFrameRadius = 100f;

    private static Dictionary<string, MapObject> mObjectsByUrl = new Dictionary<string, MapObject>();

    public DataNode Data { get; private set; }
    public GameObject gameObject { get; protected set; }

    /// <summary>
    /// The last mode set.
    /// </summary>
    public int Mode { get; private set; }

    /// <summary>
    /// The display that shows and hides this object.
    /// </summary>
    public Display3D RefModule { get; private set; }
    #endregion

    #region Constructor

    protected MapObject(DataNode pData)
    {
        Data = pData;
        RefModule = BaseApplication.GetInstance().Disp3D;
    }
    #endregion

    #region Factory

    /// <summary>
    /// Sets node.MapObject from the node's geometry (none without one); a node whose Url already
    /// has an object (the same place in another language) gets that one.
    /// </summary>
    public static void Create(DataNode pNode)
    {
        JSONNode lGeometry = pNode.JSONNode["geometry"];
        if (lGeometry == null)
        {
            return;
        }

        MapObject lObject;
        if (!mObjectsByUrl.TryGetValue(pNode.Url, out lObject))
        {
            switch (lGeometry["type"].Value)
            {
                case "point":
                    lObject = new Point(pNode);
                    break;
                case "track":
                    lObject = new Track(pNode);
                    break;
                case "multitrack":
                    lObject = new MultiTrack(pNode);
                    break;
                case "zone":
                    lObject = new Zone(pNode);
                    break;
                default:
                    return;
            }
            lObject.Build(lGeometry["coordinates"]);
            lObject.ApplyMode((int)IdObjectMode.NORMAL);
            mObjectsByUrl[pNode.Url] = lObject;
        }
        pNode.MapObject = lObject;
    }

    public static List<MapObject> GetAll()
    {
        return new List<MapObject>(mObjectsByUrl.Values);
    }
    #endregion

    #region publicFunction

    public void SetMode(IdObjectMode pMode)
    {
        SetMode((int)pMode);
    }

    /// <summary>
    /// 0 normal, 1 highlighted, 2 while a simulation plays: the object's look follows.
    /// </summary>
    public void SetMode(int pMode)
    {
        Mode = pMode;
        ApplyMode(pMode);
    }

    /// <summary>
    /// A camera position that frames the object at the camera's current yaw, looking down
    /// CameraManager.BasePitch degrees: far enough for the object's box to fit the field of view,
    /// its height above the ground kept between the camera's minAltitudeAboveTerrain and
    /// maxAltitude. A viewpoint saved by the POV module for the Url wins.
    /// </summary>
    public Vector3 GetCamPositionToViewObject()
    {
        POVModule lPov;
        Vector3 lSaved;
        if (BaseApplication.GetModule(out lPov) && lPov.GetPosForURL(Data.Url, out lSaved))
        {
            return lSaved;
        }

        BaseApplication lApp = BaseApplication.GetInstance();
        CameraManager lCam = lApp.CameraMgr;
        float lScale = lApp.CoordSystem.Scale;
        Bounds lBounds = GetBounds();

        // Half the smaller angle of view, from the vertical field of view and the viewport's shape.
        Camera lCamera = lCam.GetCamera();
        float lAspect = (lCamera.rect.width * Screen.width) / (lCamera.rect.height * Screen.height);
        float lHalfVertical = lCamera.fieldOfView * 0.5f * Mathf.Deg2Rad;
        float lHalfAngle = Mathf.Min(lHalfVertical, Mathf.Atan(Mathf.Tan(lHalfVertical) * lAspect));

        float lRadius = Mathf.Max(lBounds.extents.magnitude, cMinFrameRadius * lScale);
        float lDistance = lRadius / Mathf.Sin(lHalfAngle);
        float lHeight = lDistance * Mathf.Sin(CameraManager.BasePitch * Mathf.Deg2Rad) / lScale;

        // Heights are measured from the ground under the object's centre.
        Vector3 lGround = lApp.WorldMng.VerticalProjectPositionsOnTerrain(lBounds.center);
        float lAboveGround = Mathf.Clamp(lHeight + (lBounds.center.y - lGround.y) / lScale, lCam.minAltitudeAboveTerrain, lCam.maxAltitude);
        Vector3 lPosition = lCam.CenteringCoordsOn(lGround, lAboveGround);

        // A slope between the camera and the object must not hide the camera in the ground.
        Vector3 lUnder = lApp.WorldMng.VerticalProjectPositionsOnTerrain(lPosition);
        lPosition.y = Mathf.Max(lPosition.y, lUnder.y + lCam.minAltitudeAboveTerrain * lScale);
        return lPosition;
    }

    /// <summary>
    /// The object's world box.
    /// </summary>
    public abstract Bounds GetBounds();
    #endregion

    #region protectedFunction

    /// <summary>
    /// Builds the object from the geometry's coordinates.
    /// </summary>
    protected abstract void Build(JSONNode pCoordinates);

    /// <summary>
    /// Changes the object's look for the mode.
    /// </summary>
    protected abstract void ApplyMode(int pMode);

    /// <summary>
    /// The world positions on the ground of a list of GPS positions.
    /// </summary>
    protected static Vector3[] ReadGroundPositions(JSONNode pCoordinates)
    {
        BaseApplication lApp = BaseApplication.GetInstance();
        Vector3[] lPositions = new Vector3[pCoordinates.Count];
        for (int i = 0; i < lPositions.Length; i++)
        {
            lPositions[i] = lApp.WorldMng.VerticalProjectPositionsOnTerrain(lApp.CoordSystem.GPSToWorld(new GPSCoords(pCoordinates[i])));
        }
        return lPositions;
    }

    /// <summary>
    /// The box around world positions.
    /// </summary>
    protected static Bounds BoundsOf(Vector3[] pPositions)
    {
        Bounds lBounds = new Bounds(pPositions[0], Vector3.zero);
        foreach (Vector3 lPosition in pPositions)
        {
            lBounds.Encapsulate(lPosition);
        }
        return lBounds;
    }
    #endregion
}
