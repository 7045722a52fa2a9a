/*
 * Draws a button that asks the server to send a password reminder for the username typed into a
 * linked field. An empty username shows a tooltip through the MESSAGE_MANAGER object's
 * MessageManager and stops. Otherwise the confirmation text is shown at once, and a coroutine
 * sends a GET request with the username appended to the query. Only a request error is reported
 * back, through ShowError; the body of a successful response is not read.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class LostPasswordRequest : MonoBehaviour {
	
	public GUIStyle style;
	public Rect position;
	public int depth;
	public bool StatusBarShift = false;
	public bool ShiftToTop = false;
	
	public bool debug = false;
	
	public string messageText = "Abbiamo provveduto ad inviare la password alla tua casella email.";
	public string tooltip = "Per richiedere la password è necessario compilare il campo dello username.";
	
	public InputTextField usernameField = null;
	 
	/// <summary>
	/// Base address for requests; debugserver replaces it when debug is set.
	/// </summary>
	private string server = "http://www.contest-server.example";
	public readonly string debugserver = "localhost:8888";
	public readonly string path = "/lorlelix.php?o=";
	public readonly string method = "lostpassword&u=";			//username 
	private string url = string.Empty;
	
	void OnGUI() {
		
		GUI.depth = depth;
		
		if(Screen.width == 1280 && Screen.height == 800 && StatusBarShift) {
			GUI.BeginGroup(new Rect(0, (ShiftToTop ? 12 : 24), Screen.width, Screen.height));
		}
		else {
			GUI.BeginGroup(new Rect(0, 0, Screen.width, Screen.height));
		}
		
		// usernameField must be assigned, because its inputText is read on every click.
		if(GUI.Button(position, string.Empty, style)) {	
			if(string.IsNullOrEmpty(usernameField.inputText)) {
				if(GameObject.Find("MESSAGE_MANAGER") != null) {
					if(GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null) {
						GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowMessage(tooltip);	
					}
				} else {
					Debug.LogWarning("Messagen manager NOT FOUND");
				}
				
				return;
			} else {
				Debug.Log("Requesting password to server...");
				
				if(GameObject.Find("MESSAGE_MANAGER") != null) {
					if(GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null) {
						// The confirmation appears before the request finishes, so it is shown
						// whatever the server later answers.
						GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowMessage(messageText);	
               		}
				} else {
					Debug.LogWarning("Messagen manager NOT FOUND");
				}
				
				
				StartCoroutine(RequestPassword());
			}
		}
		
		GUI.EndGroup();
	}
	
	IEnumerator RequestPassword() {
		if(server == string.Empty)
			server = PlayerPrefs.GetString("server", debugserver);
		
		// Example: with debug off and the username "user1", the query ends in
		// "?o=lostpassword&u=user1".
		url = (debug ? debugserver : server) + path + method + usernameField.inputText;
		
		if (url == null || url.Length == 0) {
            yield break;
        }
	
		Debug.Log("Requesting password reminder from " + url);
					
		WWW www = new WWW(url);
		// Yielding the WWW suspends the coroutine until the download completes or fails.
		yield return www;

		if (www.error != null) {
			Debug.LogWarning(( www.error != null ? www.error : "server error, please try again."));
			if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null) {
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
			}
            yield break;	
		} 
	}
}
