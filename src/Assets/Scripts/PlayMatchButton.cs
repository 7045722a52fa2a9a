/*
 * Draws an immediate-mode GUI button that saves the chosen match session and track numbers to
 * PlayerPrefs when clicked, and then switches scene. Each OnGUI pass draws inside a group that is
 * shifted down on 1280x800 screens when StatusBarShift is set. It can also resize the button to
 * its background texture's aspect ratio before handling the click. LoadGameScene is a coroutine
 * that appends a device suffix to the scene name. Outside the editor it reports load progress
 * through the MESSAGE_MANAGER object and removes MENU_MANAGER before loading.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode()]

public class PlayMatchButton : MonoBehaviour{
  public GUIStyle style;
  public Rect position;
  public int depth;
  public bool autoProportion;
  public string matchSession;
  public int lastTrack;
  public int lastTrackVerse;
  public int lastTrackSky;
  
    public string gotoSection = string.Empty;
	float progress = 0f;
	
	public bool StatusBarShift = false;
	public bool ShiftToTop = false;
	/// <summary>
	/// Suffix that LoadGameScene appends to scene names. This class never reassigns it, so
	/// gotoSection "Match" becomes "MatchiPad".
	/// </summary>
	string device = "iPad";
    
	void OnGUI()
	{
		// The group moves down 24 pixels, or 12 with ShiftToTop, only on a 1280x800 screen with
		// StatusBarShift set. Every other case uses 0. The EndGroup at the end of OnGUI must stay
		// paired with this call.
		GUI.BeginGroup(new Rect(Screen.width == 1280 && Screen.height == 800  && StatusBarShift ? 0 : 0 , Screen.width == 1280 && Screen.height == 800  && StatusBarShift ? (ShiftToTop ? 12 : 24) : 0 , Screen.width, Screen.height));
		if(autoProportion && style.normal.background != null)
		{
			// Keeps the texture's width-to-height ratio. A 200-wide button over a 400x100 texture
			// gets height 200 / 4 = 50. This runs on every GUI pass, so while it is on, any height
			// set in the inspector is overwritten.
			position.height = position.width * 1f / (style.normal.background.width*1f / style.normal.background.height*1f);
		}
        GUI.depth = depth;
        if(GUI.Button(position, string.Empty, style))
        {
            if(audio != null)
            {
                audio.Play();
            }
            
            
            if(gotoSection!=null && gotoSection!=string.Empty)
            {
	             // The values are saved before the scene changes so the loaded scene can read them
	             // back from PlayerPrefs.
	             PlayerPrefs.SetString("session", matchSession);
				PlayerPrefs.SetInt("lastTrack", lastTrack);
	            PlayerPrefs.SetInt("lastTrackVerse", lastTrackVerse);
	            PlayerPrefs.SetInt("lastTrackSky", lastTrackSky);
	            PlayerPrefs.Save();
	            Debug.Log("STARTING SESSION:" + matchSession + " TRACK:" + lastTrack + " VERSE:" + lastTrackVerse + " SKY:" + lastTrackSky);
	           
			    if(gotoSection != null && gotoSection != string.Empty) 
				{
					if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
					{
						GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowServerConnection();
					}
					
					// The match ignores case, so "MainGame" or "GAME_2" both destroy the menu
					// manager before the load.
					if(gotoSection.ToLower().Contains("game") && GameObject.Find("MENU_MANAGER") != null)
					{
						Destroy(GameObject.Find("MENU_MANAGER"));
						Debug.Log("Destorying MENU MANAGER");
					}
					
					// Loads gotoSection exactly as written, without the device suffix that
					// LoadGameScene adds.
					Application.LoadLevel(gotoSection);
				}
            }
        }
    GUI.EndGroup();
	}
	
	
	IEnumerator LoadGameScene()
	{
			if(!Application.isEditor && gotoSection != null && gotoSection != string.Empty)
			{
				Application.backgroundLoadingPriority = ThreadPriority.High;
				AsyncOperation async = Application.LoadLevelAsync(gotoSection + device);
				// With activation held back, the scene does not switch in on its own. A progress
				// value of 0.5 is shown as "50%".
				async.allowSceneActivation = false;
				while (!async.isDone)
				{
					progress = async.progress;
					
					if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
					{
						GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowLevelLoading((progress*100f) + "%");
					}
				}
				
				if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
				{
					GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().Hide();
				}
				
	            if(GameObject.Find("MENU_MANAGER") != null)
				{
					Destroy(GameObject.Find("MENU_MANAGER"));
					Debug.Log("Destorying MENU MANAGER");
				}
				
				// The final switch is a synchronous load of the same suffixed name.
				Application.LoadLevel(gotoSection + device);
			} 
			else if(gotoSection != null && gotoSection != string.Empty) 
			{
	            if(GameObject.Find("MENU_MANAGER") != null)
				{
					Destroy(GameObject.Find("MENU_MANAGER"));
					Debug.Log("Destorying MENU MANAGER");
				}
				
				Application.LoadLevel(gotoSection + device);
			}
			yield break;
	}
}
