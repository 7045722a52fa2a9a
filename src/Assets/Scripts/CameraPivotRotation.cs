using UnityEngine;

public class CameraPivotRotation : MonoBehaviour {
	//rotation pivot object
	
	public Transform target;
	//rotation speed
	public float speed;
    public float closeSpeed;
    float increment;
	//closest distance
	public float closestDistance;
	//current distance
	public float currentDistance;
	
	public bool initialized = false;
	
	void Update () {
		
		if(target != null && initialized)
		{
			//rotation
			transform.RotateAround(target.position,  -Vector3.up, speed * Time.deltaTime);

            if (increment <= 1)
            {
                increment += closeSpeed/100f;
			}
			//distance calculation
			currentDistance = Vector3.Distance(transform.position, target.position);
			
			//if the current distance is higher than the closest distance we can follow the target, otherwise we stop the distance to be reduced
			if(currentDistance > closestDistance)
			{
				transform.position = Vector3.Lerp(transform.position, target.position, increment);
			}
		}
	}
}
