/*
 * Draws an editable text or password field each frame, strips disallowed characters after every
 * edit according to the first enabled filter flag, and draws a tooltip label with the same style.
 * On a 1280x800 screen with StatusBarShift set, both controls are drawn in a group shifted down 24
 * pixels, or 12 with ShiftToTop. The style's text color is switched for the tooltip and set back
 * to white, and the global skin is cleared at the end.
 */
using UnityEngine;
using System.Text.RegularExpressions;

[ExecuteInEditMode]

public class InputTextField : MonoBehaviour {

	/// <summary>
	/// Each pattern matches the characters to remove, so Replace with an empty string keeps only
	/// the allowed set; for example "a1-b" through the numbers pattern becomes "1".
	/// </summary>
	private static Regex regexOnlyNumbers = new Regex("[^0-9]");
	private static Regex regexOnlyLetters = new Regex("[^a-zA-Z]");
	private static Regex regexOnlyLettersWithSpace = new Regex("[^a-zA-Z ]");
	private static Regex regexOnlyLettersAndNumbers = new Regex("[^0-9a-zA-Z]");
	private static Regex regexOnlyLettersAndNumbersWithSpace = new Regex("[^0-9a-zA-Z ]");
	private static Regex regexOnlyLettersAndNumbersWithUnderscore = new Regex("[^0-9a-zA-Z_]");
	private static Regex regexOnlyLettersAndNumbersWithSpaceAndUnderscore = new Regex("[^0-9a-zA-Z_ ]");
	private static Regex regexEmail = new Regex("[^0-9a-zA-Z@_.]");

	public GUIStyle style;
	public Rect position;
	public Rect positionTooltip;
	public string inputText;
	public bool password = false;
	public int depth;
	public int maxWidth=100;
	public GUISkin guiskin;
	public string fieldTooltip;
	public Color tooltipColor;
	public bool StatusBarShift = true;
	public bool ShiftToTop = false;
	public bool onlyNumbersField = false;
	public bool  onlyLettersField = false;
	public bool  onlyLettersWithSpaceField = false;
	public bool  onlyLettersAndNumbersField = false;
	public bool  onlyLettersAndNumbersWithSpaceField = false;
	public bool  onlyLettersAndNumbersWithUnderscoreField = false;
	public bool  onlyLettersAndNumbersWithSpaceAndUnderscoreField = false;
	public bool emailField = false;
	public bool usernameField= false;
	
	void OnGUI() {
		GUI.skin = guiskin;
		GUI.depth = depth;
		GUI.BeginGroup((Screen.width == 1280 && Screen.height == 800 && StatusBarShift) ? new Rect(0, (ShiftToTop ? 12 : 24),Screen.width, Screen.height) : new Rect(0,0,Screen.width, Screen.height));

		style.normal.textColor = Color.white;
		
		if(password==false){
			// maxWidth is passed as the maximum number of characters the field accepts.
			inputText = GUI.TextField(position,inputText,maxWidth,style);
		}
		else{
			inputText = GUI.PasswordField(position,inputText,'*',maxWidth,style);
		}
		
		
		// Only the first enabled flag in this chain is applied; the username and password branches
		// reuse the letters, digits and underscore pattern.
		if(onlyNumbersField){
			inputText = regexOnlyNumbers.Replace(inputText, string.Empty);
			
		}else if(onlyLettersField){
			inputText = regexOnlyLetters.Replace(inputText, string.Empty);
			
		}else if(onlyLettersWithSpaceField){
			inputText = regexOnlyLettersWithSpace.Replace(inputText, string.Empty);
			
		}else if(onlyLettersAndNumbersField){
			inputText = regexOnlyLettersAndNumbers.Replace(inputText, string.Empty);
			
		}else if(onlyLettersAndNumbersWithSpaceField){
			inputText = regexOnlyLettersAndNumbersWithSpace.Replace(inputText, string.Empty);
			
		}else if(onlyLettersAndNumbersWithUnderscoreField){
			inputText = regexOnlyLettersAndNumbersWithUnderscore.Replace(inputText, string.Empty);
		
		}else if(onlyLettersAndNumbersWithSpaceAndUnderscoreField){
			inputText = regexOnlyLettersAndNumbersWithSpaceAndUnderscore.Replace(inputText, string.Empty);
			
		}else if(emailField){
			inputText = regexEmail.Replace(inputText, string.Empty);
			
		}else if(usernameField){
			
			inputText = regexOnlyLettersAndNumbersWithUnderscore.Replace(inputText, string.Empty);
			
		}else if(password){
			
			inputText = regexOnlyLettersAndNumbersWithUnderscore.Replace(inputText, string.Empty);
		}
		
		style.normal.textColor = tooltipColor;
		GUI.Label(positionTooltip,fieldTooltip,style);
		
		// The style is shared with the input field, so its color goes back to white before the
		// next frame draws the field.
		style.normal.textColor = Color.white;
		GUI.EndGroup();
		
		// Clearing the skin means GUI code that runs later uses the default skin rather than
		// guiskin.
		GUI.skin = null;
	}
	
}
