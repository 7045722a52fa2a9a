/*
 * Draws the counter followed by " IN ATTESA" as a label at pos, at the set GUI depth.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class PlayNumeroInviti : MonoBehaviour {
  public GUIStyle style;
  public Rect pos;
  public int counter;
  public bool countRandomWaiting;
  public int depth;
	public bool StatusBarShift = false;
	public bool ShiftToTop = false;
  
	void OnGUI()
	{
		// Same status-bar shift as the other panels: 24 px down on 1280x800, or 12 with
		// ShiftToTop.
		GUI.BeginGroup(new Rect(Screen.width == 1280 && Screen.height == 800  && StatusBarShift ? 0 : 0 , Screen.width == 1280 && Screen.height == 800  && StatusBarShift ? (ShiftToTop ? 12 : 24) : 0 , Screen.width, Screen.height));
		GUI.depth = depth;
		GUI.Label(pos, counter + " IN ATTESA", style);
		GUI.EndGroup();
	}
	
}
