using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// A track of several lines (e.g. the runs of a ski area): each line is built by TrackBuilder
/// under one GameObject named after the node's Url. Points are all the lines' points joined in
/// order; Distance is the sum of the lines' lengths.
/// </summary>
public class MultiTrack : Track
{
    #region Variable

    /// <summary>
    /// Each line's world positions, on the ground.
    /// </summary>
    public List<Vector3[]> Lines { get; private set; } = new List<Vector3[]>();
    #endregion

    #region Constructor

    public MultiTrack(DataNode pData) : base(pData)
    {
    }
    #endregion

    #region protectedFunction

    /// <summary>
    /// The coordinates are a list of lines, each a list of GPS positions; lines of fewer than two
    /// valid positions are skipped.
    /// </summary>
    protected override bool Build(JSONNode pCoordinates)
    {
        List<Vector3> lAllPoints = new List<Vector3>();
        float lLength = 0f;
        for (int i = 0; pCoordinates != null && i < pCoordinates.Count; i++)
        {
            Vector3[] lLine = ReadGroundPositions(pCoordinates[i]);
            if (lLine.Length >= 2)
            {
                Lines.Add(lLine);
                lAllPoints.AddRange(lLine);
                lLength += LengthOf(lLine);
            }
        }
        if (Lines.Count == 0)
        {
            return false;
        }
        SetGeometry(lAllPoints.ToArray(), lLength);

        Style lStyle = GetWorldStyle();
        gameObject = new GameObject(Data.Url);
        for (int i = 0; i < Lines.Count; i++)
        {
            GameObject lLineObject = TrackBuilder.CreateTrack(Lines[i], lStyle, this);
            if (lLineObject != null)
            {
                lLineObject.transform.SetParent(gameObject.transform);
                mLines.Add(lLineObject);
            }
        }

        ApplyMode(Mode);
        return true;
    }
    #endregion
}
