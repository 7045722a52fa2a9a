/*
 * Fetches the current user's friends from the server once per enable and draws them as a
 * scrollable list of buttons, each of which asks ChallengeManager to challenge that name. OnEnable
 * hides hideObjects, clears the list and starts FriendsList. That coroutine fills usersList, which
 * OnGUI reads every frame and may filter by filterMode. The close button restores showObjects and
 * deactivates the parent object, which runs OnDisable to stop the request and clear the list.
 * Update adds touch drags to the shared scrollPosition.
 */
using UnityEngine;
using System.Collections;


[ExecuteInEditMode]
public class PlayListFriends : MonoBehaviour {

	/// <summary>
	/// Raw records that passed the field-count check in FriendsList; each is a ';'-separated string
	/// that is split again on every draw.
	/// </summary>
	private System.Collections.ArrayList usersList = new System.Collections.ArrayList();
	private string[] usersListText;
	public int rowTextDeltaX = 20; 
	public int rowTextDeltaY = 10;
	public int rowHeight = 20; 
	public int rowsDeltaY = 10; 
	
	
	
	private string device;
	
	public GUISkin skin;
	
	public Rect userPos;
	public GUIStyle usernameStyle;
	
	public GUIStyle userNameStyle;
	
	public int depth;
	public Rect scrollRect;
	public Rect scrollRectPosition;
	private Vector2 scrollPosition;
	public GUIStyle rowTextStyle;
	public Rect iconPos;
	
	public GameObject[] hideObjects;
	public GameObject[] showObjects;
	public Rect ClosePos;
	public GUIStyle buttonsStyle;
	public PlayNewChallengeChooserButton button;
	
	public bool StatusBarShift = false;
	public bool ShiftToTop = false;
	public bool debug = false;
	private string prevSearch;
	private string server = "https://www.challenge-server.example";
	public readonly string debugserver = "localhost:8888";
	public readonly string path = "/lorlelix.php?o=";
	public readonly string method = "friends&u=";	
	
	public enum FriendsFilterMode {
		FilterModeALL,
		FilterModeFB,
		FilterModeTW
	}
	
	/// <summary>
	/// FB keeps only rows with a non-empty fourth field, TW only rows with a non-empty fifth field,
	/// and ALL shows every stored row.
	/// </summary>
	public FriendsFilterMode filterMode = FriendsFilterMode.FilterModeALL;
	
	private string url = string.Empty;

	void OnEnable(){
		
		device = PlayerPrefs.GetString("device", "iPad");
		
		Debug.Log("PlayListFriends enabled");
		foreach(GameObject go in hideObjects){
			go.SetActive(false);
		}
		usersList.RemoveRange(0,usersList.Count);
		usersListText  = null;
		if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null){
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowServerConnection();
		}
		StartCoroutine(FriendsList());
	}

	void OnDisable(){
		Debug.Log("PlayListFriends disabled");
		StopAllCoroutines();
		usersList.RemoveRange(0,usersList.Count);
		usersListText  = null;
		
	}	

	void Awake(){
		device = PlayerPrefs.GetString("device", "iPad");
		usersList.RemoveRange(0,usersList.Count);
		usersListText  = null;
	}

		
	IEnumerator FriendsList() {
	
		if(server == string.Empty){
			server = PlayerPrefs.GetString("server", debugserver);
		}
		// The stored username is URL-escaped into the query, while the stored password is posted
		// as form field p.
		url = (debug ? debugserver : server) + path + method + WWW.EscapeURL(PlayerPrefs.GetString("username", "demo_user"));
		WWWForm form = new WWWForm();
		form.AddField("p", PlayerPrefs.GetString("password", "nopass"));
		
		
		if (string.IsNullOrEmpty(url)) 
			yield break;
		
		
		Debug.Log("Getting Friends list");
		WWW www = new WWW(url, form);
		yield return www; 
		
		
		// On a transport error or an empty body the list stays empty, so OnGUI draws only the
		// close button.
		if (www.error !=null || www.text == null || www.text == string.Empty)
		{
			Debug.LogWarning(www.error);
			
			if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null){
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
			}
			
			yield break;
		}
		
		// Records are separated by '#'. Fragments with fewer than four ';' fields, such as an
		// empty trailing piece, are dropped.
		usersListText = www.text.Split('#');
		Debug.Log("Getting Friends list received "+www.text);
		foreach(string us in usersListText){
		
			if(us.Length > 0 && us.Split(';').Length >= 4){
				
				usersList.Add(us);
			}
		}
		
		// Content height grows with the number of kept rows; for example, 3 rows with rowHeight 20
		// give 61.
		scrollRect.height = (rowHeight * usersList.Count) + 1;
		
		if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null){
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().Hide();
		}

		yield return null;
	}
	
	void OnGUI() {
		GUI.skin = skin;
		GUI.depth = depth;
		GUI.BeginGroup((Screen.width == 1280 && Screen.height == 800  && StatusBarShift ) ? new Rect(0, (ShiftToTop ? 12 : 24),Screen.width, Screen.height) : new Rect(0,0,Screen.width, Screen.height) );
		
		
		
		if (usersList.Count > 0)
		{
			scrollPosition = GUI .BeginScrollView(scrollRectPosition, scrollPosition, scrollRect);
			
			// scrolled is true in a frame where the scroll offset changed, and the row buttons are
			// then not drawn, so a drag is not read as a tap.
			scrolled=false;
			if(deltaY!=scrollPosition.y){
				deltaY=scrollPosition.y;
				scrolled=true;
			}
			Rect pos = new Rect(0,0, scrollRectPosition.width-15,rowHeight);
			
			foreach (string us in usersList) 
			{
				string userName = us.Split(';')[0];
				string facebookId = us.Split(';')[3];
				string twitterId = us.Split(';').Length > 4 ? us.Split(';')[4] : string.Empty;

				if(filterMode == FriendsFilterMode.FilterModeFB){
					
					if(string.IsNullOrEmpty(facebookId))
						continue;
				}
				if(filterMode == FriendsFilterMode.FilterModeTW){
					
					if(string.IsNullOrEmpty(twitterId))
						continue;
				}
				

				// Each shown row advances pos.y by rowsDeltaY in total. The button sits
				// rowTextDeltaY into its slot and the icon 5 below that. With both deltas at 10,
				// the buttons fall at y 10, 20 and 30. Filtered rows are skipped before this step,
				// so they leave no gap.
				pos.y += rowTextDeltaY;
				iconPos.y = pos.y+5;
				if(!scrolled)
					if (GUI.Button(pos, us.Split(';')[0], rowTextStyle)){
						if( audio ){
							audio.Play();
						}
						if(GameObject.Find("CHALLENGE_MANAGER") != null && GameObject.Find("CHALLENGE_MANAGER").GetComponent<ChallengeManager>() != null){
							GameObject.Find("CHALLENGE_MANAGER").GetComponent<ChallengeManager>().ChallengeUser(us.Split(';')[0]);
						}
					}
				
				// A sixth field names the icon, which is loaded from Resources as "a" plus that
				// value.
				if(us.Split(';').Length > 5){
				
					string icon = us.Split(';')[5];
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
			Debug.Log("Hiding me,,,,");
			if(button!=null){
				button.toggle=false;
			}
			// Deactivating the parent also disables this component, so OnDisable stops FriendsList
			// and empties the list.
			transform.parent.gameObject.SetActive(false);
			
		}
		
		GUI.EndGroup();
		GUI.skin = null;
	}
	private float deltaY;
	private bool scrolled = false;
	/// <summary>
	/// Only the first moving touch is applied, and it shifts the vertical scroll offset by its
	/// frame delta.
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
