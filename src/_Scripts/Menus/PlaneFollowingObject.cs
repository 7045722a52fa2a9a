/*
 * After each frame's updates, copies the car's position and rotation onto this object.
 */
using UnityEngine;

public class PlaneFollowingObject : MonoBehaviour {
	
	public GameObject car;
	
	void LateUpdate () {
		transform.position = car.transform.position;
		transform.rotation = car.transform.rotation;
	}
}
