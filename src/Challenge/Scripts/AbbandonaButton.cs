/*
 * Shows a styled button that either loads another scene or, when it is the forfeit button and a
 * match session is known, hands a confirmation popup to the scene's popup manager. ConfirmAction
 * shows the server-connection message and starts SendForfeit. SendForfeit clears the stored
 * challenge keys and posts the forfeit request. It then loads the target scene whether the request
 * fails or succeeds. The scene name is always gotoSection plus the stored device name.
 */
using UnityEngine;
using System;
using System.Collections;

[ExecuteInEditMode] 
public class AbbandonaButton : MonoBehaviour 
{
	public GUIStyle style;
	public Rect position;
	public int depth;
	public bool autoProportion;

	public string gotoSection = string.Empty;
	
	string device = "iPad";

	public bool isSendForfeitButton = false;
	
	string server = "https://www.game-server.example";
	public readonly string debugserver = "localhost:8888";	
	public readonly string path = "/lorlelix.php?o=";	
	public readonly string method = "forfeit&u=";
	
	string url = string.Empty;
	
	public string matchSession = null;
	private PopupYesNo popup;
	
	public bool StatusBarShift;
	public bool ShiftToTop;
	
	public bool debug = false;
	
	void OnGUI()
	{
		//Position Adjust in order to support Android OS NavBar & IOS8 statusBar
		GUI.BeginGroup(((Screen.width == 1280) && (Screen.height == 800) && StatusBarShift)?new Rect(0,(ShiftToTop)?12:24,Screen.width,Screen.height):new Rect(0,0,Screen.width,Screen.height));	
		
		device = PlayerPrefs.GetString("device","iPad");
		if (autoProportion && style.normal.background != null)
		{
			// Keeps the background's aspect ratio from the width: a 200-wide button over a 400x100
			// texture has a ratio of 4, so its height becomes 50.
			position.height = position.width*1/(style.normal.background.width*1.0f/style.normal.background.height*1.0f);
		}
		
		GUI.depth = depth;
		if (GUI.Button(position,string.Empty,style))
		{
			if (audio != null)
			{
				audio.Play();
			}
			
			// A forfeit button with no match session falls through to the plain scene load.
			if (isSendForfeitButton && !string.IsNullOrEmpty(matchSession))
			{
				if (GameObject.Find("POPUP_MANAGER") != null)
				{
					popup = GameObject.Find("POPUP_MANAGER").GetComponent<PopupYesNo>();
					// The popup gets this GameObject as its caller; ConfirmAction and CancelAction
					// are the public methods for the two answers.
					popup.caller = this.gameObject;
					popup.message = "Sei sicuro di voler abbandonare la partita?";
				}
			}
			else
			{
				// With gotoSection "Menu" and device "iPad", this loads the scene "MenuiPad".
				Application.LoadLevel(gotoSection+device);
			}
		}
		
		GUI.EndGroup();
	}
	
	public void ConfirmAction()
	{
		if ((GameObject.Find("MESSAGE_MANAGER") != null) && (GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null))
		{
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowServerConnection();
		}
		
		StartCoroutine(SendForfeit());	
	}
	
	IEnumerator SendForfeit()
	{
		if (server == string.Empty)
		{
			server = PlayerPrefs.GetString("server",debugserver);
		}
		
        // The username travels escaped in the query string and the password as the POST field "p".
        // When debug is set, the request goes to debugserver instead of server.
        url = (((debug)?debugserver:server) + path + method + WWW.EscapeURL(PlayerPrefs.GetString("username", "no_user")));
        WWWForm form = new WWWForm();
        form.AddField("p", PlayerPrefs.GetString("password", "nopass"));
		url += "&s=" + WWW.EscapeURL(matchSession);
		
		if (string.IsNullOrEmpty(url))
		{
			yield break;
		}		
		
		print("Deleting Challenge Current Record...");
		// The local challenge record is removed before the request is sent, so it is gone even if
		// the request fails.
		PlayerPrefs.DeleteKey("challenge");
		PlayerPrefs.DeleteKey ("showchallenge");
		
        PlayerPrefs.Save();
		
		print("SENDING FORFEIT RECEIVED "+ matchSession);
        WWW www = new WWW(url, form);
        yield return www;
        // An empty response body counts as a failure, just as a transport error does.
        if (www.error != null || ( String.IsNullOrEmpty(www.text) ))
        {
			Debug.LogWarning(www.error);
			
			if (GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
			{
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
			}
			
			Application.LoadLevel(gotoSection+device);
			
			yield break;
        }
		
		print("RECEIVING FORFEIT RECEIVED "+ www.text);
		
		if (GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
		{
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().Hide();
		}
		
		Application.LoadLevel(gotoSection+device);
	}
	
	public void CancelAction()
	{
		// Clearing the popup's message is the whole cancel path; nothing is sent.
		popup.message = null;
	}
	
}
