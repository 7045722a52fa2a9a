using UnityEngine;

// This attribute allows you to run the UI in the editor.
[ExecuteInEditMode]
public class GeneralLabel : MonoBehaviour {

	public Rect position;
	public GUIStyle style;
	public int depth;
	public string text;
	public bool StatusBarShift = false;
	public bool ShiftToTop = false;
	
	void OnGUI() {
		GUI.BeginGroup((Screen.width == 1280 && Screen.height == 800  && StatusBarShift ) ? new Rect(0, (ShiftToTop ? 12 : 24),Screen.width, Screen.height) : new Rect(0,0,Screen.width, Screen.height) );
		GUI.depth = depth;
		
		
		// draw text
		GUI.Label(position, text,style);
		
		GUI.EndGroup();
	}
	
}
