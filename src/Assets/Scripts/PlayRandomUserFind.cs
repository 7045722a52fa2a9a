/*
 * Asks the server for one random opponent and, once an answer arrives, shows the name and a play
 * button that challenges that user. OnEnable and refresh both reset found, username, userInfo and
 * the TextureCroppable texture to the one cached in Awake, then start GetRandomUser. A successful
 * reply swaps in findTexture and sets found, which OnGUI checks before drawing the name and the
 * play button. Disabling the component stops any pending request.
 */
using UnityEngine;
using System.Collections;


[ExecuteInEditMode]
public class PlayRandomUserFind : MonoBehaviour {

    public Texture2D findTexture;
    private Texture2D originalTexture;
	public GUIStyle style;
	public Rect PlayPos;
	public Rect ClosePos;
	public GUIStyle buttonsStyle;
	public bool found = false;
	
	public Rect userPos;
	public string username;
	public string userInfo;
	
	public bool debug = false;
	
	public GameObject[] hideObjects;
	public GameObject[] showObjects;
    public bool StatusBarShift = false;
    public bool ShiftToTop = false;
	
	private string server = "http://www.challenge-server.example";
	public readonly string debugserver = "localhost:8888";
	public readonly string path = "/lorlelix.php?o=";
	public readonly string method = "random&username=";
	
	private string url = string.Empty;
	
	/// <summary>
	/// Cached once so that every reset can restore the texture that was shown before a user was
	/// found.
	/// </summary>
	void Awake(){
		originalTexture = gameObject.GetComponent<TextureCroppable>().texture;
	}

	void OnEnable(){
		foreach(GameObject go in hideObjects){
			go.SetActive(false);
		}
		found = false;
		
		username = string.Empty;
		userInfo = string.Empty;	
		gameObject.GetComponent<TextureCroppable>().texture = originalTexture;
		StartCoroutine(GetRandomUser());
		
		if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null){
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowServerConnection(); 
		}
	}
	
	void OnDisable(){
		StopAllCoroutines();
	}
	
	/// <summary>
	/// Repeats the OnEnable reset but does not hide objects or show the connection message.
	/// Stopping coroutines first discards any reply still in flight.
	/// </summary>
	public void refresh(){
		StopAllCoroutines();
		
		found = false;
		username = string.Empty;
		userInfo = string.Empty;	
		gameObject.GetComponent<TextureCroppable>().texture = originalTexture;
		StartCoroutine(GetRandomUser());
		
	}
	
	IEnumerator GetRandomUser() {
	
		if(server == string.Empty){
			server = PlayerPrefs.GetString("server", debugserver);
		}
		
		url = (debug ? debugserver : server) + path + method + WWW.EscapeURL(PlayerPrefs.GetString("username", "no_user"));
		
		if (url == null || url.Length == 0) 
			yield break;
		
		
		Debug.Log("Getting Random user from " + url);
		WWW www = new WWW(url);
		yield return www;
		
		
		// On failure found stays false, so only the close button is drawn.
		if (www.error != null || www.text == null || www.text == string.Empty)
		{
			Debug.LogWarning(www.error);
			
			if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null){
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error); 
			}

			yield break;
		}
		
		// The reply is trimmed and stripped of newlines. The username is the text before the first
		// ';', or the whole reply if it has no ';'.
		userInfo = www.text.Trim().Replace("\n", string.Empty);
		username = userInfo.Split(';')[0];
		
		gameObject.GetComponent<TextureCroppable>().texture = findTexture;
		found = true;
		
		
		if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null){
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().Hide();
		}

		yield return null;
	}

	void OnGUI() {
		GUI.BeginGroup((Screen.width == 1280 && Screen.height == 800  && StatusBarShift ) ? new Rect(0, (ShiftToTop ? 12 : 24),Screen.width, Screen.height) : new Rect(0,0,Screen.width, Screen.height) );
		if( GUI.Button( ClosePos, string.Empty, buttonsStyle ) ){
			if( audio ){
				audio.Play();
			}
			foreach(GameObject go in showObjects){
				go.SetActive(true);
			}
			gameObject.SetActive(false);
			// The group is closed before the early return so that BeginGroup and EndGroup stay
			// paired.
			GUI.EndGroup();
			return;
		}
		
		if(found){
            GUI.Label(userPos, username, style);
            if(GUI.Button( PlayPos, string.Empty, buttonsStyle )){
				if( audio ){
					audio.Play();
				}
				
				if(GameObject.Find("CHALLENGE_MANAGER") != null && GameObject.Find("CHALLENGE_MANAGER").GetComponent<ChallengeManager>() != null){
					// Passes true as the second argument, unlike the list screens, which pass only
					// the name.
					GameObject.Find("CHALLENGE_MANAGER").GetComponent<ChallengeManager>().ChallengeUser(username,true);
				}
				gameObject.SetActive(false);
			}
		}
		GUI.EndGroup();
	}
}
