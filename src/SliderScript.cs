/*
 * Wraps a UI Slider and its altitude and distance labels. It reports the slider value only while a
 * touch is held, which lets the simulation tell dragging apart from playback.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderScript : MonoBehaviour
{
    private Slider slider;
    private Text altitudeLabel;
    private Text distanceLabel;
    private bool isSliding;

    void Awake()
    {
        slider = GetComponent<Slider>();
        // Looks up the active scene objects named Altitude and Distance; the slider then starts
        // hidden.
        altitudeLabel = GameObject.Find("Altitude").GetComponent<Text>();
        distanceLabel = GameObject.Find("Distance").GetComponent<Text>();
        hideSlider();
    }

    public void TouchDown()
    {
        isSliding = true;
    }

    public void TouchUp()
    {
        isSliding = false;
    }

    public float getTouchValue()
    {
        // -1 means "not sliding"; callers test for a negative value.
        if (isSliding)
            return slider.value;
        else
            return -1f;
    }

    public void setValue(float newValue)
    {
        slider.value = newValue;
    }

    public void setAltitude(int altitude)
    {
        this.altitudeLabel.text = altitude + "m";
    }

    public void setDistance(float distance)
    {
        // One decimal place; for example, 2.36 becomes "2.4 Km".
        this.distanceLabel.text = distance.ToString("0.0") + " Km";
    }

    public void showSlider()
    {
        gameObject.SetActive(true);
    }

    public void hideSlider()
    {
        gameObject.SetActive(false);
    }
}
