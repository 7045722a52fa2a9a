/*
 * Sends a challenge to another player and reacts to the reply. ChallengeUser starts a coroutine
 * that posts the stored credentials together with the friend's name and a random flag. Progress
 * and errors are shown through MessageManager when one exists. On success it loads the scene named
 * gotoSection plus the device stored in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChallengeManager : MonoBehaviour {
	
	
	public bool debug;
	/// <summary>
	/// Messages for the numeric server error codes handled in ChallengeUserCoroutine; they are
	/// public, so they can be set in the Inspector.
	/// </summary>
	public string ERROR_MISSING_CREDENTIALS="Nome utente e/o password mancanti, effettuare nuovamente il login.";
	public string ERROR_WRONG_CREDENTIALS="Nome utente e/o password errati, effettuare nuovamente il login.";
	public string ERROR_USER_NOT_FOUND="L'utente non è più disponibile per giocare a Rally Sfida Pro.";
	public string ERROR_SERVER="Errore del server, prova tra qualche minuto.";
	public string ERROR_TOO_FAST_RECHALLENGE="Non è possibile sfidare nuovamente il giocatore, attendere alcuni minuti.";
	
	
	private string server= "https://www.carsfida.example";
	public readonly string debugserver= "localhost:8888";
	
	public readonly string path="/lorlelix.php?o=";
	public readonly string method="challenge&u=";
	
	public string gotoSection="MenuPlayScene"; // default section to load
	
	private string device="iPad"; // default device
	
	private string url=string.Empty;
	
	/// <summary>
	/// Challenges a named player; the same as passing random false.
	/// </summary>
	public void ChallengeUser(string username)
	{	
		StartCoroutine(ChallengeUserCoroutine(username,false));
	}
	
	public void ChallengeUser(string username, bool random)
	{	
		StartCoroutine(ChallengeUserCoroutine(username,random));
	}
	
		IEnumerator ChallengeUserCoroutine(string friendName, bool random)
	{
			// Getting device value from prefs
			device=PlayerPrefs.GetString("device","iPad");
	
		// Trimmed, so a name made only of spaces counts as empty and stops the request.
		friendName=friendName.Trim();
		
		
		if(GameObject.Find("MESSAGE_MANAGER")!=null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>()!=null)
		{
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowMessage("Invio sfida in corso...");
		}
		
		
		if(friendName==string.Empty)
		{
			Debug.LogWarning("Friend to challenge requested is empty: "+friendName);
			yield break;
		}
		
		// server starts with a preset value, so PlayerPrefs is read only if it is empty.
		if(server==string.Empty)
		{
			server=PlayerPrefs.GetString("server",debugserver);
		}
		
		// The query carries u (escaped username), f (escaped friend) and r, "1" for random or "0";
		// the password goes in POST field "p". For example, random true for "ann" ends the URL
		// with "&f=ann&r=1".
		url=((debug==true)? debugserver : server)+path+method;

		url+=WWW.EscapeURL(PlayerPrefs.GetString("username","no_user"));
		WWWForm form=new WWWForm();
		form.AddField("p",PlayerPrefs.GetString("password","nopass"));
			
		url+= "&f="+WWW.EscapeURL(friendName);
		url+= "&r="+((random==true)? "1" : "0");
		
		if(url==string.Empty)
			yield break;
		
		Debug.Log("Sending Challenge: "+url);
		
		
		WWW www= new WWW(url,form);
		yield return www;
		
		// An empty reply and a network error are handled the same way: logged, shown, and no scene
		// is loaded.
		if(www.error!=null || string.IsNullOrEmpty(www.text))
		{
				Debug.LogWarning(www.error);
			if(GameObject.Find("MESSAGE_MANAGER")!=null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>()!=null)
		{
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
		}	
			yield break;
		}
		
		string result=www.text.Trim().Replace("\n",string.Empty);
		
		Debug.Log("Challenge manager request resutl: "+result);
		// A reply containing "ERROR" is matched by substring in the order -1, -2, -3, -4, -500,
		// and the first match picks the message. For example, "ERROR -4" shows the re-challenge
		// message; if nothing matches, an empty message is shown.
		if(result.Contains("ERROR"))
		{	
			string error=string.Empty;
			if(result.Contains("-1"))
				error=ERROR_MISSING_CREDENTIALS;
			else if(result.Contains("-2"))
				error=ERROR_WRONG_CREDENTIALS;
			else if(result.Contains("-3"))
				error=ERROR_USER_NOT_FOUND;
			else if(result.Contains("-4"))
				error=ERROR_TOO_FAST_RECHALLENGE;
			else if(result.Contains("-500"))
				error=ERROR_SERVER;
			
			
			if(GameObject.Find("MESSAGE_MANAGER")!=null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>()!=null)
		{	
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(error);
		}
		
			yield break;
		}else
		{
    		            if(GameObject.Find("MESSAGE_MANAGER")!=null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>()!=null)
		    {	
			    GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowMessage("Hai sfidato:"+friendName+".");
		    }
		
   			// Challenge saved successfully, loading section
			Application.LoadLevel(gotoSection+device);
		}
		
		yield return null;
	}
}
