/*
 * Shows a pause overlay that freezes game time and audio while the component is enabled, then
 * either resumes play or, after a yes/no popup, reports a forfeit to the server and loads the
 * forfeit level. OnEnable sets Time.timeScale to 0, pauses the AudioListener and marks the
 * EndTrackDetector on timerManager as paused, and OnDisable reverses all three. OnGUI draws a
 * continue button that deactivates the object, and an exit button that fills in the PopupYesNo
 * message and sets showingPopup. ConfirmAction clears that flag and starts SendForfeit, while
 * CancelAction clears it together with the popup message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[ExecuteInEditMode]
public class GamePauseScreen : MonoBehaviour {
	public GUIStyle continueSkin;
	public Texture2D pauseTitle;
	
	public GUIStyle exitSkin;
	
	public Texture2D background;
	
	public GameObject timerManager;
	
	public bool debug = false;
	
	public int depth = 0;
	
	/// <summary>
	/// Multiplies the button and title texture sizes in OnGUI. DetectDevice sets it to 0.4 or 0.6,
	/// so the value 1.0 lasts only until Awake runs.
	/// </summary>
	float scaleFactor = 1.0f;
	
	string device;
	
	public string levelToLoad;
	public string levelToLoadOnForfeit;
	
	/// <summary>
	/// If this is ever empty, SendForfeit falls back to the "server" PlayerPref, which defaults to
	/// debugserver.
	/// </summary>
	string server = "https://www.game-server.example";
	public readonly string debugserver = "localhost:8888";
	public readonly string path = "/lorlelix.php?o=";			//PATH OF THE LAST VERSION OF THE CGI
	public readonly string method = "forfeit&u=";					//CURRENT OPERATION CALLED BY THE GAME
	string url = string.Empty;
	
	//	The popup that will be shown to ask for confirmation
	public PopupYesNo popup;
	/// <summary>
	/// While true, OnGUI draws neither button, so the popup is the only input. The exit button sets
	/// it, and ConfirmAction and CancelAction clear it.
	/// </summary>
	bool showingPopup = false;
	
	void Awake(){
		// Time.timeScale is global and survives scene loads, while OnEnable sets it to 0, so the
		// scene starts again from normal speed here.
		Time.timeScale = 1;
		
		DetectDevice();
		
		// Falls back to the scene object named POPUP_MANAGER when no popup was assigned in the
		// inspector.
		if(popup == null)
			popup = GameObject.Find("POPUP_MANAGER").GetComponent<PopupYesNo>();
		
		if(popup){	//	Use the script as a message box
			popup.caller = gameObject;
		}
	}
	
	void DetectDevice(){
		// The device string defaults to "iPad". Any value containing "sp" in any letter case gives
		// 0.4, and every other value gives 0.6, so "iPad" gives 0.6. The same string is appended
		// to level names when loading.
		device = PlayerPrefs.GetString("device", "iPad");
		if(device.ToLower().Contains("sp"))
			scaleFactor = 0.4f;
		else
			scaleFactor = 0.6f;
	}
	
	void OnDisable(){
		Debug.Log("Game pause DISABLED");
		Time.timeScale = 1;
		AudioListener.pause = false;
		if(timerManager != null && timerManager.GetComponent<EndTrackDetector>() != null)
			(timerManager.GetComponent<EndTrackDetector>()).paused = false;
	}
	
	void OnEnable(){		
		Debug.Log("Game pause ENABLED");
		
		if(popup == null)
			popup = GameObject.Find("POPUP_MANAGER").GetComponent<PopupYesNo>();
		
		if(popup){	//	Use the script as a message box
			popup.caller = gameObject;
		}
		
		// A time scale of 0 stops time-scaled gameplay, but OnGUI keeps running, so this menu
		// stays usable.
		Time.timeScale = 0;
		AudioListener.pause = true;
	
		if(timerManager != null && timerManager.GetComponent<EndTrackDetector>() != null)
			(timerManager.GetComponent<EndTrackDetector>()).paused = true;
	}
	
	void OnGUI () {
		// In debug mode the device is re-read every frame, so a changed "device" PlayerPref takes
		// effect without restarting.
		if(debug) DetectDevice();
		
		GUI.depth = depth;
		// The background is drawn first so that the buttons and title appear on top of it.
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), background);
		
		if(!showingPopup){
			// Centred horizontally. Its top sits above the centre by half the scaled exit height,
			// half its own scaled height and 10 px. With a 768 px screen, 200 px textures and
			// scale 0.6, that gives 384 − 60 − 60 − 10 = 254.
			if (GUI.Button(new Rect(Screen.width * 0.5f - continueSkin.normal.background.width * scaleFactor * 0.5f, 
					Screen.height * 0.5f - exitSkin.normal.background.height * scaleFactor * 0.5f - continueSkin.normal.background.height * scaleFactor * 0.5f - 10.0f, 
				continueSkin.normal.background.width * scaleFactor, continueSkin.normal.background.height * scaleFactor), string.Empty, continueSkin)) {
				audio.Play();
				// Deactivating triggers OnDisable, which restores the time scale, the audio and
				// the detector's paused flag.
				gameObject.SetActive(false);
			}
			else if (GUI.Button(new Rect(Screen.width * 0.5f - exitSkin.normal.background.width * scaleFactor * 0.5f, Screen.height * 0.5f - exitSkin.normal.background.height * scaleFactor * 0.5f, 
				exitSkin.normal.background.width * scaleFactor, exitSkin.normal.background.height * scaleFactor), string.Empty, exitSkin)) {
				
				//	Asks for message box confirmation
				if(popup == null)
					popup = GameObject.Find("POPUP_MANAGER").GetComponent<PopupYesNo>();
				
				if(popup != null)	
					popup.alignToOneThird = true;
				
				if(popup){	//	Use the script as a message box
					popup.caller = gameObject;
				}
				
				if(popup)	popup.message = "Sei sicuro di voler abbandonare la partita?";
				// Hides both buttons from the next OnGUI call until the popup answer arrives.
				showingPopup = true;
				
				audio.Play();
			}
		}
		
		// The title is drawn whether or not the popup is showing. It is centred horizontally, 60 ×
		// scaleFactor px from the top, which is 36 px at scale 0.6.
		GUI.DrawTexture(new Rect(Screen.width * 0.5f - pauseTitle.width * scaleFactor * 0.5f, scaleFactor * 60.0f, pauseTitle.width * scaleFactor, pauseTitle.height * scaleFactor), pauseTitle);
	}
	

	#region QUIT_GAME: MESSAGE BOX & SEND FORFEIT
	
	//	The message box callbacks
	public void ConfirmAction(){
		// MessageManager is optional, and the connection notice is shown only when it exists in
		// the scene.
		if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowServerConnection();
		
		showingPopup = false;
		StartCoroutine(SendForfeit());
	}
	
	IEnumerator SendForfeit(){
		// The "challenge" PlayerPref is a semicolon-separated record. An empty value splits into a
		// single element, so no fields get added.
		string[] challenge = PlayerPrefs.GetString("challenge", string.Empty).Split(';');
		int currentItem = 0;
		
		Dictionary<string, string> data = new Dictionary<string, string>();
		
		// At least 23 parts are required. The running index reads the 23 fields in fixed order, so
		// the session ends up at index 22 and any further parts are ignored.
		if(challenge.Length > 22){
			Debug.Log("CHALLENGE DETAILS: " + PlayerPrefs.GetString("challenge", string.Empty));
			data.Add(ElencoSfide.FIELD_FRIEND_IS_U1, challenge[currentItem++]);
			data.Add(ElencoSfide.FIELD_USERNAME, challenge[currentItem++]);
			data.Add(ElencoSfide.FIELD_USERID, challenge[currentItem++]);
			data.Add(ElencoSfide.FIELD_FBID, challenge[currentItem++]);
			data.Add(ElencoSfide.FIELD_TWID, challenge[currentItem++]);
			data.Add(ElencoSfide.FIELD_ICON, challenge[currentItem++]);
			
			data.Add(ElencoSfide.FIELD_U1_T0, challenge[currentItem++]);
			data.Add(ElencoSfide.FIELD_U1_T1, challenge[currentItem++]);
			data.Add(ElencoSfide.FIELD_U1_T2, challenge[currentItem++]);
			
			data.Add(ElencoSfide.FIELD_U2_T0, challenge[currentItem++]);
			data.Add(ElencoSfide.FIELD_U2_T1, challenge[currentItem++]);
			data.Add(ElencoSfide.FIELD_U2_T2, challenge[currentItem++]);
			
			data.Add(ElencoSfide.FIELD_TRACK0, challenge[currentItem++]);
			data.Add(ElencoSfide.FIELD_TRACK1, challenge[currentItem++]);
			data.Add(ElencoSfide.FIELD_TRACK2, challenge[currentItem++]);
			
			data.Add(ElencoSfide.FIELD_TRACK_VERSE0, challenge[currentItem++]);
			data.Add(ElencoSfide.FIELD_TRACK_VERSE1, challenge[currentItem++]);
			data.Add(ElencoSfide.FIELD_TRACK_VERSE2, challenge[currentItem++]);
			
			data.Add(ElencoSfide.FIELD_TRACK_SKY0, challenge[currentItem++]);
			data.Add(ElencoSfide.FIELD_TRACK_SKY1, challenge[currentItem++]);
			data.Add(ElencoSfide.FIELD_TRACK_SKY2, challenge[currentItem++]);
			
			data.Add(ElencoSfide.FIELD_RANDOMUSER, challenge[currentItem++]);
			data.Add(ElencoSfide.FIELD_SESSION, challenge[currentItem++]);
		}
		
		if(server == string.Empty)
			server = PlayerPrefs.GetString("server", debugserver);
		
		// The URL is the host, path, method and escaped username. With debug on, debugserver is
		// used whatever server holds.
		url = (debug ? debugserver : server) + path + method + WWW.EscapeURL(PlayerPrefs.GetString("username", "no_user"));
		WWWForm form = new WWWForm();
		// The password goes in the POST body rather than the URL, and attaching a form makes WWW
		// send a POST.
		form.AddField("p", PlayerPrefs.GetString("password", "nopass"));
		// The session comes from the parsed challenge when it is present, and from the "session"
		// PlayerPref otherwise.
		url += "&s=" + WWW.EscapeURL(data.ContainsKey(ElencoSfide.FIELD_SESSION) ? data[ElencoSfide.FIELD_SESSION] : PlayerPrefs.GetString("session", string.Empty));
		
		if(string.IsNullOrEmpty(url)) yield break;
		
		Debug.Log("SENDING FORFEIT RECEIVED " + url);
	
		// Start the download
		WWW www = new WWW(url, form);
		
		// wait until the download is done
		yield return www;
		
		// An empty response body is treated as a failure as well. On failure the error is shown
		// and the forfeit level still loads, so the player leaves the match either way.
		if(www.error != null || string.IsNullOrEmpty(www.text)){
			Debug.LogWarning(www.error);
			if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
			// The level name is levelToLoadOnForfeit followed by the device string.
			Application.LoadLevel(levelToLoadOnForfeit + device);
			yield break;
		}
		
		Debug.Log("FORFERI RECEIPT:" + www.text);
		
		if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().Hide();
		
		Application.LoadLevel(levelToLoadOnForfeit + device);
	}
	
	public void CancelAction(){
		// Lets OnGUI draw the continue and exit buttons again, with the popup message cleared.
		showingPopup = false;
		
		if(popup)
			popup.message = null;
	}
	#endregion
}
