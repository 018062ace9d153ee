/*
 * Orbits a camera around a pivot using mouse drag, the scroll wheel and the arrow keys. Update
 * turns input into a smoothed drag delta and a zoom distance. LateUpdate then turns the delta into
 * azimuth and tilt angles and places the view from them. The pivot slides toward orbitMin or
 * orbitMax as the azimuth nears +90 or -90 degrees, and this shift fades as the camera zooms out.
 */
using UnityEngine;

public class OrbitCamera_old : MonoBehaviour
{
    public Transform orbitCenter;
	public Transform orbitMin;
	public Transform orbitMax;
    public Vector2 tiltAngleMinMax = new Vector2(-20, 20);
    public Vector2 initAngles;
    public float initDistance = 5;
    public Vector2 distanceMinMax = new Vector2(1, 10);
    public Vector2 centerDistanceEffectMinMax = new Vector2(1, 5);
    public float rotationSpeed = 1.0f;
    public float dampening = 0.95f;
    public float minHeight = 0.1f;
    public float azimuthAngle;
    private float tiltAngle;
    public float ler;
    public Camera view;
    public Vector2 additionalRotation;
    private Vector3 _orbitCenter = Vector3.zero;
    public float distance = 1;
    private bool _captureOrbit = false;
    private Vector3 _previousMousePosition;

    public float dofDistMin = 1;
    public float dofDistMax = 2;

    public float dofFocalMin = 1;
    public float dofFocalMax = 2;

    private Vector3 _storedMouseDelta = Vector2.zero;

    void Start()
    {
        if (view == null)
            view = Camera.main;
        Init();
    }
    void Init()
    {
        distance = initDistance;
        azimuthAngle = initAngles.x;
        tiltAngle = initAngles.y;
        _storedMouseDelta = Vector2.zero;
    }
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _captureOrbit = true;
            _storedMouseDelta = Vector2.zero;
            _previousMousePosition = Input.mousePosition;
        }
        if (Input.GetMouseButtonUp(0))
        {
            _captureOrbit = false;

        }

        if (_captureOrbit)
        {
            // Each frame the delta becomes the average of the previous delta and the new mouse
            // movement. After release it decays by dampening each frame, so 0.95 leaves about 36%
            // after 20 frames.
            _storedMouseDelta = _storedMouseDelta * .5f + .5f * (Input.mousePosition - _previousMousePosition);
            _previousMousePosition = Input.mousePosition;
        }
        else
            _storedMouseDelta *= dampening;

        float scroll = Input.GetAxis("Mouse ScrollWheel");
        // Arrow keys replace the wheel value. Down is checked last, so it wins when both keys are
        // held.
        if (Input.GetKey(KeyCode.UpArrow))
            scroll = Time.deltaTime;
        if (Input.GetKey(KeyCode.DownArrow))
            scroll = -Time.deltaTime;

        if (Mathf.Abs(scroll) > 0)
            distance = Mathf.Clamp(distance * (1 - scroll), distanceMinMax.x, distanceMinMax.y);
    }
    void LateUpdate()
    {
        UpdatePosition();
        UpdateView();
    }
    private void UpdatePosition()
    {
        if (_storedMouseDelta.sqrMagnitude > 0.0001f || Vector2.SqrMagnitude(additionalRotation) > 0.00001f)
        {
            // additionalRotation is fed in gradually. Each frame a share of min(deltaTime*5, 1) is
            // applied and removed, which is 10% at 0.02 s per frame.
            float u = additionalRotation.x * Mathf.Min(Time.deltaTime * 5, 1);
            additionalRotation.x -= u;
            float v = additionalRotation.y * Mathf.Min(Time.deltaTime * 5, 1);
            additionalRotation.y -= v;

            azimuthAngle += u + _storedMouseDelta.x / Screen.width * rotationSpeed;
            // Wrapping keeps the azimuth within -180..180, which the sign test in UpdateView
            // relies on.
            while (azimuthAngle > 180)
                azimuthAngle -= 360;
            while (azimuthAngle < -180)
                azimuthAngle += 360;

            tiltAngle = Mathf.Clamp(
              tiltAngle + v - _storedMouseDelta.y / Screen.height * rotationSpeed,
              tiltAngleMinMax.x,
              tiltAngleMinMax.y);
        }
    }
    private void UpdateView()
    {
        if (azimuthAngle >= 0)
        {
            // ler is 0 at an azimuth of 0 or ±180 and 1 at ±90, so an azimuth of 45 gives 0.5,
            // halfway to orbitMin.
            ler = 1 - Mathf.Abs(90 - azimuthAngle) / 90;
            _orbitCenter = Vector3.Lerp(orbitCenter.position, orbitMin.position, ler);
        }
        else
        {
            ler = 1 - Mathf.Abs(-90 - azimuthAngle) / 90;
            _orbitCenter = Vector3.Lerp(orbitCenter.position, orbitMax.position, ler);
        }
        // Lerp clamps t. With the default range 1..5, a distance of 3 pulls the pivot halfway back
        // to orbitCenter, and a distance of 5 or more removes the shift.
        _orbitCenter = Vector3.Lerp(_orbitCenter, orbitCenter.position, (distance - centerDistanceEffectMinMax.x) / (centerDistanceEffectMinMax.y - centerDistanceEffectMinMax.x));

        view.transform.position = _orbitCenter;
        // The camera starts at the pivot facing +Z, is swung around it by azimuth and then by
        // tilt, and is backed off along its own forward axis by distance. Tilt turns about this
        // object's right axis, not the camera's.
        view.transform.rotation = Quaternion.LookRotation(Vector3.forward);
        view.transform.RotateAround(_orbitCenter, Vector3.up, azimuthAngle);
        view.transform.RotateAround(_orbitCenter, transform.right, tiltAngle);
        view.transform.Translate(0, 0, -distance);
        // Below minHeight the camera is raised and re-aimed at the pivot, which moves it off the
        // computed angles.
        if (view.transform.position.y < minHeight)
        {
            Vector3 p = view.transform.position;
            p.y = minHeight;
            view.transform.position = p;
            view.transform.LookAt(_orbitCenter);


        } 
    }
}
