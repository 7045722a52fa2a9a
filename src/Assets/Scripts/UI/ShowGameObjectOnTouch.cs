/*
 * Draws an invisible, style-only button that, when pressed, activates showObject if one is
 * assigned and plays the attached audio source if there is one.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class ShowGameObjectOnTouch : MonoBehaviour {

	public GUIStyle style;
	public Rect position;
	public int depth;
	public GameObject showObject;
	public bool StatusBarShift;
	public bool ShiftToTop;
	
	void OnGUI () {
		
		// Lower depth values draw above other OnGUI controls.
		GUI.depth = depth;
		
		GUI.BeginGroup((Screen.width==1280 && Screen.height==800 && StatusBarShift) ? new Rect(0,(ShiftToTop ? 12: 24),Screen.width,Screen.height) : new Rect(0,0,Screen.width,Screen.height));

		if (GUI.Button(position, string.Empty, style)) {
			
			if(showObject != null)
			{
				showObject.SetActive(true);
			}
			
			if (audio)
			{
				audio.Play();
			}
		}
		
		GUI.EndGroup();
	}
}
