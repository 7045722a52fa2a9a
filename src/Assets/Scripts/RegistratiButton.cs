/*
 * Registers a new account from a form of input fields and checkboxes. On click, OnGUI reads the
 * fields and runs a fixed sequence of checks. It then either shows the first error through
 * MESSAGE_MANAGER or starts the Register coroutine. Register stores the credentials in PlayerPrefs
 * and sends them to the server, with the password in a POST form field and the other values in the
 * query string. If the reply holds a minus-sign code, it shows the matching message and removes
 * the stored credentials; otherwise it loads the next scene with the device suffix.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode()]
public class RegistratiButton : MonoBehaviour {
  public GUIStyle style;
  public Rect position;
  public int depth;
  public GameObject usernameGO;
  public GameObject passwordGO;
  public GameObject emailGO;
  public GameObject nomeGO;
  public GameObject cognomeGO;
  public GameObject checkPrivacy;
  public GameObject checkCommercial;
  /// <summary>
  /// The error messages are public, so the inspector can replace them. Only one is shown at a time:
  /// the one for the first check that fails.
  /// </summary>
  public string nomeError = "Il campo nome è obbligatorio";
  public string cognomeError = "Il campo cognome è obbligatorio";
  public string emailError = "Il campo email è obbligatorio";
  public string emailNoAtError = "Il campo email non è valido";
  public string usernameError = "Il campo username è obbligatorio";
  public string passwordError = "Il campo password è obbligatorio";
  public string passwordLengthError = "Il campo password deve contenere almeno 8 caratteri";
  public string privacyError = "E' richiesto accettare l'informativa della privacy";
  public string gotoSection = string.Empty;
  public bool debug;
	/// <summary>
	/// Register falls back to the "server" PlayerPrefs value only when this is empty. The debug
	/// flag uses debugserver instead.
	/// </summary>
	private string server = "https://www.gameserver.example";
	public readonly string debugserver = "localhost:8888";
	/// <summary>
	/// path and method are joined into the request URL, with the escaped username placed directly
	/// after method.
	/// </summary>
	public readonly string path = "/lorlelix.php?o=";
	public readonly string method = "register&u=";
	
	public bool StatusBarShift = false;
	public bool ShiftToTop = false;
	
	private string url = string.Empty;
	private string device = "ipad";
	
  void OnGUI(){
		// Read on every GUI pass so the scene name built in Register uses the current stored
		// device. For example, "Home" plus "iPad" gives "HomeiPad".
		device = PlayerPrefs.GetString("device", "iPad");
		GUI.depth = depth;
		GUI.BeginGroup(new Rect(Screen.width == 1280 && Screen.height == 800  && StatusBarShift ? 0 : 0 , Screen.width == 1280 && Screen.height == 800  && StatusBarShift ? (ShiftToTop ? 12 : 24) : 0 , Screen.width, Screen.height));
		if(GUI.Button(position, string.Empty, style))
		{
			if(audio != null)
			{
				audio.Play();
			}
			
			// All five input objects need an InputTextField component, but only username and
			// password are tested for null here.
			if(usernameGO!=null && passwordGO!=null)
			{
				string username = usernameGO.GetComponent<InputTextField>().inputText;
				string password = passwordGO.GetComponent<InputTextField>().inputText;
				string nome = nomeGO.GetComponent<InputTextField>().inputText;
				string cognome = cognomeGO.GetComponent<InputTextField>().inputText;
				string email = emailGO.GetComponent<InputTextField>().inputText;
				// A missing privacy checkbox counts as not accepted, so a form that passes every
				// other check still fails on the privacy error.
				bool privacy = checkPrivacy!=null ? checkPrivacy.GetComponent<CheckBoxToggle>().status : false;
				

				
				string errorText = string.Empty;
				
				// The checks form one else-if chain, so only the first failure is reported. With
				// name and surname filled, the email "ana.example" gives the no-@ message and the
				// password is never checked.
				if(nome == null || nome.Length == 0)
				{
					errorText = nomeError;
				} else if((cognome == null || cognome.Length == 0) && errorText.Length == 0) {
					errorText = cognomeError;
				} else if((email == null || email.Length == 0) && errorText.Length == 0) {
					errorText = emailError;
				} else if(email.Length > 0 && !email.Contains("@")) {
					errorText = emailNoAtError;
				} else if((username == null || username.Length == 0) && errorText.Length == 0) {
					errorText = usernameError;
				} else if((password == null || password.Length == 0) && errorText.Length == 0) {
					errorText = passwordError;
				} else if(password != null && password.Length < 8) {
					errorText = passwordLengthError;
				} else if(!privacy) {
					errorText = privacyError;
				}
				
				if(errorText.Length > 0)
				{
					if(GameObject.Find("MESSAGE_MANAGER") != null)
					{
						if(GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
						{
							GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(errorText);
							// The group must be closed before the early return, or BeginGroup and
							// EndGroup would be unbalanced for this GUI pass.
							GUI.EndGroup();
							return;
						}
					}
					else
					{
						// Without a message manager the error is only logged. errorText stays
						// non-empty, so registration still does not start.
						Debug.LogWarning("Messagen manager NOT FOUND");
					}
				} 
				
				if(errorText.Length == 0) StartCoroutine(Register());
			}
    }
    GUI.EndGroup();
  }
  
  IEnumerator Register()
	{
			// The fields are read again here. StartCoroutine runs this code right away, so the
			// values match what OnGUI just validated.
			string username = usernameGO.GetComponent<InputTextField>().inputText;
			string password = passwordGO.GetComponent<InputTextField>().inputText;
			string nome = nomeGO.GetComponent<InputTextField>().inputText;
			string cognome = cognomeGO.GetComponent<InputTextField>().inputText;
			string email = emailGO.GetComponent<InputTextField>().inputText;
			bool commercial = checkCommercial!=null ? checkCommercial.GetComponent<CheckBoxToggle>().status : false;
						
			// Credentials are stored before the request and deleted on a network error or an error
			// code, so they remain only after a successful reply.
			PlayerPrefs.SetString("username", username);
			PlayerPrefs.SetString("password", password);
			PlayerPrefs.SetString("email", email);
			PlayerPrefs.Save();
			
			if(server == string.Empty)
			{
				server = PlayerPrefs.GetString("server", debugserver);
			}
	
			// Example with debug off and username "ana": the URL starts as server + path + method
			// + "ana". The escaped name, the escaped surname and the lower-cased, trimmed email
			// are appended after it.
			url = (debug ? debugserver : server) + path + method + WWW.EscapeURL(username);
			WWWForm form = new WWWForm();
			// The password goes in the form body as field p. Passing a form makes WWW send a POST.
			form.AddField("p", password);
			url += "&nome=" + WWW.EscapeURL(nome);
			url += "&cognome=" + WWW.EscapeURL(cognome);
			url += "&email=" + WWW.EscapeURL(email.ToLower().Trim());
			
			if(commercial)
			{
				// The flag is added only when the commercial checkbox is ticked; otherwise the
				// parameter is left out.
				url += "&commercial=1";
			}
			
		
	      
				if(string.IsNullOrEmpty(url))
				{
					
					yield break;
				}
				
				Debug.Log("Sending Registration from " + (debug ? debugserver : server) + path + method + username);
		
			  
				// Yielding the WWW pauses the coroutine until the response or an error arrives.
				WWW www = new WWW(url, form);
				
				yield return www;
				
						// A transport error shows the WWW error text and clears the stored
						// credentials.
						if(www.error != null)
						{
							
							Debug.LogWarning(www.error != null ? www.error : "server error, please try again.");
							
							if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
							{
								GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
							}
							
							PlayerPrefs.DeleteKey("username");
		           			PlayerPrefs.DeleteKey("password");
						
							
							PlayerPrefs.DeleteKey("email");
							PlayerPrefs.Save();
						}
		
						else
						{	
						

							// Any reply containing a minus sign is treated as an error code. The
							// codes are matched as substrings in the order shown, and the first
							// match wins: a reply holding both -6 and -1 reports the username
							// message. A reply with a minus sign but none of these codes shows an
							// empty message.
							if (www.text.Contains("-"))
							{
								string errorMessage = string.Empty;
								
								if (www.text.Contains("-6")) 
								{ 
									errorMessage = "Nome utente non disponibile.";
								} 
								else if (www.text.Contains("-7")) 
								{ 
									errorMessage = "Indirizzo email non disponibile. Se hai smarrito la password utilizza il tasto 'password smarrita' nell'area di login."; 
								}
								else if (www.text.Contains("-1")) 
								{ 
									errorMessage = "Email non valida"; 
								}
								else if (www.text.Contains("-2")) 
								{ 
									errorMessage = "Nome non valido"; 
								} 
								else if (www.text.Contains("-3")) 
								{ 
									errorMessage = "Username non valido"; 
								} 
								else if (www.text.Contains("-4")) 
								{ 
									errorMessage = "Cognome non valido"; 
								} 
								else if (www.text.Contains("-5")) 
								{ 
									errorMessage = "Password non valida"; 
								}
								
								if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
								{
									GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(errorMessage);
								}
								
								PlayerPrefs.DeleteKey("username");
		           				PlayerPrefs.DeleteKey("password");
						
								
								PlayerPrefs.DeleteKey("email");
								PlayerPrefs.Save();
								yield break;
							}
							
							//LOAD THE NEXT SCENE
							else if(gotoSection != null && gotoSection != string.Empty) 
							{
								// A reply without a minus sign counts as success. The next scene
								// name gets the device suffix, and nothing loads if gotoSection is
								// empty.
								Application.LoadLevel(gotoSection + device);
							}
						}
				
			yield break;
	}
}
