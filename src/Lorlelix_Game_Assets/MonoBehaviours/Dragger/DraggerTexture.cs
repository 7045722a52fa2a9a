/*
 * Draws a handle texture whose x position follows a stored value, measured from the slider
 * manager's left edge; every GUI pass recomputes the position from currentValue before drawing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DraggerTexture : MonoBehaviour {
	
	public Texture2D dragger;
	public float currentValue;
	public Rect movingArea;
	public int depth;
	public int startingX;
	public string valueName;
	public AudioSlider manager;
	
	void Awake() {
		startingX = (int) manager.dims.x;
		currentValue = PlayerPrefs.GetFloat(valueName, 1);
		// Example: startingX 100, movingArea.width 20 and a value of 0.5 put the handle at x =
		// 110.
		movingArea.x = startingX + movingArea.width * currentValue;
	}
	
	
	void OnGUI() {
		GUI.depth = depth;
		movingArea.x = startingX + movingArea.width * currentValue;
		GUI.DrawTexture(movingArea, dragger);
	}
}
