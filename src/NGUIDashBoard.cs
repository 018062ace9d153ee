using UnityEngine;

/// <summary>
/// The car's dashboard on the race screen: speed, rev needle, revs and gear.
/// </summary>
public class NGUIDashBoard : MonoBehaviour
{
    public enum Unit
    {
        kmh,
        mph,
    }

    public UILabel speedLabel;
    public Transform RPM_Needle;
    public UILabel RPM_Label;
    public UILabel gearLabel;
    public Unit speedUnit;

    /// <summary>
    /// Shows the chosen unit on the speed label.
    /// </summary>
    public void SetUnit()
    {
        if (speedLabel != null)
        {
            speedLabel.text = "0 " + (speedUnit == Unit.kmh ? "km/h" : "mph");
        }
    }
}
