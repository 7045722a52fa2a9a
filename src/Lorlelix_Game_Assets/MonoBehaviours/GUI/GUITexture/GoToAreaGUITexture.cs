/*
 * On mouse release, loads the scene named by section followed by the stored device suffix; for
 * example, section "Shop" on the default device loads "ShopiPad".
 */
using UnityEngine;

[ExecuteInEditMode]
public class GoToAreaGUITexture : MonoBehaviour {
	
	public string section = null;
	
	private string device;
	

	void OnMouseUp() {
		device = PlayerPrefs.GetString("device", "iPad");
		
		Debug.Log("Going to scene " + section + device);
		Application.LoadLevel(section + device);
	}
}
