using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Finds the zones (nodes whose geometry type is "zone") around a point of the terrain, so that a
/// tap on bare ground opens the zone it falls in, or the nearest one.
/// </summary>
public class ZoneModule : MonoBehaviour, IModule
{
    #region Variable

    /// <summary>
    /// A zone node and its polygon on the ground (world).
    /// </summary>
    private class ZoneInfo
    {
        public DataNode Node;
        public Vector3[] Polygon;
        public float Area;
    }

    private List<ZoneInfo> mZones = new List<ZoneInfo>();
    #endregion

    #region IModule

    /// <summary>
    /// Collects the zone nodes among pNode (one per Url: the first seen).
    /// </summary>
    public IEnumerator Setup(List<DataNode> pNode = null)
    {
        mZones.Clear();
        HashSet<string> lUrls = new HashSet<string>();
        if (pNode != null)
        {
            for (int i = 0; i < pNode.Count; i++)
            {
                DataNode lNode = pNode[i];
                if (lNode == null || lNode.JSONNode == null || lUrls.Contains(lNode.Url))
                {
                    continue;
                }
                JSONNode lGeometry = lNode.JSONNode["geometry"];
                if (lGeometry == null || lGeometry["type"].Value.Trim().ToLowerInvariant() != "zone")
                {
                    continue;
                }

                Zone lZone = lNode.MapObject as Zone;
                Vector3[] lPolygon = lZone != null ? lZone.Polygon : Zone.ReadPolygon(lGeometry["coordinates"]);
                if (lPolygon == null || lPolygon.Length < 3)
                {
                    continue;
                }
                lUrls.Add(lNode.Url);
                mZones.Add(new ZoneInfo { Node = lNode, Polygon = lPolygon, Area = Mathf.Abs(SignedArea(lPolygon)) });
            }
        }
        yield return null;
    }

    /// <summary>
    /// Zones answer queries only; nothing changes from frame to frame.
    /// </summary>
    public void UpdateModule()
    {
        // Nothing to do: the polygons are fixed once Setup has read them.
    }

    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public bool SetMode(int pMode)
    {
        switch (pMode)
        {
            case 0:
                Activate();
                return true;
            case 1:
                Deactivate();
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Zones are found by Url, the same in every language: nothing to change.
    /// </summary>
    public void UpdateLanguage()
    {
        // Nothing to do: the zones are found by Url, which no language changes.
    }
    #endregion

    #region publicFunction

    /// <summary>
    /// The zone nodes sorted nearest first by horizontal (x, z) distance from pPoint to their
    /// polygon (0 inside; among zones containing the point, the smallest first). Empty unless
    /// pTerrainName is the terrain's GameObject name. pMaxDistance (world units) keeps the zones
    /// within it, 0 for no limit; pInsideOnly keeps the zones containing the point.
    /// </summary>
    public DataNode[] GetHorizontallyNearestZoneFromWorldPoint(Vector3 pPoint, string pTerrainName, float pMaxDistance, bool pInsideOnly)
    {
        WorldManager lWorld = BaseApplication.GetInstance() != null ? BaseApplication.GetInstance().WorldMng : null;
        if (lWorld == null || lWorld.TerrainObject == null || pTerrainName != lWorld.TerrainObject.name)
        {
            return new DataNode[0];
        }

        List<KeyValuePair<float, ZoneInfo>> lFound = new List<KeyValuePair<float, ZoneInfo>>();
        for (int i = 0; i < mZones.Count; i++)
        {
            float lDistance = HorizontalDistance(pPoint, mZones[i].Polygon);
            if (pInsideOnly && lDistance > 0f)
            {
                continue;
            }
            if (pMaxDistance > 0f && lDistance > pMaxDistance)
            {
                continue;
            }
            lFound.Add(new KeyValuePair<float, ZoneInfo>(lDistance, mZones[i]));
        }

        return lFound.OrderBy(lPair => lPair.Key)
                     .ThenBy(lPair => lPair.Value.Area)
                     .Select(lPair => lPair.Value.Node)
                     .ToArray();
    }
    #endregion

    #region privateFunction

    /// <summary>
    /// 0 when the point is inside the polygon (seen from above), else its distance to the nearest
    /// edge.
    /// </summary>
    private static float HorizontalDistance(Vector3 pPoint, Vector3[] pPolygon)
    {
        if (Contains(pPolygon, pPoint.x, pPoint.z))
        {
            return 0f;
        }
        float lBest = float.MaxValue;
        for (int i = 0; i < pPolygon.Length; i++)
        {
            Vector3 lA = pPolygon[i];
            Vector3 lB = pPolygon[(i + 1) % pPolygon.Length];
            lBest = Mathf.Min(lBest, SegmentDistance(pPoint.x, pPoint.z, lA.x, lA.z, lB.x, lB.z));
        }
        return lBest;
    }

    /// <summary>
    /// Even-odd rule on the (x, z) plane.
    /// </summary>
    private static bool Contains(Vector3[] pPolygon, float pX, float pZ)
    {
        bool lInside = false;
        for (int i = 0, j = pPolygon.Length - 1; i < pPolygon.Length; j = i++)
        {
            Vector3 lA = pPolygon[i];
            Vector3 lB = pPolygon[j];
            if ((lA.z > pZ) != (lB.z > pZ)
                && pX < (lB.x - lA.x) * (pZ - lA.z) / (lB.z - lA.z) + lA.x)
            {
                lInside = !lInside;
            }
        }
        return lInside;
    }

    private static float SegmentDistance(float pX, float pZ, float pAx, float pAz, float pBx, float pBz)
    {
        float lDx = pBx - pAx;
        float lDz = pBz - pAz;
        float lLengthSqr = lDx * lDx + lDz * lDz;
        float lT = lLengthSqr > 0f ? Mathf.Clamp01(((pX - pAx) * lDx + (pZ - pAz) * lDz) / lLengthSqr) : 0f;
        float lX = pAx + lT * lDx - pX;
        float lZ = pAz + lT * lDz - pZ;
        return Mathf.Sqrt(lX * lX + lZ * lZ);
    }

    /// <summary>
    /// Shoelace formula on the (x, z) plane.
    /// </summary>
    private static float SignedArea(Vector3[] pPolygon)
    {
        float lSum = 0f;
        for (int i = 0; i < pPolygon.Length; i++)
        {
            Vector3 lA = pPolygon[i];
            Vector3 lB = pPolygon[(i + 1) % pPolygon.Length];
            lSum += lA.x * lB.z - lB.x * lA.z;
        }
        return lSum * 0.5f;
    }
    #endregion
}
