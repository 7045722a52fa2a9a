/*
 * Lets the player cycle among three control schemes with on-screen previous and next buttons. It
 * shows the matching texture on the TextureCroppable component and stores the chosen index in
 * PlayerPrefs under "controls". Awake restores the saved index and texture. OnGUI then wraps the
 * index within 0 to 2 on each press, updates the texture, and saves at once.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class SettingsSceltaComandiButton : MonoBehaviour {

	public Texture2D com0;
	public Texture2D com1;
	public Texture2D com2;

	private int currentCom = 0;

	public readonly string key = "controls";

	public Rect prevButtonPos;
	public Rect nextButtonPos;

	public GUIStyle prevButtonStyle;
	public GUIStyle nextButtonStyle;
	
	public bool StatusBarShift;
	public bool ShiftToTop;
	
	void Awake(){
		// With no saved value, index 1 is used, so com1 shows on first run.
		currentCom = PlayerPrefs.GetInt(key, 1);
		// Any index other than 0 or 1 selects com2.
		GetComponent<TextureCroppable>().texture = currentCom==0 ? com0 : currentCom == 1 ? com1 : com2 ;
		Debug.Log("LOADED " + currentCom + " control made");
	}
	void OnGUI () {
		
		// On a 1280x800 screen with StatusBarShift set, both buttons move down by 12 pixels if
		// ShiftToTop is set, otherwise by 24.
		GUI.BeginGroup((Screen.width==1280 && Screen.height==800 && StatusBarShift) ? new Rect(0,(ShiftToTop ? 12: 24),Screen.width,Screen.height) : new Rect(0,0,Screen.width,Screen.height));
		
		
		if(GUI.Button(prevButtonPos, string.Empty, prevButtonStyle))
		{
		
			currentCom --;
			// Wraps backwards, so 0 minus one becomes 2.
			if(currentCom < 0)
			{
				currentCom = 2;
			}
			Debug.Log("SAVED " + currentCom + " control made");
			GetComponent<TextureCroppable>().texture = currentCom==0 ? com0 : currentCom == 1 ? com1 : com2 ;
			PlayerPrefs.SetInt(key,currentCom);
			PlayerPrefs.Save();
			Debug.Log("SAVED " + currentCom + " control made");
		
		}
		else if(GUI.Button(nextButtonPos, string.Empty, nextButtonStyle))
		{
			
			currentCom ++;
			// Wraps forwards, so 2 plus one becomes 0.
			if(currentCom > 2)
			{
				currentCom = 0;
			}
			Debug.Log("SAVED " + currentCom + " control made");
			GetComponent<TextureCroppable>().texture = currentCom==0 ? com0 : currentCom == 1 ? com1 : com2 ;
			PlayerPrefs.SetInt(key,currentCom);
			PlayerPrefs.Save();
		}
			
		GUI.EndGroup();
	}
}
