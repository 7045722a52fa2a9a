/*
 * Draws a toggle that, when flipped, clears all saved PlayerPrefs, destroys any TROPHY_MANAGER
 * object and loads the scene named levelToLoad plus the saved device string (default "iPad").
 * Awake writes "logged" under the key whose name is stored under keyName.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LogoutToggle : MonoBehaviour 
{
	private bool initialized;
	private bool status = true;
	private bool prevStatus = true;
	public string keyName;
	public Rect statusPosition;
	string device;
	public string levelToLoad;
	
	public GUIStyle skin;
	
	public bool StatusBarShift;
	public bool ShiftToTop;
	
	void OnGUI()
	{
		device = PlayerPrefs.GetString("device","iPad");
		
		// On a 1280x800 screen with StatusBarShift set, everything is drawn 12 pixels lower if
		// ShiftToTop is set, otherwise 24.
		GUI.BeginGroup(((Screen.width == 1280) && (Screen.height == 800) && StatusBarShift)?new Rect(0,(ShiftToTop)?12:24,Screen.width,Screen.height):new Rect(0,0,Screen.width,Screen.height));	
		
		// Keeps the background texture's aspect: a 200-wide rect over a 100x50 texture gets height
		// 100.
		statusPosition.height = statusPosition.width*1/(skin.normal.background.width*1.0f/skin.normal.background.height*1.0f);
			
		status = GUI.Toggle(statusPosition,status,string.Empty,skin);

		if (prevStatus != status)
		{
			prevStatus = status;
			
			PlayerPrefs.DeleteKey(keyName);
			
			PlayerPrefs.DeleteAll();
			
			PlayerPrefs.Save();
			
			if (GameObject.Find("TROPHY_MANAGER"))
			{
				Destroy(GameObject.Find("TROPHY_MANAGER"));
			}

			Application.LoadLevel(levelToLoad+device);
		}
		
		GUI.EndGroup();


		GUI.skin = null;
	}
	
	void Awake()
	{
		PlayerPrefs.SetString(PlayerPrefs.GetString(keyName),"logged");
		PlayerPrefs.Save();	
		initialized = true;
	}
}
