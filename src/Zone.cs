using SimpleJSON;
using UnityEngine;

/// <summary>
/// An area of the map (a village, a sector): its polygon of GPS positions, drawn as an outline
/// lying on the ground. It has no collider: a tap inside it reaches the terrain and ZoneModule
/// finds the zone.
/// </summary>
public class Zone : MapObject
{
    #region Variable

    /// <summary>
    /// Height of the outline above the ground, so that it is not hidden in it, and its width, in
    /// metres.
    /// </summary>
    private const float cOutlineHeight = 2f;
    private const float cWidth = 10f;

    private static readonly Color cNormalColor = new Color(1f, 1f, 1f, 0.8f);
    private static readonly Color cHighlightColor = new Color(1f, 0.8f, 0.2f, 1f);

    private LineRenderer mLine;

    /// <summary>
    /// The polygon's world positions on the ground.
    /// </summary>
    public Vector3[] Polygon { get; private set; }
    #endregion

    #region Constructor

    public Zone(DataNode pData) : base(pData)
    {
    }
    #endregion

    #region publicFunction

    public override Bounds GetBounds()
    {
        return BoundsOf(Polygon);
    }
    #endregion

    #region protectedFunction

    protected override void Build(JSONNode pCoordinates)
    {
        Polygon = ReadGroundPositions(pCoordinates);
        float lScale = BaseApplication.GetInstance().CoordSystem.Scale;
        gameObject = new GameObject(Data.Url);
        mLine = gameObject.AddComponent<LineRenderer>();
        // The first position is repeated to close the outline.
        mLine.positionCount = Polygon.Length + 1;
        for (int i = 0; i <= Polygon.Length; i++)
        {
            mLine.SetPosition(i, Polygon[i % Polygon.Length] + Vector3.up * (cOutlineHeight * lScale));
        }
    }

    /// <summary>
    /// A highlighted zone takes the highlight colour and a double width.
    /// </summary>
    protected override void ApplyMode(int pMode)
    {
        bool lHighlight = pMode != (int)IdObjectMode.NORMAL;
        mLine.material.color = lHighlight ? cHighlightColor : cNormalColor;
        mLine.widthMultiplier = (lHighlight ? cWidth * 2f : cWidth) * BaseApplication.GetInstance().CoordSystem.Scale;
    }
    #endregion
}
