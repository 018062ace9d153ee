// The scenes as the editor holds them, built by the host (see Program.cs).
using System;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds each level's objects in code and holds static references to them, which the host's
/// reports read after loads and frames.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Level 0 is the menu and any other index is a race, so track levels 1 and 2 build the same
    /// race scene.
    /// </summary>
    public static void Build(int level)
    {
        if (level == 0) Menu();
        else Race();
    }

    /// <summary>
    /// An object made without a parent sits at the scene root.
    /// </summary>
    static GameObject Make(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        // With false, the local position, rotation and scale stay as set rather than being
        // adjusted to keep the world pose.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }
    static GameObject Make(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = Make(name, parent);
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>
    /// Static, so the reference outlives a scene load; Race checks it to avoid building the data
    /// twice.
    /// </summary>
    static PersistentData data;
    static RaceAudioManager audio;
    /// <summary>
    /// The clip last reported, compared each frame to notice when a new song starts.
    /// </summary>
    static AudioClip playing;
    /// <summary>
    /// Whether the last frame had time stopped, so a pause is printed only once, when it begins.
    /// </summary>
    static bool paused;

    // The game's data, kept through every scene.
    static void Data()
    {
        GameObject go = Make("PersistentData", null);
        // Added alongside PersistentData so the data object is kept across scene loads.
        go.AddComponent<MakePeristent>();
        data = go.AddComponent<PersistentData>();
        data.playerName = "Player";
        data.appId = "drift";
        data.cash = 500;
        data.raceMode = RaceMode.driftRace;
        // The level indexes 1 and 2 are what Build receives when a race loads, never the menu's 0.
        data.tracks = new PersistentData.Track[] { Track("Harbour", "harbour", 1), Track("Canyon", "canyon", 2) };
        // Only the first track is owned and carries a saved time and points. The second runs
        // reversed and is paid-only, so selecting it gives isItemOwned false and onlyInPaidVersion
        // true.
        data.tracks[0].isOwned = true;
        data.tracks[0].time = "01:02:50";
        data.tracks[0].points = 12500;
        data.tracks[1].inverseDirection = true;
        data.tracks[1].onlyInPaidVersion = true;
        // Only Rookie is owned; Pro names the cup needed from the championship before it.
        data.championships = new PersistentData.Championship[] { new PersistentData.Championship(), new PersistentData.Championship() };
        data.championships[0].name = "Rookie";
        data.championships[0].isOwned = true;
        data.championships[1].name = "Pro";
        data.championships[1].minCupForPrevChampToUnlock = "Gold";
        data.vehicles = new PersistentData.Vehicle[] { new PersistentData.Vehicle(), new PersistentData.Vehicle() };
        // Only the first of the two cars is owned, so choosing the second leaves the saved
        // selection unchanged.
        data.vehicles[0].isOwned = true;
        data.guiLoadingTexture = Make("LoadingImage", go.transform).AddComponent<UITexture>();
        data.guiSavingTexture = Make("SavingImage", go.transform).AddComponent<UITexture>();
        // Both images start hidden; they are children of the persistent object, so they survive
        // loads with it.
        data.guiLoadingTexture.gameObject.SetActive(false);
        data.guiSavingTexture.gameObject.SetActive(false);
    }
    static PersistentData.Track Track(string name, string id, int level)
    {
        PersistentData.Track t = new PersistentData.Track();
        t.name = name;
        t.id = id;
        t.levelIndex = level;
        return t;
    }

    /// <summary>
    /// A widget that sends function to target when it is clicked.
    /// </summary>
    static GameObject Button(string name, Transform parent, GameObject target, string function)
    {
        GameObject go = Make(name, parent);
        Message(go, target, function, UIButtonMessage.Trigger.OnClick);
        return go;
    }
    // A widget that sends one message when pressed and another when let go.
    static void PressButton(string name, Transform parent, GameObject target, string pressFunction, string releaseFunction)
    {
        GameObject go = Make(name, parent);
        Message(go, target, pressFunction, UIButtonMessage.Trigger.OnPress);
        Message(go, target, releaseFunction, UIButtonMessage.Trigger.OnRelease);
    }
    // The NGUI message the widget sends to target on trigger.
    static void Message(GameObject widget, GameObject target, string function, UIButtonMessage.Trigger trigger)
    {
        UIButtonMessage message = widget.AddComponent<UIButtonMessage>();
        message.target = target;
        message.functionName = function;
        message.trigger = trigger;
    }
    /// <summary>
    /// Toggles that share a nonzero group act as radio buttons, so turning one on turns the others
    /// off; every change calls handler.
    /// </summary>
    static UIToggle Toggle(string name, Transform parent, int group, EventDelegate.Callback handler)
    {
        UIToggle toggle = Make(name, parent).AddComponent<UIToggle>();
        toggle.group = group;
        EventDelegate.Add(toggle.onChange, handler);
        return toggle;
    }
    static UILabel Label(string name, Transform parent)
    {
        return Make(name, parent).AddComponent<UILabel>();
    }
    // A viewpoint on the camera's orbit around the spawn position, with room to pitch and zoom.
    static CameraLocation Location(string name, float carAngle, float pitch, float yaw, float distance)
    {
        CameraLocation location = new CameraLocation();
        location.name = name;
        location.carEulerAngleY = carAngle;
        location.eulerAngles = new Vector3(pitch, yaw, 0);
        // The offset from the spawn point. For example, Location("trackSelection", 30, 15, 0, 8)
        // rotates (0, 0, -8) by 15 degrees of pitch, which gives about (0, 2.07, -7.73), behind
        // and above.
        location.position = Quaternion.Euler(pitch, yaw, 0) * new Vector3(0, 0, -distance);
        location.minimumPitch = 0;
        location.maximumPitch = 60;
        // The zoom may go 3 units in and 5 units out, so a distance of 8 allows 5 to 13.
        location.minimumDistance = distance - 3;
        location.maximumDistance = distance + 5;
        return location;
    }

    // The menu: the garage showroom, the selection, the dialogs and the leaderboards.
    static void Menu()
    {
        Data();
        GameObject camera = Make("MainCamera", null);
        // The tag lets Camera.main and lookups by tag find this camera.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        OrbitCamera orbit = camera.AddComponent<OrbitCamera>();
        orbit.enableCameraRotation = true;
        orbit.pitch = 15;
        orbit.distance = 8;
        orbit.maximumPitch = 60;
        orbit.smoothTime = 0.2f;
        // The last location repeats the first, because MenuManager's back step returns to
        // whichever location comes last.
        orbit.cameraLocations = new CameraLocation[] { Location("trackSelection", 30, 15, 0, 8), Location("carSelection", 150, 10, 60, 6), Location("return", 30, 15, 0, 8) };
        // One spawn object serves both as the centre of the orbit and as the menu's spawn
        // position.
        orbit.spawnPosition = Make("SpawnPosition", null);
        GameObject platform = Make("RotatingPlatform", null);
        GameObject car = Make("ShowroomCar", null);
        car.AddComponent<CarDynamics>().axles.frontAxle.wheels = new Wheel[] { Make("WheelFL", car.transform).AddComponent<Wheel>(), Make("WheelFR", car.transform).AddComponent<Wheel>() };
        car.GetComponent<CarDynamics>().frontRearWeightRepartition = 0.55f;

        GameObject ui = Make("UI Root", null);
        // MenuManager sits under the UI root, and its game object is the target of most buttons
        // below.
        MenuManager menu = Make("MenuManager", ui.transform).AddComponent<MenuManager>();
        GameObject m = menu.gameObject;
        menu.uiRoot = ui;
        menu.pitchCamera = orbit;
        menu.currentVehicle = car;
        menu.spawnPosition = orbit.spawnPosition;
        menu.rotatingPlatform = platform.transform;
        menu.introSequence = Make("IntroSequence", null).AddComponent<WellFired.USSequencer>();
        menu.menuMusicIntro = Make("MenuMusicIntro", null).AddComponent<AudioSource>();
        // AudioClip.Create takes the sample count, the channels and the rate, so 44100 samples at
        // 44100 Hz make a one-second stereo intro.
        menu.menuMusicIntro.clip = AudioClip.Create("MenuIntro", 44100, 2, 44100, false);
        menu.menuMusicLoop = Make("MenuMusicLoop", null).AddComponent<AudioSource>();
        // A ten-second loop that starts muted.
        menu.menuMusicLoop.clip = AudioClip.Create("MenuLoop", 44100 * 10, 2, 44100, false);
        menu.menuMusicLoop.loop = true;
        menu.menuMusicLoop.mute = true;

        // The Next button's sprite is the one the back step resets to NEXT_button.
        menu.nextButton = Button("NextButton", ui.transform, m, "OnNextClick").AddComponent<UISprite>();
        menu.nextButton.spriteName = "NEXT_button";
        Button("BuyButton", ui.transform, m, "OnBuyClick");
        Button("BackButton", ui.transform, m, "OnGoBack");
        PressButton("RotateButton", ui.transform, m, "OnRotatePress", "OnRotateRelease");
        // The select area sends its messages to the camera's object rather than the menu, so
        // presses there reach the OrbitCamera.
        PressButton("SelectArea", ui.transform, camera, "OnSelectPress", "OnSelectRelease");
        menu.cashRoot = Make("CashRoot", ui.transform);
        menu.cashLabel = Label("CashLabel", menu.cashRoot.transform);
        menu.WeightDistrValue = Label("WeightDistrValue", ui.transform);
        menu.flagWelcome = Make("FlagWelcome", ui.transform).AddComponent<UISprite>();
        menu.flagProfile = Make("FlagProfile", ui.transform).AddComponent<UISprite>();
        menu.InAppPurchasePanel = Make("InAppPurchasePanel", ui.transform);
        Label("BuyLabel", menu.InAppPurchasePanel.transform).text = "Buy this item?";
        // The buy panel and the dialog start hidden; OnGoBack checks activeSelf to decide whether
        // a back press closes a panel.
        menu.InAppPurchasePanel.SetActive(false);
        menu.dialogPanel = Make("DialogPanel", ui.transform);
        menu.dialogLabel = Label("DialogLabel", menu.dialogPanel.transform);
        menu.dialogOkButton = Button("DialogOk", menu.dialogPanel.transform, m, "HideDialogPanel");
        menu.areYouSureButtons = Make("AreYouSure", menu.dialogPanel.transform);
        Button("YesButton", menu.areYouSureButtons.transform, m, "OnYesClick");
        Button("NoButton", menu.areYouSureButtons.transform, m, "OnNoClick");
        menu.dialogPanel.SetActive(false);

        // Group 10 holds the race modes and group 11 the garage tabs, so one of each can be on at
        // a time.
        Toggle("FreeRideToggle", ui.transform, 10, menu.OnActivateFreeride);
        Toggle("DriftRaceToggle", ui.transform, 10, menu.OnActivateDriftRace);
        Toggle("TimeAttackToggle", ui.transform, 10, menu.OnActivateTimeAttackRace);
        Toggle("BodyColorTab", ui.transform, 11, menu.OnActivateBodyColor);
        Toggle("VinylTab", ui.transform, 11, menu.OnActivateVinyl);
        Toggle("WeightTab", ui.transform, 11, menu.OnActivateWeightDistr);
        Toggle("TiresTab", ui.transform, 11, menu.OnActivateTireType);
        Toggle("SteeringTab", ui.transform, 11, menu.OnActivateSteeringAngle);
        // Makes TrackThumb0, TrackThumb1, CarThumb0 and so on, eight thumbnails in all.
        string[] thumbs = { "TrackThumb", "CarThumb", "ColorThumb", "VinylThumb" };
        foreach (string thumb in thumbs)
            for (int i = 0; i < 2; i++)
            {
                GameObject t = Button(thumb + i, ui.transform, m, "OnThumbnailClick");
                // OnThumbnailClick stores this index as the selection; the second thumbnail of
                // each kind is marked as still for sale.
                t.AddComponent<ThumbIndex>().index = i;
                t.GetComponent<ThumbIndex>().canBuy = i == 1;
                // Dragging a thumbnail calls the same handler as a click.
                UIButtonDragMessage drag = t.AddComponent<UIButtonDragMessage>();
                drag.target = m;
                drag.functionName = "OnThumbnailClick";
            }
        menu.championshipGrid = Make("ChampionshipGrid", ui.transform).AddComponent<UIGrid>();
        // Two empty slots; the labels below are the entries named referenceEntry1 and
        // referenceEntry2.
        menu.championshipClones = new GameObject[2];
        // Each label shows the matching championship's name, so the data must be built before the
        // menu.
        for (int i = 0; i < 2; i++) Label("referenceEntry" + (i + 1), menu.championshipGrid.transform).text = data.championships[i].name;

        Leaderboard(menu, ui.transform);
    }

    // The leaderboard panel, its row template, its tabs and the buttons that save a score.
    static void Leaderboard(MenuManager menu, Transform ui)
    {
        GameObject m = menu.gameObject;
        Button("LeaderboardButton", ui, m, "ShowAndRenderLeaderboard");
        Button("SaveLocalButton", ui, m, "SaveLocalLeaderboard");
        Button("SaveOnlineButton", ui, m, "SaveOnlineLeaderboard");
        // Five pooled rows, fewer than MenuManager's default of ten.
        menu.leaderboardClonesNumber = 5;
        menu.LeaderboardPanel = Make("LeaderboardPanel", ui);
        Transform panel = menu.LeaderboardPanel.transform;
        menu.TrackNameLeaderboardLabel = Label("TrackNameLabel", panel);
        menu.flagWorld = Make("FlagWorld", panel).AddComponent<UISprite>();
        menu.flagCountry = Make("FlagCountry", panel).AddComponent<UISprite>();
        GameObject scroll = Make("ScrollView", panel);
        scroll.AddComponent<UIScrollView>();
        // The row template under the scroll view's grid; its children carry the names
        // RenderListLeaderboard looks up.
        GameObject row = Make("referenceEntry", scroll.AddComponent<UIGrid>().transform);
        // Each label is named after the field it shows, matching the names FindChildGOByName
        // searches for.
        foreach (string field in new string[] { "position", "playerName", "trackTime", "trackPoints", "createTime" })
            Label(field, row.transform);
        Make("flag", row.transform).AddComponent<UISprite>();
        // Group 20 picks world, country or local scores, and group 21 picks drift or time attack;
        // the menu keeps the chosen toggles for its leaderboard code.
        menu.leaderboardOnlineWorldChk = Toggle("WorldTab", panel, 20, menu.OnActivateOnlineWorld);
        menu.leaderboardOnlineCountryChk = Toggle("CountryTab", panel, 20, menu.OnActivateOnlineCountry);
        menu.leaderboardLocalChk = Toggle("LocalTab", panel, 20, menu.OnActivateLocal);
        menu.leaderboardDriftRaceChk = Toggle("DriftTab", panel, 21, menu.OnActivateLeadDriftRace);
        menu.leaderboardTimeAttackRaceChk = Toggle("TimeAttackTab", panel, 21, menu.OnActivateLeadTimeAttackRace);
        // Close calls OnGoBack, which closes the leaderboard first whenever it is open.
        Button("CloseButton", panel, m, "OnGoBack");
        // Hidden until ShowAndRenderLeaderboard shows it.
        menu.LeaderboardPanel.SetActive(false);
    }

    // The in-race options panel: a widget for each of OptionsManager's, on and off in pairs.
    static OptionsManager Options(Transform ui)
    {
        GameObject panel = Make("OptionsPanel", ui);
        OptionsManager options = panel.AddComponent<OptionsManager>();
        int toggles = 0;
        // Every public OptionsManager field that is a slider or a toggle gets a widget named after
        // the field; other fields are left alone.
        foreach (System.Reflection.FieldInfo f in typeof(OptionsManager).GetFields())
        {
            if (f.FieldType == typeof(UISlider))
                f.SetValue(options, Make(f.Name, panel.transform).AddComponent<UISlider>());
            else if (f.FieldType == typeof(UIToggle))
            {
                UIToggle toggle = Make(f.Name, panel.transform).AddComponent<UIToggle>();
                // Toggles are grouped two by two in the order they are met: the 1st and 2nd go in
                // group 1, the 3rd and 4th in group 2, so each pair is an on/off choice.
                toggle.group = 1 + toggles++ / 2;
                // SetValue writes the widget into that field of options.
                f.SetValue(options, toggle);
            }
        }
        GameObject ok = Make("OkButton", panel.transform);
        // The OK button carries the SaveOptions message with no target set.
        ok.AddComponent<UIButtonMessage>().functionName = "SaveOptions";
        ok.AddComponent<SetOkButtonOptionsMenu>();
        return options;
    }

    // The race's sounds and a playlist of three songs in the Resources folder.
    static void Audio(Transform ui, OptionsManager options)
    {
        string[] songs = { "Sunset_Drift", "Night_Run", "Harbour_Lights" };
        for (int i = 0; i < songs.Length; i++)
            Resources.folder[songs[i]] = AudioClip.Create(songs[i], 44100 * (3 + i), 2, 44100, false);
        GameObject go = Make("RaceAudioManager", null);
        // The audio source sits on the manager's object and does not start on its own.
        go.AddComponent<AudioSource>().playOnAwake = false;
        audio = go.AddComponent<RaceAudioManager>();
        audio.raceCountDown = AudioClip.Create("CountDown", 44100 * 3, 1, 44100, false);
        audio.raceStart = AudioClip.Create("Start", 44100, 1, 44100, false);
        // The manager gets the song names, which match the Resources keys above.
        audio.backgroundMusics = songs;
        audio.RandomizeBackgroundMusic = false;
        audio.loopBackgroundMusic = true;
        // The title object holds the label that AfterFrame prints when a song changes.
        audio.backgroundMusicTitle = Make("MusicTitle", ui);
        Make("MusicTitleLabel", audio.backgroundMusicTitle.transform).AddComponent<UILabel>();
        Make("Speaker", audio.backgroundMusicTitle.transform).AddComponent<UISprite>().spriteName = "speaker";
        // Options must exist before this runs, since its sliders are wired to the manager here.
        EventDelegate.Add(options.musicVolumeSld.onChange, audio.OnSliderMusicVolumeChange);
        EventDelegate.Add(options.soundsVolumeSld.onChange, audio.OnSliderSoundsVolumeChange);
        // Cancel sits in the options panel but sends its message to the manager's object.
        Button("CancelButton", options.transform, go, "OnCancelVolumeChange");
    }

    static void Particles(string name, ParticleColorChanger.ParticleType type, Vector3 position)
    {
        GameObject go = Make(name, null, position);
        go.AddComponent<ParticleSystem>();
        ParticleColorChanger changer = go.AddComponent<ParticleColorChanger>();
        changer.particleType = type;
        changer.startRaceColor = Color.green;
        changer.endRaceColor = Color.red;
    }

    // A race track with its minimap, the car and its ghost, and the main camera.
    static void Race()
    {
        // Data is static, so after the menu the same object is reused; a race loaded first, or
        // data that was destroyed, builds it anew.
        if (!data) Data();
        // Placed 3 units up and 6 units behind the origin.
        GameObject camera = Make("MainCamera", null, new Vector3(0, 3, -6));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<TiltHorizon>();
        camera.AddComponent<Animation>();
        camera.AddComponent<Kino.Bloom>();
        camera.AddComponent<Vignetting>();
        Make("Sun", null).AddComponent<Light>();
        // Start particles sit at the origin, and finish particles 300 units ahead along z.
        Particles("StartParticles", ParticleColorChanger.ParticleType.StartRace, Vector3.zero);
        Particles("FinishParticles", ParticleColorChanger.ParticleType.EndRace, new Vector3(0, 0, 300));

        GameObject track = Make("Track", null);
        // The two locators mark opposite corners 400 units apart on x and z; the minimap places
        // markers against them.
        GameObject topLeft = Make("TrackLocatorTopLeft", track.transform, new Vector3(-200, 0, 200));
        GameObject bottomRight = Make("TrackLocatorBottomRight", track.transform, new Vector3(200, 0, -200));
        GameObject car = Car();
        // The ghost starts 10 units behind the car.
        GameObject ghost = Make("Ghost", null, new Vector3(0, 0, -10));

        GameObject ui = Make("UI Root", null);
        GameObject panel = Make("MiniMapPanel", ui.transform, new Vector3(500, 250, 0));
        GameObject map = Make("MiniMap", panel.transform);
        UITexture texture = Make("MiniMapTexture", map.transform).AddComponent<UITexture>();
        texture.width = 400;
        texture.height = 400;
        // The ghost marker is a child of the map, while the car marker is a child of the panel.
        GameObject ghostMarker = Make("GhostMarker", map.transform);
        GameObject carMarker = Make("CarMarker", panel.transform);

        MaskMapManager minimap = Make("MaskMapManager", null).AddComponent<MaskMapManager>();
        minimap.miniMap = map.transform;
        minimap.carTransform = car.transform;
        minimap.carPositionMarker = carMarker.transform;
        minimap.ghostTransform = ghost.transform;
        minimap.ghostPositionMarker = ghostMarker.transform;
        minimap.trackLocatorTopLeft = topLeft.transform;
        minimap.trackLocatorBottomRight = bottomRight.transform;

        // Options is built first because Audio connects to its volume sliders.
        Audio(ui.transform, Options(ui.transform));
        RaceScreen(ui.transform, car, minimap);
    }

    // The player's car with its physics, points, dashboard and controller.
    static GameObject Car()
    {
        GameObject car = Make("Car", null);
        CarDynamics dynamics = car.AddComponent<CarDynamics>();
        dynamics.axles.frontAxle.wheels = new Wheel[] { Make("WheelFL", car.transform).AddComponent<Wheel>(), Make("WheelFR", car.transform).AddComponent<Wheel>() };
        // The engine idles in first gear.
        Drivetrain drivetrain = car.AddComponent<Drivetrain>();
        // The engine starts at 800 rpm in first gear.
        drivetrain.rpm = 800;
        drivetrain.gear = 1;
        car.AddComponent<Arcader>();
        car.AddComponent<CarCameras>();
        car.AddComponent<PointsManager>();
        car.AddComponent<NGUIDashBoard>();
        // AfterFrame reaches this controller through CarDynamics.carController and reads Arcader,
        // Drivetrain and the front wheels beside it.
        car.AddComponent<MobileCarController>();
        return car;
    }

    /// <summary>
    /// Set only by RaceScreen, so it stays null in the menu; Throttle needs a race, and AfterFrame
    /// skips its race checks while it is null.
    /// </summary>
    static UIManager screen;
    /// <summary>
    /// Never cleared, so the race-start line prints once per run even if a race loads again.
    /// </summary>
    static bool raceShown;

    // The race screen: the intro, the race UI with its dashboard, throttle slider and buttons, and
    // the pause menu.
    static void RaceScreen(Transform ui, GameObject car, MaskMapManager minimap)
    {
        // The race manager holds the player's car, which AfterFrame later reaches through the UI
        // manager.
        RaceManager race = Make("RaceManager", null).AddComponent<RaceManager>();
        race.playerCar = car;
        screen = Make("UIManager", ui).AddComponent<UIManager>();
        screen.raceManager = race;
        screen.maskMapManager = minimap;
        screen.introSequence = Make("IntroSequence", null).AddComponent<WellFired.USSequencer>();
        // The intro sequence runs for two seconds.
        screen.introSequence.Duration = 2f;
        GameObject raceUI = screen.raceUI = Make("RaceUI", ui);
        screen.pauseMenu = Make("PauseMenu", ui);
        Label("PauseLabel", screen.pauseMenu.transform).text = "Paused";
        // Resume sends DisablePauseMode to the race manager's object.
        Button("ResumeButton", screen.pauseMenu.transform, race.gameObject, "DisablePauseMode");
        // Hidden until a pause shows it.
        screen.pauseMenu.SetActive(false);
        screen.speedLabel = Make("SpeedLabel", raceUI.transform).AddComponent<UILabel>();
        screen.RPM_Label = Make("RPMLabel", raceUI.transform).AddComponent<UILabel>();
        screen.gearLabel = Make("GearLabel", raceUI.transform).AddComponent<UILabel>();
        screen.RPM_Needle = Make("RPMNeedle", raceUI.transform).transform;
        screen.totalPointsLabel = Make("TotalPoints", raceUI.transform).AddComponent<UILabel>();
        screen.partialPointsLabel = Make("PartialPoints", raceUI.transform).AddComponent<UILabel>();
        screen.partialPointsLabel.gameObject.AddComponent<UISlider>();
        screen.shiftButtons = Make("ShiftButtons", raceUI.transform);
        screen.leftRightButtons = Make("LeftRightButtons", raceUI.transform);
        screen.handbrakeButton = Make("HandbrakeButton", raceUI.transform);
        screen.handbrakeRightButton = Make("HandbrakeRightButton", raceUI.transform);
        screen.sliderControls = Make("SliderControls", raceUI.transform);
        screen.buttonControls = Make("ButtonControls", raceUI.transform);
        // The throttle slider sits under the slider controls and starts at zero.
        screen.throttleSlider = Make("ThrottleSlider", screen.sliderControls.transform).AddComponent<UISlider>();
        screen.throttleSlider.value = 0;
        screen.throttleSlider.gameObject.AddComponent<ThrottleSliderController>();
        // On release the slider sends SliderRelease to its own object, where
        // ThrottleSliderController sits.
        Message(screen.throttleSlider.gameObject, screen.throttleSlider.gameObject, "SliderRelease", UIButtonMessage.Trigger.OnRelease);
    }

    // The throttle slider as a finger would drag it.
    public static void Throttle(float value)
    {
        // Sets the value directly, as a drag would leave it.
        screen.throttleSlider.value = value;
    }

    // What the scene shows once loaded.
    public static void AfterLoad()
    {
        // Printed for every load, the menu's included.
        Console.WriteLine("level " + Application.loadedLevel + " loaded");
        OptionsManager options = (OptionsManager)Object.FindObjectOfType(typeof(OptionsManager));
        // Only races build an OptionsManager, so the menu prints just the level line.
        if (options == null) return;
        string shown = "options:";
        // Sliders print their values, and toggles print their names only when on, so for each
        // on/off pair just the chosen name appears.
        foreach (System.Reflection.FieldInfo f in typeof(OptionsManager).GetFields())
        {
            object widget = f.GetValue(options);
            if (widget is UISlider) shown += " " + f.Name + "=" + ((UISlider)widget).value;
            else if (widget is UIToggle && ((UIToggle)widget).value) shown += " " + f.Name;
        }
        Console.WriteLine(shown);
        // The colour each particle system has at load time.
        foreach (ParticleSystem p in (ParticleSystem[])Object.FindObjectsOfType(typeof(ParticleSystem)))
            Console.WriteLine(p.name + " colour " + p.startColor);
    }

    // Says when a new song starts, with the title shown, when the race starts, what the options
    // gave the car, and when the game pauses.
    public static void AfterFrame()
    {
        // Runs once the intro has stopped and the race screen exists.
        if (screen && screen.introSequenceStopped && !raceShown)
        {
            raceShown = true;
            // The cast holds because Car adds a MobileCarController.
            MobileCarController c = (MobileCarController)screen.raceManager.playerCar.GetComponent<CarDynamics>().carController;
            Console.WriteLine("frame " + Time.frameCount + ": race started; car controller: tilt steering " + c.useAccelerometerForSteering
                + ", button sensitivity " + c.buttonSensitivity + ", steer time " + c.steerTime + ", assistance " + c.steerAssistance
                + ", auto throttle " + c.autoThrottle + ", automatic " + c.GetComponent<Drivetrain>().automatic
                + ", drift strength " + c.GetComponent<Arcader>().overallStrength + ", tires " + c.GetComponent<CarDynamics>().axles.frontAxle.wheels[0].tires);
        }
        // A zero time scale means paused; the message prints only on the frame the pause begins.
        if (screen && Time.timeScale == 0 && !paused) Console.WriteLine("frame " + Time.frameCount + ": paused");
        paused = Time.timeScale == 0;
        // Each check skips objects that are missing, such as the manager in the menu or a music
        // source not yet made.
        if (audio && audio.backgroundMusicSource && audio.backgroundMusicSource.clip != playing)
        {
            playing = audio.backgroundMusicSource.clip;
            // The title text is read from the first UILabel under the music title object.
            Console.WriteLine("frame " + Time.frameCount + ": music " + playing.name + ", title shown: " + audio.backgroundMusicTitle.GetComponentInChildren<UILabel>().text);
        }
    }

    // With no input: the car drives a curve and the ghost a straight line, a line a frame.
    public static List<string> Demo()
    {
        List<string> lines = new List<string>();
        // Two frames start the menu, then the clicks are sent, each with its own frame.
        lines.Add("run 2");
        lines.Add("click NextButton");
        lines.Add("click BodyColorTab");
        lines.Add("click NextButton");
        // A press and a release around one frame, with the pointer left where it is.
        lines.Add("mouse down");
        lines.Add("run 1");
        lines.Add("mouse up");
        // The car moves 2 units forward and turns 3 degrees each frame, so it drives a circle,
        // while the ghost goes 1.5 units straight on.
        lines.Add("move Car 0 0 2");
        lines.Add("turn Car 3");
        lines.Add("move Ghost 0 0 1.5");
        // Twenty frames, each followed by the screen text and the four named objects.
        for (int i = 0; i < 20; i++)
        {
            lines.Add("run 1");
            lines.Add("show Car MiniMap miniMapRoot GhostMarker");
        }
        return lines;
    }
}
