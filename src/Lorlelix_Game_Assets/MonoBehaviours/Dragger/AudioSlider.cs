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
	
	// a press inside the slider takes it, then the value follows the finger from 0 (left) to 1 (right)
	void Slide(Vector2 screenPosition, bool pressed) {
		Vector2 point = new Vector2(screenPosition.x, Screen.height - screenPosition.y);
		if(pressed) {
			dragging = dims.Contains(point);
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
