using System.Collections;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Drives the map camera: moves to positions (GoTo), follows a target or turns around it, and
/// converts between the screen and the world. Sits on the camera's GameObject next to the Camera.
/// Configuration (config.json): "camera": {"minAltitudeAboveTerrain": metres, "maxAltitude":
/// metres, "fieldOfView": degrees}. Both altitudes are heights above the ground under the framed
/// place.
/// </summary>
public class CameraManager : MonoBehaviour
{
    #region Variable

    /// <summary>
    /// Degrees the camera looks down in its basic orientation.
    /// </summary>
    public const float BasePitch = 45f;

    /// <summary>
    /// Seconds a smooth GoTo or the alignment behind a walker takes.
    /// </summary>
    private const float cMoveDuration = 1f;
    private const float cAlignDuration = 1.5f;

    /// <summary>
    /// Degrees per second when turning around a target.
    /// </summary>
    private const float cRotateSpeed = 10f;

    /// <summary>
    /// Lowest camera height above the ground, in metres.
    /// </summary>
    public float minAltitudeAboveTerrain = 150f;

    /// <summary>
    /// Highest camera height above the ground, in metres.
    /// </summary>
    public float maxAltitude = 900f;

    /// <summary>
    /// Where the camera goes in FollowTarget mode, and what it looks at (also the centre of
    /// RotateAround when it has no target).
    /// </summary>
    public Vector3 follow_Position;
    public Vector3 follow_LookPosition;

    /// <summary>
    /// How fast the camera eases toward follow_Position, per second (times the follow speed).
    /// </summary>
    public float smoothFactor = 0.5f;

    /// <summary>
    /// False while the camera moves behind the walker (AlignWithTrackBegining), true otherwise.
    /// </summary>
    public bool alignmentCompleted = true;

    private Camera mCamera;
    private float mFieldOfView = 60f;
    private Rect mRectView = new Rect(0, 0, 1, 1);
    private Transform mTarget;
    private int mFollowSpeed = 1;
    private Coroutine mMoveRoutine;
    private bool mMoving;
    private bool mPlaced;

    /// <summary>
    /// The mode the camera is in. While a GoTo moves it, it still reports the mode it had before.
    /// </summary>
    public CamMode Mode { get; private set; }

    /// <summary>
    /// The viewport at start (normalized rect of the screen).
    /// </summary>
    public Rect BaseRect { get; private set; } = new Rect(0, 0, 1, 1);

    /// <summary>
    /// The viewport for the simulation; setting it puts the Camera's viewport there.
    /// </summary>
    public Rect RectView
    {
        get { return mRectView; }
        set
        {
            mRectView = value;
            if (GetCamera() != null)
            {
                GetCamera().rect = value;
            }
        }
    }
    #endregion

    #region unityFunction

    private void Awake()
    {
        Mode = CamMode.Basic;
        ReadConfiguration();
        GetCamera();
        PlaceAboveTerrain();
    }

    private void Start()
    {
        // The world may not have existed when this component was added.
        PlaceAboveTerrain();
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
        if (mCamera == null)
        {
            mCamera = GetComponent<Camera>();
            if (mCamera != null)
            {
                mCamera.fieldOfView = mFieldOfView;
            }
        }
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
        return GetCamera().ScreenPointToRay(pScreenPoint);
    }

    public Vector3 WorldToScreenPoint(Vector3 pWorldPoint)
    {
        return GetCamera().WorldToScreenPoint(pWorldPoint);
    }

    /// <summary>
    /// pRect is kept as RectView (the simulation's viewport), pBaseRect as BaseRect; the Camera
    /// shows in BaseRect.
    /// </summary>
    public void SetRectView(Rect pRect, Rect pBaseRect)
    {
        mRectView = pRect;
        BaseRect = pBaseRect;
        if (GetCamera() != null)
        {
            GetCamera().rect = pBaseRect;
        }
    }

    /// <summary>
    /// Moves to pPos in the basic orientation (the current yaw, looking down BasePitch degrees),
    /// over about a second when pSmooth, then takes pMode.
    /// </summary>
    public void GoTo(Vector3 pPos, bool pSmooth, CamMode pMode)
    {
        GoTo(pPos, GetBaseRotation(), pSmooth, pMode);
    }

    /// <summary>
    /// Moves to pPos with the rotation pRot, over about a second when pSmooth, then takes pMode.
    /// </summary>
    public void GoTo(Vector3 pPos, Quaternion pRot, bool pSmooth, CamMode pMode)
    {
        StopMove();
        mPlaced = true;
        if (pSmooth && gameObject.activeInHierarchy)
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
    /// The position, pAltitude metres above the target, from which the camera in its basic
    /// orientation (current yaw, BasePitch down) looks straight at pTarget.
    /// </summary>
    public Vector3 CenteringCoordsOn(Vector3 pTarget, float pAltitude)
    {
        float lHeight = pAltitude * GetScale();
        Vector3 lForward = GetBaseRotation() * Vector3.forward;
        // The forward ray drops sin(pitch) per unit of length.
        float lLength = lHeight / Mathf.Sin(BasePitch * Mathf.Deg2Rad);
        return pTarget - lForward * lLength;
    }

    /// <summary>
    /// Moves smoothly behind the walker: to follow_Position looking at follow_LookPosition when
    /// they are set, else behind the target along its heading. alignmentCompleted is false until
    /// the camera arrives.
    /// </summary>
    public void AlignWithTrackBegining(Transform pTarget)
    {
        StopMove();
        mTarget = pTarget;
        alignmentCompleted = false;

        Vector3 lPosition = follow_Position;
        Vector3 lLook = follow_LookPosition;
        if (lPosition == Vector3.zero || lPosition == lLook)
        {
            lLook = pTarget != null ? pTarget.position : follow_LookPosition;
            Vector3 lHeading = pTarget != null ? pTarget.forward : transform.forward;
            lHeading.y = 0;
            if (lHeading.sqrMagnitude < 1e-6f)
            {
                lHeading = GetBaseRotation() * Vector3.forward;
                lHeading.y = 0;
            }
            lPosition = CenteringCoordsOnHeading(lLook, lHeading.normalized, minAltitudeAboveTerrain);
        }

        Quaternion lRotation = LookRotationOr(lLook - lPosition, transform.rotation);
        mMoveRoutine = StartCoroutine(Moving(lPosition, lRotation, Mode, cAlignDuration, true));
    }

    /// <summary>
    /// FollowTarget: eases toward follow_Position looking at follow_LookPosition each frame.
    /// RotateAround: turns slowly around the target (or follow_LookPosition when it is null),
    /// keeping its distance. Basic: stays where it is.
    /// </summary>
    public void SetCamMode(CamMode pMode, Transform pTarget)
    {
        if (mMoving && !alignmentCompleted)
        {
            // The alignment ends in its own mode; a mode asked meanwhile waits for it.
            return;
        }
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
        mFollowSpeed = Mathf.Max(1, pSpeed);
    }

    /// <summary>
    /// The camera's rotation at the current yaw looking down BasePitch degrees.
    /// </summary>
    public Quaternion GetBaseRotation()
    {
        return Quaternion.Euler(BasePitch, transform.eulerAngles.y, 0f);
    }
    #endregion

    #region privateFunction

    private void ReadConfiguration()
    {
        JSONNode lConfig = ConfigurationManager.GetValue("camera");
        if (lConfig == null)
        {
            return;
        }
        if (lConfig["minAltitudeAboveTerrain"] != null)
        {
            minAltitudeAboveTerrain = lConfig["minAltitudeAboveTerrain"].AsFloat;
        }
        if (lConfig["maxAltitude"] != null)
        {
            maxAltitude = lConfig["maxAltitude"].AsFloat;
        }
        if (lConfig["fieldOfView"] != null && lConfig["fieldOfView"].AsFloat > 0)
        {
            mFieldOfView = lConfig["fieldOfView"].AsFloat;
        }
        if (maxAltitude < minAltitudeAboveTerrain)
        {
            maxAltitude = minAltitudeAboveTerrain;
        }
    }

    /// <summary>
    /// Puts the camera once above the middle of the terrain, half way between its lowest and
    /// highest heights, looking north and down BasePitch degrees.
    /// </summary>
    private void PlaceAboveTerrain()
    {
        if (mPlaced || BaseApplication.GetInstance() == null || BaseApplication.GetInstance().WorldMng == null)
        {
            return;
        }
        mPlaced = true;

        WorldManager lWorld = BaseApplication.GetInstance().WorldMng;
        Vector3 lCentre = lWorld.VerticalProjectPositionsOnTerrain(lWorld.TerrainBounds.center);
        transform.rotation = Quaternion.Euler(BasePitch, 0f, 0f);
        float lAltitude = minAltitudeAboveTerrain + (maxAltitude - minAltitudeAboveTerrain) / 2;
        transform.position = CenteringCoordsOn(lCentre, lAltitude);
    }

    private float GetScale()
    {
        if (BaseApplication.GetInstance() != null && BaseApplication.GetInstance().CoordSystem != null)
        {
            return BaseApplication.GetInstance().CoordSystem.Scale;
        }
        return 1f;
    }

    /// <summary>
    /// Like CenteringCoordsOn, but looking along a given horizontal heading.
    /// </summary>
    private Vector3 CenteringCoordsOnHeading(Vector3 pTarget, Vector3 pHeading, float pAltitude)
    {
        float lHeight = pAltitude * GetScale();
        float lBack = lHeight / Mathf.Tan(BasePitch * Mathf.Deg2Rad);
        return pTarget - pHeading * lBack + Vector3.up * lHeight;
    }

    private static Quaternion LookRotationOr(Vector3 pDirection, Quaternion pDefault)
    {
        if (pDirection.sqrMagnitude < 1e-8f)
        {
            return pDefault;
        }
        return Quaternion.LookRotation(pDirection);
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
        float lTime = 0f;

        while (lTime < pDuration)
        {
            lTime += Time.deltaTime;
            float lT = Mathf.SmoothStep(0f, 1f, lTime / pDuration);
            transform.position = Vector3.Lerp(lStartPos, pPos, lT);
            transform.rotation = Quaternion.Slerp(lStartRot, pRot, lT);
            if (lTime >= pDuration)
            {
                break;
            }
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
        Quaternion lLook = LookRotationOr(follow_LookPosition - transform.position, transform.rotation);
        transform.rotation = Quaternion.Slerp(transform.rotation, lLook, lT);
    }

    private void UpdateRotateAround()
    {
        Vector3 lPivot = mTarget != null ? mTarget.position : follow_LookPosition;
        transform.RotateAround(lPivot, Vector3.up, cRotateSpeed * Time.deltaTime);
        Quaternion lLook = LookRotationOr(lPivot - transform.position, transform.rotation);
        transform.rotation = Quaternion.Slerp(transform.rotation, lLook, Mathf.Clamp01(2f * Time.deltaTime));
    }
    #endregion
}
