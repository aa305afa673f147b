using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// A track of several lines (e.g. the legs of a circuit), each built by TrackBuilder under one
/// GameObject named after the node's Url. Points are all the lines' points joined in order;
/// Distance is the sum of the lines' lengths.
/// </summary>
public class MultiTrack : Track
{
    #region Constructor

    public MultiTrack(DataNode pData) : base(pData)
    {
    }
    #endregion

    #region protectedFunction

    /// <summary>
    /// The coordinates are a list of lines, each a list of GPS positions.
    /// </summary>
    protected override void Build(JSONNode pCoordinates)
    {
        List<Vector3[]> lLines = new List<Vector3[]>();
        List<Vector3> lAllPoints = new List<Vector3>();
        float lLength = 0f;
        for (int i = 0; i < pCoordinates.Count; i++)
        {
            lLines.Add(ReadGroundPositions(pCoordinates[i]));
            lAllPoints.AddRange(lLines[i]);
            lLength += LengthOf(lLines[i]);
        }
        SetGeometry(lAllPoints.ToArray(), lLength);

        gameObject = new GameObject(Data.Url);
        foreach (Vector3[] lLine in lLines)
        {
            GameObject lLineObject = TrackBuilder.CreateTrack(lLine, Data.Behaviour.WorldStyle, this);
            if (lLineObject == null)
            {
                continue;
            }
            lLineObject.transform.SetParent(gameObject.transform);
            mLines.Add(lLineObject);
        }
    }
    #endregion
}
