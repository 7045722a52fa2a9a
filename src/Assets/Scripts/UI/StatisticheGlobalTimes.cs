/*
 * Downloads a global leaderboard of times, gets an avatar picture for each listed user, and draws
 * both columns with the immediate-mode GUI. Awake starts GetChart, which fills the parallel lists
 * records, userIDs, userInformations and userImages with one entry per row, giving every row the
 * built-in "a0" image first. For each row it then takes a cached avatar file from the avatar
 * manager, or starts a GetAvatar coroutine once per distinct user, which later replaces that
 * user's image. OnGUI reads the lists every frame, so rows appear when the chart arrives and
 * pictures swap in as downloads finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

[ExecuteInEditMode()]
public class StatisticheGlobalTimes : MonoBehaviour {

	/// <summary>
	/// Non-empty, so the stored "server" preference is read only if this is ever emptied; debug
	/// sends every request to debugserver instead.
	/// </summary>
	private string server="https://game-server.example";
	public readonly string debugserver = "localhost:8888";
	public readonly string path = "/lorlelix.php?o=";
	public readonly string method = "chart";
	public readonly string methodAvatar = "avatar&get=";

    private string url = string.Empty;

	/// <summary>
	/// Parallel lists indexed by row: records, userIDs, userInformations and userImages each get
	/// one entry per chart record, in the same order.
	/// </summary>
	private ArrayList records = new ArrayList();
	private ArrayList userIDs = new ArrayList();
	private ArrayList userImages = new ArrayList();
	/// <summary>
	/// User ids whose avatar download has already started, so a user listed on several rows
	/// triggers only one request.
	/// </summary>
	private ArrayList downloadListAvatars = new ArrayList();
	private ArrayList userInformations = new ArrayList();

	/// <summary>
	/// Screen rect of the first avatar icon; Awake overwrites its size with iconSize, and OnGUI
	/// moves it down by userImagesDeltaY for each row.
	/// </summary>
	public Rect userImagesStartPosition;
	public float userImagesDeltaY;
	
	public int avatarSize = 64;
	public int iconSize = 48;
	public AvatarsManager am;
	public Texture2D avatarMask;
	/// <summary>
	/// Pixels of avatarMask, read once in Awake; GetAvatar indexes them as an avatarSize by
	/// avatarSize grid, so the mask must hold at least avatarSize squared pixels.
	/// </summary>
	private Color32[] mask;

	/// <summary>
	/// When true, every cached avatar file is deleted before loading, which forces a fresh download
	/// for each user.
	/// </summary>
	public bool flushCache = true;
	public bool debug = false;
	
	void Awake(){
		
		userImagesStartPosition.width = iconSize;
		userImagesStartPosition.height = iconSize;
		
		// avatarMask must be assigned, since its pixels are read here.
		mask = avatarMask.GetPixels32();
		
		if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
		{
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowServerConnection();
		}
		
		// The scene's avatar manager replaces the inspector value only when it is found; GetChart
		// and GetAvatar both need am to be set.
		if(GameObject.Find("AVATARS_MANAGER") != null && GameObject.Find("AVATARS_MANAGER").GetComponent<AvatarsManager>() != null)
		{
			am = GameObject.Find("AVATARS_MANAGER").GetComponent<AvatarsManager>();
		}
		StartCoroutine("GetChart");
	}
	
	/// <summary>
	/// Requests avatar info for one user and sets that user's row image; position is the userImages
	/// row that gets the built-in fallback images.
	/// </summary>
	private IEnumerator GetAvatar(string userID, int position)
	{
        Debug.Log("Requesting info for user " + userID);
		
		if(server == string.Empty)
		{
			server = PlayerPrefs.GetString("server",debugserver);
		}
		
        // The user id is URL-escaped into the query and the username follows as u, while the
        // password goes in the POST body as p.
        string urlAvatar = (debug ? debugserver : server) + path + methodAvatar + WWW.EscapeURL(userID);
		
		urlAvatar += "&u=" + WWW.EscapeURL(PlayerPrefs.GetString("username","no_user"));
		WWWForm form = new WWWForm();
		form.AddField("p", PlayerPrefs.GetString("password","nopass"));
		
		Debug.Log("Contacting :" + (debug ? debugserver : server) + path + methodAvatar + userID);
        //RUN THE URL THROUGH THE WWW CLASS TO DOWNLOAD IT
        WWW www = new WWW(urlAvatar, form);
        yield return www;
     
        //CHECK TO SEE IF THE DOWNLOAD WORKED
        if (www.error != null || www.text == null || www.text == string.Empty)
        {
            Debug.LogWarning(www.error);
			
			if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
			{
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
			}
			
            yield break;
        }

        // After newlines are stripped, the reply holds three ';'-separated fields: an id for a
        // social picture URL, a direct image address and a built-in icon number; with fewer
        // fields, both addresses stay empty and the icon stays "0".
        string avatarInfo = www.text.Trim().Replace("\n",string.Empty);

		Debug.Log("Requesting image for user " + avatarInfo);
		

        string [] avatarInfoArray = avatarInfo.Split(';');

        string iconAddressFB = string.Empty;
		string iconAddressTW = string.Empty;
		
        string iconName = "0";

        if(avatarInfoArray.Length >= 3)
        {
            iconAddressFB = (avatarInfoArray[0]);
            iconAddressTW = (avatarInfoArray[1]);
            iconName = (avatarInfoArray[2]);
        }

		// Empty, "0" and "1" all count as no address; with neither address set, the resource "a"
		// plus the icon number is loaded, e.g. icon "7" loads "a7".
		if((iconAddressFB.Length == 0 || iconAddressFB == "0" || iconAddressFB == "1") && (iconAddressTW.Length == 0 || iconAddressTW == "0" || iconAddressTW == "1"))
		{
			Debug.Log("Loading avatar image a" + iconName);
			userImages[position] = Resources.Load("a" + iconName);
		}
		else
		{
			
			// The first field wins when both are set, and it is turned into a square picture
			// request of avatarSize pixels.
			if(iconAddressFB.Length >0 && iconAddressFB != "0" && iconAddressFB != "1")
			{
				avatarInfo = "http://graph.facebook.com/" + iconAddressFB + "/picture?width=" +avatarSize +"&height=" + avatarSize ;
				Debug.Log("Loading avatar FB image  " + avatarInfo);
			}
			else
			if(iconAddressTW.Length >0 && iconAddressTW != "0" && iconAddressTW != "1")
			{
				avatarInfo = iconAddressTW;
			}
			
			www = new WWW (avatarInfo);
			yield return www;
	     
	        //CHECK TO SEE IF THE DOWNLOAD WORKED
	        if (www.error != null || string.IsNullOrEmpty(www.text))
	        {
	            Debug.LogWarning(www.error);

				Debug.Log("Loading avatar image a" + iconName);
				userImages[position] = Resources.Load("a" + iconName);

	            yield break;
	        }

	 		Texture2D tx = www.texture;
			

			// Builds a new avatarSize square texture: where the mask pixel is fully opaque the
			// downloaded pixel shows through, and anywhere else the mask's own pixel is kept; e.g.
			// with avatarSize 64, pixel (3,2) reads mask[2*64+3], which is mask[131].
			Texture2D txMasked = new Texture2D(avatarSize,avatarSize,TextureFormat.ARGB32,false);

			for(int i = 0;i < avatarSize; i ++)
			{
		 		for(int j = 0;j < avatarSize; j ++)
		 		{
					Color pixelMasked = mask[j * avatarSize + i];
					if(pixelMasked.a < 1)
					{
						txMasked.SetPixel(i,j, pixelMasked );
					}
					else
					{
						txMasked.SetPixel(i,j, tx.GetPixel(i,j));
					}
					
				}
			}

			txMasked.Apply();
		
			// The masked result is saved as avatar_<id>.png, so GetChart can load it next time
			// unless flushCache deletes it.
			am.SaveTextureToFile(txMasked, "avatar_" + userID + ".png");

			// Gives the image to every row with this user id, because only one download is started
			// per id.
			int row = 0;

			foreach ( string fid in userIDs)
			{
				if(fid == userID)
				{
					userImages[row] = txMasked;
				}
				row ++;
			}

		}
	
    }
		

	/// <summary>
	/// Fetches the chart, builds the row lists and resolves an image for each row, then hides the
	/// connection message that Awake showed.
	/// </summary>
	private IEnumerator GetChart()
	{
		if(server == string.Empty)
		{
			server = PlayerPrefs.GetString("server",debugserver);
		}

		url = (debug ? debugserver : server) + path + method;

        if (string.IsNullOrEmpty(url))
        {
           yield break;
        }
		
		Debug.Log("Getting chart from " + url);
        //RUN THE URL THROUGH THE WWW CLASS TO DOWNLOAD IT
        WWW www = new WWW(url);
        yield return www;

        //CHECK TO SEE IF THE DOWNLOAD WORKED
        if (www.error != null || string.IsNullOrEmpty(www.text))
        {
            Debug.LogWarning(www.error);
			
			if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
			{
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
			}
            yield break;
        }
		
		
		userInformations.RemoveRange(0,userInformations.Count);
        // Records are separated by '#' and each has the form "time^id;info"; for example
        // "83.5^42;x" gives time "83.5", id "42" and info "x".
        string recordsString = www.text.Trim().Replace("\n",string.Empty);

        Debug.Log("Received " + recordsString);

        string [] recordsSplitted = recordsString.Split('#');
		
		int counter = 0;

		foreach( string rs in recordsSplitted)
		{
			string [] values = rs.Split('^');
			
			Debug.Log("Analyzing " + rs );
			
			// The placeholder "0^0" makes an empty row with "-" values and the default image.
			if(rs.CompareTo("0^0") == 0)
			{
				records.Add("-");
				userIDs.Add("-");
				userInformations.Add(";;;");
				userImages.Add(Resources.Load("a0"));
			}
			else
			{
				
				// A time of "0" is stored as "-"; the part after '^' must contain a ';' so that
				// both the id and the info exist.
				records.Add(values[0] == "0" ? "-" : values[0]);
				userIDs.Add(values[1].Split(';')[0]);
				userInformations.Add(values[1].Split(';')[1]);
				userImages.Add(Resources.Load("a0"));
			}
		}
		
		// counter is the row index for userIDs and matches the order in which the lists were
		// filled.
		counter = 0;
		
		foreach(string uid in userIDs)
		{
				
			if(flushCache)
			{
				am.DeleteTexture("avatar_" + uid + ".png");
			}
			
			// A cached file fills the row at once; otherwise a download starts unless one for this
			// id is already running.
			Texture2D tx = am.LoadTexturefromFile("avatar_" + uid + ".png",avatarSize);
			
			if(tx == null)
			{
				Debug.Log("Texture avatar_" + uid + ".png not found");
				
				bool found = false;
			
				foreach(string fid in downloadListAvatars)
				{
					Debug.Log ("Comparing " + fid + " with" + uid);
					if(fid == uid)
					{
						found = true;
						Debug.Log ("Break " + fid + " cause already downloading...");
						break;
					}
				}
				
				if(!found)
				{
					Debug.Log("Getting Avatar for:" + uid);
					
					// Placeholder ids ("0", blank or containing "-") are never requested, so those
					// rows keep image "a0".
					if(uid != "0" && uid.Trim().Length > 0 && uid.Contains("-") == false)
					{
						downloadListAvatars.Add(uid);
						StartCoroutine(GetAvatar(uid, counter));
					}
					
				}
			}
			else
			{
				userImages[counter] = tx;
				Debug.Log("Getting CACHED Avatar for:" + uid);
			}
		
		
			counter ++;
		
		}
		
		if(GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
		{
			
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().Hide();
		}
	}

	public GUIStyle style;
	public GUIStyle recordStyle;
	public Rect startingPosition;
	public int depth;

	public int recordDisplacementX = 10;
	public int deltaY = 10;
	
	public bool StatusBarShift;
	public bool ShiftToTop;
	

	/// <summary>
	/// Formats seconds as mm:ss:fff with zero padding and keeps only the last two minute digits;
	/// e.g. 59.25 gives minutes 0, seconds 59 and fraction 250, so the result is "00:59:250".
	/// </summary>
	string FormatTime(float time)
	{
		int minutes = Mathf.FloorToInt(time / 60);
		int seconds = Mathf.FloorToInt(time - minutes * 60);
		float fraction = time - Mathf.Floor(time); 
		
		fraction = Mathf.Floor(fraction * 1000);
		
		string ms = "00" + minutes.ToString();
		ms = ms.Substring(ms.Length-2);
		
		string ss = "00" + seconds.ToString();
		ss = ss.Substring(ss.Length-2);
		
		string rs = "000" + fraction.ToString();
		rs = rs.Substring(rs.Length-3);
		
		string r = ms + ":" + ss + ":" + rs;
		
		return r;
	}

	void OnGUI () {
		
		GUI.depth = depth;
		
		// On an exact 1280x800 screen with StatusBarShift set, everything moves down by 12 pixels
		// when ShiftToTop is set, or by 24 otherwise.
		GUI.BeginGroup((Screen.width==1280 && Screen.height==800 && StatusBarShift) ? new Rect(0,(ShiftToTop ? 12: 24),Screen.width,Screen.height) : new Rect(0,0,Screen.width,Screen.height));
		
		Rect pos = new Rect(startingPosition.x, startingPosition.y, startingPosition.width,startingPosition.height);


		
		// y advances before each row, so the first row sits one deltaY below startingPosition;
		// names go at startingPosition.x and times at the fixed x recordDisplacementX.
		for (int i = 0; i < records.Count; i++) {
			pos.y += deltaY;
			pos.x = startingPosition.x;
		
			// Ids of two characters or fewer, such as "-", are shown as "-".
			GUI.Label(pos, userIDs[i].ToString().Length > 2 ? userIDs[i].ToString() : "-",  style);
			pos.x = recordDisplacementX;
			// A "-" time is drawn as "0", which is 00:00:000; parsing uses the invariant culture
			// so a '.' decimal point reads the same on every locale.
			string rtime = (string.Compare(records[i] + string.Empty,  "-") == 0) ? "0" : records[i].ToString();
			rtime = FormatTime(float.Parse(rtime, CultureInfo.InvariantCulture));
			GUI.Label(pos, rtime,  recordStyle);
		}
		
		
		pos = new Rect(userImagesStartPosition.x, userImagesStartPosition.y, userImagesStartPosition.width,userImagesStartPosition.height);
		
		// Images are drawn in their own column, one userImagesDeltaY step per row, scaled and
		// cropped to fill the icon rect.
		for (int i = 0; i < userImages.Count; i++) {
			pos.y += userImagesDeltaY;
			GUI.DrawTexture(pos, userImages[i] as Texture2D,ScaleMode.ScaleAndCrop);
		}
		

		GUI.EndGroup();
	}
}
