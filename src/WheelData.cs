/*
 * Holds one of IkiCar's wheels: its graphic and collider, steering, power, drift and steer factors,
 * the graphic's rest height and rotation, its spin, and its last skid mark (-1: none).
 */
using UnityEngine;

[System.Serializable]
public class WheelData {

	public Transform graphic;
	public WheelCollider coll;
	public float maxSteerAngle = 0;
	public float originalPosition;
	public Quaternion originalRotation;
	public float rotation = 0;
	public float powered = 0;
	public float driftFactor = 0;
	public float steerFactor = 0;
	public int lastSkidMark = -1;

}
