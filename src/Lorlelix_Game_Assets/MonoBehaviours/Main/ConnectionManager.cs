/*
 * A persistent single-instance object that pings the server at startup and, when asked, checks
 * whether the contest has started. The first instance survives scene loads, and later copies
 * destroy themselves. Both checks build the URL from the server, or from the debug host when debug
 * is set, plus the path and an operation name. Each waits for the WWW response and reports
 * failures through MESSAGE_MANAGER's MessageManager. The contest check answers its caller by
 * invoking ContestOK or ContestNO by name.
 */
using UnityEngine;
using System.Collections;

public class ConnectionManager : MonoBehaviour {
	
	private string server = "http://www.contest-server.example";
	public readonly string debugserver = "localhost:8888";
	public readonly string path = "/lorlelix.php?o=";
	public readonly string method = "ping";
	public readonly string methodContest = "contest";
	
	private static ConnectionManager instance = null; 
	public static ConnectionManager Instance {
        get {
            return instance;
        }
    }
	
	private string url = string.Empty;
	
	public bool debug = false;
	
	private void Awake() {
		// A second copy, for example one created when a scene holding this object loads again,
		// removes its whole GameObject, so only the first copy's ping runs.
		if (instance != null && instance != this) {
			GameObject.Destroy(this.gameObject);
			return;
		} else {
			instance = this;
		}
		
		GameObject.DontDestroyOnLoad(this.gameObject);
		
		CheckConnection();
	}	
	
	public void CheckConnection() {
		StartCoroutine(CheckConnectionCoroutine());
	}
	
	IEnumerator CheckConnectionCoroutine() {
		if(server == string.Empty)
			server = PlayerPrefs.GetString("server", this.debugserver);
		
		url = (debug ? debugserver : server) + path + method;
		
		if (url == null || url.Length == 0) {
            yield break;
        }
	
		Debug.Log("Pinging..." + url);
					
		WWW www = new WWW(url);
		yield return www;

		// An empty or missing body counts as a failure, just as a transport error does.
		if ((www.error != null) || (www.text == null) || (www.text == string.Empty)) {
			Debug.LogWarning(www.error);
			if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null) {
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
			}
            yield break;				
		}
	}
	
	public void CheckContestHasStarted(MonoBehaviour caller) {
		StartCoroutine(CheckContestHasStartedCoroutine(caller));
	}	
	
	/// <summary>
	/// The caller must define methods named ContestOK and ContestNO; Invoke with a delay of 0 calls
	/// them by name.
	/// </summary>
	IEnumerator CheckContestHasStartedCoroutine(MonoBehaviour caller) {
		if(server == string.Empty)
			server = PlayerPrefs.GetString("server", this.debugserver);
		
		url = (debug ? debugserver : server) + path + methodContest;
		
		if (url == null || url.Length == 0) {
            yield break;
        }
	
		Debug.Log("Checking Contest status..." + url);
					
		WWW www = new WWW(url);
		yield return www;

		if (!string.IsNullOrEmpty(www.error) || (www.text == null) || (www.text == string.Empty)) {
			Debug.LogWarning(www.error);
			if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null) {
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
			}
			// After a failure the caller still receives ContestNO, so it always gets exactly one
			// answer.
			caller.Invoke("ContestNO", 0);
            yield break;				
		} else {
			// Only the exact body "1" counts as started; any other text, such as "0" or "1"
			// followed by a newline, yields ContestNO.
			if(www.text == "1") {
				caller.Invoke("ContestOK", 0);
			} else {
				caller.Invoke("ContestNO", 0);
			}
		}
	}
}
