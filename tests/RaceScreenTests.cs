/*
 * Exercises the race screen on the race scene built by Race, which finds the screen manager, its
 * car, the shared data and the light. Race selects vehicle index 1, gives it tire type 2 and can
 * drop the intro so the race starts on the first frame. The tests then set data fields or input
 * before stepping, and check what the screen and the car components read back, covering the intro,
 * the dashboard, the options copied to the car, pausing and time formatting.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class RaceScreenTests : EngineTest
{
    UIManager screen;
    GameObject car;
    PersistentData data;
    Light sun;

    // The race scene as the example's host builds it, with or without its intro.
    UIManager Race(bool intro)
    {
        Engine.LoadScene(delegate { Scenes.Build(1); });
        screen = (UIManager)Object.FindObjectOfType(typeof(UIManager));
        // Without an intro sequence the race starts at once. indexC 1 points the race manager at
        // vehicles[1], whose tire type is set to 2 here.
        if (!intro) screen.introSequence = null;
        car = screen.raceManager.playerCar;
        screen.raceManager.indexC = 1;
        data = (PersistentData)Object.FindObjectOfType(typeof(PersistentData));
        data.vehicles[1].customizations.tireType = 2;
        sun = (Light)Object.FindObjectOfType(typeof(Light));
        return screen;
    }

    /// <summary>
    /// The controller is reached through the car dynamics component and cast to the mobile
    /// controller, so Controller fails if the car uses another controller type.
    /// </summary>
    MobileCarController Controller() { return (MobileCarController)car.GetComponent<CarDynamics>().carController; }

    [Fact]
    public void TheIntroHidesTheRaceLoopsAndATouchOrClickStartsTheRace()
    {
        foreach (bool touch in new bool[] { true, false })
        {
            Race(true);
            Engine.frameTime = 1f;
            // While the intro plays, the car, race manager, minimap and race UI are all inactive.
            Engine.Step();
            Assert.False(car.activeSelf || screen.raceManager.gameObject.activeSelf || screen.maskMapManager.gameObject.activeSelf || screen.raceUI.activeSelf);
            Assert.True(screen.introSequence.IsPlaying);
            // Ten one-second frames later the intro still plays with a running time under 10, so
            // it loops.
            Engine.Run(10);
            Assert.True(screen.introSequence.IsPlaying);
            Assert.True(screen.introSequence.RunningTime < 10);

            // Either a touch or a held mouse button ends the intro; both paths must reactivate the
            // race objects and remove the main camera's Animation.
            if (touch) Input.SetTouches(new Touch());
            else Input.SetMouseButton(0, true);
            Engine.Step();
            Assert.True(screen.introSequenceStopped);
            Assert.False(screen.introSequence.IsPlaying);
            Assert.True(car.activeSelf && screen.raceUI.activeSelf && screen.maskMapManager.gameObject.activeSelf);
            Assert.Null(Camera.main.GetComponent<Animation>());
            Engine.Reset(prefsPath);
        }
    }

    [Fact]
    public void StartRaceJoinsTheScreenToTheCarAndTheSliderMovesTheThrottle()
    {
        Race(false);
        Engine.Step();
        Assert.Equal(screen.totalPointsLabel, car.GetComponent<PointsManager>().totalPointsLabel);
        Assert.Equal("0 points", screen.totalPointsLabel.text);
        Assert.Equal(screen.partialPointsLabel.GetComponent<UISlider>(), car.GetComponent<PointsManager>().partialPointsSlider);
        Assert.Equal(screen.speedLabel, car.GetComponent<NGUIDashBoard>().speedLabel);
        Assert.Equal("0 km/h", screen.speedLabel.text);
        screen.throttleSlider.value = 0.6f;
        // The throttle slider is expected to write its value straight into the controller's
        // throttle input.
        Assert.Equal(0.6f, Controller().NGUIThrottleInput);
        Assert.Equal(2, car.GetComponent<CarDynamics>().tireType);
    }

    [Fact]
    public void TheDashboardShowsTheCarsSpeedInTheChosenUnitItsRevsAndGear()
    {
        Race(false);
        Engine.Step();
        Drivetrain drivetrain = car.GetComponent<Drivetrain>();
        drivetrain.rpm = 5000;
        drivetrain.gear = 3;
        // Moving 0.5 m in one frame matches 30 m/s, which reads as 108 km/h and, after switching
        // to mph, as 67 mph.
        car.transform.Translate(0, 0, 0.5f);
        Engine.Step();
        Assert.Equal("108 km/h", screen.speedLabel.text);
        Assert.Equal("5000", screen.RPM_Label.text);
        // 5000 rpm puts the needle at -150 degrees, read back as 210.
        Near(360 - 150, screen.RPM_Needle.localEulerAngles.z);
        Assert.Equal("3", screen.gearLabel.text);

        NGUIDashBoard dashBoard = car.GetComponent<NGUIDashBoard>();
        dashBoard.speedUnit = NGUIDashBoard.Unit.mph;
        dashBoard.SetUnit();
        car.transform.Translate(0, 0, 0.5f);
        Engine.Step();
        Assert.Equal("67 mph", screen.speedLabel.text);
    }

    [Fact]
    public void EachOptionIsPutOntoTheCar()
    {
        Race(false);
        // Difficulty 0.25 gives a strength of 1.5, and sensitivity 1 gives 500, 6, 0.001 and 0.5.
        data.difficulty = 0.25f;
        data.steerSensivity = 1f;
        data.newDriftHelper = true;
        data.transmissionManual = true;
        data.steerTilt = false;
        data.throttleSlider = true;
        data.autoThrottle = true;
        data.shadows = true;
        Engine.Step();
        MobileCarController c = Controller();
        Assert.Equal(1.5f, car.GetComponent<Arcader>().overallStrength);
        Assert.Equal(1.5f, c.newAssistanceStrenght);
        Assert.Equal(500f, c.buttonSensitivity);
        Assert.Equal(6f, c.steerInputMultiplier);
        Assert.Equal(0.001f, c.steerTime);
        Assert.Equal(0.001f, c.steerReleaseTime);
        Assert.Equal("New", car.GetComponent<CarDynamics>().tireSuffix);
        Assert.Equal(0.5f, c.steerInputLinearity);
        // Manual transmission shows the shift buttons and turns off automatic gears and auto
        // reverse.
        Assert.True(c.newDriftHelper && screen.shiftButtons.activeSelf && !c.autoReverse);
        Assert.False(car.GetComponent<Drivetrain>().automatic);
        Assert.True(screen.leftRightButtons.activeSelf && screen.handbrakeRightButton.activeSelf && !screen.handbrakeButton.activeSelf);
        Assert.False(c.useAccelerometerForSteering);
        Assert.True(screen.sliderControls.activeSelf && !screen.buttonControls.activeSelf);
        // Without tilt steering the handbrake sits at y 60 beside the left and right buttons; with
        // tilt it moves up to 228.
        Assert.Equal(60f, screen.handbrakeRightButton.transform.localPosition.y);
        Assert.Equal(0f, c.NGUIThrottleInput);
        Assert.Equal(LightShadows.Soft, sun.shadows);

        Engine.Reset(prefsPath);
        Race(false);
        // Sensitivity 0.25 gives 187.5, a steer time of 0.375 and a linearity of 0.25.
        data.steerSensivity = 0.25f;
        data.UnitKmh = false;
        data.steerTilt = true;
        data.autoThrottle = true;
        Engine.Step();
        c = Controller();
        Assert.Equal(187.5f, c.buttonSensitivity);
        Assert.Equal(0.375f, c.steerTime);
        Assert.Equal(0.25f, c.steerInputLinearity);
        Assert.True(c.useAccelerometerForSteering && car.GetComponent<Drivetrain>().automatic && c.autoReverse);
        Assert.Equal(228f, screen.handbrakeRightButton.transform.localPosition.y);
        // With auto throttle on here, the throttle input starts at 1, while the first scene, which
        // also had the slider on, left it at 0.
        Assert.Equal(1f, c.NGUIThrottleInput);
        Assert.Equal(NGUIDashBoard.Unit.mph, car.GetComponent<NGUIDashBoard>().speedUnit);
        Assert.Equal("0 mph", screen.speedLabel.text);
    }

    [Fact]
    public void EscapePausesWithTheMenuOnlyOnceTheRaceHasStartedAndResumeEndsThePause()
    {
        Race(true);
        Engine.Step();
        // Escape during the intro leaves time running and the pause menu hidden.
        Input.SetKey(KeyCode.Escape, true);
        Engine.Step();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(screen.pauseMenu.activeSelf);
        Input.SetKey(KeyCode.Escape, false);
        // The click ends the intro first, so the next Escape pauses time and audio and opens the
        // menu.
        Input.SetMouseButton(0, true);
        Engine.Step();
        Input.SetKey(KeyCode.Escape, true);
        Engine.Step();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(AudioListener.pause && screen.pauseMenu.activeSelf);
        // RequireReceiver makes the call fail if nothing on the resume button handles OnClick.
        GameObject.Find("ResumeButton").SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(AudioListener.pause || screen.pauseMenu.activeSelf);
    }

    [Fact]
    public void FormatTimeGivesMinutesSecondsAndCentiseconds()
    {
        UIManager ui = Make("UI").AddComponent<UIManager>();
        // 65.25 s is 1 minute, 5 seconds and 25 hundredths; 720.999 gives 99 hundredths, so the
        // hundredths are cut off, not rounded up.
        Assert.Equal("01:05:25", ui.FormatTime(65.25f));
        Assert.Equal("00:00:00", ui.FormatTime(0f));
        Assert.Equal("12:00:99", ui.FormatTime(720.999f));
    }
}
