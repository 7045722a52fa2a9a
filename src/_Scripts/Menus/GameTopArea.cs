/*
 * Draws two top-corner bar textures scaled per device, with invisible buttons: the left opens the
 * pause menu, the right asks the main camera's controller for the next camera.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GameTopArea : MonoBehaviour {
	public Texture2D leftBar;
	public Texture2D rightBar;
	
	Rect leftBarPosition;
	Rect rightBarPosition;
	
	public GameObject pauseMenu;
	
	public int depth = 0;
	
	public GUIStyle noStyle;
	
	public bool debug = false;
	
	CarCamerasController controller;
	
	public Rect leftButtonRect, rightButtonRect;
	
	public GUIStyle buttonSkin;
	
    public float scaleFactor = 1.0f;
	
	void Awake(){
		controller = Camera.mainCamera.GetComponent<CarCamerasController>();
		
		string device = PlayerPrefs.GetString("device", "iPad");
		// An 800-pixel screen side or a stored device name containing "sp" gives 0.4, so a
		// 200-pixel bar draws 80 pixels wide.
		if(device.ToLower().Contains("sp") || Screen.width == 800 || Screen.height == 800)
			scaleFactor = 0.4f;
		else
			scaleFactor = 0.6f;
	}
	
	void OnGUI () {
		GUI.depth = depth;

		if(leftBar != null && rightBar != null){
			leftBarPosition = new Rect(0, 0, scaleFactor * leftBar.width, scaleFactor * leftBar.height);
			rightBarPosition = new Rect(Screen.width - scaleFactor * rightBar.width, 0, scaleFactor * rightBar.width, scaleFactor * rightBar.height);
			
			GUI.DrawTexture(leftBarPosition, leftBar);
			GUI.DrawTexture(rightBarPosition, rightBar);
			
			if (GUI.Button(leftButtonRect, string.Empty, buttonSkin)) {
				pauseMenu.SetActive(true);
				// Returning skips the right button for this frame once paused.
				return;
			}
			
			// Only x is recomputed, keeping the right button at the screen's right edge.
			rightButtonRect.x = Screen.width - rightButtonRect.width;
			if (GUI.Button(rightButtonRect, string.Empty, buttonSkin)) {
				controller.NextCamera();
			}
		}
	}
}
