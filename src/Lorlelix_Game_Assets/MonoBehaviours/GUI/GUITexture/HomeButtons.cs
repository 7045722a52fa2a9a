/*
 * Draws four transparent skinned buttons; each one plays the sound and loads its menu scene with
 * the stored device suffix. Awake marks the player as logged in and starts GetAvatar, which posts
 * the stored credentials and stores the avatar number from the reply in PlayerPrefs when it
 * differs.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class HomeButtons : MonoBehaviour {
	public Rect btPlay;
	public Rect btSt;
	public Rect btTr;
	public Rect btCl;

	public GUISkin style;
	
	private string device;
	public int depth;
	
	private bool debug = false;
	private string server = "https://www.contest-server.example";
	public readonly string debugserver = "localhost:8888";
	public readonly string path = "/lorlelix.php?o=";
	public readonly string method = "avatar&u=";	//avatar richiede user & password
	private string url = string.Empty;
	
	public bool StatusBarShift = false;
	public bool ShiftToTop = false;
	
	void OnGUI() {
		device = PlayerPrefs.GetString("device", "iPad");
		// The skin is set here and cleared after EndGroup, so other OnGUI code does not use it.
		GUI.skin = style;
		GUI.depth = depth;
		
		if(Screen.width == 1280 && Screen.height == 800 && StatusBarShift) {
			GUI.BeginGroup(new Rect(0, (ShiftToTop ? 12 : 24), Screen.width, Screen.height));
		}
		else {
			GUI.BeginGroup(new Rect(0, 0, Screen.width, Screen.height));
		}
	
		// Because this is an else-if chain, at most one scene load happens per GUI event.
		if( GUI.Button (btPlay, string.Empty)){
			audio.Play();
			Debug.Log("Goginy to play scene");
			Application.LoadLevel("MenuPlayScene" + device);
		}
		else if(GUI.Button (btSt, string.Empty)){
			audio.Play();
			Application.LoadLevel("MenuStatisticheTempiScene" + device);
		}
		else if(GUI.Button (btTr, string.Empty)){
			audio.Play();
			Application.LoadLevel("MenuTrophyRoomScene" + device);
		}
		else if(GUI.Button (btCl, string.Empty)){
			audio.Play();
			Application.LoadLevel("MenuChartGlobalScene" + device);
		}
		
		GUI.EndGroup();
		
		GUI.skin = null;
		
	}
	
	void Awake() {
		//L'AVATAR DEVE ESSERE CHIAMATO QUA PER AVERE IL GIOCATORE GIà LOGGATO			
		PlayerPrefs.SetString("logged", "logged");
		PlayerPrefs.Save();
		//end login
				
		StartCoroutine(GetAvatar());
	}
	
	IEnumerator GetAvatar() {
		if(server == string.Empty)
			server = PlayerPrefs.GetString("server", debugserver);
		
        // The stored username is sent as both "u" and "get", so the request asks for the player's
        // own avatar.
        url = (debug ? debugserver : server) + path + method + WWW.EscapeURL(PlayerPrefs.GetString("username", "no_user"))
				+ "&get=" + WWW.EscapeURL(PlayerPrefs.GetString("username", "no_user"));
		WWWForm form = new WWWForm();
		form.AddField("p", PlayerPrefs.GetString("password", "nopass"));
		        
        if (string.IsNullOrEmpty(url)) {
            yield break;
        }
		
		WWW www = new WWW(url, form);
		yield return www;

		// An error is shown in the message manager only when debug is on; otherwise the error is
		// only logged.
		if ((www.error != null) || string.IsNullOrEmpty(www.text)) {
			Debug.LogWarning(www.error);
			if(debug && GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null) {
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
			}
            yield break;
		} else {				
			string result = www.text.Trim().Replace("\n", string.Empty);
			
			Debug.Log("Getting avatar for " + PlayerPrefs.GetString("username", "no_user") + ". result:" + result);
			
			// The reply is split on ';' and needs at least three fields. For example, "11;22;5"
			// gives avatar "5". With fewer fields, avatar stays "0".
			string[] userinfos = result.Split(';');
			string fbid = string.Empty;
			string twid = string.Empty;
			string avatar = "0";
			
			if(userinfos.Length >= 3) {
				fbid = userinfos[0];
				twid = userinfos[1];
				avatar = userinfos[2];
			}
			
			// The pref is written and saved only when the received avatar number differs from the
			// stored one.
			if(PlayerPrefs.GetInt("avatar", 0) != int.Parse(avatar)) {
				Debug.Log("Received AVATAR:" + avatar);
				PlayerPrefs.SetInt("avatar", int.Parse(avatar));
				PlayerPrefs.Save();
			}
		}
	}
}
