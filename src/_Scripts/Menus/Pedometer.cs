/*
 * Adds up distance moved between frames while the rigidbody's speed is above a minimum.
 */
using UnityEngine;

public class Pedometer : MonoBehaviour {
	public float distance = 0.0f;
	private Vector3 previousPosition;
	
	private float startingDistance = 0.0f;
	
	public Rect position = new Rect (0.0f, 40.0f, 150.0f, 150.0f);
	
	private float minSpeed = 0.1f;
	
	
	// Use this for initialization
	void Awake () {
		previousPosition = gameObject.transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		if(rigidbody.velocity.magnitude > minSpeed) {
			if(startingDistance == 0.0f) {
				// On the first moving frame both distances are equal, so nothing is added.
				startingDistance = Vector3.Distance(gameObject.transform.position, previousPosition);
				distance += startingDistance - Vector3.Distance(gameObject.transform.position, previousPosition);
			}
			else
				distance += Vector3.Distance(gameObject.transform.position, previousPosition);
			
			// Position is only refreshed while moving, so movement during slow frames is counted
			// on the next faster frame.
			previousPosition = gameObject.transform.position;
		}
	}
}
