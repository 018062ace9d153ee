/*
 * Snaps this UISlider to full once it passes 0.8, and resets it to zero when a SliderRelease
 * message arrives.
 */
using UnityEngine;

public class ThrottleSliderController : MonoBehaviour {

    private UISlider UIslider;

    void Start()
    {
        UIslider = GetComponent<UISlider>();
    }

    void SliderRelease()
    {
        UIslider.sliderValue = 0;
    }

    void Update()
    {
        if (UIslider.sliderValue > 0.8f)
        {
            UIslider.sliderValue = 1;
        }
    }
}
