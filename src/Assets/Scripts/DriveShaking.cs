/*
 * Every two seconds, takes 3.6 times the absolute Drivetrain velo and plays the body's shaking
 * animation at 15 or more, stopping it below.
 */
using UnityEngine;
using System.Collections;

public class DriveShaking : MonoBehaviour {

	Drivetrain drivetrain;
	float absVelo;
	GameObject body;
	float currentVel;
	// Use this for initialization
	void Start () {
		drivetrain = transform.GetComponent<Drivetrain>();
		body = transform.Find("body").gameObject;
		StartCoroutine("RandomShake");
	}

	IEnumerator RandomShake()
	{
		while(true)
		{
		currentVel = Mathf.Abs( 3.6f*drivetrain.velo);	
		if(currentVel >= 15)
		{
			// Speed is 1.3 from 15 up to 30, 1.2 from 30 up to 60, and 1 at 60 or above.
			body.animation["CarShakingAnimation"].speed = (currentVel >= 30 && currentVel < 60)? 1.2f : currentVel >= 60? 1f : 1.3f;	
			if( !body.animation.IsPlaying("CarShakingAnimation"))
					body.animation.Play("CarShakingAnimation");
		}
		else
		{
			body.animation.Stop("CarShakingAnimation");	
		}
		
			yield return new WaitForSeconds(2);
		}
	}
}
