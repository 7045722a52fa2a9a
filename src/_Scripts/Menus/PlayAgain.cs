/*
 * Restarts the current scene when its GUITexture is clicked or touched. A mouse release over it
 * reloads at once. A touch that begins on it first stops replay recording and the car animation,
 * then reloads after half a second. Start looks up the REPLAY_CAR and car objects by name, and
 * either lookup may come back null.
 */
using UnityEngine;
using System.Collections;

public class PlayAgain : MonoBehaviour {
	
	private GUITexture trackButton;
	private GameObject carObject;
	
	private GameObject replayController;
	
	// Use this for initialization
	void Start () {
		trackButton = guiTexture;
		replayController = GameObject.Find ("REPLAY_CAR");
		if(replayController == null){
			Debug.LogError("REPLAY_CAR NOT FOUND");
		}
		
		carObject = GameObject.Find("lorlelix");
		
		if(carObject == null){
			Debug.LogWarning("Missing car for RANDOMTRACKCHOOSER script! Is NEEDED TO STOP THE CAR");
		}
	}
	
	void Update() {	
		// The mouse path reloads immediately, and return skips the touch loop for this frame.
		if (Input.GetMouseButtonUp(0) && guiTexture.HitTest(Input.mousePosition)){
			Application.LoadLevel(Application.loadedLevel);
			return;
		}
		
		for (int i=0; i<Input.touchCount; i++) {
			Touch touch = Input.GetTouch(i);
			// A button with no texture ignores touches.
			if (touch.phase == TouchPhase.Began && trackButton.texture != null && trackButton.HitTest(touch.position)) {
				
				if(replayController)
					replayController.GetComponent("ReplayManager").SendMessage("stopRec");
				if(carObject)
					carObject.GetComponentInChildren<Animation>().Stop();
                if(carObject)
				    carObject.GetComponentInChildren<Animation>().enabled = false;
				
				// Each touch that begins on the button in the same frame starts another ResetLevel
				// coroutine.
				StartCoroutine("ResetLevel");
			}
		}
	}
	
	IEnumerator ResetLevel () {
		yield return new WaitForSeconds(0.5f);
		Application.LoadLevel(Application.loadedLevel);
	}
}
