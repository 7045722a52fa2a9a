/*
 * On mouse release, plays the attached audio and loads a scene whose name ends with the stored
 * device suffix, which defaults to iPad.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GoPrevAreaGUITexture : MonoBehaviour {
	private string device;
	
	public string customPrevArea = null;
	
	void OnMouseUp() {
		audio.Play();
		device = PlayerPrefs.GetString("device", "iPad");
		
		if(customPrevArea != null && customPrevArea.Length > 0) {
			Application.LoadLevel(customPrevArea + device);
		} else {
			// Without a custom area, it loads the scene stored under "from", or the device's home
			// menu if nothing is stored.
			Application.LoadLevel(PlayerPrefs.GetString("from", "MenuHome" + device));
		}
	}
}
