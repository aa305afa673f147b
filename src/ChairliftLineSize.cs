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
    /// 1080 lines).
    /// </summary>
    private const float cWidthPerDistance = 0.002f;

    /// <summary>
    /// Narrowest width, in metres.
    /// </summary>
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

    private void Update()
    {
        if (mLine == null)
        {
            mLine = GetComponent<LineRenderer>();
        }
        if (mLine == null || cam == null || Points == null || Points.Length == 0)
        {
            return;
        }

        float lDistance;
        if (Points.Length == 1)
        {
            lDistance = Vector3.Distance(cam.position, Points[0]);
        }
        else
        {
            Mathfx.GetNearestPoint(cam.position, Points, out lDistance);
        }

        float lScale = BaseApplication.GetInstance() != null && BaseApplication.GetInstance().CoordSystem != null
            ? BaseApplication.GetInstance().CoordSystem.Scale : 1f;
        mLine.widthMultiplier = Mathf.Max(cMinWidth * lScale, lDistance * cWidthPerDistance);
    }
    #endregion
}
