using UnityEngine;

// This attribute allows you to run the UI in the editor.
[ExecuteInEditMode]
public class GotoPreviousSectionButton : MonoBehaviour {
	
	public GUIStyle skin;
	
	public int depth;
	
	// define it's position in pixels
	public Rect position;

	public bool StatusBarShift = false;
	public bool ShiftToTop = false;
	
	public readonly string device="iPad";
	
	void OnGUI() {
		GUI.depth = depth;
		// On a 1280x800 screen with StatusBarShift set, everything in the group is drawn 24 pixels
		// lower, or 12 with ShiftToTop. Other screen sizes are never shifted.
		GUI.BeginGroup((Screen.width == 1280 && Screen.height == 800  && StatusBarShift ) ? new Rect(0, (ShiftToTop ? 12 : 24),Screen.width, Screen.height) : new Rect(0,0,Screen.width, Screen.height) );
		
		if( GUI.Button( position, string.Empty, skin ) ){
			// Goes back to the scene stored under "from". If none is stored, it falls back to
			// "MenuHome" plus the stored device, e.g. "MenuHomeiPad".
			Application.LoadLevel(PlayerPrefs.GetString("from","MenuHome"+PlayerPrefs.GetString("device",device)));
		}
		GUI.EndGroup();
	}
	
}
