/*
 * Keeps one SocialManager alive across scenes and links the player's Facebook and Twitter accounts
 * through the Prime31 plugin events. Facebook login runs in stages: open the session, request
 * publish permissions, then read the profile. Twitter login runs init, the login dialog, then a
 * user lookup. Each chain stores the returned IDs in PlayerPrefs and ends in SendSocialIDs, which
 * posts them to the game server. Shares post the message built in Awake. Each successful share
 * bumps the "t0" counter and notifies the MessageManager and TrophyManagement objects found by
 * name.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using Prime31;

public class SocialManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake to run; Instance returns null until then.
	/// </summary>
	private static SocialManager instance = null;
	public static SocialManager Instance { get { return instance; }}
	
	/// <summary>
	/// Built once in Awake, so a username saved later is not reflected until the object is
	/// recreated.
	/// </summary>
	private string template;
	private string txt = " sta giocando a #Drabetix #JukeLorlelixChallenge. Sfidalo in pista. ";
	private string imgPath = "Icon-144.jpg";
	private string link = "http://www.racechallenge.example?social";
	/// <summary>
	/// While true, the next successful Twitter request is treated as the user lookup; it starts
	/// true and is set true again on each login success.
	/// </summary>
	private bool requestingUserInformations = true;
	
	// text position
	public Rect textPosition;
	public Rect usernamePosition;
	
	// debug
	public bool showDetailLog = false;
	/// <summary>
	/// Set by PostTwitter so requestSucceededEvent can tell a post reply from a user lookup reply.
	/// </summary>
	private bool posting = false;
	private string TWUsername;
	
	public bool debug = false;
	public string friendID = string.Empty;
	
	/// <summary>
	/// If this is emptied, SendSocialIDs falls back to the "server" preference and then to
	/// debugserver.
	/// </summary>
	private string server = "https://www.racechallenge.example";
	public readonly string debugserver = "localhost:8888";
	public readonly string path = "/lorlelix.php?o=";
	public readonly string method = "userInfoSave&u=";
	private string url = string.Empty;
	
	// start
	private void Awake()
	{
		// singleton
		if(SocialManager.instance != null && SocialManager.instance != this)
        {
            // A duplicate destroys its whole GameObject and returns before building a template, so
            // the first instance keeps the singleton.
            GameObject.Destroy(this.gameObject);
            return;
        }
		else
		{
			SocialManager.instance = this;
			GameObject.DontDestroyOnLoad(this.gameObject);
		}
		
		// For example, a stored username "mario" becomes "Mario", followed by txt and link.
		template = UppercaseFirst(PlayerPrefs.GetString("username", string.Empty)) + txt + link;
	}
	
	// FB LOGIN
	public void loginFacebook()
	{
		//You need this -= and += because Unity is sucessfully retarded at removing event listeners before the instance is deleted
		FacebookManager.sessionOpenedEvent -= sessionOpenedEvent;
		// Removing each handler before adding it keeps exactly one subscription per event however
		// often login is called; removing a handler that was never added does nothing.
		FacebookManager.sessionOpenedEvent += sessionOpenedEvent;
		FacebookManager.reauthorizationSucceededEvent -= reauthorizationSucceededEvent;
		FacebookManager.reauthorizationSucceededEvent += reauthorizationSucceededEvent;
		FacebookManager.reauthorizationFailedEvent -= reauthorizationFailedEvent;
		FacebookManager.reauthorizationFailedEvent += reauthorizationFailedEvent;
		FacebookManager.graphRequestCompletedEvent -= graphRequestCompletedEvent;
		FacebookManager.graphRequestCompletedEvent += graphRequestCompletedEvent;
		FacebookManager.graphRequestFailedEvent -= facebookCustomRequestFailed;
		FacebookManager.graphRequestFailedEvent += facebookCustomRequestFailed;
		
		// Only read permission is requested here; publish permissions follow once
		// sessionOpenedEvent fires.
		FacebookAndroid.init( true );
        FacebookAndroid.loginWithReadPermissions( new[] { "email" } );
	}
	
	private void sessionOpenedEvent()
	{
        Debug.Log( "Successfully logged in to Facebook" );
        // Second login stage; the outcome arrives in reauthorizationSucceededEvent or
        // reauthorizationFailedEvent.
        FacebookAndroid.reauthorizeWithPublishPermissions( new[] { "publish_actions", "manage_friendlists" }, FacebookSessionDefaultAudience.Everyone );
	}
	
	private void facebookCustomRequestFailed( string error )
	{
		Debug.Log( "facebookCustomRequestFailed failed: " + error );
	}
	
	private void graphRequestCompletedEvent( object obj )
	{
		Debug.Log( "graphRequestCompletedEvent" );
		Prime31.Utils.logObject( obj );
	}
	
	private void restRequestFailedEvent( string error )
	{
		Debug.Log( "restRequestFailedEvent failed: " + error );
	}
	
	private void reauthorizationFailedEvent( string error )
	{
		Debug.Log( "reauthorizationFailedEvent: " + error );
		// Both reauthorization outcomes set FB to 1; only success goes on to fetch the profile.
		PlayerPrefs.SetInt("FB", 1);
		PlayerPrefs.Save();
	}
			
	private void reauthorizationSucceededEvent()
	{
		Debug.Log( "reauthorizationSucceededEvent" );
		PlayerPrefs.SetInt("FB", 1);
		PlayerPrefs.Save();
		
		//if you get this authorization, we can get all personal informations
		Facebook.instance.graphRequest( "me", completionHandlerPersonalInfo );
	}
	
	/// <summary>
	/// Reads the "id" entry of the Hashtable result, stores it as FBID, then starts the upload that
	/// also carries any stored Twitter values.
	/// </summary>
	private void completionHandlerPersonalInfo( string error, object result )
	{
		if( error != null )
			Debug.LogError( error );
		else
			Prime31.Utils.logObject( result );
		
		Hashtable userInfo = result as Hashtable;
		
		// iterate over hash
		foreach(DictionaryEntry i in userInfo)
		{
			Debug.Log("Key and value are "+i.Key+"   "+i.Value);
		}
		
		PlayerPrefs.SetString("FBID", userInfo["id"].ToString());
		PlayerPrefs.Save();
		
		StartCoroutine(SendSocialIDs());
	}
	
	public void PostFacebook()
	{
		// The reply arrives in completionHandlerPostFacebook.
		Facebook.instance.postMessage(template, completionHandlerPostFacebook);
	}
	
	private void completionHandlerPostFacebook(string error, object result)
	{
		if( error != null )
			Debug.LogError( error );
		else
		{
			Prime31.Utils.logObject( result );
			// new trophy for first share
			if (PlayerPrefs.GetInt("t0", 0) == 0)
			{
				// t0 counts successful shares across both networks. At 0 the trophy message is
				// shown, otherwise the points message; e.g. the first share sees 0 and leaves t0
				// at 1.
				if (GameObject.Find ("MESSAGE_MANAGER") != null && GameObject.Find ("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
					GameObject.Find ("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowArchivementMessage ("Complimenti hai sbloccato il trofeo: Fan - Piu' condividi, piu' punti ricevi");
			}
			else
			{
				if (GameObject.Find ("MESSAGE_MANAGER") != null && GameObject.Find ("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
					GameObject.Find ("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowMessage ("Complimenti, hai guadagnato punti per aver condiviso su Facebook Drabetix Juke Lorlelix Challenge");
			}
			
			// Incremented on every successful post whichever message was shown, before
			// TrophyManagement recomputes its status.
			PlayerPrefs.SetInt("t0", PlayerPrefs.GetInt("t0", 0) + 1);
			PlayerPrefs.Save();
			
			// reprocess club status
			if (GameObject.Find ("TROPHY_MANAGER") != null && GameObject.Find ("TROPHY_MANAGER").GetComponent<TrophyManagement>() != null)
				GameObject.Find ("TROPHY_MANAGER").GetComponent<TrophyManagement>().UpdateRemoteTrophyStatus ();
			}
	}
	
	public void logoutFacebook() 
	{
		FacebookAndroid.logout();
	}
	
	// START TWITTER
	public void loginTwitter()
	{
		//You need this -= and += because Unity is sucessfully retarded at removing event listeners before the instance is deleted
		TwitterAndroidManager.loginDidSucceedEvent -= loginDidSucceedEvent;
		// Same remove-then-add pattern as the Facebook handlers.
		TwitterAndroidManager.loginDidFailEvent -= loginDidFailEvent;
		TwitterAndroidManager.requestSucceededEvent -= requestSucceededEvent;
		TwitterAndroidManager.requestFailedEvent -= requestFailedEvent;
		TwitterAndroidManager.twitterInitializedEvent -= twitterInitializedEvent;
		
		TwitterAndroidManager.loginDidSucceedEvent += loginDidSucceedEvent;
		TwitterAndroidManager.loginDidFailEvent += loginDidFailEvent;
		TwitterAndroidManager.requestSucceededEvent += requestSucceededEvent;
		TwitterAndroidManager.requestFailedEvent += requestFailedEvent;
		TwitterAndroidManager.twitterInitializedEvent += twitterInitializedEvent;
		
		// Completion arrives in twitterInitializedEvent, which opens the login dialog.
		TwitterAndroid.init( "YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET" );
	}
	
	private void loginDidSucceedEvent( string username )
	{
		Debug.Log( "loginDidSucceedEvent.  username: " + username );
		// Spaces are stripped, and the same value is sent as both screen_name and user_id.
		TWUsername=username.Replace(" ", string.Empty);
		
		// The check uses the unstripped username.
		if (!string.IsNullOrEmpty (username))
		{
			// request user's informations by twitter screen_name
			var parameters = new Dictionary<string, string>();
			parameters.Add( "screen_name", TWUsername );
			parameters.Add( "user_id", TWUsername );
			TwitterAndroid.performRequest( "get", "/1.1/users/show.json", parameters );
			
			// Routes the users/show reply into the user-info branch of requestSucceededEvent.
			requestingUserInformations = true;
		}
	}
	
	private void loginDidFailEvent( string error )
	{
		Debug.Log( "loginDidFailEvent. error: " + error );
		// TW is set back to 1 only by a later twitterInitializedEvent.
		PlayerPrefs.SetInt("TW", 0);
		PlayerPrefs.Save();
	}
	
	//callback after a succesfull request
	private void requestSucceededEvent( object response )
	{
		Debug.Log( "requestSucceededEvent" );
		
		Prime31.Utils.logObject(response);
		
		// Both branches below read their fields from this Hashtable cast.
		Hashtable responseH = response as Hashtable;

		// id_str and profile_image_url are stored only when non-empty, so earlier values survive
		// blank fields; the flag is then cleared and the IDs are uploaded.
		if (requestingUserInformations)
		{
			if (!string.IsNullOrEmpty(responseH["id_str"].ToString()))
				PlayerPrefs.SetString("TWID", responseH["id_str"].ToString ());
			
			if (!string.IsNullOrEmpty(responseH["profile_image_url"].ToString()))
				PlayerPrefs.SetString("TWIMG", responseH["profile_image_url"].ToString ());

			PlayerPrefs.Save();
			requestingUserInformations = false;
			
			StartCoroutine(SendSocialIDs());
		}
			
	
		// Handles post replies only after the user lookup is done.
		if (!requestingUserInformations && posting)
		{
			Debug.Log("TWITTER MESSAGE->" + response.GetType() + ": " + responseH["message"]);
			foreach(DictionaryEntry i in response as Hashtable)
			{
				Debug.Log("Key  and  value are "+i.Key+"   "+i.Value);
			}		

			// A reply mentioning "duplicate" shows the error and returns before t0 is incremented
			// or trophies are refreshed.
			if (response.ToString ().ToLower ().Contains ("duplicate"))
			{
				if (GameObject.Find ("MESSAGE_MANAGER") != null && GameObject.Find ("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
					GameObject.Find ("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError ("Non e' possibile inviare messaggi identici in sequenza su Twitter.");
				return;
			}
		
			if (PlayerPrefs.GetInt("t0", 0) == 0)
			{
				if (GameObject.Find ("MESSAGE_MANAGER") != null && GameObject.Find ("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
					GameObject.Find ("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowArchivementMessage ("Complimenti hai sbloccato il trofeo: Fan - Piu' condividi, piu' punti ricevi");
			}
			else
			{
				if (GameObject.Find ("MESSAGE_MANAGER") != null && GameObject.Find ("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
					GameObject.Find ("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowMessage ("Complimenti, hai guadagnato punti per aver condiviso su Twitter Drabetix Juke Lorlelix Challenge");
			}
			
			// Shares the t0 counter with Facebook posts.
			PlayerPrefs.SetInt("t0", PlayerPrefs.GetInt("t0", 0) + 1);
			PlayerPrefs.Save();
			
			
			// reprocess club status
			if (GameObject.Find ("TROPHY_MANAGER") != null && GameObject.Find ("TROPHY_MANAGER").GetComponent<TrophyManagement>() != null)
				GameObject.Find ("TROPHY_MANAGER").GetComponent<TrophyManagement>().UpdateRemoteTrophyStatus ();
			
			// Cleared only on this non-duplicate path.
			posting = false;
		}
	}
	
	private void requestFailedEvent( string error )
	{
		Debug.Log( "requestFailedEvent. error: " + error );
	}
	
	private void twitterInitializedEvent()
	{
		
		Debug.Log( "twitterInitializedEvent" );
		// TW becomes 1 at init, before the user has completed the login dialog.
		PlayerPrefs.SetInt("TW", 1);
		PlayerPrefs.Save();
		
		TwitterAndroid.showLoginDialog();
	}
	
	private static string UppercaseFirst(string s)
	{
		// Check for empty string.
		if (string.IsNullOrEmpty(s))
		{
			// Null or empty returns empty; otherwise only the first character is uppercased, e.g.
			// "mario" becomes "Mario".
			return string.Empty;
		}
		// Return char and concat substring.
		return char.ToUpper(s[0]) + s.Substring(1);
	}
	
	public void PostTwitter()
	{
		// Must be set before postUpdate so the reply is recognised as a post.
		posting = true;
		TwitterAndroid.postUpdate( template );
	}
	
	public void logoutTwitter() 
	{	
		// The TW flag is cleared even when no session was open.
		if (TwitterAndroid.isLoggedIn())
			TwitterAndroid.logout();
		
		PlayerPrefs.SetInt("TW", 0);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Uploads the stored Facebook ID, Twitter ID and image URL for the saved username. Values go
	/// in the query string and the password goes in form field "p"; because a form is attached, WWW
	/// sends a POST. The server reply is only logged.
	/// </summary>
	private IEnumerator SendSocialIDs()
	{
		string fbid = PlayerPrefs.GetString ("FBID", string.Empty);
		string twid = PlayerPrefs.GetString ("TWID", string.Empty);
		string twimg = PlayerPrefs.GetString ("TWIMG", string.Empty);
		
		if (server == string.Empty)
			server = PlayerPrefs.GetString ("server", debugserver);
		
		// For username "mario" the query ends o=userInfoSave&u=mario, then the &fbid=, &twid= and
		// &twimg= parameters follow; missing IDs give empty values.
		url = (debug ? debugserver : server) + path + method + WWW.EscapeURL (PlayerPrefs.GetString ("username", "no_user"));
		WWWForm form = new WWWForm ();
		form.AddField ("p", PlayerPrefs.GetString ("password", "no_pass"));
		url += "&fbid=" + WWW.EscapeURL (fbid);
		url += "&twid=" + WWW.EscapeURL (twid);
		url += "&twimg=" + WWW.EscapeURL (twimg);
		
		if (string.IsNullOrEmpty (url))
			yield break;
		
		WWW www = new WWW(url, form);
		yield return www;
		
		// A transport error or an empty body logs a warning and ends the coroutine.
		if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text)) 
		{
			Debug.LogWarning(www.error);
			yield break;
		}
		
		// The trimmed reply with newlines removed is used only for the log line.
		string result = www.text.Trim().Replace("\n", string.Empty);
		
		Debug.Log ("Sending FBID & TWID for " + PlayerPrefs.GetString ("username", "no_user") + ". result:" + result);
		
		yield return null;
	}
}
