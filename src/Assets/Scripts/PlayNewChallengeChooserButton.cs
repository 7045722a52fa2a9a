/*
 * Draws a toggle that acts on the frame it turns on. It either opens a friends list panel set to
 * this button's filter, or loads sceneToLoad plus the device suffix stored in PlayerPrefs. When
 * the panel opens, the sibling toggles in toggleToDeactivate are switched off, leaving this
 * chooser as the only one selected.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode()]

public class PlayNewChallengeChooserButton : MonoBehaviour {
  public GUIStyle style;
  public Rect position;
  public Rect progressPosition;
  public int depth;
  public Texture2D progressTexture;
  string device;
  
  //FRIENDS
  public PlayListFriends friendsManager;
  public PlayListFriends.FriendsFilterMode filter;
  
  public enum friendKind
  {
  	lorlelix,
	facebook,
	twitter
  }
  
   public string sceneToLoad;
	float progress = 0f;
	
	public bool toggle;
	public PlayNewChallengeChooserButton[] toggleToDeactivate;
	
	public bool StatusBarShift = false;
	public bool ShiftToTop = false;
	
	void OnGUI()
	{
		device = PlayerPrefs.GetString("device", "iPad");
		GUI.depth = depth;
		GUI.BeginGroup(new Rect(0 , Screen.width == 1280 && Screen.height == 800  && StatusBarShift ? (ShiftToTop ? 12 : 24) : 0 , Screen.width, Screen.height));
		// Remembering the previous state makes the action fire only on the off-to-on change. It
		// does not fire on every frame the toggle stays on, or when it is turned off.
		bool wasOn = toggle;
		if((toggle = GUI.Toggle(position, toggle, string.Empty, style)) && !wasOn)
		{
			// sceneToLoad is only checked against null here. An empty name still starts LoadLevel,
			// which then skips the scene load.
			if(sceneToLoad != null && progress == 0f)
			{
				if(audio)
				{
					audio.Play();
				}
			
				StartCoroutine(LoadLevel());
			} else {
				if(audio)
				{
					audio.Play();
				}
			}
		}
		
		if(progress > 0f)
		{
			GUI.DrawTexture(progressPosition, progressTexture);
		}
		GUI.EndGroup();
	}
	
	IEnumerator LoadLevel()
	{
		if(friendsManager != null)
		{
			friendsManager.filterMode = filter;
			// The panel is shown by activating the friends manager's parent object, and the
			// manager is given this button as a back-reference.
			friendsManager.transform.parent.gameObject.SetActive(true);
			friendsManager.GetComponent<PlayListFriends>().button = this;
			foreach(PlayNewChallengeChooserButton go in toggleToDeactivate)
			{
				go.toggle = false;
			}
		} else if(!string.IsNullOrEmpty(sceneToLoad))
		{
			
			Application.LoadLevel(sceneToLoad + device);
		}
		yield break;
	}
}
