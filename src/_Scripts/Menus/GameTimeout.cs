/*
 * Timeout screen that, when enabled, reports the last track time to the same "tracktime" operation
 * that GameTimeIn uses, and offers a full-screen button back to levelToLoad plus the device
 * suffix. The device string is read in OnEnable and again in every OnGUI call. A failed upload
 * shows an error through MessageManager and loads the same level.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


[ExecuteInEditMode]
public class GameTimeout : MonoBehaviour {
	public Texture2D background;
	public Texture2D timeout;
	public GUIStyle timeoutSkin;
	
	public int depth = 0;
	
    public float scaleFactor = 1.0f;
	
	public bool debug = false;
	
	string device = string.Empty;
	
	public string levelToLoad = string.Empty;
	
	string server = "https://www.game-server.example";
	public readonly string debugserver = "localhost:8888";
	public readonly string path = "/lorlelix.php?o=";			//PATH OF THE LAST VERSION OF THE CGI
	public readonly string method = "tracktime&u=";					//CURRENT OPERATION CALLED BY THE GAME
	string url = string.Empty;
	
	void OnGUI () {
		GUI.depth = depth;
		
		device = PlayerPrefs.GetString("device", "iPad");
		
		// The rect reaches 5 px past the top and bottom edges, so every tap on the screen hits the
		// button.
		if (GUI.Button(new Rect(0, -5, Screen.width, Screen.height + 10), background, timeoutSkin)) {
			audio.Play();
			PlayerPrefs.SetString("showchallenge", "0");
			PlayerPrefs.Save();
			Application.LoadLevel(levelToLoad + device);
		}
		
		// The image is 60% of the screen width, centred, with its top 100 px above the vertical
		// centre and the texture's own height. On a 1024 px wide screen that is x = 204.8 and
		// width 614.4.
		GUI.DrawTexture(new Rect(Screen.width * 0.5f - Screen.width * 0.6f * 0.5f, Screen.height * 0.5f - 100, Screen.width * 0.6f, timeout.height), timeout, ScaleMode.ScaleToFit);
	}
	
	void OnEnable(){
		device = PlayerPrefs.GetString("device", "iPad");
		
		PlayerPrefs.SetString("showchallenge", "0");
		PlayerPrefs.Save();
		
		StartCoroutine(SendTimeForTrackAndVerse());
	}
	
	IEnumerator SendTimeForTrackAndVerse(){
		if(server == string.Empty) server = PlayerPrefs.GetString("server", debugserver);
		
		// −1 is sent when no "lastTrackTimer" is stored.
		float matchTime = PlayerPrefs.GetFloat("lastTrackTimer", -1);
		string matchSession = PlayerPrefs.GetString("session", string.Empty);
		
		url = (debug ? debugserver : server) + path + method + WWW.EscapeURL(PlayerPrefs.GetString("username", "no_user"));
		WWWForm form = new WWWForm();
		form.AddField("p", PlayerPrefs.GetString("password", "nopass"));
		url += "&s=" + WWW.EscapeURL(matchSession);
		// Invariant formatting keeps '.' as the decimal separator regardless of locale.
		url += "&t=" + matchTime.ToString(CultureInfo.InvariantCulture);
		
		if(string.IsNullOrEmpty(url)) yield break;
		
		Debug.Log("SENDING TRACK TIME -TIMEOT-: " + url);
	
		// Start the download
		WWW www = new WWW(url, form);
		
		// wait until the download is done
		yield return www;
		
		// An empty body counts as a failure, and it shows the error before the level loads.
		if(www.error != null || string.IsNullOrEmpty(www.text)){
			Debug.LogWarning(www.error);
			if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
			Application.LoadLevel(levelToLoad + device);
			yield break;
		}
		
		Debug.Log("SENDING TRACK TIME RECEIVED -TIMEOT-:" + www.text);
	}
}
