/*
 * Draws an IMGUI toggle, also in edit mode, whose height follows the background texture's aspect
 * ratio; on a 1280x800 screen with StatusBarShift set, the group moves down 24 pixels, or 12 with
 * ShiftToTop.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class CheckBoxToggle : MonoBehaviour {

	public bool status  = false;
	bool initialized = false;
	bool prevStatus  = false;
	
	public Rect statusPosition;
	
	public int depth = 0;
	
	public GUIStyle skin;
	
	public bool StatusBarShift = false;
	public bool ShiftToTop = false;
	
	void OnGUI()
	{
		GUI.depth = depth;
		GUI.BeginGroup((Screen.width == 1280 && Screen.height == 800 && StatusBarShift)? new Rect(0, ShiftToTop? 12 : 24, Screen.width, Screen.height) : new Rect(0, 0, Screen.width, Screen.height));
		if(skin != null && skin.normal != null && skin.normal.background != null)
		{
			// Height is width divided by the texture's width/height ratio, e.g. 200 wide with a
			// 400x100 background gives 50.
			statusPosition.height  = statusPosition.width * 1f / ( (skin.normal.background.width * 1f)/ (skin.normal.background.height * 1f)  *1f);
		}
		if(initialized)
		{
			status = GUI.Toggle(statusPosition, status, string.Empty, skin);
			
			
			
		}//end if
		
		if(prevStatus != status)
		{
			prevStatus = status;
		}
		
		GUI.skin = null;
		GUI.EndGroup();
		
	}//end onGUI
	
	void Awake()
	{	
		
		initialized = true;
	}
}
