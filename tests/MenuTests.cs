/*
 * Drives the menu scene that Scenes.Build makes through button clicks, Escape presses and frame
 * steps, then checks the MenuManager's mode, panels, labels, PlayerPrefs and leaderboard rows.
 * Every test starts with Menu, which loads level 0, finds the menu and PersistentData, and runs
 * two frames before the test acts. Clicks and Escape each advance frames themselves, so an
 * assertion right after one sees the answered state. A mid-test Engine.Reset(prefsPath) followed
 * by Menu stands in for quitting and relaunching with the same saved prefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The menu scene as the example's host builds it.
public class MenuTests : EngineTest
{
    MenuManager menu;
    PersistentData data;

    /// <summary>
    /// sceneBuilder is set so that a LoadLevel issued by the Next button can rebuild the requested
    /// level at the end of the frame.
    /// </summary>
    MenuManager Menu(bool career = false)
    {
        Engine.sceneBuilder = Scenes.Build;
        Engine.LoadScene(delegate { Scenes.Build(0); });
        menu = (MenuManager)UnityEngine.Object.FindObjectOfType(typeof(MenuManager));
        // A fresh collection name per call keeps online scores saved by other tests, or before a
        // simulated restart, out of this test's leaderboard.
        menu.collectionName = "scores" + Guid.NewGuid();
        data = (PersistentData)UnityEngine.Object.FindObjectOfType(typeof(PersistentData));
        // careerMode is set before the two frames run, and the career test relies on that to find
        // the menu already in careerSelection.
        data.careerMode = career;
        Engine.Run(2);
        return menu;
    }

    static void Click(string name)
    {
        // GameObject.Find returns only active objects, so the named button must be showing.
        // RequireReceiver logs an error when nothing on it handles OnClick.
        GameObject.Find(name).SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
        // An answer comes the next frame; the tabs take clicks again the frame after.
        Engine.Run(2);
    }

    static void Escape()
    {
        // The key is held for one frame and released for the next. GetKeyDown fires on the first
        // step only, and the release step clears the previous-frame state so the next Escape
        // counts as a new press.
        Input.SetKey(KeyCode.Escape, true);
        Engine.Step();
        Input.SetKey(KeyCode.Escape, false);
        Engine.Step();
    }

    /// <summary>
    /// Null when the panel is hidden, so Assert.Null(Dialog()) checks that no dialog is showing.
    /// </summary>
    string Dialog() { return menu.dialogPanel.activeSelf ? menu.dialogLabel.text : null; }

    [Fact]
    public void TheRaceModeTogglesSaveTheModeTheNextStartReadsBack()
    {
        Menu();
        Click("TimeAttackToggle");
        Assert.Equal(RaceMode.timeAttackRace, data.raceMode);
        Click("FreeRideToggle");
        Escape();
        Assert.True(Application.quitRequested);
        // Quit wrote the prefs file; resetting with the same path and rebuilding the menu reads
        // back the free-ride mode chosen before quitting.
        Engine.Reset(prefsPath);
        Menu();
        Assert.Equal(RaceMode.freeRide, data.raceMode);
    }

    [Fact]
    public void NextTellsWhyATrackOrChampionshipCannotBeRaced()
    {
        Menu();
        Click("TrackThumb1");
        Click("NextButton");
        Assert.Contains("only in the full version", Dialog());
        Click("DialogOk");
        // Once the paid flag is set, the same Next on the locked thumb opens the purchase panel
        // instead of the explanation, and the mode stays on track selection.
        data.paidVersion = true;
        Click("NextButton");
        Assert.True(menu.InAppPurchasePanel.activeSelf);
        Assert.Equal(MenuMode.trackSelection, menu.mode);

        Engine.Reset(prefsPath);
        Menu(true);
        Assert.Equal(MenuMode.careerSelection, menu.mode);
        Assert.Equal("Pro", menu.championshipClones[1].GetComponent<UILabel>().text);
        Click("TrackThumb1");
        Click("NextButton");
        Assert.Equal("Locked\n\nYou need the Gold Cup in Rookie Championship\nto unlock Pro Championship", Dialog());
    }

    [Fact]
    public void NextAndBuyLeadFromAnOwnedTrackThroughTheCarToTheRace()
    {
        // Starting at 5 means that reading 0 after Next shows that Next stored the track actually
        // chosen.
        Trollpants.CloudOnce.CloudVariables.selectedTrack = 5;
        Menu();
        // The level index set here is the one the final assertion expects LoadLevel to have
        // loaded.
        data.tracks[0].levelIndexFreeVersion = 3;
        Click("NextButton");
        Assert.Equal(MenuMode.carSelection, menu.mode);
        Assert.Equal(0, Trollpants.CloudOnce.CloudVariables.selectedTrack);
        Assert.Equal("GO_button", menu.nextButton.spriteName);
        CameraLocation location = menu.pitchCamera.cameraLocations[menu.pitchCamera.activeLocation];
        Assert.True(location.name == "carSelection" && location.isActive && !location.carHasReachedPosition);

        Click("BodyColorTab");
        Click("ColorThumb1");
        Click("NextButton");
        Assert.True(menu.areYouSureButtons.activeSelf);
        Click("NoButton");
        Assert.Null(Dialog());
        Click("BuyButton");
        Assert.True(menu.InAppPurchasePanel.activeSelf);
        Assert.Null(Dialog());

        // Escape closes the purchase panel, so the owned colour can be picked before racing.
        Escape();
        Click("ColorThumb0");
        Click("NextButton");
        Assert.Equal(3, Application.loadedLevel);
        Assert.True(data.inGame, "inGame");
        Assert.True(data.vehicles[0].customizations.isLastSelectionBodyColor, "body");
        Assert.Equal("True", PlayerPrefs.GetString("isLastSelectionBodyColor0"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ACarColourOrVinylForSaleIsShownButTheRaceRunsWithWhatThePlayerOwns()
    {
        Menu();
        Click("NextButton");
        Click("BodyColorTab");
        Click("ColorThumb1");
        Escape();
        // Car thumb 1 and colour thumb 1 are for sale. The saved vehicle and body colour below
        // stay at 0, what the player owns.
        Click("CarThumb1");
        Click("WeightTab");
        Click("NextButton");
        Click("YesButton");
        Assert.Equal(1, Application.loadedLevel);
        Assert.Equal(0, data.selectedVehicle);
        Assert.Equal(0, PlayerPrefs.GetInt("selectedVehicle", -1));
        Assert.Equal(0, PlayerPrefs.GetInt("bodyColor0", -1));
    }

    [Fact]
    public void BackClosesTheDialogThenStepsBackSoTheSameTabOpensAgain()
    {
        Menu();
        Click("NextButton");
        Click("BodyColorTab");
        Click("ColorThumb1");
        Click("NextButton");
        Assert.True(menu.areYouSureButtons.activeSelf);
        // Escape dismisses the are-you-sure buttons without leaving body-colour selection, so Buy
        // is still reachable.
        Escape();
        Click("BuyButton");
        Assert.True(menu.InAppPurchasePanel.activeSelf);
        Assert.Null(Dialog());
        // The first Escape closes the purchase panel and the second steps back to car selection.
        // Clicking the tab afterwards must reopen body colours.
        Escape();
        Escape();
        Assert.Equal(MenuMode.carSelection, menu.mode);
        Click("BodyColorTab");
        Assert.Equal(MenuMode.bodyColorSelection, menu.mode);
    }

    [Fact]
    public void NextMovesTheCameraToTheCarAndBackReturnsItWhileTheCarSettlesOnEachAngle()
    {
        Menu();
        // A hundred frames let the camera settle, so start is the resting track-selection
        // position.
        Engine.Run(100);
        Transform camera = menu.pitchCamera.transform;
        Vector3 start = camera.position;
        Click("NextButton");
        Assert.False(menu.pitchCamera.cameraOnPosition);
        Engine.Run(60);
        Near(menu.pitchCamera.cameraLocations[1].position, camera.position);
        Near(60, camera.eulerAngles.y);
        Assert.False(menu.pitchCamera.isActive);
        while (!menu.pitchCamera.cameraLocations[1].carHasReachedPosition) Engine.Step();
        Engine.Step();
        Near(150, menu.currentVehicle.transform.eulerAngles.y, 1);

        Escape();
        Engine.Run(60);
        Near(start, camera.position);
        // Ten further frames confirm that the camera stays at the start instead of drifting on.
        Engine.Run(10);
        Near(start, camera.position);
    }

    [Fact]
    public void TheShowroomCarSettlesOnTheLocationAngleAndTurnsByDragUnlessStopped()
    {
        Menu();
        GameObject car = GameObject.Find("ShowroomCar");
        CameraLocation location = menu.pitchCamera.cameraLocations[0];
        Engine.Run(120);
        Assert.True(location.carHasReachedPosition);
        float turning = car.transform.eulerAngles.y;
        Engine.Step();
        Assert.NotEqual(turning, car.transform.eulerAngles.y);

        location.stopCarRotation = true;
        Engine.Run(200);
        // With rotation stopped, the car settles at the location's 30 degrees, within 0.6.
        Near(30, car.transform.eulerAngles.y, 0.6f);
        GameObject.Find("RotateButton").SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
        Input.SetMouseButton(0, true);
        Input.SetAxis("Mouse X", 2);
        Engine.Step();
        Input.SetAxis("Mouse X", 10);
        Engine.Step();
        Input.SetMouseButton(0, false);
        Touch touch = new Touch();
        touch.deltaPosition = new Vector2(6, 0);
        Input.SetTouches(touch);
        Engine.Step();
        // No arguments clears the touch list, so the drag ends after one frame of touch input.
        Input.SetTouches();
        Engine.Run(300);
        // The mouse and touch drags turn the car back 4, 25 and 6 degrees from 30, which gives -5.
        // eulerAngles reports this as 355, written here as 360 + 30 - 35.
        Near(360 + 30 - 4 - 25 - 6, car.transform.eulerAngles.y, 0.6f);
    }

    [Fact]
    public void ThePerFrameScreenShowsLoadingPurchasesRestoresAndFlags()
    {
        Menu();
        // The flags are set directly, and one Step lets the menu's per-frame update show or hide
        // the loading and saving textures and the cash display.
        menu.loading = true;
        Engine.Step();
        Assert.True(data.guiLoadingTexture.gameObject.activeSelf && !menu.cashRoot.activeSelf && !menu.leaderboardLocalChk.enabled);
        menu.loading = false;
        menu.saving = true;
        Engine.Step();
        Assert.True(data.guiSavingTexture.gameObject.activeSelf && !data.guiLoadingTexture.gameObject.activeSelf);
        menu.saving = false;
        data.cash = 900;
        data.isPurchaseCompleted = true;
        Engine.Step();
        Assert.True(menu.cashRoot.activeSelf && !data.isPurchaseCompleted);
        Assert.Equal("900", menu.cashLabel.text);

        data.isTransactionsRestored = true;
        Engine.Step();
        Assert.Contains("Restoring purchases Failed", Dialog());
        data.isRestoreSuccess = data.isTransactionsRestored = true;
        Engine.Step();
        Assert.Contains("Purchases Restored", Dialog());
        Escape();
        Assert.Null(Dialog());

        data.countryDetection.countryCode = "IL";
        Engine.Step();
        // The test expects the "IL" code to be cleared to an empty string after a frame, while
        // "DE" is shown as the welcome flag.
        Assert.Equal("", data.countryDetection.countryCode);
        data.countryDetection.countryCode = "DE";
        Engine.Step();
        Assert.Equal("DE", menu.flagWelcome.spriteName);
    }

    [Fact]
    public void TheMusicLoopsTheWeightShowsAndEscapeFromTheTopQuits()
    {
        Menu();
        Assert.True(menu.menuMusicLoop.mute);
        Engine.Run(60);
        Assert.False(menu.menuMusicLoop.mute);
        Click("NextButton");
        Click("WeightTab");
        Assert.Equal("55:45", menu.WeightDistrValue.text);
        Click("TiresTab");
        Engine.Run(60);
        Assert.Equal(1f, menu.currentVehicle.GetComponent<CarDynamics>().axles.frontAxle.wheels[1].steering);

        Escape();
        Assert.Equal(MenuMode.carSelection, menu.mode);
        Escape();
        Assert.Equal(MenuMode.trackSelection, menu.mode);
        Assert.False(Application.quitRequested);
        Escape();
        Assert.True(Application.quitRequested && AudioListener.pause);
    }

    // The rows shown, each as name, time and points.
    List<string> Rows()
    {
        List<string> rows = new List<string>();
        foreach (GameObject row in menu.leaderboardClones)
            if (row.activeSelf)
            {
                UILabel[] labels = row.transform.GetComponentsInChildren<UILabel>(false);
                rows.Add(labels[1].text + " " + labels[2].text + " " + labels[3].text);
            }
        return rows;
    }

    /// <summary>
    /// Saves the score both locally and online, then steps one frame so the online save can answer.
    /// </summary>
    void Score(string name, string time, float points, string country)
    {
        data.playerName = name;
        data.tracks[menu.indexLead].time = time;
        data.tracks[menu.indexLead].points = points;
        data.countryDetection.countryCode = country;
        menu.SaveLocalLeaderboard();
        menu.SaveOnlineLeaderboard();
        Engine.Step();
    }

    [Fact]
    public void SavedScoresAreListedLocallyByPointsOrTimeAndReadAgain()
    {
        Menu();
        Score("Ann", "01:10:00", 900.7f, "DE");
        Score("Bob", "00:59:00", 500, "FR");
        Assert.Equal("Bob", PlayerPrefs.GetString("playerName1"));
        Click("LeaderboardButton");
        Click("LocalTab");
        // 900.7 points appear as "900", so the shown points drop the fraction rather than round
        // it. The local tab orders by points and the time-attack tab by time.
        Assert.Equal(new string[] { "Ann 01:10:00 900", "Bob 00:59:00 500" }, Rows());
        Click("TimeAttackTab");
        Assert.Equal(new string[] { "Bob 00:59:00 500", "Ann 01:10:00 900" }, Rows());

        Engine.Reset(prefsPath);
        Menu();
        Click("LeaderboardButton");
        Click("LocalTab");
        Assert.Equal(2, Rows().Count);
    }

    [Fact]
    public void OnlineScoresAreListedForTheTrackByCountryOrderedAndPaged()
    {
        Menu();
        string[] countries = { "DE", "FR", "DE", "DE", "FR", "DE" };
        // Six scores for track 0: P0 to P5 with points 0 to 500 and times ending in 0 to 5. Four
        // are from DE and two from FR.
        for (int i = 0; i < countries.Length; i++) Score("P" + i, "01:00:0" + i, 100 * i, countries[i]);
        menu.indexLead = 1;
        // A score on track 1 must not appear in track 0's lists.
        Score("Other", "00:01:00", 9999, "DE");
        menu.indexLead = 0;
        Click("LeaderboardButton");
        // Five of the six track-0 scores are shown, highest points first, so P0 falls off the
        // page.
        Assert.Equal(new string[] { "P5 01:00:05 500", "P4 01:00:04 400", "P3 01:00:03 300", "P2 01:00:02 200", "P1 01:00:01 100" }, Rows());
        Click("CountryTab");
        // The country tab lists only the four DE scores, P5, P3, P2 and P0, by points.
        Assert.Equal(new string[] { "P5 01:00:05 500", "P3 01:00:03 300", "P2 01:00:02 200", "P0 01:00:00 0" }, Rows());

        // Two loads are issued before a frame passes. After the Step, only the two FR scores, P4
        // and P1, are listed.
        menu.LoadOnlineLeaderboard("FR");
        menu.LoadOnlineLeaderboard();
        Engine.Step();
        Assert.Equal(new string[] { "P4 01:00:04 400", "P1 01:00:01 100" }, Rows());
    }

    [Fact]
    public void TheLeaderboardPanelShowsTheTrackAndItsRowsAndBackClosesIt()
    {
        Menu();
        Click("LeaderboardButton");
        Assert.Empty(Rows());
        Assert.False(menu.loading);
        Escape();
        Score("Ann", "01:10:00", 900, "DE");
        Click("LeaderboardButton");
        Assert.Equal("Harbour", menu.TrackNameLeaderboardLabel.text);
        Assert.Equal(new string[] { "Ann 01:10:00 900" }, Rows());
        // The row's date label uses month-day-year with dashes, matching the day the score was
        // saved.
        Assert.Equal(DateTime.Now.ToString("MM-dd-yyyy"), menu.leaderboardClones[0].transform.GetComponentsInChildren<UILabel>(false)[4].text);
        Escape();
        Assert.False(menu.LeaderboardPanel.activeSelf || menu.leaderboardClones[0].activeSelf);
        Assert.Equal(MenuMode.trackSelection, menu.mode);
    }

    [Fact]
    public void BothCallbacksClearTheirFlagOnFailure()
    {
        Menu();
        menu.loading = menu.saving = true;
        // The callbacks are built directly around the menu, so their failure path runs without any
        // network, and the test checks that no dialog is raised.
        new MenuManager.UnityLoadingCallBack(menu).OnException(new Exception("offline"));
        new MenuManager.UnitySavingCallBack(menu).OnException(new Exception("offline"));
        Assert.False(menu.loading || menu.saving);
        Assert.Null(Dialog());
    }
}
