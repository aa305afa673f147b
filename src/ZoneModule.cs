using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Finds the zones (nodes whose geometry type is "zone") around a point of the terrain, so that a
/// tap on bare ground opens the zone it falls in, or the nearest one.
/// </summary>
public class ZoneModule : MonoBehaviour, IModule
{
    #region Variable

    /// <summary>
    /// The zones, one per Url (the nodes of every language share it).
    /// </summary>
    private List<Zone> mZones = new List<Zone>();
    #endregion

    #region IModule

    public IEnumerator Setup(List<DataNode> pNode = null)
    {
        mZones = pNode.Select(lNode => lNode.MapObject).OfType<Zone>().Distinct().ToList();
        yield return null;
    }

    public void UpdateModule()
    {
    }

    public void Activate()
    {
    }

    public void Deactivate()
    {
    }

    public bool SetMode(int pMode)
    {
        return true;
    }

    public void UpdateLanguage()
    {
    }
    #endregion

    #region publicFunction

    /// <summary>
    /// The zone nodes on that terrain sorted nearest first by horizontal (x, z) distance from pPoint
    /// to their polygon (0 inside), within pMaxDistance (0: no limit), only those containing the
    /// point when pInsideOnly.
    /// </summary>
    public DataNode[] GetHorizontallyNearestZoneFromWorldPoint(Vector3 pPoint, string pTerrainName, float pMaxDistance, bool pInsideOnly)
    {
        if (pTerrainName != BaseApplication.GetInstance().WorldMng.TerrainObject.name)
        {
            return new DataNode[0];
        }
        return mZones.Select(lZone => new { lZone.Data, Distance = HorizontalDistance(pPoint, lZone.Polygon) })
            .Where(lZone => (pMaxDistance <= 0 || lZone.Distance <= pMaxDistance) && (!pInsideOnly || lZone.Distance == 0))
            .OrderBy(lZone => lZone.Distance).Select(lZone => lZone.Data).ToArray();
    }
    #endregion

    #region privateFunction

    /// <summary>
    /// 0 when the point is inside the polygon (seen from above), else its distance to the nearest
    /// edge.
    /// </summary>
    private static float HorizontalDistance(Vector3 pPoint, Vector3[] pPolygon)
    {
        bool lInside = false;
        float lBest = float.MaxValue;
        for (int i = 0, j = pPolygon.Length - 1; i < pPolygon.Length; j = i++)
        {
            Vector3 lA = pPolygon[i];
            Vector3 lB = pPolygon[j];
            // Even-odd rule on the (x, z) plane.
            if ((lA.z > pPoint.z) != (lB.z > pPoint.z) && pPoint.x < (lB.x - lA.x) * (pPoint.z - lA.z) / (lB.z - lA.z) + lA.x)
            {
                lInside = !lInside;
            }
            lBest = Mathf.Min(lBest, SegmentDistance(pPoint.x, pPoint.z, lA.x, lA.z, lB.x, lB.z));
        }
        return lInside ? 0f : lBest;
    }

    private static float SegmentDistance(float pX, float pZ, float pAx, float pAz, float pBx, float pBz)
    {
        float lDx = pBx - pAx;
        float lDz = pBz - pAz;
        float lT = Mathf.Clamp01(((pX - pAx) * lDx + (pZ - pAz) * lDz) / (lDx * lDx + lDz * lDz));
        float lX = pAx + lT * lDx - pX;
        float lZ = pAz + lT * lDz - pZ;
        return Mathf.Sqrt(lX * lX + lZ * lZ);
    }
    #endregion
}
