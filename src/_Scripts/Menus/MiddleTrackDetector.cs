/*
 * Marks the track middle passed when something leaves this trigger, unless going the wrong way.
 */
using UnityEngine;

public class MiddleTrackDetector : MonoBehaviour {
	
	public EndTrackDetector td;
	public WrongDirectionDetector wrong;
	
	void OnTriggerExit(Collider other){
		if(!wrong.wrongDirection)
			td.middleTrackPassed = true;
	}
}
