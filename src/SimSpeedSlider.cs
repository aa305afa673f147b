/*
 * Controls the visibility and opacity of a simulation speed slider. Show and Hide fade its
 * background and handle, and switch interaction and a touch mask on or off together. While the
 * slider is shown, pressing it raises it to full opacity and releasing drops it to 0.3.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SimSpeedSlider : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public Slider slider;
    private Transform uiTouchMask;


    void Awake()
    {
        slider = GetComponent<Slider>();

        // The touch mask is taken to be the fourth child, and child 0 supplies the background
        // image that CrossFadeAlpha fades.
        uiTouchMask = transform.GetChild(3);
    }

    public void Show(float val, float dur)
    {
        CrossFadeAlpha(val, dur);

        slider.interactable = true;
        uiTouchMask.gameObject.SetActive(true);

    }

    public void Hide(float dur)
    {
        CrossFadeAlpha(0, dur);

        slider.interactable = false;
        uiTouchMask.gameObject.SetActive(false);
    }

    public void CrossFadeAlpha(float val, float dur)
    {
        transform.GetChild(0).GetComponent<Image>().CrossFadeAlpha(val, dur, false);
        slider.targetGraphic.CrossFadeAlpha(val, dur, false);
    }

    //SPEED SLIDER BEHAVIOR OVER SLIDER OBJECT
    public void OnPointerDown(PointerEventData eventData)
    {
        // After Hide the slider is not interactable, so pointer events then change nothing.
        if (slider.interactable == true)
        {
            CrossFadeAlpha(1f, 0.5f);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (slider.interactable == true)
        {
            CrossFadeAlpha(0.3f, 0.5f);
        }
    }




}
