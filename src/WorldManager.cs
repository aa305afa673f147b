using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The terrain of the map: a grid of altitudes read from a file, shown as a mesh named "Terrain",
/// and answering the raycasts and altitude queries itself from the grid (no collider).
/// Configuration (config.json): "terrain": {"file": path under StreamingAssets}. The file:
/// {"columns": N, "rows": M, "cellSize": metres between grid points, "altitudes": [N * M altitudes
/// in metres, row by row, row 0 the south edge, column 0 the west edge]}. The grid's south-west
/// corner is world (0, 0, 0); x grows east, z north, y is the altitude times the coordinate
/// system's Scale.
/// </summary>
public class WorldManager
{
    #region Variable

    private readonly float mScale;
    private int mColumns;
    private int mRows;
    private float mCellSize;
    private float[] mAltitudes;
    private float mMinAltitude;
    private float mMaxAltitude;
    private readonly Color mSummerColor = new Color(0.42f, 0.56f, 0.30f);
    private readonly Color mWinterColor = new Color(0.93f, 0.95f, 0.98f);

    /// <summary>
    /// The terrain's GameObject (named "Terrain"), which RaycastOnTerrain reports as hit.
    /// </summary>
    public GameObject TerrainObject { get; private set; }

    /// <summary>
    /// 2 summer, 3 winter: the season the terrain's look shows.
    /// </summary>
    public int Mode { get; private set; }

    /// <summary>
    /// The world box of the terrain (the grid's extent and its altitude range).
    /// </summary>
    public Bounds TerrainBounds
    {
        get
        {
            Vector3 lMin = new Vector3(0f, mMinAltitude * mScale, 0f);
            Vector3 lMax = new Vector3((mColumns - 1) * mCellSize * mScale, mMaxAltitude * mScale, (mRows - 1) * mCellSize * mScale);
            return new Bounds((lMin + lMax) * 0.5f, lMax - lMin);
        }
    }
    #endregion

    #region Constructor

    /// <summary>
    /// Reads the terrain named by the configuration and builds its GameObject. The application's
    /// coordinate system must exist already (its Scale sizes the terrain).
    /// </summary>
    public WorldManager()
    {
        ICoordinatesSystem lCoord = BaseApplication.GetInstance() != null ? BaseApplication.GetInstance().CoordSystem : null;
        mScale = lCoord != null ? lCoord.Scale : 1f;

        ReadTerrain(Path.Combine(Application.streamingAssetsPath, ConfigurationManager.GetValue("terrain")["file"].Value));
        BuildTerrainObject();
        SetMode(2);
    }
    #endregion

    #region publicFunction

    /// <summary>
    /// 2 gives the summer look, 3 the winter look (the terrain's colour); other modes are ignored.
    /// </summary>
    public void SetMode(int pMode)
    {
        if (pMode != 2 && pMode != 3)
        {
            return;
        }
        Mode = pMode;
        MeshRenderer lRenderer = TerrainObject != null ? TerrainObject.GetComponent<MeshRenderer>() : null;
        if (lRenderer != null)
        {
            lRenderer.material.color = pMode == 3 ? mWinterColor : mSummerColor;
        }
    }

    public bool RaycastOnTerrain(Ray pRay, out Vector3 pHit)
    {
        GameObject lGo;
        return RaycastOnTerrain(pRay, out pHit, out lGo);
    }

    /// <summary>
    /// The first point where the ray meets the ground; pGameObject is the terrain's GameObject on
    /// a hit, null otherwise. A miss leaves pHit at the ray's origin.
    /// </summary>
    public bool RaycastOnTerrain(Ray pRay, out Vector3 pHit, out GameObject pGameObject)
    {
        pGameObject = null;
        pHit = pRay.origin;

        float lDistance;
        if (!MarchOnGrid(pRay, out lDistance))
        {
            return false;
        }

        pHit = pRay.GetPoint(lDistance);
        // The point is put exactly on the surface so that callers can compare it with projected
        // positions.
        pHit.y = GetAltitude(pHit.x, pHit.z) * mScale;
        pGameObject = TerrainObject;
        return true;
    }

    /// <summary>
    /// The ground altitude in metres under each world position (the edge's altitude outside the
    /// grid).
    /// </summary>
    public float[] GetTerrainAltitudeUnder(Vector3[] pPositions)
    {
        float[] lResult = new float[pPositions.Length];
        for (int i = 0; i < pPositions.Length; i++)
        {
            lResult[i] = GetAltitude(pPositions[i].x, pPositions[i].z);
        }
        return lResult;
    }

    /// <summary>
    /// The point of the ground straight under (or over) the position.
    /// </summary>
    public Vector3 VerticalProjectPositionsOnTerrain(Vector3 pPosition)
    {
        return new Vector3(pPosition.x, GetAltitude(pPosition.x, pPosition.z) * mScale, pPosition.z);
    }
    #endregion

    #region privateFunction

    private void ReadTerrain(string pPath)
    {
        JSONNode lNode = JSON.Parse(File.ReadAllText(pPath));
        JSONNode lAltitudes = lNode["altitudes"];
        mColumns = lNode["columns"].AsInt;
        mRows = lNode["rows"].AsInt;
        mCellSize = lNode["cellSize"].AsFloat;
        mAltitudes = new float[mColumns * mRows];
        mMinAltitude = float.MaxValue;
        mMaxAltitude = float.MinValue;
        for (int i = 0; i < mAltitudes.Length; i++)
        {
            mAltitudes[i] = lAltitudes[i].AsFloat;
            mMinAltitude = Mathf.Min(mMinAltitude, mAltitudes[i]);
            mMaxAltitude = Mathf.Max(mMaxAltitude, mAltitudes[i]);
        }
    }

    /// <summary>
    /// The grid as a mesh: each cell is two triangles split along its south-west to north-east
    /// diagonal, as GetAltitude interpolates.
    /// </summary>
    private void BuildTerrainObject()
    {
        TerrainObject = new GameObject("Terrain");
        TerrainObject.isStatic = true;
        MeshFilter lFilter = TerrainObject.AddComponent<MeshFilter>();
        TerrainObject.AddComponent<MeshRenderer>();

        int lMeshColumns = mColumns;
        int lMeshRows = mRows;
        Vector3[] lVertices = new Vector3[lMeshColumns * lMeshRows];
        Vector2[] lUvs = new Vector2[lVertices.Length];

        for (int r = 0; r < lMeshRows; r++)
        {
            for (int c = 0; c < lMeshColumns; c++)
            {
                lVertices[r * lMeshColumns + c] = new Vector3(c * mCellSize * mScale, mAltitudes[r * mColumns + c] * mScale, r * mCellSize * mScale);
                lUvs[r * lMeshColumns + c] = new Vector2((float)c / (lMeshColumns - 1), (float)r / (lMeshRows - 1));
            }
        }

        int[] lTriangles = new int[(lMeshColumns - 1) * (lMeshRows - 1) * 6];
        int lIndex = 0;
        for (int r = 0; r < lMeshRows - 1; r++)
        {
            for (int c = 0; c < lMeshColumns - 1; c++)
            {
                int l00 = r * lMeshColumns + c;
                int l10 = l00 + 1;
                int l01 = l00 + lMeshColumns;
                int l11 = l01 + 1;
                // Clockwise seen from above, so the faces point up.
                lTriangles[lIndex++] = l00;
                lTriangles[lIndex++] = l11;
                lTriangles[lIndex++] = l10;
                lTriangles[lIndex++] = l00;
                lTriangles[lIndex++] = l01;
                lTriangles[lIndex++] = l11;
            }
        }

        Mesh lMesh = new Mesh();
        lMesh.name = "TerrainMesh";
        lMesh.vertices = lVertices;
        lMesh.uv = lUvs;
        lMesh.triangles = lTriangles;
        lMesh.RecalculateNormals();
        lFilter.sharedMesh = lMesh;
    }

    /// <summary>
    /// The ground altitude in metres at a world (x, z): linear over the two triangles of the grid
    /// cell, clamped to the grid's edge outside it.
    /// </summary>
    private float GetAltitude(float pX, float pZ)
    {
        float lGridX = Mathf.Clamp(pX / (mCellSize * mScale), 0f, mColumns - 1);
        float lGridZ = Mathf.Clamp(pZ / (mCellSize * mScale), 0f, mRows - 1);
        int lColumn = Mathf.Min(Mathf.FloorToInt(lGridX), mColumns - 2);
        int lRow = Mathf.Min(Mathf.FloorToInt(lGridZ), mRows - 2);
        float lFx = lGridX - lColumn;
        float lFz = lGridZ - lRow;

        float lH00 = mAltitudes[lRow * mColumns + lColumn];
        float lH10 = mAltitudes[lRow * mColumns + lColumn + 1];
        float lH01 = mAltitudes[(lRow + 1) * mColumns + lColumn];
        float lH11 = mAltitudes[(lRow + 1) * mColumns + lColumn + 1];

        if (lFx >= lFz)
        {
            // South-east triangle (00, 10, 11).
            return lH00 + lFx * (lH10 - lH00) + lFz * (lH11 - lH10);
        }
        // North-west triangle (00, 01, 11).
        return lH00 + lFz * (lH01 - lH00) + lFx * (lH11 - lH01);
    }

    /// <summary>
    /// Height of the ray above the ground at a distance along it, in world units.
    /// </summary>
    private float HeightAboveGround(Ray pRay, float pDistance)
    {
        Vector3 lPoint = pRay.GetPoint(pDistance);
        return lPoint.y - GetAltitude(lPoint.x, lPoint.z) * mScale;
    }

    /// <summary>
    /// Walks the ray through the terrain's box by quarter cells and refines the first crossing of
    /// the ground by bisection.
    /// </summary>
    private bool MarchOnGrid(Ray pRay, out float pDistance)
    {
        pDistance = 0f;
        // A little height margin keeps flat terrains (zero-height box) hittable.
        Bounds lBounds = new Bounds(TerrainBounds.center, TerrainBounds.size + new Vector3(0f, 2f * mScale, 0f));

        float lEnter;
        float lExit;
        if (!ClipRayToBox(pRay, lBounds, out lEnter, out lExit))
        {
            return false;
        }

        float lStep = mCellSize * mScale * 0.25f;
        float lPrevious = lEnter;
        if (HeightAboveGround(pRay, lEnter) <= 0f)
        {
            // The ray starts under the ground: the ground is hit where it starts.
            pDistance = lEnter;
            return true;
        }

        for (float lDistance = lEnter + lStep; ; lDistance += lStep)
        {
            float lCurrent = Mathf.Min(lDistance, lExit);
            if (HeightAboveGround(pRay, lCurrent) <= 0f)
            {
                float lLow = lPrevious;
                float lHigh = lCurrent;
                for (int i = 0; i < 30; i++)
                {
                    float lMid = (lLow + lHigh) * 0.5f;
                    if (HeightAboveGround(pRay, lMid) > 0f)
                    {
                        lLow = lMid;
                    }
                    else
                    {
                        lHigh = lMid;
                    }
                }
                pDistance = lHigh;
                return true;
            }
            if (lCurrent >= lExit)
            {
                return false;
            }
            lPrevious = lCurrent;
        }
    }

    /// <summary>
    /// The distances along the ray where it enters and leaves the box (slab method); false when
    /// it misses the box or the box is behind it.
    /// </summary>
    private static bool ClipRayToBox(Ray pRay, Bounds pBox, out float pEnter, out float pExit)
    {
        pEnter = 0f;
        pExit = float.MaxValue;
        Vector3 lOrigin = pRay.origin;
        Vector3 lDirection = pRay.direction;
        Vector3 lMin = pBox.min;
        Vector3 lMax = pBox.max;

        for (int lAxis = 0; lAxis < 3; lAxis++)
        {
            float lO = lAxis == 0 ? lOrigin.x : lAxis == 1 ? lOrigin.y : lOrigin.z;
            float lD = lAxis == 0 ? lDirection.x : lAxis == 1 ? lDirection.y : lDirection.z;
            float lLo = lAxis == 0 ? lMin.x : lAxis == 1 ? lMin.y : lMin.z;
            float lHi = lAxis == 0 ? lMax.x : lAxis == 1 ? lMax.y : lMax.z;

            if (Mathf.Abs(lD) < 1e-9f)
            {
                if (lO < lLo || lO > lHi)
                {
                    return false;
                }
                continue;
            }
            float lT1 = (lLo - lO) / lD;
            float lT2 = (lHi - lO) / lD;
            if (lT1 > lT2)
            {
                float lSwap = lT1;
                lT1 = lT2;
                lT2 = lSwap;
            }
            pEnter = Mathf.Max(pEnter, lT1);
            pExit = Mathf.Min(pExit, lT2);
            if (pEnter > pExit)
            {
                return false;
            }
        }
        return true;
    }
    #endregion
}
