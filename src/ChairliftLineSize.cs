using UnityEngine;

/// <summary>
/// Keeps a lift's cable visible: each frame its LineRenderer's width follows the camera's distance
/// to the nearest part of the line, so that it shows about two pixels wide.
/// </summary>
public class ChairliftLineSize : MonoBehaviour
{
    #region Variable

    /// <summary>
    /// World width per world unit of distance (about two pixels at a 60 degree field of view on
    /// 1080 lines), and the narrowest width in metres.
    /// </summary>
    private const float cWidthPerDistance = 0.002f;
    private const float cMinWidth = 0.5f;

    /// <summary>
    /// The camera's transform.
    /// </summary>
    public Transform cam;

    /// <summary>
    /// The line's points (world).
    /// </summary>
    public Vector3[] Points;

    private LineRenderer mLine;
    #endregion

    #region unityFunction

    private void Awake()
    {
        mLine = GetComponent<LineRenderer>();
    }

    private void Update()
    {
        float lDistance;
        Mathfx.GetNearestPoint(cam.position, Points, out lDistance);
        mLine.widthMultiplier = Mathf.Max(cMinWidth * BaseApplication.GetInstance().CoordSystem.Scale, lDistance * cWidthPerDistance);
    }
    #endregion
}
