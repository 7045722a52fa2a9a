/*
 * Draws a button with no text. A click plays any attached audio, turns off the toggle of every
 * listed chooser button and, if a box is assigned, activates it and calls its PlayRandomUserFind
 * refresh.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class PlayNewChallengeRandomButton : MonoBehaviour {
  public GUIStyle style;
  public Rect position;
  public GameObject box;
  public PlayNewChallengeChooserButton[] buttons;
	public bool StatusBarShift = false;
	public bool ShiftToTop = false;
	
	void OnGUI()
	{
		// Only on a 1280x800 screen with StatusBarShift is the group moved down, by 24 px, or 12
		// with ShiftToTop.
		GUI.BeginGroup(new Rect(Screen.width == 1280 && Screen.height == 800  && StatusBarShift ? 0 : 0 , Screen.width == 1280 && Screen.height == 800  && StatusBarShift ? (ShiftToTop ? 12 : 24) : 0 , Screen.width, Screen.height));
		if(GUI.Button(position, string.Empty, style))
		{
			if(audio)
			{
				audio.Play();
			}
			
			foreach(PlayNewChallengeChooserButton go in buttons)
			{
				go.toggle = false;
			}
			
			if(box != null)
			{
				box.SetActive(true);
				box.GetComponent<PlayRandomUserFind>().refresh();
			}
		}
		GUI.EndGroup();
	}
}
