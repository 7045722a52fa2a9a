/*
 * Plays the attached sound on mouse release, waits for the clip's length if a clip is set, then
 * loads the home menu scene for the stored device suffix.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class GoHomeGUITexture : MonoBehaviour {

	private string device = "iPad";
	
	void OnMouseUp() {
		if (audio) {
	        audio.Play();
	    }
		
		StartCoroutine("WaitForSound");
	}
	
	IEnumerator WaitForSound() {
		device = PlayerPrefs.GetString("device", "iPad");
		if (audio && audio.clip) yield return new WaitForSeconds(audio.clip.length);
		
		Application.LoadLevel("MenuHome" + device);
		yield break;
	}
}
