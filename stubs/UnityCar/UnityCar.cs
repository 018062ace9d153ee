// Stand-in for the vehicle-physics package (CarDynamics and its kin), which no registry serves:
// the members the game sets and reads, with no physics. The car's speed comes from how far the host
// moved it in the frame; its revs and gear are plain values that the host sets.
using UnityEngine;

public class Wheel : MonoBehaviour
{
    public float steering;
    public string tires = "";
}

[System.Serializable]
public class Axle
{
    public Wheel[] wheels = new Wheel[0];
}

[System.Serializable]
public class Axles
{
    public Axle frontAxle = new Axle();
}

public class CarController : MonoBehaviour
{
    public float throttle;
}

public class CarDynamics : MonoBehaviour
{
    public CarController carController;
    public Axles axles = new Axles();
    public float frontRearWeightRepartition = 0.5f;
    public int tireType;
    public string tireSuffix = "";
    // Metres a second.
    public float speed;
    Vector3 lastPosition;

    void Awake()
    {
        if (carController == null) carController = GetComponent<CarController>();
        lastPosition = transform.position;
    }

    void FixedUpdate()
    {
        if (Time.deltaTime > 0f) speed = Vector3.Distance(transform.position, lastPosition) / Time.deltaTime;
        lastPosition = transform.position;
    }

    // Puts the tyre type, with its suffix, on every wheel.
    public void SetTiresType()
    {
        foreach (Wheel wheel in GetComponentsInChildren<Wheel>(true))
            wheel.tires = "Tire" + tireType + tireSuffix;
    }
}

public class Drivetrain : MonoBehaviour
{
    public bool automatic = true;
    public float rpm;
    public int gear;
}

public class Arcader : MonoBehaviour
{
    public float overallStrength = 1f;
    public bool newDriftHelper;
}

public class CarCameras : MonoBehaviour { public bool driftCamera; }

public class MobileCarController : CarController
{
    public float NGUIThrottleInput;
    public float steerInputLinearity;
    public bool newDriftHelper;
    public bool steerTilt;
    public float buttonSensitivity;
    public float newAssistanceStrenght;
    public float steerInputMultiplier;
    public float steerTime;
    public float steerReleaseTime;
    public bool steerAssistance;
    public bool autoThrottle;
    public bool autoReverse;
    public bool useAccelerometerForSteering;

    // The throttle slider's onChange: its value becomes the throttle input.
    public void NGUIThrottleSlider()
    {
        NGUIThrottleInput = UIProgressBar.current.value;
    }

    void Update()
    {
        throttle = NGUIThrottleInput;
    }
}
