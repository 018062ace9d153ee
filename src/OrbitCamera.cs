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
    #endregion Methods
}
