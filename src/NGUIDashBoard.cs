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
    // How far the needle turns for each rev, in degrees.
    public float needleDegreesPerRPM = 0.03f;

    private CarDynamics carDynamics;
    private Drivetrain drivetrain;
    // Metres a second to the unit shown.
    private float speedFactor = 3.6f;
    private string unitName = "km/h";

    void Awake()
    {
        carDynamics = GetComponent<CarDynamics>();
        drivetrain = GetComponent<Drivetrain>();
    }

    /// <summary>
    /// Picks the unit the speed is shown in.
    /// </summary>
    public void SetUnit()
    {
        if (speedUnit == Unit.kmh)
        {
            speedFactor = 3.6f;
            unitName = "km/h";
        }
        else
        {
            speedFactor = 2.23694f;
            unitName = "mph";
        }
    }

    /// <summary>
    /// Shows the car's speed, its revs on the label and the needle, and its gear.
    /// </summary>
    void Update()
    {
        speedLabel.text = Mathf.Round(carDynamics.speed * speedFactor) + " " + unitName;
        RPM_Label.text = Mathf.Round(drivetrain.rpm) + "";
        RPM_Needle.localEulerAngles = new Vector3(0, 0, -drivetrain.rpm * needleDegreesPerRPM);
        gearLabel.text = drivetrain.gear + "";
    }
}
