using UnityEngine;

[ExecuteInEditMode]
public class AudioSlider : MonoBehaviour {
	
	public Rect dims;
	public DraggerTexture dragger;
	bool dragging = false;
	
	void Update() {
		if(Input.GetMouseButtonDown(0)) {
			Slide(Input.mousePosition, true);
		}
		
		foreach(Touch touch in Input.touches) {
			Slide(touch.position, touch.phase == TouchPhase.Began);
			if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				dragging = false;
			}
		}
	}
	
	// a press on the slider's row takes it, then the value follows the finger: 0 at its left end or before, 1 at its right end or after
	void Slide(Vector2 screenPosition, bool pressed) {
		Vector2 point = new Vector2(screenPosition.x, Screen.height - screenPosition.y);
		if(pressed) {
			dragging = point.y >= dims.y && point.y < dims.y + dims.height;
		}
		if(!dragging) {
			return;
		}
		
		float value = Mathf.Clamp01((point.x - dims.x) / dims.width);
		dragger.currentValue = value;
		PlayerPrefs.SetFloat(dragger.valueName, value);
		PlayerPrefs.Save();
		
		if(dragger.valueName == "music" && GameObject.Find("MENU_MANAGER") != null && GameObject.Find("MENU_MANAGER").audio != null) {
			GameObject.Find("MENU_MANAGER").audio.volume = value;
		}
	}
}
