/*
 * Passes its step to the detector whenever a collider enters it.
 */
using UnityEngine;

public class WrongDirectionTrigger : MonoBehaviour 
{
	public WrongDirectionDetector triggerDelegate;
	
	public int step = 0;
			
	void OnTriggerEnter(Collider collision)
	{
		if ((triggerDelegate != null) && (triggerDelegate))
		{
			triggerDelegate.setStep(step,this.name);
		}
	}
}
