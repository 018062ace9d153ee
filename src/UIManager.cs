/*
 * Drives a race scene's startup and HUD wiring. Start either plays an intro sequence with the race
 * objects disabled, or goes straight to StartRace. StartRace stops the intro, reactivates the race
 * and the player car, and hands the HUD labels, needle and throttle slider to the car's
 * PointsManager, NGUIDashBoard and MobileCarController. When a PersistentData object exists,
 * ApplyOptions then maps its saved settings onto the car, controller, dashboard and control
 * buttons. Update lets a touch or left click skip the intro, replays the intro when it stops by
 * itself, and allows pausing with Escape only once the intro is over.
 */
using UnityEngine;

public class UIManager : MonoBehaviour
{
    //Public parameters

    public RaceManager raceManager;
    public MaskMapManager maskMapManager;
    public GameObject raceUI;
    public GameObject pauseMenu;
    public GameObject shiftButtons;
    public GameObject leftRightButtons;
    public GameObject handbrakeButton;
    public GameObject handbrakeRightButton;
    public GameObject sliderControls;
    public GameObject buttonControls;
    public GameObject raceStatsPanel;

    public WellFired.USSequencer introSequence;

    public Transform RPM_Needle; //Needle on gauge

    public UILabel speedLabel; //Text displaying speed
    public UILabel RPM_Label; //Text displaying RPM
    public UILabel gearLabel; //Text displaying gear
    public UILabel totalPointsLabel;
    public UILabel partialPointsLabel;
    public UILabel driftAngleLabel;

    public UISlider throttleSlider;

    //Private parameters

    private NGUIDashBoard nguiDashBoard;
    private Arcader arcader;
    private Drivetrain drivetrain;
    private CarDynamics cardynamics;
    private CarCameras carCameras;
    private PointsManager pointsManager;
    private TiltHorizon tiltHorizon;

    public PersistentData persistentData;

    private Camera mainCamera;

    public bool introSequenceStopped;

    private MobileCarController mobileCarController;

    void Start()
    {
        raceManager.DisablePauseMode();
        mainCamera = Camera.main;
        tiltHorizon = mainCamera.gameObject.GetComponent<TiltHorizon>();
        // TiltHorizon is added to the main camera when absent, so ApplyOptions has a component to
        // enable or disable.
        if (tiltHorizon == null)
        {
            tiltHorizon = mainCamera.gameObject.AddComponent<TiltHorizon>();
        }

        if (introSequence != null)
        {
            StartSequence();
        }
        else
        {
            StartRace();
        }

    }

    void StartSequence()
    {
        // The car, race manager, mask map and race UI stay inactive during the intro, and
        // StartRace reactivates them.
        raceManager.playerCar.gameObject.SetActive(false);
        raceManager.gameObject.SetActive(false);
        maskMapManager.gameObject.SetActive(false);

        if (raceUI != null)
        {
            raceUI.SetActive(false);
        }

        // Rewinds to the start, because Update calls this method again whenever the sequence is no
        // longer playing.
        introSequence.RunningTime = 0;
        introSequence.Play();
        introSequenceStopped = false;
    }

    void StartRace()
    {
        if (introSequence != null && introSequence.IsPlaying)
        {
            introSequence.Stop();
        }


        // Set before the rest of the setup, so Update stops skipping or replaying the intro and
        // Escape can pause.
        introSequenceStopped = true;
        // Any Animation on the main camera is destroyed so it no longer drives the camera once the
        // race starts.
        Animation anim = mainCamera.gameObject.GetComponent<Animation>();
        if (anim != null)
        {
            Destroy(anim);
        }
                              
        raceManager.gameObject.SetActive(true);

        // ApplyOptions uses the arcader, cardynamics, carCameras, drivetrain and
        // mobileCarController cached in this branch, so it depends on this branch having run.
        if (raceManager.playerCar)
        {
            drivetrain = raceManager.playerCar.GetComponent<Drivetrain>();
            cardynamics = raceManager.playerCar.GetComponent<CarDynamics>();
            arcader = raceManager.playerCar.GetComponent<Arcader>();
            carCameras = raceManager.playerCar.GetComponent<CarCameras>();
            raceManager.playerCar.gameObject.SetActive(true);
            
            pointsManager = raceManager.playerCar.GetComponent<PointsManager>();
            
            pointsManager.totalPointsLabel = totalPointsLabel;
            pointsManager.totalPointsLabel.text = "0 points";

            pointsManager.partialPointsLabel = partialPointsLabel;
            pointsManager.partialPointsLabel.text = string.Empty;
            pointsManager.partialPointsSlider = pointsManager.partialPointsLabel.gameObject.GetComponent<UISlider>();

            // The cast requires carController to be a MobileCarController; any other type throws
            // InvalidCastException.
            mobileCarController = (MobileCarController)cardynamics.carController;
            // Every change of the throttle slider is forwarded to the controller's
            // NGUIThrottleSlider handler.
            EventDelegate.Add(throttleSlider.onChange, mobileCarController.NGUIThrottleSlider);

            nguiDashBoard = raceManager.playerCar.GetComponent<NGUIDashBoard>();
            nguiDashBoard.speedLabel = speedLabel;
            nguiDashBoard.RPM_Needle = RPM_Needle;
            nguiDashBoard.RPM_Label = RPM_Label;
            nguiDashBoard.gearLabel = gearLabel;
        }
        
        maskMapManager.gameObject.SetActive(true);
        
        if (raceUI != null)
        {
            raceUI.SetActive(true);
        }

        // When no PersistentData is found, ApplyOptions is skipped and the car keeps the values it
        // already has.
        persistentData = FindObjectOfType(typeof(PersistentData)) as PersistentData;

        if (persistentData != null)
        {
            ApplyOptions();
        }
    }

    void ApplyOptions()
    {
        // Example: difficulty 0 gives strength 2, 0.5 gives 1, and 1 gives 0.
        // newAssistanceStrenght below uses the same formula.
        arcader.overallStrength = (1f - persistentData.difficulty) * 2f;
        arcader.newDriftHelper = persistentData.newDriftHelper;
        carCameras.driftCamera = persistentData.driftCamera;

        if (tiltHorizon != null)
        {
            if (persistentData.tiltHorizon)
            {
                tiltHorizon.enabled = true;
            }
            else
            {
                tiltHorizon.enabled = false;
            }
        }

        if (persistentData.newDriftHelper)
        {
            // tireSuffix follows the drift helper choice and is assigned before SetTiresType and
            // ApplyTireTuning run below.
            cardynamics.tireSuffix = "New";
            mobileCarController.steerInputLinearity = 0.5f;
        }
        else
        {
            cardynamics.tireSuffix = string.Empty;
            mobileCarController.steerInputLinearity = 0.25f;
        }
        
        cardynamics.SetTiresType();

        persistentData.ApplyTireTuning(cardynamics, raceManager.indexC, false);

        mobileCarController.newDriftHelper = arcader.newDriftHelper;
        mobileCarController.steerTilt = persistentData.steerTilt;
        // Button sensitivity is piecewise in s = steerSensivity: 250 * (s + 0.5) below 0.5, and
        // 250 * 2s from 0.5 up. Example: s = 0.2 gives 175, s = 0.5 gives 250 and s = 0.8 gives
        // 400. Both halves meet at 250 when s = 0.5.
        if (persistentData.steerSensivity < 0.5f)
        {
            mobileCarController.buttonSensitivity = 250f * (persistentData.steerSensivity + 0.5f);
        }
        else
        {
            mobileCarController.buttonSensitivity = 250f * (2f * persistentData.steerSensivity);
        }
        
        mobileCarController.newAssistanceStrenght = (1f - persistentData.difficulty) * 2f;
        // Example: s = 0.5 gives a multiplier of 4, a steerTime of 0.25 and a steerReleaseTime of
        // 0.125.
        mobileCarController.steerInputMultiplier = (persistentData.steerSensivity + 0.5f) * 4;
        mobileCarController.steerTime = (1f - persistentData.steerSensivity) * 0.5f;
        // s = 1 would make steerTime zero, so 0.001 is used to keep it positive. The same guard
        // follows for steerReleaseTime.
        if (mobileCarController.steerTime == 0f)
        {
            mobileCarController.steerTime = 0.001f;
        }

        mobileCarController.steerReleaseTime = (1f - persistentData.steerSensivity) * 0.25f;
        if (mobileCarController.steerReleaseTime == 0f)
        {
            mobileCarController.steerReleaseTime = 0.001f;
        }

        mobileCarController.steerAssistance = persistentData.steerAssist;
        mobileCarController.autoThrottle = persistentData.autoThrottle;

        // With auto throttle and no throttle slider, input is pinned at full. With auto throttle
        // and the slider, input is left to the slider. Without auto throttle, input starts at
        // zero.
        if (mobileCarController.autoThrottle)
        {
            if (!persistentData.throttleSlider)
            {
                mobileCarController.NGUIThrottleInput = 1f;
            }
        }
        else
        {
            mobileCarController.NGUIThrottleInput = 0f;
        }

        if (nguiDashBoard != null)
        {
            if (persistentData.UnitKmh)
            {
                nguiDashBoard.speedUnit = NGUIDashBoard.Unit.kmh;
            }
            else
            {
                nguiDashBoard.speedUnit = NGUIDashBoard.Unit.mph;
            }

            nguiDashBoard.SetUnit();
        }

        if (shiftButtons != null)
        {
            // Manual transmission shows the shift buttons and turns off automatic gears and auto
            // reverse; automatic does the opposite.
            if (persistentData.transmissionManual)
            {
                shiftButtons.SetActive(true);
                drivetrain.automatic = false;
                mobileCarController.autoReverse = false;
            }
            else
            {
                shiftButtons.SetActive(false);
                drivetrain.automatic = true;
                mobileCarController.autoReverse = true;
            }
        }

        if (leftRightButtons != null)
        {
            // Button steering shows the left and right buttons and the right-hand handbrake. Tilt
            // steering hides them, shows the other handbrake and steers with the accelerometer.
            // Both handbrake objects must be set whenever leftRightButtons is.
            if (!persistentData.steerTilt)
            {
                leftRightButtons.SetActive(true);
                handbrakeButton.SetActive(false);
                handbrakeRightButton.SetActive(true);
                mobileCarController.useAccelerometerForSteering = false;
            }
            else
            {
                leftRightButtons.SetActive(false);
                handbrakeButton.SetActive(true);
                handbrakeRightButton.SetActive(false);
                mobileCarController.useAccelerometerForSteering = true;
            }
        }

        if (sliderControls != null)
        {
            if (persistentData.throttleSlider)
            {
                // The right handbrake sits at local y 60 in the slider layout and at 228 in the
                // button layout. Its x and z are kept.
                handbrakeRightButton.transform.localPosition = new Vector3(handbrakeRightButton.transform.localPosition.x, 60, handbrakeRightButton.transform.localPosition.z);
                sliderControls.SetActive(true);
                buttonControls.SetActive(false);
            }
            else
            {
                handbrakeRightButton.transform.localPosition = new Vector3(handbrakeRightButton.transform.localPosition.x, 228, handbrakeRightButton.transform.localPosition.z);
                sliderControls.SetActive(false);
                buttonControls.SetActive(true);
            }
        }

        if(persistentData.shadows)
        {
            // Only the first Light returned by FindObjectOfType gets soft shadows. Turning the
            // option off changes nothing here.
            Light light = FindObjectOfType(typeof(Light)) as Light;
            light.shadows = LightShadows.Soft;
        }
    }

    void Update()
    {
        if (introSequence != null && !introSequenceStopped)
        {
           
            // A touch or a held left mouse button skips the intro. When the sequence stops on its
            // own, StartSequence rewinds and plays it again, so it repeats until skipped.
            if (introSequence.IsPlaying)
            {
                if (Input.touchCount > 0 || Input.GetMouseButton(0))
                {
                    StartRace();
                }

            
            }
            else
            {
                StartSequence();

            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape pauses only after the intro has ended or been skipped.
            if (introSequenceStopped)
            {
                raceManager.EnablePauseMode();
            }
        }

    }

    /// <summary>
    /// Adds a component of original's runtime type to destination and copies the fields returned by
    /// GetFields with no flags, which are the public ones. Properties and non-public fields are not
    /// copied. Values are assigned as they are, so reference-type fields end up shared by both
    /// components.
    /// </summary>
    private T CopyComponent<T>(T original, GameObject destination) where T : Component
    {
        System.Type type = original.GetType();
        Component copy = destination.AddComponent(type);
        // Copied fields can be restricted with BindingFlags
        System.Reflection.FieldInfo[] fields = type.GetFields();
        foreach (System.Reflection.FieldInfo field in fields)
        {
            field.SetValue(copy, field.GetValue(original));
        }
        return copy as T;
    }

    //Methods

    /** Formats a time value (measured in seconds) into the format MM:SS:CC (Minutes, Seconds and Centiseconds). */
    public string FormatTime(float time)
    {
        // Truncates to whole centiseconds. Example: 83.456 s gives intTime 8345, minutes 1,
        // seconds (8345 - 6000) / 100 = 23 and centiseconds 45, so the result is "01:23:45".
        int intTime = (int)(time * 100.0f);
        int minutes = intTime / 6000;
        int seconds = (intTime - minutes * 6000) / 100;
        int centiSeconds = (intTime - minutes * 6000) % 100;

        // Each part is padded to two digits; minutes of 100 or more print with three or more
        // digits.
        string minutesStr = (minutes < 10 ? "0" + minutes : "" + minutes);
        string secondsStr = (seconds < 10 ? "0" + seconds : "" + seconds);
        string centiSecondsStr = (centiSeconds < 10 ? "0" + centiSeconds : "" + centiSeconds);

        string readableTime = minutesStr + ":" + secondsStr + ":" + centiSecondsStr;
        return readableTime;
    }

    /// <summary>
    /// Scales by 10^precision, rounds, then scales back. Example: RoundTo(3.14159f, 2) uses 100 and
    /// gives 314 / 100 = 3.14. A precision of 0 or less leaves the multiplier at 1, which rounds to
    /// a whole number. Mathf.Round sends exact halves to the even neighbour.
    /// </summary>
    private float RoundTo(float value, int precision)
    {
        int multiplier = 1;
        for (int i = 1; i <= precision; i++)
        {
            multiplier *= 10;
        }
        return Mathf.Round(value * multiplier) / multiplier;
    }
}
