using UnityEngine;

// This attribute allows you to run the UI in the editor.
[ExecuteInEditMode]
public class AvatarIcon : MonoBehaviour {

	public Rect position;
	public Texture2D texture;
	public int depth;
	
	void OnGUI() {
		GUI.depth = depth;
		
		// draw avatar
		if(texture != null)
			GUI.DrawTexture(position, texture);
	}
	
}
