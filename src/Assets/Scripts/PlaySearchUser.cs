/*
 * Searches for users by the text typed into a field and lists the matches as buttons that
 * challenge the chosen name. OnGUI checks the field each frame. When its text changes, OnGUI
 * cancels any running search and starts SearchUser, which replaces usersList with the server's
 * matches. A row tap runs ChallengeUser, which restores showObjects and hands the name to
 * ChallengeManager. The close button restores showObjects and deactivates the parent. Nothing is
 * requested on enable.
 */
using UnityEngine;
using System.Collections;


[ExecuteInEditMode]
public class PlaySearchUser : MonoBehaviour {

	private System.Collections.ArrayList usersList = new System.Collections.ArrayList();
	private string[] usersListText;
	/// <summary>
	/// Placeholder text shown in the field until the user first edits it.
	/// </summary>
	private string username = "RICERCA AVVERSARIO";	
	public Rect userPos;
	public GUIStyle usernameStyle;
	public Rect ClosePos;
	public GUIStyle buttonsStyle;
	public int rowTextDeltaX = 20; 
	public int rowTextDeltaY = 10; 
	public int rowHeight = 20; 
	public int rowsDeltaY = 10; 
	
	
	
	private string device;
	
	public GUISkin skin;
	
	
	public int depth;
	public Rect scrollRect;
	public Rect scrollRectPosition;
	private Vector2 scrollPosition;
	public GUIStyle rowTextStyle;
	public Rect iconPos;
	
	public GameObject[] hideObjects;
	public GameObject[] showObjects;
	
	
	public bool StatusBarShift = false;
	public bool ShiftToTop = false;
	public bool debug = false;
	private string prevSearch;
	
	private string server = "http://www.challenge-server.example";
	public readonly string debugserver = "localhost:8888";
	public readonly string path = "/lorlelix.php?o=";
	public readonly string method = "search&username=";	
	
	private string url = string.Empty;

	void OnEnable(){
		
		device = PlayerPrefs.GetString("device", "iPad");
		
		
		foreach(GameObject go in hideObjects){
			go.SetActive(false);
		}
		usersList.RemoveRange(0,usersList.Count);
		usersListText  = null;
		username = "RICERCA AVVERSARIO";
		
		
	}

	void OnDisable(){
		StopAllCoroutines();
	}	

	void Awake(){
		device = PlayerPrefs.GetString("device", "iPad");
		usersList.RemoveRange(0,usersList.Count);
		usersListText  = null;
		username = "RICERCA AVVERSARIO";
	}

		
	/// <summary>
	/// Clears the old matches at once, then requests results for un together with the stored
	/// username. On an empty or failed reply the list stays empty.
	/// </summary>
	IEnumerator SearchUser(string un) {
		usersList.RemoveRange(0,usersList.Count);
	
		if(server == string.Empty){
			server = PlayerPrefs.GetString("server", debugserver);
		}
		url = (debug ? debugserver : server) + path + method + un;
		url += "&u=" + PlayerPrefs.GetString("username", "demo_user");
		
		if (url == null || url.Length == 0) 
			yield break;
		
		
		Debug.Log("Getting Found users from " + url);
		WWW www = new WWW(url);
		yield return www;
		
		
		if (www.error !=null || www.text == null || www.text == string.Empty)
		{
			Debug.LogWarning(www.error);
			
			if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null){
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error); 
			}
			
			yield break;
		}
		
		usersListText = www.text.Split('#');
		Debug.Log("Getting Found user received "+www.text);
		foreach(string us in usersListText){
		
			// Only '#'-separated records with at least four ';' fields are kept.
			if(us.Length > 0 && us.Split(';').Length >= 4){
				
				usersList.Add(us);
			}
		}
		if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null){
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().Hide(); 
		}

		yield return null;
	}
	
	/// <summary>
	/// The calls before the yield run as soon as this coroutine starts. StopAllCoroutines then
	/// cancels any search still waiting on the server.
	/// </summary>
	IEnumerator ChallengeUser(string ui) {
	
		foreach(GameObject go in showObjects){
			go.SetActive(true);
		}
		if(GameObject.Find("CHALLENGE_MANAGER") != null && GameObject.Find("CHALLENGE_MANAGER").GetComponent<ChallengeManager>() != null){
			GameObject.Find("CHALLENGE_MANAGER").GetComponent<ChallengeManager>().ChallengeUser(ui);
		}
		StopAllCoroutines();

		yield return null;
	}

	void OnGUI() {
		GUI.skin = skin;
		GUI.depth = depth;
		GUI.BeginGroup((Screen.width == 1280 && Screen.height == 800  && StatusBarShift ) ? new Rect(0, (ShiftToTop ? 12 : 24),Screen.width, Screen.height) : new Rect(0,0,Screen.width, Screen.height) );
		
		username = GUI.TextField(userPos, username, usernameStyle);

		// There are three cases. While prevSearch is still null, the first edit away from the
		// placeholder empties the field and sets prevSearch to empty, so later typing counts as a
		// new query. Any other non-empty text that differs from prevSearch starts a fresh search.
		// An empty field cancels searching and clears the results. Typing "ab" therefore sends a
		// search for "a" and then one for "ab", and the first is stopped.
		if(username.Length > 0 && username != "RICERCA AVVERSARIO" && prevSearch == null){
			
			username = prevSearch = string.Empty;
		
		}else if(username.Length > 0 && prevSearch != null && prevSearch != username){
			prevSearch = username;

			StopAllCoroutines();
			if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null){
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowServerConnection(); 
			}
			StartCoroutine(SearchUser(username));
		
		}else if(username.Length == 0){
			prevSearch = username;

			StopAllCoroutines();
			usersList.RemoveRange(0,usersList.Count);
		
		}
		
		if (usersList.Count > 0)
		{
			scrollPosition = GUI .BeginScrollView(scrollRectPosition, scrollPosition, scrollRect);
			
			// Rows are laid out as in the friends list: each advances by rowsDeltaY, with the
			// button rowTextDeltaY into its slot and the icon 5 below it. The fourth field names
			// the icon that is loaded from Resources.
			Rect pos = new Rect(0,0, scrollRectPosition.width-15,rowHeight);
			
			foreach (string us in usersList) 
			{
				pos.y += rowTextDeltaY;
				iconPos.y = pos.y+5;
				
				if (GUI.Button(pos, us.Split(';')[0], rowTextStyle)){

					if( audio ){
						audio.Play();
					}
					StartCoroutine(ChallengeUser(us.Split(';')[0]));
				}
				
				if(us.Split(';').Length >= 3){
				
					string icon = us.Split(';')[3];
					GUI.DrawTexture(iconPos, (Texture2D)Resources.Load( "a"+icon ));
				}
				
				pos.x = 0;
				pos.y += rowsDeltaY-rowTextDeltaY;
			}

			GUI.EndScrollView();
			
		}
		
		
		
		if( GUI.Button( ClosePos, string.Empty, buttonsStyle ) ){
			if( audio ){
				audio.Play();
			}
			foreach(GameObject go in showObjects){
				go.SetActive(true);
			}
			transform.parent.gameObject.SetActive(false);
			
		}
		GUI.skin = null;
		
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Applies only the first moving touch to the vertical scroll offset.
	/// </summary>
	void Update() {
	    foreach (Touch touch in Input.touches) {
	        if (touch.phase == TouchPhase.Moved) {
	            scrollPosition.y += touch.deltaPosition.y;
				break;
	        }
	    }
	}
}
