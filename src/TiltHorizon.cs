/*
 * Each LateUpdate, smooths the device's sideways acceleration into a tilt and applies it as a roll
 * about the local z axis of currentTilt * tiltSensivity degrees.
 */
using UnityEngine;

public class TiltHorizon : MonoBehaviour
{

    public float smooth = 0.2f;
    public float linearity = 0.6f;
    public float tiltSensivity = 2f;

    private Transform myTransform;
    private float currentTilt;
    private float tiltVelocity;

    void Awake()
    {
        myTransform = transform;
    }

    void LateUpdate()
    {
        // Skipped while Time.deltaTime is zero, so the roll is not applied again while time is
        // paused.
        if (Time.deltaTime == 0) return;
        float tilt = -Input.acceleration.x;
        // Blends a squared response with a linear one. Example: tilt=0.5 with linearity 0.6 gives
        // lerp(0.25, 0.5, 0.6)=0.4.
        float targetTilt = Mathf.Lerp(tilt * tilt, Mathf.Abs(tilt), linearity) * Mathf.Sign(tilt);

        currentTilt = Mathf.SmoothDamp(currentTilt, targetTilt, ref tiltVelocity, smooth);
        // The roll is multiplied onto the current rotation, so it accumulates frame after frame
        // instead of being set absolutely.
        myTransform.rotation = myTransform.rotation * Quaternion.Euler(0f, 0f, currentTilt * tiltSensivity);
    }
}
