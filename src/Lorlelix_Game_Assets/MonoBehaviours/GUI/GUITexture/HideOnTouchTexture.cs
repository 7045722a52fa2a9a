/*
 * An overlay that switches off a caller object while it is active and turns that object back on
 * when the overlay is disabled. The overlay hides itself, or its parent, when it is clicked or on
 * any left mouse press.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HideOnTouchTexture : MonoBehaviour {
	
	public GameObject caller = null;
	public bool hideParent = false;
	
	void OnEnable() {
		if(caller != null) {
			caller.SetActive(false);
		}
	}
	
	void OnDisable() {
		if(caller != null) {
			caller.SetActive(true);
		}
	}
	
	void OnMouseUp() {
		if(audio != null) {
			audio.Play();
		}
		
		if(hideParent) {
			// With hideParent set, this transform must have a parent.
			transform.parent.gameObject.SetActive(false);
		} else {
			gameObject.SetActive(false);
		}
	}
	
	void OnGUI() {
		// This fires on any left press during GUI, not only over this object, so a tap anywhere
		// dismisses the overlay.
		if(Input.GetMouseButtonDown(0)){
            if(audio != null) {
				audio.Play();
			}
			if(hideParent) {
				transform.parent.gameObject.SetActive(false);
			} else {
				gameObject.SetActive(false);
			}
        }
	}
}
