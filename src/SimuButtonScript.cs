/*
 * Handles the simulation buttons. Each click checks that a SimulationModule exists and that the
 * camera mode allows the action, then calls the module and switches which buttons are visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimuButtonScript : MonoBehaviour {

    public Button startButton;
    public Button playButton;
    public Button pauseButton;
    public Button stopButton;

    public void playOrStartClicked()
    {
        SimulationModule simuMod;

        if(BaseApplication.GetModule(out simuMod))
        {
            // Start and resume work only in Basic or RotateAround camera mode; stop needs
            // FollowTarget or RotateAround, and pause needs FollowTarget. A click in any other
            // mode does nothing.
            if(BaseApplication.GetInstance().CameraMgr.Mode == CamMode.Basic || BaseApplication.GetInstance().CameraMgr.Mode == CamMode.RotateAround)
            {
                simuMod.Play();
                simuPlaying();
            }
        }
    }

    public void stopClicked()
    {
        SimulationModule simuMod;

        if (BaseApplication.GetModule(out simuMod))
        {
            if(BaseApplication.GetInstance().CameraMgr.Mode == CamMode.FollowTarget || BaseApplication.GetInstance().CameraMgr.Mode == CamMode.RotateAround)
            {
                simuMod.Stop();
                simuStopped();
            }
        }
    }

    public void pauseClicked()
    {
        SimulationModule simuMod;

        if (BaseApplication.GetModule(out simuMod))
        {
            if(BaseApplication.GetInstance().CameraMgr.Mode == CamMode.FollowTarget)
            {
                simuMod.Pause();
                simuPaused();
            }
        }
    }


    /// <summary>
    /// Playing shows pause and stop, stopped shows only start, and paused shows resume and stop.
    /// The three state methods are public, so they can also reset the buttons without calling the
    /// module.
    /// </summary>
    public void simuPlaying()
    {
        startButton.gameObject.SetActive(false);
        playButton.gameObject.SetActive(false);
        pauseButton.gameObject.SetActive(true);
        stopButton.gameObject.SetActive(true);

    }

    public void simuStopped()
    {
        startButton.gameObject.SetActive(true);
        playButton.gameObject.SetActive(false);
        pauseButton.gameObject.SetActive(false);
        stopButton.gameObject.SetActive(false);

    }

    public void simuPaused()
    {
        startButton.gameObject.SetActive(false);
        playButton.gameObject.SetActive(true);
        pauseButton.gameObject.SetActive(false);
        stopButton.gameObject.SetActive(true);
    }



}
