/*
 * Draws one configurable GUI button whose click does one of three things: it logs in with the text
 * of two input fields, it sends a challenge to a friend, or it loads another scene. OnGUI reads
 * the device suffix from PlayerPrefs every frame and adds it to each scene name it loads. Login
 * and ChallengeUserCoroutine both post the password as form field "p", put the other values in the
 * query string, and report results through a MESSAGE_MANAGER object if one exists. Awake runs
 * before any click: it can switch the device suffix to "SP" and start an automatic login with the
 * stored credentials.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class GotoSectionButton : MonoBehaviour {
	public GUIStyle style;
	public Rect position;
	public int depth;
	/// <summary>
	/// Scene name suffix: gotoSection "MenuHome" with device "SP" loads "MenuHomeSP".
	/// </summary>
	private string device = "iPad";
	/// <summary>
	/// This key/value pair is written only when checkBoxToCheckToWriteKey is set and checked and
	/// the key is not empty.
	/// </summary>
	public string keyToSetOnClick = string.Empty;
	public string valueToSetOnClick = string.Empty;
	public string gotoSection = string.Empty;
	
	public GameObject usernameGO = null;
	public GameObject passwordGO = null;
	public string errorText = null;
	public bool autoLogin;
	public bool autoProportion;
	
	public CheckBoxToggle checkBoxToCheckToWriteKey = null;
	
	/// <summary>
	/// Messages for the challenge error codes -1, -2, -3, -4 and -500, matched in
	/// ChallengeUserCoroutine.
	/// </summary>
	public string ERROR_MISSING_CREDENTIALS = "Nome utente e/o password mancanti, effettuare nuovamente il login.";
	public string ERROR_WRONG_CREDENTIALS = "Nome utente e/o password errati, effettuare nuovamente il login.";
	public string ERROR_USER_NOT_FOUND = "L'utente non è più disponibile per giocare a Lorlelix Drabetix Juke Challenge.";
	public string ERROR_SERVER = "Errore del server, prova tra qualche minuto.";
	public string ERROR_TOO_FAST_RECHALLENGE = "Non è possibile sfidare nuovamente il giocatore, attendere alcuni minuti.";	

	/// <summary>
	/// If this is set to empty, each request first replaces it with the stored "server" pref, or
	/// with debugserver when that pref is absent.
	/// </summary>
	private string server = "https://www.contest-server.example";
	public readonly string debugserver = "localhost:8888";
	public readonly string path = "/lorlelix.php?o=";
	public readonly string method = "login&u=";			//username & password
	public readonly string methodChallenge = "challenge&u=";	//username &f=friend_username, password in the form
	
	/// <summary>
	/// When true, requests go to debugserver instead of server.
	/// </summary>
	public bool debug = false;
	private string url = string.Empty;
	public string friendName;
	
	/// <summary>
	/// When true and friendName is not empty, a click sends a challenge and loads gotoSection only
	/// after it succeeds.
	/// </summary>
	public bool sendRivincitaButton = false;
	
	void OnGUI() {
		device = PlayerPrefs.GetString("device", "iPad");
		
		// At 1280x800 with StatusBarShift on, the whole button group moves down 24 px, or 12 px
		// with ShiftToTop.
		if(Screen.width == 1280 && Screen.height == 800 && StatusBarShift) {
			GUI.BeginGroup(new Rect(0, (ShiftToTop ? 12 : 24), Screen.width, Screen.height));
		}
		else {
			GUI.BeginGroup(new Rect(0, 0, Screen.width, Screen.height));
		}
		
		// Keeps the texture's aspect ratio by using the first background found among normal, hover
		// and active. A 400x100 texture with width 200 gives a ratio of 4 and a height of 50. The
		// change is written into the position field and stays there.
		if(autoProportion && style.normal.background != null) {
			position.height = position.width / ((float)style.normal.background.width / (float)style.normal.background.height);
		} else if(autoProportion && style.hover.background != null) {
			position.height = position.width / ((float)style.hover.background.width / (float)style.hover.background.height);
		} else if(autoProportion && style.active.background != null) {
			position.height = position.width / ((float)style.active.background.width / (float)style.active.background.height);
		} 
		
		GUI.depth = depth;
		if(GUI.Button(position, string.Empty, style)) {	
			if(audio != null) {
				audio.Play();
			}
			// When both input objects are assigned, login takes priority and gotoSection is
			// ignored.
			if(usernameGO != null && passwordGO != null)
				StartCoroutine(Login(usernameGO.GetComponent<InputTextField>().inputText, passwordGO.GetComponent<InputTextField>().inputText));
			else if(gotoSection != null && gotoSection != string.Empty) {
				// A scene whose name contains "settings", in any case, never overwrites the stored
				// origin scene "from".
				if(!Application.loadedLevelName.ToLower().Contains("settings")) {
					PlayerPrefs.SetString("from", Application.loadedLevelName);
				}
				
				if(checkBoxToCheckToWriteKey != null && checkBoxToCheckToWriteKey.status == true && !string.IsNullOrEmpty(keyToSetOnClick)) {
					PlayerPrefs.SetString(keyToSetOnClick, valueToSetOnClick);
				}
				
				// Saves before LoadLevel so the "from" value and the optional key are stored
				// before the scene changes.
				PlayerPrefs.Save();
				
				if(!this.sendRivincitaButton) {
					Application.LoadLevel(gotoSection + device);
				} else {
					// Without a friend name the rematch button falls back to a plain scene load.
					if(this.friendName.Length > 0) {
						StartCoroutine(ChallengeUserCoroutine(this.friendName, false));
					} else {
						Application.LoadLevel(gotoSection + device);
					}
				}
			}
		}
		
		GUI.EndGroup();
		
	}
		
	public bool StatusBarShift = false;
	public bool ShiftToTop = false;
	
	/// <summary>
	/// Posts the credentials. A response containing "-" counts as an authentication error; any
	/// other response is stored as the user id, the credentials are saved and the home menu loads.
	/// </summary>
	IEnumerator Login(string username, string password) {
		if(server == string.Empty)
			server = PlayerPrefs.GetString("server", debugserver);
		
		// The username is escaped into the query string, while the password goes only in the POST
		// form.
		url = (debug ? debugserver : server) + path + method + WWW.EscapeURL(username);
		WWWForm form = new WWWForm();
		form.AddField("p", password);
		
		if (string.IsNullOrEmpty(url)) {
            yield break;
        }
	
		Debug.Log("Logging to " + (debug ? debugserver : server) + path + method + username);
					
		WWW www = new WWW(url, form);
		yield return www;

		// On a transport error the error text is shown if the message manager exists; if it does
		// not, only a warning is logged and nothing else happens.
		if ((www.error != null)) {
			Debug.Log("Error login: " + www.error);
			if(GameObject.Find("MESSAGE_MANAGER") != null) {
				if(GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null) {
					GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
                	yield break;	
				}
			} else {
				Debug.LogWarning("Messagen manager NOT FOUND");
			}
		} else {
			Debug.Log(www.text);
			
			Debug.Log("RESULT:" + www.text);
			
			if(www.text.Contains("-")) { //authentication error
				
				if(GameObject.Find("MESSAGE_MANAGER") != null) {
					// A response containing "-2" picks the invalid-credentials text; any other "-"
					// response picks the missing-credentials text.
					string serverError = (www.text.Contains("-2")) ? "Username e/o password non validi" : "Username e/o password mancanti.";
									
					if(GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null) {
						GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(serverError);
	                	yield break;	
					}
				} else {
					Debug.LogWarning("Message manager NOT FOUND");
				}
				
				//IF NOT AUTHENTICATED
				
				//right result, no authetication error.
			} else {
				// The whole response body becomes "uid", so a response such as "42" stores uid
				// "42".
				PlayerPrefs.SetString("uid", www.text);
				PlayerPrefs.SetString("logged", "logged");
	
				PlayerPrefs.SetString("username", username);
				PlayerPrefs.SetString("password", password);
				PlayerPrefs.Save();
				
				//se no c'è errore
				if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null) {
					GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().Hide();
				}
				
				Application.LoadLevel("MenuHome" + device);
			}
		}
	}

	/// <summary>
	/// Shows a progress message first, then posts the stored username, the friend name as "f" and
	/// "r=0", with the stored password in the form.
	/// </summary>
	IEnumerator ChallengeUserCoroutine(string friendName, bool random) {
		if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null) {
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowMessage("Invio sfida in corso...");
		}
		
		if(string.IsNullOrEmpty(friendName)) {
			Debug.LogWarning("Friend to challenge requested is empty: " + friendName);
			yield break;
		}
		
		const string ERROR = "ERROR";
		
		if(server == string.Empty)
			server = PlayerPrefs.GetString("server", debugserver);
		
		url = (debug ? debugserver : server) + path + methodChallenge + WWW.EscapeURL(PlayerPrefs.GetString("username", "no_user")) +
			"&f=" + WWW.EscapeURL(friendName);
		WWWForm form = new WWWForm();
		form.AddField("p", PlayerPrefs.GetString("password", "nopass"));
		
		url += "&r=0";

		if (string.IsNullOrEmpty(url)) {
            yield break;
        }
	
		Debug.Log("Sending Challenge to: " + friendName);
					
		WWW www = new WWW(url, form);
		yield return www;

		// An empty body counts as a failure, just like a transport error.
		if ((www.error != null) || string.IsNullOrEmpty(www.text)) {
			Debug.LogWarning(www.error);
			if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null) {
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
			}
            yield break;				
		} else {
			// Trims the response and removes newlines so the code checks below see a single line.
			string result = www.text.Trim().Replace("\n", string.Empty);
			Debug.Log("Challenge manager request resutl: " + result);
			
			// A response containing ERROR is mapped to a message by the first code it contains. A
			// code with no match leaves the error text empty, and that empty text is still shown.
			if(result.Contains(ERROR)) {
				string error = string.Empty;
				if(result.Contains("-1")) {
					error = ERROR_MISSING_CREDENTIALS;
				} else if (result.Contains("-2")){
					error = ERROR_WRONG_CREDENTIALS;
				} else if (result.Contains("-3")){
					error = ERROR_USER_NOT_FOUND;
				} else if (result.Contains("-4")){
					error = ERROR_TOO_FAST_RECHALLENGE;
				} else if (result.Contains("-500")){
					error = ERROR_SERVER;
				}
				
				if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null) {
					GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(error);
				}
				yield break;
			}			
			
			if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null) {
				// On success a confirmation is shown and gotoSection loads with the device suffix.
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowMessage("Hai sfidato:" + friendName + ".");
			}
			Application.LoadLevel(this.gotoSection + device);
			
			yield return null;
		}
	}
	
	/// <summary>
	/// A width or height of 480 px stores device "SP" before the suffix is read. Auto-login runs
	/// only when a stored username is not empty.
	/// </summary>
	void Awake() {
		if(Screen.width == 480 || Screen.height == 480) {
		   Debug.Log("DETECTED DEVICE ANDROID");
		   PlayerPrefs.SetString("device", "SP");
		   PlayerPrefs.Save();
		}
		device = PlayerPrefs.GetString("device", "iPad");
		if(autoLogin && PlayerPrefs.GetString("username", string.Empty).Length > 0)
			StartCoroutine(Login(PlayerPrefs.GetString("username", string.Empty), PlayerPrefs.GetString("password", string.Empty)));
	}
	
}
