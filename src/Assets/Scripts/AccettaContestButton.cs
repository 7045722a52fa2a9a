/*
 * Draws an image button on each GUI pass. When pressed, it checks that the phone field is filled
 * and that both checkboxes are ticked, and reports any failure through the MessageManager on the
 * MESSAGE_MANAGER object. On success it saves the phone number in PlayerPrefs, shows a progress
 * message and starts UpdateUserStatus, which posts the saved password together with the username
 * and phone. If that request returns no error, the message is hidden and the scene named
 * gotoSection plus the stored device string is loaded.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode()]
public class AccettaContestButton : MonoBehaviour
{
	public GUIStyle style;
	public Rect position;
	public int depth = 0;

	public bool autoProportion = false;
	
	public InputTextField cellulareField;
	
	public CheckBoxToggle privacy;
	public CheckBoxToggle regolamento;
	
	public bool StatusBarShift;
	public bool ShiftToTop;
	
	string device = "iPad";
	
	public bool debug = false;
	public string gotoSection = string.Empty;
	public string errorCellulare = "Il campo cellulare è obbligatorio";
	public string errocCheckField = "E' necessario accettare l'Informativa Privacy e il Regolamento.";
	string server = "https://www.racingcontest.example";
	public readonly string debugserver = "localhost:8888";
	public readonly string path = "/contest.php?o=";
	public readonly string method = "profile&u=";
	string url = string.Empty;
	void OnGUI()
	{
		
		device = PlayerPrefs.GetString("device", "iPad");

		// Only on a 1280x800 screen with StatusBarShift set is the drawing moved down, by 12
		// pixels when ShiftToTop is set and by 24 otherwise; every exit path below must close this
		// group with EndGroup.
		GUI.BeginGroup((Screen.width == 1280 && Screen.height == 800 && StatusBarShift)? new Rect(0, ShiftToTop? 12 : 24, Screen.width, Screen.height) : new Rect(0, 0, Screen.width, Screen.height));
		if(autoProportion && style.normal.background != null)
		{
			// The height follows the first background found among normal, hover and active, so the
			// button keeps that texture's aspect ratio; for example, a 400x100 texture with width
			// 200 gives height 200 / 4 = 50.
			position.height = position.width * 1f / ( (style.normal.background.width * 1f)/ (style.normal.background.height * 1f)  *1f);
		}
		else if(autoProportion && style.hover.background != null)
		{
			position.height = position.width * 1f / ( (style.hover.background.width * 1f)/ (style.hover.background.height * 1f)  *1f);
		}		
		else if(autoProportion && style.active.background != null)
		{
			position.height = position.width * 1f / ( (style.active.background.width * 1f)/ (style.active.background.height* 1f) *1f);
		}
		GUI.depth = depth;
		
		if(GUI.Button(position, string.Empty, style))
		{
			if(cellulareField.inputText.Length <= 0)
			{
				if(GameObject.Find("MESSAGE_MANAGER") != null)
				{
					if(GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
					{
						GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(errorCellulare);
					}
				}else
				{
					Debug.LogWarning("Messagen manager NOT FOUND");	
				}
				// This early return calls EndGroup first so the group opened above does not stay
				// unbalanced.
				GUI.EndGroup();
				return;
			}
			
			if(privacy.status == false || regolamento.status == false)
			{
				if(GameObject.Find("MESSAGE_MANAGER") != null)
				{
					if(GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
					{
						GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(errocCheckField);
					}
				}else
				{
					Debug.LogWarning("Messagen manager NOT FOUND");	
				}
				GUI.EndGroup();
				return;
			}		
			
			PlayerPrefs.SetString("telephone", cellulareField.inputText);
			PlayerPrefs.Save();
			
			if(GameObject.Find("MESSAGE_MANAGER") != null)
			{
				if(GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
				{
					GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError("Comunicazione con il server in corso...");
				}
			}else
			{
				Debug.LogWarning("Messagen manager NOT FOUND");	
			}
			StartCoroutine(UpdateUserStatus());
		}
		
		GUI.EndGroup();
	}
	
	
	IEnumerator UpdateUserStatus()
	{
		if (server == string.Empty) {
			server = PlayerPrefs.GetString ("server", debugserver);
		}
		
		// The URL is debugserver or server, then path, method and the escaped username, with the
		// escaped phone added next as tel; the password goes in the form body as field p.
		url = (debug ? debugserver : server) + path + method + WWW.EscapeURL(PlayerPrefs.GetString("username", "no_user"));
		WWWForm form = new WWWForm();
		form.AddField("p", PlayerPrefs.GetString("password", "nopass"));
		url += "&tel=" + WWW.EscapeURL(cellulareField.inputText);

		if(url == null || url.Length == 0)
			yield break;
		
		Debug.Log("Updating user profile from " + (debug ? debugserver : server) + path + method + PlayerPrefs.GetString("username", "no_user"));
		WWW www = new WWW(url, form);
		// Suspends until the request finishes; a non-null error is shown and the coroutine stops
		// without changing scene.
		yield return www;
				
		if (www.error != null) {
			Debug.LogWarning(www.error != null ? www.error : "server error, please try again.");
			if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
			{
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
			}
			yield break;
		}
		
		if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
		{
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().Hide();
		}

		
		// The device name is appended to gotoSection, so "Home" with "iPad" loads "HomeiPad".
		Application.LoadLevel(gotoSection + device);
	}
}
