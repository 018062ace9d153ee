/*
 * Serializable settings for one camera viewpoint: its position, angles and the car's yaw, plus the
 * flags, strengths and ranges for attraction, dragging, distance and pitch that camera code reads.
 */
using UnityEngine;

[System.Serializable]
public class CameraLocation
{
	public bool isActive = false;
	public string name;
	public Vector3 position;
	public Vector3 eulerAngles;
	public float carEulerAngleY;
	/// <summary>
	/// Hidden in the Inspector, so it is set from code rather than edited by hand.
	/// </summary>
	[HideInInspector]
	public Quaternion rotation;
	public bool attractorAroundY;
	public bool attractorAroundX;
	public float attractorStrength = 1.0f;
	public bool isDraggingEnabled = true;
	public bool stopCarRotation;
	public bool carHasReachedPosition;
	public float rotateFactor=1.0f;
	public float distance;
	public float minimumDistance;
	public float maximumDistance;
	public float pitch;
	public float minimumPitch;
	public float maximumPitch;
}
