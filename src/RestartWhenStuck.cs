/*
 * Puts the car back at its start point, or lifts it in place, when the reset button is held or,
 * with Auto on, once it stays nearly still past the limit.
 */
using UnityEngine;
 
[System.Serializable]
public class RestartWhenStuck : MonoBehaviour
 {
 // Add this script to your car to restart it when it gets stuck
 // (Re)start by pressing the 'Reset Car' button, check the Input Manager

	public bool Auto = false;
 	public float stuckTimeLimit= 5;
 	public Transform startPosition;
 
	private float stuckTime = 0;
 	private Component[] wheels;
 
	public void Update()
	{		
 		// Reset in place
 		if( Input.GetButton("ResetCar") )
		{
 			ResetCar();
 		}
 		// Automatic restart when car is stopped for xx seconds
 		else if (Auto && IsCarStuck()) {
 			// stuckTime grows only across consecutive still frames; any other frame clears it.
 			stuckTime+=Time.deltaTime;
 			if (stuckTime>stuckTimeLimit) {
 				ResetCar();
 				stuckTime = 0;
 			}
 		} else {
 			stuckTime = 0;
 		}
	}
 
	public bool IsCarStuck () {
 		// A squared speed below 0.01 means a speed below 0.1 units per second.
 		if (rigidbody.velocity.sqrMagnitude < 0.01) return true;
 		return false;
 	}
 
	public void ResetCar () {
		// Sends 0 to every GetCurrentWaypoint handler on this object and its children.
		gameObject.BroadcastMessage("GetCurrentWaypoint", 0);
 		if (startPosition) {
 			transform.position = startPosition.position;
 			transform.rotation = startPosition.rotation;
 		} else {
 			// Without a start point the car rises 0.1 units and is set upright.
 			transform.position =  transform.position + new Vector3(0, .1f, 0);
 			transform.rotation = Quaternion.identity;
 		}
 		// Zeroing both velocities stops the car carrying its old motion out of the reset.
 		rigidbody.velocity =  Vector3.zero;
 		rigidbody.angularVelocity = Vector3.zero;
 	}
 
	public void Main () {
 		wheels = GetComponentsInChildren(typeof (WheelCollider));
 	}
 }
