/*
 * Moves a walker object along a simulable track. SetTrack loads the track points and elevation
 * profile. Play first aligns the camera with the track start, and after that UpdateModule advances
 * the walker every frame. Progress is animationFrac, a 0 to 1 share of the track length; it grows
 * by speed over total length, or takes the slider value while the user drags. A marker placed
 * ahead on the track gives the heading from which the camera position and look point are derived.
 * Setup must run first, since it creates the profile panel and fetches the camera and coordinate
 * system the other methods use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class SimulationModule : MonoBehaviour, IModule
{
    //VEHICULE POSITION VARIABLES
    public bool isPlaying = false;
    public Transform walker;
    /// <summary>
    /// A marker placed ahead of the walker on the track; the camera follows it, and its offset from
    /// the walker gives the heading.
    /// </summary>
    private Transform walker_camera;
    float speedFactor = 1;
    /// <summary>
    /// World units per second at factor 1; Setup overwrites it with 80 times the coordinate scale.
    /// </summary>
    public float baseSpeed = 140;
    private ICoordinatesSystem coordSystem;

    private bool followTrackCompleted = true;
    private bool paused = true;
    /// <summary>
    /// True until FirstPlay has run; Stop sets it back, so the next Play creates the walker again
    /// and realigns the camera.
    /// </summary>
    private bool firstPlay = true;

    Text txt_speed;

    CameraManager cam;
    TrackUtils mTrackUse;

    public SliderScript sliderScript;
    ProfilElevationScript mProfil;

    /// <summary>
    /// Progress along the track: 0 at the start and 1 at the end.
    /// </summary>
    float animationFrac = 0;

    /// <summary>
    /// For example, with scale s and factor 4 this gives 320·s world units per second.
    /// </summary>
    float speedInMeterPerSecond { get { return baseSpeed * speedFactor; } }

    /// <summary>
    /// True while FirstPlay waits for camera alignment; UpdateModule does nothing during that time.
    /// </summary>
    bool cameraMoving = false;

    DataNode mCurrentData;

    public void UnsetTrack(DataNode pNode)
    {
        // Only the track that is currently set can be unset; any other node is ignored.
        if (mCurrentData == pNode)
        {
            Stop();

            mCurrentData.MapObject.SetMode(MapObject.IdObjectMode.NORMAL);
            Deactivate();
        }
    }

    public void SetTrack(DataNode data)
    {
        // Ignores nodes whose map object is not a Track, or is a Track that is not simulable.
        if (!(data.MapObject is Track) || !(data.MapObject as Track).Simulable)
            return;


        mCurrentData = data;

        // Resets playback, so the next Play goes through FirstPlay from the start of the track.
        firstPlay = true;
        paused = true;
        animationFrac = 0;

        mTrackUse = new TrackUtils((data.MapObject as Track).Points);

        mProfil.SetProfile(mTrackUse.track);

        mProfil.Show();

        mCurrentData.MapObject.SetMode(MapObject.IdObjectMode.HIGHLIGHT);

        Activate();

        // Back to x1. This also refreshes the speed label, the camera follow speed and the camera
        // distances.
        SetSpeedFactor(1);

        UpdateLanguage();
    }

    public void Activate()
    {
        gameObject.SetActive(true);
        followTrackCompleted = true;
        paused = true;
    }
    public void Deactivate()
    {
        mProfil.Hide();
        gameObject.SetActive(false);
    }

    //Return true when the animation is on the last track element
    public bool IsAnimationCompleted()
    {
        return followTrackCompleted;
    }

    public float GetCoveredDistanceInKilometers()
    {
        return GetCoveredDistanceInMeters() * 0.001f;
    }

    public float GetCoveredDistanceInMeters()
    {
        // Covered world length divided by the scale; for example, fraction 0.5 of a 2000-unit
        // track at scale 2 gives 500.
        return (animationFrac * mTrackUse.TotalLength) / coordSystem.Scale;
    }

    public float GetTargetAltitudeInMeters()
    {
        // Reads the profile altitude for the segment that GetSeg returns for the current fraction.
        return mProfil.GetAltitude(mTrackUse.GetSeg(animationFrac));
    }

    public void SetProgression(float progression)
    {
        // Clamped to 0..1; for example, 1.3 becomes 1 and -0.2 becomes 0.
        progression = Mathf.Min(Mathf.Max(progression, 0f), 1f);
        animationFrac = progression;
    }

    public void Play()
    {
        // Ignored while the camera is still aligning.
        if (!cam.alignmentCompleted) return;

        mCurrentData.MapObject.SetMode(2);
        //Controle des boutons
        if (isPlaying)
        {
            paused = false;
            sliderScript.showSlider();
            mProfil.simuButtons.simuPlaying();

            cam.SetCamMode(CamMode.FollowTarget, walker_camera);

            isPlaying = true;
        }

        if (firstPlay)
            StartCoroutine(FirstPlay());

    }

    IEnumerator FirstPlay()
    {
        // Blocks UpdateModule until the camera has aligned.
        cameraMoving = true;
        CreateWalker();

        // With force, the moving branch runs even though paused is still true, and the
        // end-of-track stop check is skipped.
        MoveWalker(true);

        // Reapplies the current factor to refresh the label, follow speed and camera distances.
        SetSpeedFactor(speedFactor);

        cam.AlignWithTrackBegining(walker_camera);
        // Saved just after the alignment request; Stop returns the camera to this pose.
        savePos = cam.GetPos();
        saveRot = cam.GetRot();
        firstPlay = false;

      
        StatisticModule statModule;
        // A simulation entry is logged only when a StatisticModule is registered.
        if (BaseApplication.GetModule<StatisticModule>(out statModule))
        {
            statModule.RegisterSimulation(mCurrentData.Url);
        }

        yield return null;

        // Waits frame by frame for alignment, then starts playback the same way a resume does.
        while (!cam.alignmentCompleted)
        {
            yield return null;
        }
        paused = false;
        sliderScript.showSlider();
        mProfil.simuButtons.simuPlaying();

        cam.SetCamMode(CamMode.FollowTarget, walker_camera);

        isPlaying = true;

        cameraMoving = false;
    }

    Vector3 savePos;
    Quaternion saveRot;

    public void Stop()
    {
        // Does nothing without a walker, when not playing, or while the camera is aligning.
        if (walker == null || !isPlaying || !cam.alignmentCompleted)
            return;

        isPlaying = false;

        mCurrentData.MapObject.SetMode(MapObject.IdObjectMode.HIGHLIGHT);


        animationFrac = 0;
        // Both the walker and the marker return to the first track point.
        walker.position = mTrackUse.track[0];
        walker_camera.position = mTrackUse.track[0];
        paused = true;
        mProfil.simuButtons.simuStopped();
        mProfil.sliderScript.hideSlider();

        cam.GoTo(savePos, saveRot, false, CamMode.Basic);
        cam.RectView = cam.BaseRect;

        firstPlay = true;

        // The walker is destroyed; the next Play creates a new one through FirstPlay.
        if (walker != null && walker.gameObject != null)
            Destroy(walker.gameObject);
    }

    public void Pause()
    {
        if (!cam.alignmentCompleted) return;

        paused = true;
        mProfil.simuButtons.simuPaused();

        cam.SetCamMode(CamMode.RotateAround, null);
    }

    private void Update()
    {
        UpdateModule();
    }

    public IEnumerator Setup(List<DataNode> pNode = null)
    {
        // UI scale relative to a 1920-pixel-wide screen; for example, 0.5 on a 960-pixel screen.
        float lScale = Screen.width / 1920f;

        GameObject profilInstance = Instantiate(Resources.Load<GameObject>("ProfilElevation"));
        profilInstance.transform.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        // The profile panel stretches from 500 px in from the left edge to the right edge and is
        // 260 high.
        profilInstance.GetComponent<RectTransform>().offsetMin = new Vector2(500, 0);
        profilInstance.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        profilInstance.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 260);
        profilInstance.GetComponent<RectTransform>().localScale = Vector3.one * lScale;

        mProfil = profilInstance.GetComponent<ProfilElevationScript>();
        cam = BaseApplication.GetInstance().CameraMgr;

        mProfil.Setup();

        sliderScript = mProfil.sliderScript;

        coordSystem = BaseApplication.GetInstance().CoordSystem;

        walker_camera = new GameObject("walker").transform;

        baseSpeed = 80 * coordSystem.Scale;//Std marche à pied

        // Always 0, since it is 0 times the scale.
        animationFrac = 0 * coordSystem.Scale;

        txt_speed = mProfil.SpeedButton.GetComponentInChildren<Text>();

        mProfil.SpeedButton.onClick.AddListener(() => { SpeedButtonClick(); });

        yield return null;
    }

    //Crée le bonhomme!
    void CreateWalker()
    {
        // Name of a Resources prefab; the track's main style can name a different one under
        // simulationObject.
        string lSimulationObject = "Arrow3D";


        if (mCurrentData != null && mCurrentData.Behaviour.MainStyle != null && mCurrentData.Behaviour.MainStyle.InfoExist("simulationObject"))
        {
            lSimulationObject = mCurrentData.Behaviour.MainStyle.GetString("simulationObject");
        }

        walker = Instantiate(Resources.Load<GameObject>(lSimulationObject)).transform;
        walker.localScale = Vector3.one;

        walker.SetParent(transform);
        walker.SetAsFirstSibling();
    }

    public void SpeedButtonClick()
    {
        if (txt_speed == null)
        {
            Debug.LogError("txtSpeed n'est pas initialisé!");
        }

        // Doubles the factor: 1, 2, 4, 8, 16, and then 32 wraps back to 1 in SetSpeedFactor.
        SetSpeedFactor(speedFactor * 2);
    }

    /// <summary>
    /// Mode 0 activates and mode 1 deactivates; any other value does nothing, and every call
    /// returns true.
    /// </summary>
    public bool SetMode(int pMode)
    {
        switch (pMode)
        {
            case 0:
                Activate();
                break;
            case 1:
                Deactivate();
                break;
        }

        return true;
    }

    float viewDistance = 0;
    float lookAtDistance = 0;
    /// <summary>
    /// True when the slider was held on the previous frame; used to detect its release.
    /// </summary>
    bool scrubbing;

    public void UpdateModule()
    {
        // Skipped until a track is set, and while FirstPlay is aligning the camera.
        if (mCurrentData == null || cameraMoving) return;
        // -1 unless the user is dragging; otherwise the slider's value.
        float sliderValue = sliderScript.getTouchValue();

        if (isPlaying && cam.alignmentCompleted && walker != null)
        {
            if (sliderValue >= 0f)
            {
                // While dragging, the slider value becomes the progress, and the camera keeps
                // following.
                animationFrac = sliderValue;
                cam.SetCamMode(CamMode.FollowTarget, walker_camera);
            }
            else
            {
                if (paused && !firstPlay && cam.alignmentCompleted)
                {
                    // Not dragging, paused and past the first play: the camera orbits the marker.
                    cam.SetCamMode(CamMode.RotateAround, walker_camera);
                }
            }

        }

        if (walker != null)
        {
            if (sliderValue < 0f)
            {
                // Once the slider is let go, the speed's own smoothing comes back.
                if (scrubbing) SetSpeedFactor(speedFactor);
                MoveWalker();
            }
            else
            {
                // While dragging, the walker is placed at animationFrac, which is not advanced
                // here.
                MoveWalker_Selection();
            }
            scrubbing = sliderValue >= 0f;
        }

        // Labels and the slider follow animationFrac every frame, so the slider also shows the
        // progress during playback.
        sliderScript.setAltitude((int)GetTargetAltitudeInMeters());
        sliderScript.setDistance(GetCoveredDistanceInKilometers());
        sliderScript.setValue(animationFrac);


        UpdateWalkerScale();
    }

    void SetSpeedFactor(float speed)
    {
        speedFactor = speed;

        // Factors above 16 wrap to 1, so doubling cycles 1, 2, 4, 8, 16, 1.
        if (speedFactor > 16)
        {
            speedFactor = 1;
        }

        txt_speed.text = "x " + speedFactor;
        // The follow speed gets the factor truncated to an int.
        cam.SetFollowSpeed((int)speedFactor);

        float lWScale = BaseApplication.GetInstance().CoordSystem.Scale;

        // Default look-ahead. For factors outside the table below, viewDistance and smoothFactor
        // keep their previous values.
        lookAtDistance = 10 * lWScale;
        // Larger factors pull the camera further back and look further ahead; for example, at x4
        // and scale 1 the camera sits 500 back and looks 30 ahead.
        switch ((int)speedFactor)
        {
            case 1:
                viewDistance = 300 * lWScale;
                lookAtDistance = 15 * lWScale;
                cam.smoothFactor = 0.5f;
                break;
            case 2:
                viewDistance = 400 * lWScale;
                lookAtDistance = 20 * lWScale;
                cam.smoothFactor = 0.55f;
                break;
            case 4:
                viewDistance = 500 * lWScale;
                lookAtDistance = 30 * lWScale;
                cam.smoothFactor = 0.6f;
                break;
            case 8:
                viewDistance = 800 * lWScale;
                lookAtDistance = 60 * lWScale;
                cam.smoothFactor = 0.75f;
                break;
            case 16:
                viewDistance = 1400 * lWScale;
                lookAtDistance = 60 * lWScale * 2;
                cam.smoothFactor = 1.1f;
                break;
            default:
                break;
        }
    }

    //Set la vitesse du walker
    void SetWalkerSpeed()
    {
        // The Animator rate is set to the factor truncated to an int, but only when the walker has
        // an Animator among its children.
        if (walker.GetComponentInChildren<Animator>() != null)
            walker.GetComponentInChildren<Animator>().speed = (int)speedFactor;
    }

    //Déplace le marcheur
    void MoveWalker(bool force = false)
    {
        if (walker == null)
            return;

        Vector3 lOrientation = Vector3.zero;

        if (!paused || force)
        {
            // The walker goes to the point at animationFrac, and each frame its rotation eases 30%
            // of the way toward the track direction.
            walker.position = mTrackUse.GetPosOnTrack(animationFrac, out lOrientation);

            Quaternion lSaveRot = walker.rotation;
            walker.LookAt(walker.position + lOrientation);
            walker.rotation = Quaternion.Lerp(lSaveRot, walker.rotation, 0.3f);

            // The marker sits 240 (4 × 60) frames' worth of travel ahead; for example, at 80
            // units/s, a 0.02 s frame and a 4000-unit track, it is 0.096 ahead.
            float saveFrac = animationFrac + speedInMeterPerSecond * 4 * 60 * (1f / mTrackUse.TotalLength) * Time.smoothDeltaTime;
            walker_camera.position = mTrackUse.GetPosOnTrack(saveFrac, out lOrientation);


            if (lSavePosition == Vector3.zero)
            {
                lSavePosition = walker.position;
            }

            Vector3 dire = walker_camera.position - walker.position;

            // The camera sits viewDistance behind the walker along the heading, raised by
            // tan(32°)·viewDistance; for example, 300 back gives about 187 up.
            Vector3 lFollowPos = walker.position - dire.normalized * viewDistance;

            float angle = 32;

            float addY = Mathf.Tan(angle * Mathf.Deg2Rad) * viewDistance;

            lFollowPos.y += addY;

            cam.follow_LookPosition = walker.position + dire.normalized * lookAtDistance;
            cam.follow_Position = lFollowPos;

            // Advance per frame is speed over length times frame time; for example, 80 / 4000 ·
            // 0.02 = 0.0004.
            animationFrac += speedInMeterPerSecond * (1f / mTrackUse.TotalLength) * Time.smoothDeltaTime;

            lSavePosition = walker_camera.position;
        }
        else
        {
            // Paused: the walker holds its place without advancing, and the marker and look point
            // collapse onto it.
            walker.position = mTrackUse.GetPosOnTrack(animationFrac, out lOrientation);

            walker_camera.position = walker.position;
            cam.follow_LookPosition = walker.position;
        }


        // Stops only once the fraction passes 1 by more than two frames of advance, and never on a
        // forced move.
        if (animationFrac > 1f + speedInMeterPerSecond * (1f / mTrackUse.TotalLength) * Time.smoothDeltaTime * 2 && !force)
        {
            Stop();
        }
    }

    private Vector3 lSavePosition = Vector3.zero;
    //Déplace le marcheur
    void MoveWalker_Selection()
    {
        Vector3 lOrientation = Vector3.zero;

        // Same as the moving branch of MoveWalker, except progress does not advance, rotation
        // eases 10% per frame, and camera smoothing is fixed at 1.
        if (!paused)
        {
            walker.position = mTrackUse.GetPosOnTrack(animationFrac, out lOrientation);

            Quaternion lSaveRot = walker.rotation;
            walker.LookAt(walker.position + lOrientation);
            walker.rotation = Quaternion.Lerp(lSaveRot, walker.rotation, 0.1f);

            float saveFrac = animationFrac + speedInMeterPerSecond * 4 * 60 * (1f / mTrackUse.TotalLength) * Time.smoothDeltaTime;
            walker_camera.position = mTrackUse.GetPosOnTrack(saveFrac, out lOrientation);


            if (lSavePosition == Vector3.zero)
            {
                lSavePosition = walker.position;
            }

            Vector3 dire = walker_camera.position - walker.position;

            Vector3 lFollowPos = walker.position - dire.normalized * viewDistance;

            float angle = 32;


            float addY = Mathf.Tan(angle * Mathf.Deg2Rad) * viewDistance;
            lFollowPos.y += addY;

            cam.follow_LookPosition = walker.position + dire.normalized * lookAtDistance;
            cam.follow_Position = lFollowPos;

            lSavePosition = walker_camera.position;
            cam.smoothFactor = 1f;
        }
        else
        {
            // Paused while dragging: the walker jumps to the dragged fraction only when playback
            // is on.
            if (isPlaying)
            {
                walker.position = mTrackUse.GetPosOnTrack(animationFrac, out lOrientation);
                walker_camera.position = walker.position;
                cam.follow_LookPosition = walker.position;
            }
        }


        if (animationFrac > 1f + speedInMeterPerSecond * (1f / mTrackUse.TotalLength) * Time.smoothDeltaTime * 2)
        {
            Stop();
        }
    }

    void UpdateWalkerScale()
    {
        // Scale grows by one for every 7.5 units of distance from the camera and never drops below
        // 1; for example, 30 units away gives scale 4.
        if (walker != null)
            walker.localScale = Vector3.one * Mathf.Max(1, (Vector3.Distance(walker.position, cam.transform.position) / 7.5f));
    }

    public void UpdateLanguage()
    {
        mProfil.UpdateLanguage();
    }
}
