using System.Collections;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Drives the map camera: moves to positions (GoTo), follows a target or turns around it, and
/// converts between the screen and the world. Sits on the camera's GameObject next to the Camera.
/// Configuration (config.json): "camera": {"minAltitudeAboveTerrain": metres, "maxAltitude":
/// metres, "fieldOfView": degrees}; both altitudes are heights above the ground.
/// </summary>
public class CameraManager : MonoBehaviour
{
    #region Variable

    /// <summary>
    /// Degrees the camera looks down in its basic orientation.
    /// </summary>
    public const float BasePitch = 45f;

    /// <summary>
    /// Seconds a smooth GoTo and the alignment behind the walker take; degrees per second when
    /// turning around a target.
    /// </summary>
    private const float cMoveDuration = 1f;
    private const float cAlignDuration = 1.5f;
    private const float cRotateSpeed = 10f;

    public float minAltitudeAboveTerrain;
    public float maxAltitude;

    /// <summary>
    /// Where the camera goes in FollowTarget mode, and what it looks at (also the centre of
    /// RotateAround when it has no target).
    /// </summary>
    public Vector3 follow_Position;
    public Vector3 follow_LookPosition;

    /// <summary>
    /// How fast the camera eases toward follow_Position, per second (times the follow speed).
    /// </summary>
    public float smoothFactor;

    /// <summary>
    /// False while the camera moves behind the walker (AlignWithTrackBegining).
    /// </summary>
    public bool alignmentCompleted = true;

    private Camera mCamera;
    private Rect mSimulationRect;
    private Transform mTarget;
    private int mFollowSpeed;
    private Coroutine mMoveRoutine;
    private bool mMoving;

    /// <summary>
    /// The mode the camera is in. While a GoTo moves it, it still reports the mode it had before.
    /// </summary>
    public CamMode Mode { get; private set; }

    /// <summary>
    /// The viewport at start (normalized rect of the screen).
    /// </summary>
    public Rect BaseRect { get; private set; }

    /// <summary>
    /// The Camera's viewport: BaseRect, or the simulation's while a simulation runs.
    /// </summary>
    public Rect RectView
    {
        get { return mCamera.rect; }
        set { mCamera.rect = value; }
    }
    #endregion

    #region unityFunction

    /// <summary>
    /// Reads the configuration and puts the camera above the middle of the terrain, half way
    /// between its lowest and highest heights, looking north.
    /// </summary>
    private void Awake()
    {
        JSONNode lConfig = ConfigurationManager.GetValue("camera");
        minAltitudeAboveTerrain = lConfig["minAltitudeAboveTerrain"].AsFloat;
        maxAltitude = lConfig["maxAltitude"].AsFloat;
        mCamera = GetComponent<Camera>();
        mCamera.fieldOfView = lConfig["fieldOfView"].AsFloat;

        WorldManager lWorld = BaseApplication.GetInstance().WorldMng;
        transform.rotation = Quaternion.Euler(BasePitch, 0f, 0f);
        transform.position = CenteringCoordsOn(lWorld.VerticalProjectPositionsOnTerrain(lWorld.TerrainBounds.center), (minAltitudeAboveTerrain + maxAltitude) / 2);
    }

    private void Update()
    {
        if (mMoving)
        {
            return;
        }

        switch (Mode)
        {
            case CamMode.FollowTarget:
                UpdateFollow();
                break;
            case CamMode.RotateAround:
                UpdateRotateAround();
                break;
            default:
                break;
        }
    }
    #endregion

    #region publicFunction

    public Camera GetCamera()
    {
        return mCamera;
    }

    public Vector3 GetPos()
    {
        return transform.position;
    }

    public Quaternion GetRot()
    {
        return transform.rotation;
    }

    public Ray ScreenPointToRay(Vector3 pScreenPoint)
    {
        return mCamera.ScreenPointToRay(pScreenPoint);
    }

    public Vector3 WorldToScreenPoint(Vector3 pWorldPoint)
    {
        return mCamera.WorldToScreenPoint(pWorldPoint);
    }

    /// <summary>
    /// pRect is the viewport while a simulation runs (from AlignWithTrackBegining), pBaseRect the
    /// one at start; the Camera shows in BaseRect.
    /// </summary>
    public void SetRectView(Rect pRect, Rect pBaseRect)
    {
        mSimulationRect = pRect;
        BaseRect = pBaseRect;
        mCamera.rect = pBaseRect;
    }

    /// <summary>
    /// Moves to pPos at the current yaw looking down BasePitch degrees, over a second when
    /// pSmooth, then takes pMode.
    /// </summary>
    public void GoTo(Vector3 pPos, bool pSmooth, CamMode pMode)
    {
        GoTo(pPos, GetBaseRotation(), pSmooth, pMode);
    }

    /// <summary>
    /// Moves to pPos with the rotation pRot, over a second when pSmooth, then takes pMode.
    /// </summary>
    public void GoTo(Vector3 pPos, Quaternion pRot, bool pSmooth, CamMode pMode)
    {
        StopMove();
        if (pSmooth)
        {
            mMoveRoutine = StartCoroutine(Moving(pPos, pRot, pMode, cMoveDuration, false));
        }
        else
        {
            transform.position = pPos;
            transform.rotation = pRot;
            Mode = pMode;
        }
    }

    /// <summary>
    /// The position, pAltitude metres above the target, from which the camera at the current yaw
    /// looking down BasePitch degrees looks straight at pTarget.
    /// </summary>
    public Vector3 CenteringCoordsOn(Vector3 pTarget, float pAltitude)
    {
        float lHeight = pAltitude * BaseApplication.GetInstance().CoordSystem.Scale;
        return pTarget - GetBaseRotation() * Vector3.forward * (lHeight / Mathf.Sin(BasePitch * Mathf.Deg2Rad));
    }

    /// <summary>
    /// Moves smoothly to follow_Position looking at follow_LookPosition (the simulation has set
    /// them behind the walker) in the simulation's viewport; alignmentCompleted is false until the
    /// camera arrives.
    /// </summary>
    public void AlignWithTrackBegining(Transform pTarget)
    {
        StopMove();
        RectView = mSimulationRect;
        alignmentCompleted = false;
        mMoveRoutine = StartCoroutine(Moving(follow_Position, Quaternion.LookRotation(follow_LookPosition - follow_Position), Mode, cAlignDuration, true));
    }

    /// <summary>
    /// FollowTarget: eases toward follow_Position looking at follow_LookPosition each frame.
    /// RotateAround: turns slowly around the target (or follow_LookPosition when it is null).
    /// </summary>
    public void SetCamMode(CamMode pMode, Transform pTarget)
    {
        if (pMode == Mode && pTarget == mTarget)
        {
            // The simulation asks the same mode every frame; a move under way goes on.
            return;
        }
        StopMove();
        Mode = pMode;
        mTarget = pTarget;
    }

    /// <summary>
    /// The simulation's speed factor (1, 2, 4, ...): the camera follows that much faster.
    /// </summary>
    public void SetFollowSpeed(int pSpeed)
    {
        mFollowSpeed = pSpeed;
    }
    #endregion

    #region privateFunction

    private Quaternion GetBaseRotation()
    {
        return Quaternion.Euler(BasePitch, transform.eulerAngles.y, 0f);
    }

    private void StopMove()
    {
        if (mMoveRoutine != null)
        {
            StopCoroutine(mMoveRoutine);
            mMoveRoutine = null;
        }
        if (mMoving && !alignmentCompleted)
        {
            // An interrupted alignment counts as done so that the simulation is not stuck.
            alignmentCompleted = true;
        }
        mMoving = false;
    }

    /// <summary>
    /// Eases position and rotation to the goal over pDuration seconds, then takes pMode.
    /// </summary>
    private IEnumerator Moving(Vector3 pPos, Quaternion pRot, CamMode pMode, float pDuration, bool pAlignment)
    {
        mMoving = true;
        if (pAlignment)
        {
            // The caller saves the pose it leaves right after this call (SimulationModule.FirstPlay):
            // the camera starts moving on the next frame.
            yield return null;
        }
        Vector3 lStartPos = transform.position;
        Quaternion lStartRot = transform.rotation;
        for (float lTime = Time.deltaTime; lTime < pDuration; lTime += Time.deltaTime)
        {
            float lT = Mathf.SmoothStep(0f, 1f, lTime / pDuration);
            transform.position = Vector3.Lerp(lStartPos, pPos, lT);
            transform.rotation = Quaternion.Slerp(lStartRot, pRot, lT);
            yield return null;
        }

        transform.position = pPos;
        transform.rotation = pRot;
        Mode = pMode;
        mMoving = false;
        mMoveRoutine = null;
        if (pAlignment)
        {
            alignmentCompleted = true;
        }
    }

    private void UpdateFollow()
    {
        float lT = Mathf.Clamp01(2f * smoothFactor * mFollowSpeed * Time.deltaTime);
        transform.position = Vector3.Lerp(transform.position, follow_Position, lT);
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(follow_LookPosition - transform.position), lT);
    }

    private void UpdateRotateAround()
    {
        Vector3 lPivot = mTarget != null ? mTarget.position : follow_LookPosition;
        transform.RotateAround(lPivot, Vector3.up, cRotateSpeed * Time.deltaTime);
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(lPivot - transform.position), Mathf.Clamp01(2f * Time.deltaTime));
    }
    #endregion
}
