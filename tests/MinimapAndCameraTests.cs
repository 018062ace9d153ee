/*
 * Drives the minimap and two orbit camera behaviours through scripted frames and checks the
 * transforms and fields that result. Each test first builds a fresh scene through a helper, then
 * sets input or moves objects, advances the engine with Step or Run, and compares positions,
 * angles or fields. The minimap helper stores its objects in the shared fields so the tests can
 * move them after loading. The orbit camera helpers return the component so the tests can read its
 * fields directly.
 */
using UnityEngine;
using Xunit;

public class MinimapAndCameraTests : EngineTest
{
    GameObject car, ghost, map, carMarker, ghostMarker;

    void BuildMinimap()
    {
        Engine.LoadScene(delegate
        {
            // The two locators span 400 by 400 world units on x and z. With the 400 by 400 texture
            // below, one world unit maps to one map unit, which the expected positions rely on.
            GameObject topLeft = Make("TopLeft");
            topLeft.transform.position = new Vector3(-200, 0, 200);
            GameObject bottomRight = Make("BottomRight");
            bottomRight.transform.position = new Vector3(200, 0, -200);
            car = Make("Car");
            ghost = Make("Ghost");
            ghost.transform.position = new Vector3(-100, 0, 100);
            GameObject panel = Make("Panel");
            map = Make("Map", panel.transform);
            UITexture texture = Make("Texture", map.transform).AddComponent<UITexture>();
            texture.width = 400;
            texture.height = 400;
            ghostMarker = Make("GhostMarker", map.transform);
            // The car marker sits under the panel and not under the map, so it stays where it is
            // while the map moves beneath it.
            carMarker = Make("CarMarker", panel.transform);
            carMarker.transform.localPosition = new Vector3(10, 20, 0);
            MaskMapManager minimap = Make("Minimap").AddComponent<MaskMapManager>();
            minimap.miniMap = map.transform;
            minimap.carTransform = car.transform;
            minimap.carPositionMarker = carMarker.transform;
            minimap.ghostTransform = ghost.transform;
            minimap.ghostPositionMarker = ghostMarker.transform;
            minimap.trackLocatorTopLeft = topLeft.transform;
            minimap.trackLocatorBottomRight = bottomRight.transform;
        });
    }

    [Fact]
    public void TheMapMovesAndTurnsUnderTheFixedCarMarker()
    {
        BuildMinimap();
        // Car at x 100, z -50 facing 90 degrees: the map is shifted the opposite way, giving
        // (-100, 50), and the root turns by the car's yaw.
        car.transform.position = new Vector3(100, 0, -50);
        car.transform.rotation = Quaternion.Euler(0, 90, 0);
        Engine.Step();

        Near(new Vector3(10, 20, 0), carMarker.transform.localPosition);
        Near(new Vector3(-100, 50, 0), map.transform.localPosition);
        // The map is expected to be re-parented under a root placed at the car marker's position,
        // so rotating that root turns the map about the marker.
        Transform root = map.transform.parent;
        Assert.Equal("miniMapRoot", root.name);
        Near(new Vector3(10, 20, 0), root.localPosition);
        Near(90, root.localEulerAngles.z);
        // Ghost at world (-100, 100) lands at (-100, 100) inside the map, the same one-to-one
        // scale as the car.
        Near(new Vector3(-100, 100, 0), ghostMarker.transform.localPosition);

        ghost.transform.position = new Vector3(0, 0, 0);
        Engine.Step();
        Near(new Vector3(0, 0, 0), ghostMarker.transform.localPosition);
    }

    [Fact]
    public void AHiddenCarHidesItsMarkerAndAHiddenGhostItsMarker()
    {
        BuildMinimap();
        // One frame runs with both objects active before they are hidden, so the markers are
        // turned off by the update and not simply left unset.
        Engine.Step();
        car.SetActive(false);
        ghost.SetActive(false);
        Engine.Step();
        Assert.False(carMarker.activeSelf);
        Assert.False(ghostMarker.activeSelf);
    }

    OrbitCamera BuildOrbitCamera()
    {
        OrbitCamera orbit = null;
        Engine.LoadScene(delegate
        {
            orbit = Make("Camera").AddComponent<OrbitCamera>();
            orbit.enableCameraRotation = true;
            orbit.minimumPitch = -10;
            orbit.maximumPitch = 60;
            orbit.spawnPosition = Make("Spawn");
        });
        return orbit;
    }

    [Fact]
    public void OrbitCameraDragsWithTheMouseOnlyWhilePressedAndKeepsPitchInItsLimits()
    {
        OrbitCamera orbit = BuildOrbitCamera();
        // The mouse button and axes are set before OnSelectPress, so no rotation is expected yet:
        // dragging needs the press message.
        Input.SetMouseButton(0, true);
        Input.SetAxis("Mouse X", 2);
        Input.SetAxis("Mouse Y", 3);
        Engine.Step();
        Assert.Equal(0, orbit.x);
        Assert.Equal(0, orbit.pitch);

        orbit.gameObject.SendMessage("OnSelectPress");
        // Mouse X of 2 gives a yaw step of 4 per frame and Mouse Y of 3 gives a pitch step of -9,
        // so the second frame would reach -18 but is clamped to the minimum of -10.
        Engine.Step();
        Assert.Equal(4, orbit.x);
        Assert.Equal(-9, orbit.pitch);
        Engine.Step();
        Assert.Equal(-10, orbit.pitch);

        orbit.gameObject.SendMessage("OnSelectRelease");
        // The expected yaw still advances to 8 on the frame after the release message.
        Engine.Step();
        Assert.Equal(8, orbit.x);
        // After settling, the transform shows yaw 8 and pitch -10 as 350, and it stays 10 units
        // from the origin.
        Engine.Run(100);
        Near(8, orbit.transform.eulerAngles.y, 0.1f);
        Near(350, orbit.transform.eulerAngles.x, 0.1f);
        Near(10, orbit.transform.position.magnitude, 0.01f);
    }

    [Fact]
    public void OrbitCameraTouchDragAndZoomByPinchAndScrollWithinTheDistanceLimits()
    {
        OrbitCamera orbit = BuildOrbitCamera();
        orbit.gameObject.SendMessage("OnSelectPress");
        // A single touch drag of (3, -2) moves yaw by 3 and pitch by 2, so the touch's vertical
        // delta is applied with the opposite sign.
        Touch drag = new Touch();
        drag.deltaPosition = new Vector2(3, -2);
        Input.SetTouches(drag);
        Engine.Step();
        Assert.Equal(3, orbit.x);
        Assert.Equal(2, orbit.pitch);

        // Two touches at x 0 and 100 move apart by 50 each, so they spread; the first such frame
        // brings distance from 10 to 9 and the next back to 10.
        Touch a = new Touch(), b = new Touch();
        a.phase = b.phase = TouchPhase.Moved;
        b.position = new Vector2(100, 0);
        a.deltaPosition = new Vector2(-50, 0);
        b.deltaPosition = new Vector2(50, 0);
        Input.SetTouches(a, b);
        Engine.Step();
        Assert.Equal(9, orbit.distance);
        Engine.Step();
        Assert.Equal(10, orbit.distance);

        Input.SetTouches();
        // Scrolling 40 would go past the upper limit and ends at 50; scrolling -400 ends at the
        // lower limit of 5.
        Input.SetAxis("Mouse ScrollWheel", 40);
        Engine.Step();
        Assert.Equal(50, orbit.distance);
        Input.SetAxis("Mouse ScrollWheel", -400);
        Engine.Step();
        Assert.Equal(5, orbit.distance);
    }

    [Fact]
    public void OrbitCameraDoesNotYawWhenRotationIsOff()
    {
        OrbitCamera orbit = BuildOrbitCamera();
        // With rotation off, mouse yaw and the scroll zoom are both expected to leave the camera
        // at yaw 0 and distance 10.
        orbit.enableCameraRotation = false;
        orbit.gameObject.SendMessage("OnSelectPress");
        Input.SetMouseButton(0, true);
        Input.SetAxis("Mouse X", 5);
        Input.SetAxis("Mouse ScrollWheel", 4);
        Engine.Step();
        Assert.Equal(0, orbit.x);
        Assert.Equal(10, orbit.distance);
        Near(0, orbit.transform.eulerAngles.y);
    }

    /// <summary>
    /// Builds the older camera with a tagged main camera as its view, a centre at the origin and
    /// min and max points at x -4 and 4; tilt sets the initial vertical angle.
    /// </summary>
    OrbitCamera_old BuildOldOrbitCamera(float tilt)
    {
        OrbitCamera_old orbit = null;
        Engine.LoadScene(delegate
        {
            GameObject view = Make("View");
            view.tag = "MainCamera";
            view.AddComponent<Camera>();
            orbit = Make("Orbit").AddComponent<OrbitCamera_old>();
            orbit.orbitCenter = Make("Center").transform;
            orbit.orbitMin = Make("Min").transform;
            orbit.orbitMin.position = new Vector3(-4, 0, 0);
            orbit.orbitMax = Make("Max").transform;
            orbit.orbitMax.position = new Vector3(4, 0, 0);
            orbit.initDistance = 1;
            orbit.initAngles = new Vector2(0, tilt);
        });
        return orbit;
    }

    [Fact]
    public void OldOrbitCameraWrapsTheAzimuthAndSlidesTheCentreTowardMinOrMax()
    {
        OrbitCamera_old orbit = BuildOldOrbitCamera(0);
        // With a quarter-second frame, an extra rotation of 450 is expected to leave the azimuth
        // at 90, wrapped by a full turn, with the centre slid all the way to Min.
        Engine.frameTime = 0.25f;
        orbit.additionalRotation = new Vector2(450, 0);
        Engine.Step();
        Near(90, orbit.azimuthAngle);
        Near(1, orbit.ler);
        Near(1, Vector3.Distance(orbit.orbitMin.position, orbit.view.transform.position));

        // From 90, an extra -180 leads to -90, and the centre moves to Max instead.
        orbit.additionalRotation = new Vector2(-180, 0);
        Engine.Step();
        Near(-90, orbit.azimuthAngle);
        Near(1, Vector3.Distance(orbit.orbitMax.position, orbit.view.transform.position));

        // From -90, another -100 gives -190, which wraps to 170, and the view ends 5 units from
        // the origin.
        orbit.distance = 5;
        orbit.additionalRotation = new Vector2(-100, 0);
        Engine.Step();
        Near(170, orbit.azimuthAngle);
        Near(5, orbit.view.transform.position.magnitude);
    }

    [Fact]
    public void OldOrbitCameraNeverGoesBelowMinHeightAndZoomsWithTheArrowKeys()
    {
        // Both a downward and an upward initial tilt must keep the view at or above minHeight;
        // Reset clears the engine so each pass builds a fresh scene.
        foreach (float tilt in new float[] { -20, 20 })
        {
            OrbitCamera_old orbit = BuildOldOrbitCamera(tilt);
            orbit.initDistance = 5;
            Engine.Step();
            Assert.True(orbit.view.transform.position.y >= orbit.minHeight - 0.0001f);
            Engine.Reset(prefsPath);
        }

        OrbitCamera_old zoom = BuildOldOrbitCamera(0);
        zoom.initDistance = 5;
        // At 0.1 s per frame, one frame with Up held reduces distance from 5 to 4.5; holding Down
        // for 100 frames stops at 10.
        Engine.frameTime = 0.1f;
        Engine.Step();
        Input.SetKey(KeyCode.UpArrow, true);
        Engine.Step();
        Near(4.5f, zoom.distance);
        Input.SetKey(KeyCode.UpArrow, false);
        Input.SetKey(KeyCode.DownArrow, true);
        Engine.Run(100);
        Assert.Equal(10, zoom.distance);
    }
}
