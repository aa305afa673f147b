using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The 3D object of a data node on the map, made from the node's "geometry" (GPS coordinates):
/// {"type": "point", "coordinates": [lat, lon]}, {"type": "track", "coordinates": [[lat, lon, alt?], ...]},
/// {"type": "multitrack", "coordinates": [[[lat, lon], ...], ...]} or {"type": "zone",
/// "coordinates": [[lat, lon], ...]}. One object exists per Url: the nodes of every language that
/// share a Url share it, and Data is the first of them.
/// </summary>
public abstract class MapObject
{
    #region Variable

    /// <summary>
    /// Modes of the object's look. The simulation also sets 2 (SIMULATION) while it plays.
    /// </summary>
    public enum IdObjectMode
    {
        NORMAL = 0,
        HIGHLIGHT = 1,
        SIMULATION = 2
    }

    /// <summary>
    /// Smallest radius framed, in metres: an object with no size (a point) is framed as a circle of
    /// that radius; bigger objects are framed from further away.
    /// </summary>
    private const float cMinFrameRadius = 100f;

    /// <summary>
    /// The map objects by Url, for the application that made them.
    /// </summary>
    private static Dictionary<string, MapObject> mObjectsByUrl = new Dictionary<string, MapObject>();
    private static BaseApplication mOwner;

    public DataNode Data { get; private set; }

    /// <summary>
    /// The object in the scene (null when it could not be built).
    /// </summary>
    public GameObject gameObject { get; protected set; }

    /// <summary>
    /// The last mode set (0 normal, 1 highlight, 2 simulation).
    /// </summary>
    public int Mode { get; private set; }

    /// <summary>
    /// The display that shows and hides this object.
    /// </summary>
    public Display3D RefModule { get; set; }

    /// <summary>
    /// True while the object is shown in the scene.
    /// </summary>
    public bool IsVisible { get { return gameObject != null && gameObject.activeSelf; } }
    #endregion

    #region Constructor

    protected MapObject(DataNode pData)
    {
        Data = pData;
        if (BaseApplication.GetInstance() != null)
        {
            RefModule = BaseApplication.GetInstance().Disp3D;
        }
    }
    #endregion

    #region Factory

    /// <summary>
    /// Builds the map object of a node from its geometry and sets node.MapObject. A node whose Url
    /// already has one (the same place in another language) gets that one. Null when the node has
    /// no geometry, an unknown type, or too few coordinates.
    /// </summary>
    public static MapObject Create(DataNode pNode)
    {
        if (pNode == null || pNode.JSONNode == null)
        {
            return null;
        }
        JSONNode lGeometry = pNode.JSONNode["geometry"];
        if (lGeometry == null)
        {
            return null;
        }

        ForgetObjectsOfOtherApplications();

        MapObject lExisting;
        if (pNode.Url != null && mObjectsByUrl.TryGetValue(pNode.Url, out lExisting))
        {
            pNode.MapObject = lExisting;
            return lExisting;
        }

        MapObject lObject;
        string lType = lGeometry["type"] != null ? lGeometry["type"].Value.Trim().ToLowerInvariant() : "";
        switch (lType)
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
                Debug.LogWarning("Unknown geometry type \"" + lType + "\" for " + pNode.Url);
                return null;
        }

        bool lBuilt;
        try
        {
            lBuilt = lObject.Build(lGeometry["coordinates"]);
            if (!lBuilt)
            {
                Debug.LogWarning("Geometry of " + pNode.Url + " has too few valid coordinates.");
            }
        }
        catch (System.Exception lE)
        {
            // One broken object (a missing view, a bad style) must not stop the others.
            Debug.LogError("Map object of " + pNode.Url + " not built : " + lE.Message);
            lBuilt = false;
        }
        if (!lBuilt)
        {
            if (lObject.gameObject != null)
            {
                Object.Destroy(lObject.gameObject);
            }
            return null;
        }

        if (pNode.Url != null)
        {
            mObjectsByUrl[pNode.Url] = lObject;
        }
        pNode.MapObject = lObject;
        return lObject;
    }

    /// <summary>
    /// Every map object made for the running application.
    /// </summary>
    public static List<MapObject> GetAll()
    {
        ForgetObjectsOfOtherApplications();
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
        if (gameObject != null)
        {
            ApplyMode(pMode);
        }
    }

    public void Show()
    {
        if (gameObject != null)
        {
            gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        if (gameObject != null)
        {
            gameObject.SetActive(false);
        }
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
        if (Data != null && BaseApplication.GetModule(out lPov) && lPov.GetPosForURL(Data.Url, out lSaved))
        {
            return lSaved;
        }

        BaseApplication lApp = BaseApplication.GetInstance();
        CameraManager lCam = lApp.CameraMgr;
        float lScale = lApp.CoordSystem.Scale;
        Bounds lBounds = GetBounds();

        // Half the smaller angle of view, from the vertical field of view and the viewport's shape.
        Camera lCamera = lCam.GetCamera();
        float lVerticalFov = lCamera != null ? lCamera.fieldOfView : 60f;
        Rect lRect = lCamera != null ? lCamera.rect : new Rect(0, 0, 1, 1);
        float lAspect = lRect.height > 0 ? (lRect.width * Screen.width) / (lRect.height * Screen.height) : 1f;
        float lHalfVertical = lVerticalFov * 0.5f * Mathf.Deg2Rad;
        float lHalfHorizontal = Mathf.Atan(Mathf.Tan(lHalfVertical) * lAspect);
        float lHalfAngle = Mathf.Min(lHalfVertical, lHalfHorizontal);

        float lRadius = Mathf.Max(lBounds.extents.magnitude, cMinFrameRadius * lScale);
        float lDistance = lRadius / Mathf.Sin(lHalfAngle);
        float lHeight = lDistance * Mathf.Sin(CameraManager.BasePitch * Mathf.Deg2Rad) / lScale;

        Vector3 lTarget = lBounds.center;
        Vector3 lGround = lApp.WorldMng.VerticalProjectPositionsOnTerrain(lTarget);
        // Heights are measured from the ground under the object's centre.
        float lAboveGround = lHeight + (lTarget.y - lGround.y) / lScale;
        lAboveGround = Mathf.Clamp(lAboveGround, lCam.minAltitudeAboveTerrain, lCam.maxAltitude);
        Vector3 lPosition = lCam.CenteringCoordsOn(lGround, lAboveGround);

        // A slope between the camera and the object must not hide the camera in the ground.
        Vector3 lUnder = lApp.WorldMng.VerticalProjectPositionsOnTerrain(lPosition);
        float lLowest = lUnder.y + lCam.minAltitudeAboveTerrain * lScale;
        if (lPosition.y < lLowest)
        {
            lPosition.y = lLowest;
        }
        return lPosition;
    }

    /// <summary>
    /// The object's world box.
    /// </summary>
    public abstract Bounds GetBounds();
    #endregion

    #region protectedFunction

    /// <summary>
    /// Builds the object from the geometry's coordinates; false when they are not usable.
    /// </summary>
    protected abstract bool Build(JSONNode pCoordinates);

    /// <summary>
    /// Changes the object's look for the mode.
    /// </summary>
    protected abstract void ApplyMode(int pMode);

    /// <summary>
    /// The node's world style (the default style when it has none).
    /// </summary>
    protected Style GetWorldStyle()
    {
        if (Data != null && Data.Behaviour != null && Data.Behaviour.WorldStyle != null)
        {
            return Data.Behaviour.WorldStyle;
        }
        return Style.GetStyle("default");
    }

    /// <summary>
    /// Reads a list of GPS positions and gives their world positions on the ground; invalid
    /// entries are skipped.
    /// </summary>
    protected static Vector3[] ReadGroundPositions(JSONNode pCoordinates)
    {
        List<Vector3> lPositions = new List<Vector3>();
        if (pCoordinates == null)
        {
            return lPositions.ToArray();
        }
        BaseApplication lApp = BaseApplication.GetInstance();
        for (int i = 0; i < pCoordinates.Count; i++)
        {
            GPSCoords lCoords = GPSCoords.Parse(pCoordinates[i]);
            if (lCoords != null)
            {
                lPositions.Add(lApp.WorldMng.VerticalProjectPositionsOnTerrain(lApp.CoordSystem.GPSToWorld(lCoords)));
            }
        }
        return lPositions.ToArray();
    }

    /// <summary>
    /// The box around world positions.
    /// </summary>
    protected static Bounds BoundsOf(Vector3[] pPositions)
    {
        if (pPositions == null || pPositions.Length == 0)
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
        Vector3 lMin = pPositions[0];
        Vector3 lMax = pPositions[0];
        for (int i = 1; i < pPositions.Length; i++)
        {
            lMin = Vector3.Min(lMin, pPositions[i]);
            lMax = Vector3.Max(lMax, pPositions[i]);
        }
        return new Bounds((lMin + lMax) * 0.5f, lMax - lMin);
    }
    #endregion

    #region privateFunction

    /// <summary>
    /// Objects made for an earlier application (the player can start several in one process)
    /// are forgotten.
    /// </summary>
    private static void ForgetObjectsOfOtherApplications()
    {
        BaseApplication lApp = BaseApplication.GetInstance();
        if (!ReferenceEquals(lApp, mOwner))
        {
            mObjectsByUrl.Clear();
            mOwner = lApp;
        }
    }
    #endregion
}
