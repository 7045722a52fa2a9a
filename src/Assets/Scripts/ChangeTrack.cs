/*
 * Cycles track1 to track2 to track3 and back to track1 by loading the next level when a touch hits
 * this GUITexture or M is pressed; other level names load nothing.
 */
using UnityEngine;

public class ChangeTrack : MonoBehaviour 
{
	
	private GUITexture trackButton;
	
	void Start () 
	{
		trackButton = guiTexture;
	}
	
	
	void Update () 
	{
		for(int i = 0; i < Input.touchCount;i++)
		{
			Touch t = Input.GetTouch(i);
			// Every touch phase except Ended counts, so a held touch can request a load on each
			// frame until the level changes.
			if(t.phase != TouchPhase.Ended && trackButton.texture != null && trackButton.HitTest( t.position ))
			{
				if(Application.loadedLevelName == "track1")
					Application.LoadLevel("track2");
				else if(Application.loadedLevelName == "track2")
					Application.LoadLevel("track3");
				else if(Application.loadedLevelName == "track3")
					Application.LoadLevel("track1");
			}		
		}//end for
		
		if(Input.GetKeyDown(KeyCode.M))
			{
				
				if(Application.loadedLevelName == "track1")
					Application.LoadLevel("track2");
				else if(Application.loadedLevelName == "track2")
					Application.LoadLevel("track3");
				else if(Application.loadedLevelName == "track3")
					Application.LoadLevel("track1");
			}
	}//end Update
}
