/*
 * Shows the end-of-track screen with the selected track's image and the last recorded time, and
 * uploads that time to the server when enabled. OnEnable clears the "showchallenge" flag, copies
 * track and verse from the RandomTrackChooser, formats the "lastTrackTimer" PlayerPref and starts
 * SendTimeForTrackAndVerse. OnGUI re-reads track and verse every frame to pick one of six textures
 * and draws a full-screen button, and tapping it loads levelToLoad plus the device suffix. A
 * failed upload shows an error through MessageManager and loads the same level.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


[ExecuteInEditMode]
public class GameTimeIn : MonoBehaviour {
	public Texture2D background;
	public Texture2D timeout;
	public GUIStyle timeoutSkin;
	public RandomTrackChooser chooser;
	
	public int depth = 0;
	
	/// <summary>
	/// Replaced by the formatted "lastTrackTimer" in Awake, OnEnable and every OnGUI call.
	/// </summary>
	public string timer = "1:53:064";
	
	/// <summary>
	/// One pair per track, 0 to 2. The plain texture is used when verse is 1, and the R variant for
	/// any other verse.
	/// </summary>
	public Texture2D l0, l0R, l1, l1R, l2, l2R;
	Texture2D levelTexture;
	public Vector2 levelTextureDisplacement, levelTextureDisplacementiPhone, levelTextureDisplacementiPhone5, levelTextureDisplacementIPad;
	
	public Vector2 pointsTextureDisplacement, pointsTextureDisplacementiPhone, pointsTextureDisplacementiPhone5, pointsTextureDisplacementIPad;
	public GUIStyle pointsStyle;
	
	public bool debug = false;
	
	public int track = 0, verse = 0;
	
    public float scaleFactor = 1.0f;
	
	string device = string.Empty;
	
	public string levelToLoad = string.Empty;
	
	public int levelWidth = 128;
	public int levelHeight = 256;
	
	string server = "https://www.game-server.example";
	public readonly string debugserver = "localhost:8888";
	public readonly string path = "/lorlelix.php?o=";			//PATH OF THE LAST VERSION OF THE CGI
	public readonly string method = "tracktime&u=";					//CURRENT OPERATION CALLED BY THE GAME
	string url = string.Empty;
	
	void Awake(){
		UpdateDevice();
		
		timer = "1:53:064";
	}
	
	void UpdateDevice(){
		device = PlayerPrefs.GetString("device", "iPad");
		
		// "sp" devices get a smaller font, a 64×128 level image and fixed displacements, while
		// other devices keep the inspector values.
		if(device.ToLower().Contains("sp")){
			scaleFactor = 0.4f;
			pointsStyle.fontSize = 78;
			
			levelWidth = 64;
			levelHeight = 128;
			levelTextureDisplacement.x = 85.4f;
			levelTextureDisplacement.y = 135.4f;
		}
	}
	
	/// <summary>
	/// Converts seconds to MM:SS:mmm, with each part zero-padded and then cut to its last 2 or 3
	/// digits. For 75.5: minutes 1, seconds 15, fraction 0.5 → 500, giving "01:15:500". At 100
	/// minutes or more the leading digit is dropped.
	/// </summary>
	static string FormatTime(float time){
		int iMinutes = Mathf.FloorToInt(time/60F);
		int iSeconds = Mathf.FloorToInt(time - iMinutes * 60);
		float fMilliseconds = time - Mathf.Floor(time);
		fMilliseconds = Mathf.Floor(fMilliseconds*1000);
		string sMinutes = "00" + iMinutes.ToString(); sMinutes = sMinutes.Substring(sMinutes.Length-2);
		string sSeconds = "00" + iSeconds.ToString(); sSeconds = sSeconds.Substring(sSeconds.Length-2);
		string sMilliseconds = "000" + fMilliseconds.ToString(); sMilliseconds = sMilliseconds.Substring(sMilliseconds.Length-3);
		string format = ( sMinutes+":"+sSeconds+ ":" + sMilliseconds);
		return format;
	}
	
	void OnGUI () {
		track = chooser.selectedTrack;
		verse = chooser.verse;
		
		// A track outside 0–2 leaves the previously chosen texture in place.
		switch(track){
		case 0: levelTexture = (verse == 1 ? l0 : l0R); break;
		case 1: levelTexture = (verse == 1 ? l1 : l1R); break;
		case 2: levelTexture = (verse == 1 ? l2 : l2R); break;
		}		
		
		GUI.depth = depth;
		// The background is a full-screen button, so a tap anywhere leaves the screen.
		if (GUI.Button(new Rect(0, 0, Screen.width, Screen.height), background, timeoutSkin)) {
			audio.Play();
			PlayerPrefs.SetString("showchallenge", "0");
			PlayerPrefs.Save();
			Application.LoadLevel(levelToLoad + device);
		}
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), timeout, ScaleMode.ScaleToFit);
		
		if(levelTexture != null){
			// The x offset is measured from the screen centre, while y is measured from the top.
			GUI.DrawTexture(
				new Rect(Screen.width * 0.5f + levelTextureDisplacement.x, levelTextureDisplacement.y, levelWidth, levelHeight), 
				levelTexture, ScaleMode.ScaleToFit);
		}
		
		timer = FormatTime(PlayerPrefs.GetFloat("lastTrackTimer", 0));
		// The label's x is measured from the left edge and its y from the vertical centre.
		GUI.Label(new Rect(pointsTextureDisplacement.x, Screen.height * 0.5f + pointsTextureDisplacement.y, Screen.width, 50), timer, pointsStyle);
	}
	
	void OnEnable(){
		PlayerPrefs.SetString("showchallenge", "0");
		PlayerPrefs.Save();
		
		if(chooser){
			track = chooser.selectedTrack;
			verse = chooser.verse;
		}
		
		timer = FormatTime(PlayerPrefs.GetFloat("lastTrackTimer", 0));
		
		StartCoroutine(SendTimeForTrackAndVerse());
	}
	
	IEnumerator SendTimeForTrackAndVerse(){
		if(server == string.Empty) server = PlayerPrefs.GetString("server", debugserver);
		
		timer = FormatTime(PlayerPrefs.GetFloat("lastTrackTimer", 0));
		
		string matchSession = PlayerPrefs.GetString("session", string.Empty);
		
		url = (debug ? debugserver : server) + path + method + WWW.EscapeURL(PlayerPrefs.GetString("username", "no_user"));
		WWWForm form = new WWWForm();
		form.AddField("p", PlayerPrefs.GetString("password", "nopass"));
		url += "&s=" + WWW.EscapeURL(matchSession);
		// InvariantCulture keeps the decimal separator as '.' on every device locale, so 75.5 is
		// sent as "75.5".
		url += "&t=" + PlayerPrefs.GetFloat("lastTrackTimer", 0).ToString(CultureInfo.InvariantCulture);
		
		if(string.IsNullOrEmpty(url)) yield break;
		
		Debug.Log("SENDING TRACK TIME: " + url);
	
		// Start the download
		WWW www = new WWW(url, form);
		
		// wait until the download is done
		yield return www;
		
		// On failure the screen is left by loading levelToLoad. On success the reply is only
		// logged.
		if(www.error != null || string.IsNullOrEmpty(www.text)){
			Debug.LogWarning(www.error);
			if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
			Application.LoadLevel(levelToLoad + device);
			yield break;
		}
		
		Debug.Log("SENDING TRACK TIME RETURNED: " + www.text);
	}
}
