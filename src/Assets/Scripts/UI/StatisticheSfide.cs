/*
 * Downloads the logged-in player's match totals and shows them as three labels. Awake shows the
 * server connection message and starts GetStats. GetStats sends the username in the query and the
 * password as a POST field, then fills the three strings that OnGUI draws every frame; until the
 * reply arrives, the labels are empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class StatisticheSfide : MonoBehaviour {

	/// <summary>
	/// Non-empty, so the "server" preference is read only if this is emptied; debug uses
	/// debugserver instead.
	/// </summary>
	private string server="https://www.game-server.example";
	public readonly string debugserver = "localhost:8888";
	public readonly string path = "/lorlelix.php?o=";
	public readonly string method = "stats&u=";

    private string url = string.Empty;

	/// <summary>
	/// Drawn as they are, and left empty until GetStats finishes.
	/// </summary>
	private string totalMatches = string.Empty;
	private string matchesWon = string.Empty;
	private string matchesLost = string.Empty;

	public GUIStyle totalMatchesStyle;
	public Rect totalMatchesRect;
	
	
	public GUIStyle matchesStyle;
	public Rect matchesWonRect;
	public Rect matchesLostRect;
	
	public bool debug = false;
	public bool StatusBarShift;
	public bool ShiftToTop;
	
	void Awake(){
		
		if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
		{
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowServerConnection();
		}
		
		StartCoroutine(GetStats());
	}

	private IEnumerator GetStats()
	{
		if(server == string.Empty)
		{
			server = PlayerPrefs.GetString("server",debugserver);
		}
		
		url = (debug ? debugserver : server) + path + method + WWW.EscapeURL(PlayerPrefs.GetString("username","no_user"));
		WWWForm form = new WWWForm();
		form.AddField("p", PlayerPrefs.GetString("password","nopass"));

		if (url == null || url.Length == 0)
        {
            yield break;
        }
		
		// The logged line shows the username unescaped.
		Debug.Log("Getting Stats from " + (debug ? debugserver : server) + path + method + PlayerPrefs.GetString("username","no_user"));
        //RUN THE URL THROUGH THE WWW CLASS TO DOWNLOAD IT
        WWW www = new WWW(url, form);
        yield return www;

        //CHECK TO SEE IF THE DOWNLOAD WORKED
        if (www.error != null || www.text == null || www.text == string.Empty)
        {
            Debug.LogWarning(www.error);
			
			if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
			{
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
			}
			
			totalMatches = "0";
			matchesWon = "0";
			matchesLost = "0";
			
            yield break;
        }
		
		// The reply is "total;won;lost", e.g. "12;7;5"; with fewer than three fields, the counters
		// keep their previous values.
		string [] result = www.text.Split(';');

		if(result.Length >= 3)
		{
			totalMatches = result[0];
			matchesWon = result[1];
			matchesLost = result[2];
		}
		
		if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
		{
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().Hide();
		}
		
	}

	void OnGUI () {

		// Moves everything down by 12 or 24 pixels, but only on an exact 1280x800 screen with
		// StatusBarShift set.
		GUI.BeginGroup((Screen.width==1280 && Screen.height==800 && StatusBarShift) ? new Rect(0,(ShiftToTop ? 12: 24),Screen.width,Screen.height) : new Rect(0,0,Screen.width,Screen.height));
		
		
		GUI.Label(totalMatchesRect, totalMatches,  totalMatchesStyle);
		GUI.Label(matchesWonRect, matchesWon,  matchesStyle);
		GUI.Label(matchesLostRect, matchesLost,  matchesStyle);

		GUI.EndGroup();
	}
}
