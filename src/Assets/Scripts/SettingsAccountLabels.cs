/*
 * Shows the saved username and email with a masked password. The logout wipes all saved
 * preferences and loads a device-specific first menu scene.
 */
using UnityEngine;

[ExecuteInEditMode()]

public class SettingsAccountLabels : MonoBehaviour {
	
	public string username;
	public string password;
	public string email;
	public GUIStyle whiteStyle;
	public GUIStyle grayStyle;
	public Rect usernameRect;
	public Rect emailRect;
	public Rect passwordRect;
	string device = "iPad";
	
	public bool StatusBarShift = false;
	public bool ShiftToTop = false;
	
	void Awake ()  {
		username = PlayerPrefs.GetString("username", string.Empty);
		password = PlayerPrefs.GetString("password", string.Empty);
		// The stored password is read but then overwritten by a fixed mask, so the real value is
		// never drawn.
		password = "**********";
		email = PlayerPrefs.GetString("email", string.Empty);
	}
	
	void OnGUI()
	{	
		// This is re-read every frame. logout relies on this cached value because DeleteAll
		// removes the key before the scene name is built.
		device = PlayerPrefs.GetString("device", "iPad");
		GUI.BeginGroup(new Rect(Screen.width == 1280 && Screen.height == 800  && StatusBarShift ? 0 : 0 , Screen.width == 1280 && Screen.height == 800  && StatusBarShift ? (ShiftToTop ? 12 : 24) : 0 , Screen.width, Screen.height));
		GUI.Label(usernameRect, username, whiteStyle);		
		GUI.Label(emailRect, email, grayStyle);
		GUI.Label(passwordRect, password , grayStyle);
		GUI.EndGroup();
	}
	
	void logout()
	{
		username = string.Empty;
		password = string.Empty;
		email = string.Empty;
		
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		// For example, a device value of iPad loads MenuFirstScreenSceneiPad.
		Application.LoadLevel("MenuFirstScreenScene" + device);
	}
}
