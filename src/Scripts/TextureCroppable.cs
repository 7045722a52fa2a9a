using UnityEngine;

// usage:
// used to automatically crop background textures as IPAD, IPHONE, IPHONE RETINA
// is used to automatc resize background textures but keeping the original proportion and weight

[ExecuteInEditMode()]
public class TextureCroppable : MonoBehaviour
{
	public Rect position;	// texture position on screen
	public Texture2D texture;		// texture to draw
	public int depth;	// depth used to show on top of elements / or to show behind elements
	public bool crop;
	public Vector2 shift;
	public bool autoProportion;
	
	public bool alignToTop;
	public bool alignToLeft;
	public bool alighToMiddle;
	
	public GUIStyle gotoSectionButtonStyle;
	public string gotoSection; 
	public string customPrevArea;
	
	public bool StatusBarShift;
	public bool ShiftToTop;
	
	private string device = "iPad";
	
	// start
	void Awake () 
	{
		device = PlayerPrefs.GetString ("device", "iPad");
	}
	
	void OnGUI() 
	{
		GUI.depth = depth;
		// Only at 1280x800 with StatusBarShift is everything moved down, 12 px with ShiftToTop and
		// 24 px without.
		GUI.BeginGroup(Screen.width == 1280 && Screen.height == 800 && StatusBarShift ? new Rect(0f,ShiftToTop ? 12 : 24, Screen.width, Screen.height): new Rect(0f,0f, Screen.width, Screen.height));
		
		if (crop)
		{
			position.width = Screen.width;
			position.x = 0;
			position.y = 0;
			// Keeps the aspect ratio: a 1024x768 texture at width 1280 gets height 960.
			if (texture != null) position.height = position.width * (1 / ((texture.width * 1f) / (texture.height * 1f))) ;
			
			// If neither middle nor left alignment is set, crop leaves the texture at 0,0 and
			// ignores shift.
			if (alighToMiddle)
			{ 
				position.x = Screen.width * 0.5f - position.width * 0.5f + shift.x;
				position.y = Screen.height * 0.5f - position.height * 0.5f + shift.y;
			}
			else if (alignToLeft)
			{
				position.x = shift.x;
				position.y = shift.y;
			}
		}
		else
		{
			if (autoProportion && texture != null)
				position.height = position.width * (1 / ((texture.width * 1f) / (texture.height * 1f))) ;
			
			// x is centered first; alignToLeft then overrides both x and y.
			position.x = Screen.width * 0.5f - position.width * 0.5f + shift.x;
			if (alignToLeft)
			{
				position.x = shift.x;
				position.y = shift.y;
			}
			else if (alignToTop)
			{
				position.y = shift.y;
			}
			else if (!alignToTop)
			{ 
				position.y = Screen.height * 0.5f - position.height * 0.5f + shift.y;
			}
		}
		
		if (texture != null)
			GUI.DrawTexture(position, texture);
		if (!string.IsNullOrEmpty(gotoSection))
		{
			if (GUI.Button(position, string.Empty, gotoSectionButtonStyle))
				Application.LoadLevel(gotoSection + device);
		}
			
		GUI.EndGroup ();
	}
}
