/*
 * Draws a toggle and, on every GUI pass, copies its state into the controlled field's password
 * flag; on 1280x800 screens with StatusBarShift set, it moves down like the challenge list.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EyeButton : MonoBehaviour {

	public InputTextField controlled;
	public GUIStyle style;
	public Rect position;
    public int depth;
	public bool selected = false;
    public bool StatusBarShift;
    public bool ShiftToTop;

	void OnGUI()
	{
		GUI.BeginGroup((Screen.width == 1280 && Screen.height == 800 && StatusBarShift) ? new Rect(0,(ShiftToTop?12:24),Screen.width,Screen.height) : new Rect(0,0,Screen.width,Screen.height));
        
        GUI.depth = depth;
		selected = GUI.Toggle(position,selected,string.Empty,style);
        controlled.password = selected;
		GUI.EndGroup();
		
	}

}
