/*
 * Keeps a single persistent instance, reached through Instance, that draws one centred message
 * box. The Show methods set the text, pick the error or normal style and choose whether a faint
 * cup image is drawn. OnGUI then draws whatever that state holds on every frame. Clicking the box,
 * or calling Hide, clears the message.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode()]
public class MessageManager : MonoBehaviour {
	
	public GUIStyle normalStyle;
	public GUIStyle errorStyle;
	float cupRatio = 1f;
	public Texture2D cup;
	public Rect cupPosition;
	public int depth;
	public bool showCup;
	public float boxwidth = 100f;
	float boxheight = 100f;
	float ratio = 2f;
	bool errorMessage = false;
	public string message = "Connessione in corso...";
	float alpha = 1f;
	private static MessageManager instance = null;
	
	public static MessageManager Instance { get { return instance; } }
	
	void Awake ()  {
		ratio = PlayerPrefs.GetFloat("scale", 1f);
		// Any later instance destroys its own game object and returns here, so the first instance
		// keeps its setup and stays in Instance.
		if (instance != null && instance != this) {
			Destroy(this.gameObject);
			return;
		} else {
			instance = this;
		}
		DontDestroyOnLoad(this.gameObject);
		
		// Box height follows the aspect of the normal background. A 200x100 texture gives 2, so a
		// boxwidth of 100 gives a boxheight of 50. The cup keeps its own aspect the same way.
		float styleRatio = normalStyle.normal.background.width*1f / normalStyle.normal.background.height*1f;
		boxheight = boxwidth / styleRatio;
		cupRatio = cup.width*1f/cup.height*1f;
	}
	
	public void Hide()
	{
		message = string.Empty;
		errorMessage = false;
		showCup = false;
	}
	
	public void ShowError(string messageToShow)
	{
		// Connection-failure texts are matched case-insensitively and replaced by one generic
		// line. A null message stays null and draws nothing.
		if(messageToShow != null && messageToShow.ToLower().Contains("connect to host"))
		{
			messageToShow = "Impossibile stabilire una connessione con il server";
		} 
		else if(messageToShow != null && messageToShow.ToLower().Contains("dns"))
		{
			messageToShow = "Impossibile stabilire una connessione con il server";
		}
		else if(messageToShow != null && messageToShow.ToLower().Contains("unable"))
		{
			messageToShow = "Impossibile stabilire una connessione con il server";
		}
		else if(messageToShow != null && messageToShow.ToLower().Contains("timeout"))
		{
			messageToShow = "Impossibile stabilire una connessione con il server";
		}
		else if(messageToShow != null && messageToShow.ToLower().Contains("resolving"))
		{
			messageToShow = "Impossibile stabilire una connessione con il server";
		}
		
		errorMessage = true;
		message = messageToShow;
		showCup = false;
	}
	
	public void ShowMessage(string messageToShow)
	{
		errorMessage = false;
		message = messageToShow;
		showCup = false;
	}
	
	public void ShowServerConnection()
	{
		errorMessage = false;
		message = "Accesso al server in corso...";
		showCup = false;
	}
	
	public void ShowLevelLoading(string messageToShow)
	{
		errorMessage = false;
		message = messageToShow;
		showCup = false;
	}
	
	public void ShowArchivementMessage(string messageToShow)
	{
		errorMessage = false;
		message = messageToShow;
		showCup = true;
	}

	IEnumerator fadeOutMessage()
	{
		yield return new WaitForSeconds(2f);
		while (alpha > 0f) {
			alpha -= 0.01f;
			yield return new WaitForSeconds(0.01f);
		}
		message = null;
		alpha = 1f;
	}
	
	void OnGUI()
	{
		// Both null and empty mean hidden, so Hide, a click and fadeOutMessage all hide the box.
		if(message != null && message.Length > 0)
		{
			GUI.depth = depth;
			if(errorMessage)
			{
				// The box is centred: on a 1280-wide screen with boxwidth 100, its left edge is at
				// 590.
				if(GUI.Button(new Rect(Screen.width * .5f - boxwidth * .5f, Screen.height * 0.5f - boxheight * 0.5f, boxwidth, boxheight), message, errorStyle)){
					message = null;
					errorMessage = false;
					showCup = false;
					
					if(audio)
					{
						audio.Play();
					}
				}
			}
			else
			{
				if(GUI.Button(new Rect(Screen.width * .5f - boxwidth * .5f, Screen.height * 0.5f - boxheight * 0.5f, boxwidth, boxheight), message, normalStyle)) {
					message = null;
					errorMessage = false;
					
					// This is Unity's legacy audio property, so a sound plays only if an
					// AudioSource is attached.
					if(audio)
					{
						audio.Play();
					}
				}
				
				if(showCup)
				{
					// The cup is drawn after the button so it sits over the box at 0.3 alpha, then
					// alpha is reset to 1. Its height is cupPosition.width divided by the cup
					// aspect, and x and y offset it from the screen centre.
					GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 0.3f);
					GUI.DrawTexture(new Rect(Screen.width * .5f -  (cupPosition.width)*0.5f + cupPosition.x, Screen.height * 0.5f - (cupPosition.width/cupRatio)*0.5f + cupPosition.y ,  cupPosition.width, (cupPosition.width/cupRatio)), cup,ScaleMode.ScaleToFit);
					GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1f);
				}
			}
		}
	}
}
