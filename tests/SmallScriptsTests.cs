/*
 * Tests small gameplay and UI components by adding them to objects made by the test engine,
 * sending them Unity messages, stepping frames, and reading back transforms, particle states,
 * slider values, opened URLs and layers. It covers device tilt, collision sparks, a throttle
 * slider, drag and link buttons, the XML parser, recursive layer setting, and persistence across
 * level loads. BuildCar and Scrape build the fixtures for the spark cases.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class SmallScriptsTests : EngineTest
{
    [Fact]
    public void TiltHorizonRollsWithTheDevicesTiltAndNotWhilePaused()
    {
        TiltHorizon tilt = Make("Camera").AddComponent<TiltHorizon>();
        tilt.smooth = 0;
        Input.acceleration = new Vector3(0.5f, 0, 0);
        Engine.Run(3);
        // With smoothing off and a sideways tilt, each frame is expected to roll 0.8 degrees below
        // zero, so three frames wrap around to 360 − 2.4 = 357.6.
        Near(360 - 3 * 0.8f, tilt.transform.eulerAngles.z);

        Time.timeScale = 0;
        Engine.Run(3);
        // With timeScale at 0, three more frames leave the roll unchanged.
        Near(360 - 3 * 0.8f, tilt.transform.eulerAngles.z);
    }

    /// <summary>
    /// Loads a car carrying SparkManager with left and right particle systems, then steps once so
    /// the components are initialised before collisions arrive.
    /// </summary>
    SparkManager BuildCar()
    {
        SparkManager sparks = null;
        Engine.LoadScene(delegate
        {
            sparks = Make("Car").AddComponent<SparkManager>();
            sparks.leftSparkles = Make("Left", sparks.transform).AddComponent<ParticleSystem>();
            sparks.rightSparkles = Make("Right", sparks.transform).AddComponent<ParticleSystem>();
        });
        Engine.Step();
        return sparks;
    }

    /// <summary>
    /// Builds a one-contact collision: x chooses the side of the car, normal is the surface
    /// direction, and velocity is the relative velocity the thresholds are tested against.
    /// </summary>
    static Collision Scrape(float x, Vector3 normal, Vector3 velocity)
    {
        Collision c = new Collision();
        ContactPoint contact = new ContactPoint();
        contact.point = new Vector3(x, 0, 0);
        contact.normal = normal;
        c.contacts = new ContactPoint[] { contact };
        c.collider = Make("Wall").AddComponent<Collider>();
        c.relativeVelocity = velocity;
        return c;
    }

    [Fact]
    public void SparksPlayOnTheScrapedSideAboveTheSpeedAngleThresholdAndStopOnExit()
    {
        // The normal across the car's path is perpendicular to a relative speed of 8 along x,
        // which is expected to pass both the speed and the angle checks.
        Vector3 side = new Vector3(0, 0, 1), along = new Vector3(8, 0, 0);
        // A contact at x = 1 should light the right side, x = −1 the left side, and x = 0 neither.
        float[] contactX = { 1f, -1f, 0f };
        bool[] right = { true, false, false }, left = { false, true, false };
        for (int i = 0; i < 3; i++)
        {
            SparkManager sparks = BuildCar();
            sparks.gameObject.SendMessage("OnCollisionEnter", Scrape(contactX[i], side, along), SendMessageOptions.RequireReceiver);
            sparks.gameObject.SendMessage("OnCollisionStay", Scrape(contactX[i], side, along), SendMessageOptions.RequireReceiver);
            Assert.Equal(right[i], sparks.rightSparkles.isPlaying);
            Assert.Equal(left[i], sparks.leftSparkles.isPlaying);
            // Resets the engine between cases so each one starts from a freshly built car.
            Engine.Reset(prefsPath);
        }

        SparkManager car = BuildCar();
        car.gameObject.SendMessage("OnCollisionEnter", Scrape(1, side, along), SendMessageOptions.RequireReceiver);
        // A normal parallel to the motion fails the angle check, and the next stay, at speed 2,
        // fails the speed check. Neither starts the sparks.
        car.gameObject.SendMessage("OnCollisionStay", Scrape(1, new Vector3(1, 0, 0), along), SendMessageOptions.RequireReceiver);
        Assert.False(car.rightSparkles.isPlaying);
        car.gameObject.SendMessage("OnCollisionStay", Scrape(1, side, new Vector3(2, 0, 0)), SendMessageOptions.RequireReceiver);
        Assert.False(car.rightSparkles.isPlaying);

        // The same collision stays in contact, so a passing stay here still starts sparks on the
        // right side.
        car.gameObject.SendMessage("OnCollisionStay", Scrape(1, side, along), SendMessageOptions.RequireReceiver);
        Assert.True(car.rightSparkles.isPlaying);
        car.gameObject.SendMessage("OnCollisionExit", Scrape(1, side, along), SendMessageOptions.RequireReceiver);
        Assert.False(car.rightSparkles.isPlaying);
        // A stay after the exit does not restart the sparks.
        car.gameObject.SendMessage("OnCollisionStay", Scrape(1, side, along), SendMessageOptions.RequireReceiver);
        Assert.False(car.rightSparkles.isPlaying);
    }

    [Fact]
    public void ThrottleSliderSnapsToFullAboveEightTenthsAndReleaseSetsZero()
    {
        GameObject go = Make("Throttle");
        UISlider slider = go.AddComponent<UISlider>();
        go.AddComponent<ThrottleSliderController>();
        slider.value = 0.8f;
        Engine.Step();
        // A value of exactly 0.8 is kept, and only values above it snap to full.
        Assert.Equal(0.8f, slider.value);
        slider.value = 0.81f;
        Engine.Step();
        Assert.Equal(1f, slider.value);
        go.SendMessage("SliderRelease");
        Assert.Equal(0f, slider.value);
    }

    [Fact]
    public void DragMessageIsSentOnlyForARealDrag()
    {
        Receiver receiver = Make("Target").AddComponent<Receiver>();
        UIButtonDragMessage drag = Make("Thumb").AddComponent<UIButtonDragMessage>();
        drag.target = receiver.gameObject;
        drag.functionName = "OnDragged";
        // A zero drag delta sends nothing. A real drag sends functionName to the target, with the
        // dragging object as its argument.
        drag.gameObject.SendMessage("OnDrag", Vector2.zero, SendMessageOptions.RequireReceiver);
        Assert.Equal(0, receiver.calls);
        drag.gameObject.SendMessage("OnDrag", new Vector2(0, -1), SendMessageOptions.RequireReceiver);
        Assert.Equal(drag.gameObject, receiver.received);
    }

    [Fact]
    public void OpenLinkOpensOnItsOwnTriggerOnly()
    {
        // The message and value pairs follow the order of the Trigger enum, so trigger t should
        // answer only pair t, and all six pairs are sent to every button.
        string[] messages = { "OnClick", "OnHover", "OnHover", "OnPress", "OnPress", "OnDoubleClick" };
        object[] values = { null, true, false, true, false, null };
        for (int t = 0; t < messages.Length; t++)
        {
            UIButtonMessageOpenLink button = Make("Link").AddComponent<UIButtonMessageOpenLink>();
            button.link = "https://example.org/" + t;
            button.trigger = (UIButtonMessageOpenLink.Trigger)t;
            for (int m = 0; m < messages.Length; m++)
                button.gameObject.SendMessage(messages[m], values[m], SendMessageOptions.RequireReceiver);
            // Exactly one open is expected, so no other pair fires the button.
            Assert.Equal(new string[] { "https://example.org/" + t }, Application.openedURLs.ToArray());
            Application.openedURLs.Clear();
        }
    }

    [Fact]
    public void OpenLinkWithAnEmptyLinkOpensNothingAndRechecksHoverWhenEnabledAgain()
    {
        UIButtonMessageOpenLink button = Make("Link").AddComponent<UIButtonMessageOpenLink>();
        // With an empty link, a click opens nothing.
        button.link = "";
        button.gameObject.SendMessage("OnClick");
        Assert.Empty(Application.openedURLs);

        button.link = "https://example.org/out";
        button.trigger = UIButtonMessageOpenLink.Trigger.OnMouseOut;
        Engine.Step();
        button.gameObject.SendMessage("OnHover", true, SendMessageOptions.RequireReceiver);
        // The button is disabled while hovered, hover is cleared, and the button is enabled again.
        // Enabling it while no longer hovered is expected to count as the mouse leaving, which
        // opens the link once.
        button.gameObject.SetActive(false);
        UICamera.hoveredObject = null;
        button.gameObject.SetActive(true);
        Assert.Equal(new string[] { "https://example.org/out" }, Application.openedURLs.ToArray());
    }

    [Fact]
    public void XmlParserReturnsTheSystemAttributesThenOneTableABodyTag()
    {
        string xml = "<?xml version=\"1.0\"?><system name=\"drift\" v=\"2\"><body id=\"1\" /><body id=\"2\" car=\"gt\" /></system>";
        Hashtable[] tables = new XMLParser().ParseString(xml);
        // One table holds the system element's attributes, followed by one table for each body tag
        // in document order.
        Assert.Equal(3, tables.Length);
        Assert.Equal("drift", tables[0]["name"]);
        Assert.Equal("2", tables[0]["v"]);
        Assert.Equal("1", tables[1]["id"]);
        Assert.Equal("2", tables[2]["id"]);
        Assert.Equal("gt", tables[2]["car"]);

        // Parsing is expected to work with no XML declaration, with an explicit closing tag, and
        // with spaces around the equals sign.
        xml = "<system name=\"drift\"><body id=\"1\"></body><body id = \"2\"  car=\"gt\"/></system>";
        tables = new XMLParser().ParseString(xml);
        Assert.Equal(3, tables.Length);
        Assert.Equal("2", tables[2]["id"]);
        Assert.Equal("gt", tables[2]["car"]);
    }

    [Fact]
    public void SetLayerReachesInactiveChildrenOrOnlyTheParent()
    {
        GameObject parent = Make("Parent");
        GameObject child = Make("Child", parent.transform);
        GameObject hidden = Make("Hidden", child.transform);
        hidden.SetActive(false);
        // By default SetLayer reaches every descendant, including inactive ones. Passing false
        // sets only the object itself.
        parent.SetLayer(5);
        Assert.Equal(new int[] { 5, 5, 5 }, new int[] { parent.layer, child.layer, hidden.layer });
        parent.SetLayer(8, false);
        Assert.Equal(new int[] { 8, 5, 5 }, new int[] { parent.layer, child.layer, hidden.layer });
    }

    [Fact]
    public void APersistentObjectSurvivesLoadLevel()
    {
        GameObject kept = Make("Data");
        kept.AddComponent<MakePeristent>();
        Application.LoadLevel(1);
        Engine.Step();
        // Unity's bool conversion is false for a destroyed object, so this shows the object
        // survived the level load.
        Assert.True(kept);
    }
}
