/*
 * Shows the player's six best times, taken from the server when it answers and from locally saved
 * preferences otherwise. The keys t0Time, t0RTime, t1Time, t1RTime, t2Time and t2RTime set the
 * order of both the display and the saved values. GetRecords clears the list and requests the
 * logged-in user's times. It formats each one and writes the first six back to the preferences, so
 * a later failed request still shows the last server values. OnGUI draws the formatted strings as
 * a column.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

[ExecuteInEditMode()]
public class StatisticheUserTimes : MonoBehaviour {

	private string server="https://www.game-server.example";
	public readonly string debugserver = "localhost:8888";
	public readonly string path = "/lorlelix.php?o=";
	public readonly string method = "usertimes&u=";

    private string url = string.Empty;
	private ArrayList records = new ArrayList();
	
	public bool debug = false;

	void Awake(){
		
		// Fills the list from the saved times in key order, using 0 when a key is missing.
		records.Add(FormatTime(PlayerPrefs.GetFloat("t0Time",0)));
		records.Add(FormatTime(PlayerPrefs.GetFloat("t0RTime",0)));
		records.Add(FormatTime(PlayerPrefs.GetFloat("t1Time",0)));
		records.Add(FormatTime(PlayerPrefs.GetFloat("t1RTime",0)));
		records.Add(FormatTime(PlayerPrefs.GetFloat("t2Time",0)));
		records.Add(FormatTime(PlayerPrefs.GetFloat("t2RTime",0)));
		
		// GetRecords begins by clearing this list, so its own result replaces these entries.
		StartCoroutine(GetRecords());
	}

	/// <summary>
	/// Formats seconds as mm:ss:fff, e.g. 59.25 gives "00:59:250"; the minutes keep only their last
	/// two digits.
	/// </summary>
	string FormatTime(float time)
	{
		int minutes = Mathf.FloorToInt(time / 60);
		int seconds = Mathf.FloorToInt(time - minutes * 60);
		float fraction = time - Mathf.Floor(time); 
		
		fraction = Mathf.Floor(fraction * 1000);
		
		string ms = "00" + minutes.ToString();
		ms = ms.Substring(ms.Length-2);
		
		string ss = "00" + seconds.ToString();
		ss = ss.Substring(ss.Length-2);
		
		string rs = "000" + fraction.ToString();
		rs = rs.Substring(rs.Length-3);
		
		string r = ms + ":" + ss + ":" + rs;
		
		return r;
	}
	private IEnumerator GetRecords()
	{
		records.RemoveRange(0,records.Count);

		if(server == string.Empty)
		{
			server = PlayerPrefs.GetString("server",debugserver);
		}
		// The username goes in the query as u, and the password as POST field p.
		url = (debug ? debugserver : server) + path + method + WWW.EscapeURL(PlayerPrefs.GetString("username","no_user"));
		WWWForm form = new WWWForm();
		form.AddField("p", PlayerPrefs.GetString("password","nopass"));

		if (string.IsNullOrEmpty(url))
        {
            yield break;
        }
		
		Debug.Log("Getting User records from " + (debug ? debugserver : server) + path + method + PlayerPrefs.GetString("username","no_user"));
        //RUN THE URL THROUGH THE WWW CLASS TO DOWNLOAD IT
        WWW www = new WWW(url, form);
        yield return www;

        //CHECK TO SEE IF THE DOWNLOAD WORKED
        if (www.error != null || string.IsNullOrEmpty(www.text))
        {
            Debug.LogWarning(www.error != null ? www.error : "error generic");
			
			if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
			{
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
			}
			
			records.Add(FormatTime(PlayerPrefs.GetFloat("t0Time",0)));
			records.Add(FormatTime(PlayerPrefs.GetFloat("t0RTime",0)));
			records.Add(FormatTime(PlayerPrefs.GetFloat("t1Time",0)));
			records.Add(FormatTime(PlayerPrefs.GetFloat("t1RTime",0)));
			records.Add(FormatTime(PlayerPrefs.GetFloat("t2Time",0)));
			records.Add(FormatTime(PlayerPrefs.GetFloat("t2RTime",0)));
            yield break;
        }
		
        // The reply is ';'-separated times in key order; RemoveEmptyEntries drops empty parts,
        // such as the one after a trailing ';'.
        string [] userRecords = www.text.Trim().Replace("\n",string.Empty).Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
		int counter = 0;


		foreach (string record in userRecords)
		{
			float time;
			// An unparsable value leaves time at 0, which is shown as 00:00:000 and saved.
			float.TryParse(record, NumberStyles.Float, CultureInfo.InvariantCulture, out time);
			records.Add(FormatTime(time));
			
			// Only the first six values are saved, one per key in display order; any extra values
			// are shown but not stored.
			switch(counter)
			{
				case 0:
					PlayerPrefs.SetFloat("t0Time",time);
					break;
				case 1:
					PlayerPrefs.SetFloat("t0RTime",time);
					break;
				case 2:
					PlayerPrefs.SetFloat("t1Time",time);
					break;
				case 3:
					PlayerPrefs.SetFloat("t1RTime",time);
					break;
				case 4:
					PlayerPrefs.SetFloat("t2Time",time);
					break;
				case 5:
					PlayerPrefs.SetFloat("t2RTime",time);
					break;
				default:
					break;
			}
			
			counter++;
			
		}
		
		// Writes the updated preferences to disk right away.
		PlayerPrefs.Save();

	}

	public GUIStyle style;
	public Rect startingPosition;
	public int depth;

	public int deltaY = 10;
	
	public bool StatusBarShift;
	public bool ShiftToTop;
	
	void OnGUI () {
		
		GUI.depth = depth;
		
		GUI.BeginGroup((Screen.width==1280 && Screen.height==800 && StatusBarShift) ? new Rect(0,(ShiftToTop ? 12: 24),Screen.width,Screen.height) : new Rect(0,0,Screen.width,Screen.height));
		
		Rect pos = new Rect(startingPosition.x, startingPosition.y, startingPosition.width,startingPosition.height);
		
		// y advances before each label, so the first time sits one deltaY below startingPosition.
		for (int i = 0; i < records.Count; i++) {
			pos.y += deltaY;
		
			GUI.Label(pos, records[i] + string.Empty,  style);
		}

		GUI.EndGroup();
	}
}
