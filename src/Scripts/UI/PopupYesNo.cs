/*
 * A single shared yes/no popup drawn with Unity's immediate-mode GUI. A non-empty message set
 * through ShowMessage makes OnGUI draw an optional full-screen background, a box, two image
 * buttons and the message. Either button clears the message, plays any attached audio and sends
 * ConfirmAction or CancelAction to the caller object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PopupYesNo : MonoBehaviour
{
	public GUIStyle okStyle;
	public GUIStyle noStyle;
	public GUIStyle messageStyle;
	public Rect messagePos;
	public Texture2D background;
	public int depth;
	public float boxwidth = 100.0f;
	public float boxheight = 100.0f;
	public Rect boxRect;
	public Rect okPos;
	public Rect noPos;
	public string message = string.Empty;
	public GUISkin skin;
	public GameObject caller;
	public bool alignToOneThird;

	// singleton
	private static PopupYesNo instance = null;
	public static PopupYesNo Instance
	{
		get
		{
			return instance;
		}
	}
	
	void Awake()
	{
		// A later copy destroys its own GameObject, so the first instance stays and survives scene
		// loads.
		if ( instance != null && instance != this )
		{
			Destroy( gameObject );
			return;
		}
		instance = this;
		DontDestroyOnLoad( gameObject );

		// Sets button height from texture aspect: a 200x100 texture gives ratio 2, so a 120-wide
		// okPos becomes 60 tall.
		float ratio = (( float ) this.okStyle.normal.background.width) * 1.0f / (( float ) this.okStyle.normal.background.height) * 1.0f;
		this.okPos.height = this.okPos.width / ratio;

		ratio = (( float ) this.noStyle.normal.background.width) * 1.0f / (( float ) this.noStyle.normal.background.height) * 1.0f;
		this.noPos.height = this.noPos.width / ratio;
	}

	public void ShowMessage( string messageToShow )
	{
		this.message = messageToShow;
	}
	
	void OnGUI()
	{	
		// A null or empty message draws nothing, which hides the popup.
		if ( this.message != null && this.message.Length > 0 )
		{
			GUI.skin = skin;
			GUI.depth = depth;

			if ( this.background != null )
			{
				GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), this.background );
			}
			
			boxRect = new Rect( Screen.width * 0.5f - boxwidth * 0.5f, Screen.height * 0.5f - boxheight * 0.5f, boxwidth, boxheight );
			
			if ( alignToOneThird )
			{
				// With Screen.height 600 and boxheight 100, the box top moves from 250 to 370.
				boxRect = new Rect( Screen.width * 0.5f - boxwidth * 0.5f, Screen.height * 0.7f - boxheight * 0.5f, boxwidth, boxheight );
			}

			GUI.Box( boxRect, string.Empty );
			
			// Button and message rects are relative to the box's top-left corner from here.
			GUI.BeginGroup( boxRect );

			if ( GUI.Button( this.okPos, string.Empty, this.okStyle ) )
			{
				// Clearing the message closes the popup from the next GUI pass.
				this.message = null;

				if ( this.audio != null )
				{
					this.audio.Play();
				}

				if ( this.caller != null )
				{
					this.caller.SendMessage( "ConfirmAction" );
				}
			}

			if ( GUI.Button( this.noPos, string.Empty, this.noStyle ) )
			{
				this.message = null;
				
				if ( this.audio != null )
				{
					this.audio.Play();
				}
				
				if ( this.caller != null )
				{
					this.caller.SendMessage( "CancelAction" );
				}
			}
			
			GUI.Label( this.messagePos, this.message, this.messageStyle);
			
			GUI.EndGroup();
			
			GUI.skin = null;
		}
	}
}
