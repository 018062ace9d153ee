using UnityEngine;

public class OrbitCamera : MonoBehaviour {
	#region Variables

	public bool enableCameraRotation;
    public float xSpeed = 1f;
	public float factor;
	public float rotationSpeed = 5f;
	public float x;
	public float y;
	public bool stopRotation;
	public float stopAngle = 135f;
	public GameObject spawnPosition;
	private float lastDist;
	private float curDist;
	
	private float xSmooth;
	private float xVelocity;

	// Pitch
	public float pitch;
	public float pitchSpeed = 1f;
	public float minimumPitch;
	public float maximumPitch;
	
	// Pinch
	public float pinchSpeed = 1f;
	
	// Distance
	public float distance = 10f;
	public float minimumDistance = 5f;
	public float maximumDistance = 100f;

	public bool cameraOnPosition;

	// The menu's viewpoints; the last one holds the pose to return to.
	public CameraLocation[] cameraLocations;
	public int activeLocation;
	// Set while the camera is moving to a location.
	public bool isActive;
	public float yawVelocity;
		
	public float smoothTime = 0.3f;
	private Vector3 vdistance;
	private Quaternion targetRotation;
	private Vector3 targetPosition;
	
	private bool firstTime = true;
	private float smoothFactor = 1f;
	bool press;
	float firstValue;
	#endregion Variables
	
	void OnEnable(){
		
        // Create the rotation we need to be at to look at the target
        targetRotation = Quaternion.Euler(pitch, x, 0);
        // Set the position of the current object to that rotation
        vdistance = new Vector3(0.0f, y, -distance);

        targetPosition = targetRotation * vdistance;
		cameraOnPosition = true;
		firstTime = true;
    }
	
	void OnSelectPress(){
#if UNITY_ANDROID||UNITY_IOS||UNITY_IPHONE || UNITY_BLACKBERRY || UNITY_WP8 || UNITY_WP8_1|| UNITY_METRO || UNITY_WINRT
		press = true;
#endif
	}
	void OnSelectRelease(){
		press = false;
	}
	
	#region Methods
	
    void LateUpdate () {
		if (isActive){
			MoveToLocation();
			return;
		}
        // If the left mouse button is down, get the horizontal movement of the mouse
		if (Input.GetMouseButton(0) && Input.touchCount==0 && press){

            if (enableCameraRotation)
            {
                
                
                x += Input.GetAxis("Mouse X") * Mathf.Abs(Input.GetAxis("Mouse X")) * xSpeed;
                
            }               
            // Change the pitch based on the vertical movement
			pitch -= Input.GetAxis("Mouse Y") * Mathf.Abs(Input.GetAxis("Mouse Y")) * pitchSpeed;
			} else if (Input.touchCount == 1 && press) {

                if (enableCameraRotation)
                {
                    x += Input.GetTouch(0).deltaPosition.x * xSpeed;
                }
                
                pitch -= Input.GetTouch(0).deltaPosition.y * pitchSpeed;
			}
			
			// Check pitch for constraints
			pitch = Mathf.Clamp(pitch, minimumPitch, maximumPitch);
			
			//Check distance for pinch-to-zoom seperately
			if (Input.touchCount>1 && (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)){
                if (enableCameraRotation)
                {
                    Touch currentTouch1 = Input.GetTouch(0);
                    Touch currentTouch2 = Input.GetTouch(1);
                    curDist = (currentTouch1.position - currentTouch2.position).magnitude;
                    if (curDist > lastDist)
                        distance -= Vector2.Distance(currentTouch1.deltaPosition, currentTouch2.deltaPosition) * pinchSpeed * 0.01f;                
                    else
                        distance += Vector2.Distance(currentTouch1.deltaPosition, currentTouch2.deltaPosition)  * pinchSpeed*0.01f;
                    lastDist = curDist;
                }
			}else if (Input.GetAxis("Mouse ScrollWheel") != 0) //Check for Mouse wheel scrolling on PC for debug purpose
                if (enableCameraRotation)
                    distance += Input.GetAxis("Mouse ScrollWheel");
			
			distance = Mathf.Clamp(distance, minimumDistance, maximumDistance);
        
        if (enableCameraRotation)
            xSmooth = Mathf.SmoothDamp(xSmooth, x, ref xVelocity, smoothTime * smoothFactor);
        else
            xSmooth = 0;
			// Create the rotation we need to be at to look at the target
			Quaternion finalRotation = Quaternion.Euler(pitch, xSmooth, 0);
			// Set the position of the current object to that rotation
			Vector3 vdistance = new Vector3(0.0f, y, -distance);
			Vector3 finalPosition = finalRotation  * vdistance ;

			transform.rotation = finalRotation ;
			transform.position =  finalPosition ;
			
			Debug.DrawLine(this.transform.position,spawnPosition.transform.position);
		}

	// Moves the camera smoothly to the active location; on arrival the orbit goes on from that pose,
	// within the location's pitch and distance limits.
	void MoveToLocation(){
		CameraLocation location = cameraLocations[activeLocation];
		// A location is set by its angles, unless MenuManager stored a rotation in it.
		Quaternion locationRotation = Quaternion.Euler(location.eulerAngles);
		if (Quaternion.Dot(location.rotation, location.rotation) > 0f)
			locationRotation = location.rotation;

		transform.position = Vector3.Lerp(transform.position, location.position, Time.deltaTime / smoothTime);
		transform.rotation = Quaternion.Slerp(transform.rotation, locationRotation, Time.deltaTime / smoothTime);
		cameraOnPosition = Vector3.Distance(transform.position, location.position) < 0.05f && Quaternion.Angle(transform.rotation, locationRotation) < 0.5f;
		if (!cameraOnPosition)
			return;

		transform.position = location.position;
		transform.rotation = locationRotation;
		pitch = locationRotation.eulerAngles.x;
		if (pitch > 180f)
			pitch -= 360f;
		x = xSmooth = locationRotation.eulerAngles.y;
		xVelocity = 0f;
		distance = -Vector3.Dot(location.position, locationRotation * Vector3.forward);
		minimumPitch = location.minimumPitch;
		maximumPitch = location.maximumPitch;
		minimumDistance = location.minimumDistance;
		maximumDistance = location.maximumDistance;
	}
    #endregion Methods
}
