/*
 * Draws a toggle bound to a PlayerPrefs key. Turning it on stores 1 and calls the SocialManager
 * Facebook or Twitter login; turning it off deletes the key and calls the matching logout. Awake
 * loads the stored state first, and OnGUI acts only when the toggle value differs from the
 * previous one.
 */
using UnityEngine;


[ExecuteInEditMode()]
public class NotificheToggle : MonoBehaviour
{

		private bool status;
		

		private bool initialized = false;
		public  string keyName;
		private bool prevStatus;
		public Rect statusPosition;
		public GUIStyle skin;
		public bool isFacebook;
		public bool StatusBarShift;
		public bool ShiftToTop;

		void OnGUI()
		{
			GUI.BeginGroup(Screen.width==1280 && Screen.height==800 && StatusBarShift ? new Rect(0, ((ShiftToTop==true)? 12:24), Screen.width, Screen.height) : new Rect(0, 0, Screen.width, Screen.height));

		if(skin!=null && skin.normal!=null && skin.normal.background!=null)
		{
			// scaling manually the toggle button
			statusPosition.height=statusPosition.width*1f/(((float)skin.normal.background.width)/((float)skin.normal.background.height));
		}
		
		// Drawing waits for Awake, so the toggle starts from the stored value.
		if(initialized)
		{
			status=GUI.Toggle(statusPosition, status, string.Empty,skin);
		}
		
		if(prevStatus!=status)
		{
			prevStatus=status;
	
			if(!status)
			{
				PlayerPrefs.DeleteKey(keyName);
		
				if(GameObject.Find("SOCIAL_MANAGER")!=null)
				{
					if(GameObject.Find("SOCIAL_MANAGER").GetComponent<SocialManager>()!=null)
					{
						if(isFacebook)
						{
							GameObject.Find("SOCIAL_MANAGER").GetComponent<SocialManager>().logoutFacebook();
						}else
						{
							GameObject.Find("SOCIAL_MANAGER").GetComponent<SocialManager>().logoutTwitter();
						}
					}
				}
			}else
			{
				PlayerPrefs.SetInt(keyName, 1);
				
				if(GameObject.Find("SOCIAL_MANAGER")!=null && GameObject.Find("SOCIAL_MANAGER").GetComponent<SocialManager>()!=null)
				if(isFacebook)
				{
					GameObject.Find("SOCIAL_MANAGER").GetComponent<SocialManager>().loginFacebook();
				}else
				{
					GameObject.Find("SOCIAL_MANAGER").GetComponent<SocialManager>().loginTwitter();
				}
			}

			
			
			
			PlayerPrefs.Save();
		}
		GUI.EndGroup();
		GUI.skin = null;
	}
	
	void Awake()
	{
		// Setting prevStatus equal to status means the first OnGUI sees no change and triggers no
		// login or logout.
		prevStatus = status = PlayerPrefs.GetInt(keyName,0)==1;
		PlayerPrefs.SetInt(keyName, status==true? 1:0);
		PlayerPrefs.Save();
		
		initialized=true;	
	}
}
