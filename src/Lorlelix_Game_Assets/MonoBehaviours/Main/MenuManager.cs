/*
 * A single persistent menu object that, on its first Awake, sets its audio volume from the stored
 * music setting (default 1), forces full screen and survives scene loads.
 */
using UnityEngine;

public class MenuManager : MonoBehaviour {
	
	private static MenuManager instance = null; 
	public static MenuManager Instance {
        get {
            return instance;
        }
    }
	
	void Awake() {
		// A later duplicate destroys itself before it can touch the volume or the screen mode.
		if (instance != null && instance != this) {
			GameObject.Destroy(this.gameObject);
			return;
		} else {
			instance = this;
		}
		
		if (audio) {
	        audio.volume = PlayerPrefs.GetFloat("music", 1);
		}
		
		Screen.fullScreen = true;
		
		GameObject.DontDestroyOnLoad(this.gameObject);
	}
}
