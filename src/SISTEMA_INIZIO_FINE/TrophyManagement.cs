/*
 * Counts a finished or merely played run in the saved preferences, unlocks each trophy whose
 * counter has reached its threshold, and then posts the trophy flags to the game server.
 * CheckTrophyStatus bumps the counter, marks trophies under keys t1..tN, saves, and starts the
 * SendTrophyStatus coroutine, which UpdateRemoteTrophyStatus can also start alone. Awake keeps one
 * instance across scene loads and destroys later copies.
 */
using UnityEngine;
using System.Collections;

public class TrophyManagement : MonoBehaviour {
	
	// one per trophy t1..tN, "name:counter:threshold": the counter is the saved key it reads (played, finished, meters)
	public string [] trophies;
	
	public bool debug = false;
	
	private string server = "https://www.game-server.example";
	public readonly string debugserver = "localhost:8888";
	public readonly string path = "/lorlelix.php?o=";
	public readonly string method = "trophies&u=";
	private string url = string.Empty;
	
	private static TrophyManagement instance = null;
	
	void Awake() {
		if (instance != null && instance != this) {
			Destroy(this.gameObject);
			return;
		} else {
			instance = this;
		}
		
		DontDestroyOnLoad(this.gameObject);
	}
	
	public void CheckTrophyStatus() {
		// A run counts under "finished" when finishedTrack holds "1", else under "played"; a
		// finished count of 2 becomes 3.
		string counter = PlayerPrefs.GetString("finishedTrack", string.Empty) == "1" ? "finished" : "played";
		PlayerPrefs.SetInt(counter, PlayerPrefs.GetInt(counter, 0) + 1);
		
		for(int i = 0; i < trophies.Length; i++) {
			string [] condition = trophies[i].Split(':');
			string objectName = "t" + (i + 1);
			
			// Each entry needs three colon-separated parts with an integer third, or the indexing
			// or int.Parse throws; "Rookie:played:5" unlocks t1 once played reaches 5, and its
			// "ok" key stops it firing again.
			if(PlayerPrefs.GetString(objectName, "no") != "ok" && PlayerPrefs.GetInt(condition[1], 0) >= int.Parse(condition[2])) {
				PlayerPrefs.SetString(objectName, "ok");
				
				if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null) {
					GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowArchivementMessage("Complimenti hai sbloccato il trofeo: " + condition[0]);
				}
			}
		}
		
		PlayerPrefs.Save();
		
		UpdateRemoteTrophyStatus();
	}
	
	public void UpdateRemoteTrophyStatus() {
		StartCoroutine(SendTrophyStatus());
	}
	
	IEnumerator SendTrophyStatus() {
		if(server == string.Empty)
			server = PlayerPrefs.GetString("server", debugserver);
		
		// The user name goes escaped in the query and the password in the form body, which makes
		// WWW send a POST.
		url = (debug ? debugserver : server) + path + method + WWW.EscapeURL(PlayerPrefs.GetString("username", "no_user"));
		WWWForm form = new WWWForm();
		form.AddField("p", PlayerPrefs.GetString("password", "nopass"));
		url += "&t0=" + PlayerPrefs.GetInt("t0", 0);
		
		for(int i = 1; i <= trophies.Length; i++) {
			url += "&t" + i + "=" + PlayerPrefs.GetString("t" + i, "no");
		}
		
		Debug.Log("Sending trophies of " + PlayerPrefs.GetString("username", "no_user"));
		
		WWW www = new WWW(url, form);
		yield return www;
		
		if(www.error != null || string.IsNullOrEmpty(www.text)) {
			Debug.LogWarning(www.error);
			if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null) {
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
			}
		}
	}
}
