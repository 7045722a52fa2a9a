using UnityEngine;

public class ZeppelinAnimation : MonoBehaviour
{
	public Transform target;
	int degrees = 360;

	public float speed = 0.01f;
	/// <summary>
	/// Rate is degrees*speed per second: 360*0.01 = 3.6 degrees, one full orbit in 100 s.
	/// </summary>
	void Update ()
	{	//rotate is not framerate independent
		//and RotateAround has an extra parameter - the axis of revolution
		this.transform.RotateAround(target.position, Vector3.up, degrees * Time.deltaTime * speed);
	}        
}
