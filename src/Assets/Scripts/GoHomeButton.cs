using UnityEngine;

// This attribute allows you to run the UI in the editor.
[ExecuteInEditMode]
public class GoHomeButton : MonoBehaviour {

	public Rect position;
	public GUIStyle style;
	public int depth;
	private string device="iPad";
	
	void OnGUI() {	
		device=PlayerPrefs.GetString("device", "iPad");
		GUI.depth = depth;

		if( GUI.Button( position, string.Empty, style ) ){
			if( audio ){
				audio.Play();
			}
			Application.LoadLevel("MenuHome"+device);
		}
	}
	
}
