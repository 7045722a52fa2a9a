/*
 * Forces portrait orientation, then draws five text fields with fixed text and a button that loads
 * the scene at build index 1.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class RegistrationForm : MonoBehaviour {
	
	public Rect rectNome;
	public Rect rectCognome;
	public Rect rectUsername;
	public Rect rectEmail;
	public Rect rectPassword;
	public Rect rectShowPassword;
	
	void Awake()
	{
		// This runs in Awake, so the orientation is set before the first OnGUI draw.
		Screen.orientation = ScreenOrientation.Portrait;
	}
	
	void OnGUI()
	{
		GUI.TextField(rectNome, "nome");
		GUI.TextField(rectCognome, "rectCognome");
		GUI.TextField(rectUsername, "rectUsername");
		GUI.TextField(rectEmail, "rectEmail");
		GUI.TextField(rectPassword, "rectPassword");
		
		if(GUI.Button(rectShowPassword, "mostrapassword"))
		{
			Application.LoadLevel(1);
		}
		
	}
}
