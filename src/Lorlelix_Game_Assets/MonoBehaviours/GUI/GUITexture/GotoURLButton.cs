/*
 * Draws a text-less button with immediate-mode GUI and opens the configured URL when it is
 * clicked. On a 1280x800 screen the button can be shifted down, and it can be resized to keep its
 * background image's proportions.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GotoURLButton : MonoBehaviour {
	public GUIStyle style;
	public Rect position;
	public int depth;
	public string url = string.Empty;
	
	public bool autoProportion;
	
	public bool StatusBarShift = false;
	public bool ShiftToTop = false;
	
	void OnGUI() {
		// The group moves down only at exactly 1280x800 with StatusBarShift set: 12 pixels if
		// ShiftToTop, otherwise 24. In every other case an unshifted full-screen group is opened,
		// so the EndGroup below always has a matching Begin.
		if(Screen.width == 1280 && Screen.height == 800 && StatusBarShift) {
			GUI.BeginGroup(new Rect(0, (ShiftToTop ? 12 : 24), Screen.width, Screen.height));
		}
		else {
			GUI.BeginGroup(new Rect(0, 0, Screen.width, Screen.height));
		}
		
		if(autoProportion && style.normal.background != null) {
			// Height is width times the image's height over its width; a 200x100 background with a
			// width of 300 gives a height of 150. The first of the normal, hover and active states
			// that has a background decides.
			position.height = position.width * (1f / (((float)style.normal.background.width * 1f) / ((float)style.normal.background.height * 1f)));
		} else if(autoProportion && style.hover.background != null) {
			position.height = position.width * (1f / (((float)style.hover.background.width * 1f) / ((float)style.hover.background.height * 1f)));
		} else if(autoProportion && style.active.background != null) { 
			position.height = position.width * (1f / (((float)style.active.background.width * 1f) / ((float)style.active.background.height * 1f)));
		} 
		
		GUI.depth = depth;
		if(GUI.Button(position, string.Empty, style)) {
			Application.OpenURL(url);
		}
		
		GUI.EndGroup();
	}
}
