using UnityEngine;

/// <summary>
/// The car's drift points; UIManager hands it the race screen's labels and slider.
/// </summary>
public class PointsManager : MonoBehaviour
{
    public UILabel totalPointsLabel;
    public UILabel partialPointsLabel;
    public UISlider partialPointsSlider;
}
