/*
 * Fetches the player's challenge list from a server and draws it as a scrollable IMGUI list of
 * name buttons, each with an avatar and three status lights. Awake starts GetChallenges, which
 * posts the stored credentials and splits the reply into '#'-separated records of ';'-separated
 * fields, one dictionary per record. It fills challenges, userIDs and userImages so that index n
 * always means row n, loads cached avatars or starts GetAvatar downloads, and sets two invite
 * counters. It then starts CalculateChallengesStatus, which fills pallini0-2. The loading flag
 * hides the rows in OnGUI and blocks OnApplicationFocus from refetching until the status pass ends
 * or the fetch fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

[ExecuteInEditMode]
public class ElencoSfide : MonoBehaviour
{
	/// <summary>
	/// Keys of each challenge dictionary, listed in the exact order GetChallenges reads the fields;
	/// reordering the Add calls changes which value lands under which key.
	/// </summary>
	public static string FIELD_FRIEND_IS_U1 = "u1"; 
    public static string FIELD_USERNAME = "username"; 
    public static string FIELD_USERID = "userid"; 
	public static string FIELD_FBID = "fbID"; 
	public static string FIELD_TWID = "twID"; 
	public static string FIELD_ICON = "icon"; 
	public static string FIELD_U1_T0 = "u1_t0"; 
	public static string FIELD_U1_T1 = "u1_t1"; 
	public static string FIELD_U1_T2 = "u1_t2"; 
	public static string FIELD_U2_T0 = "u2_t0"; 
	public static string FIELD_U2_T1 = "u2_t1"; 
	public static string FIELD_U2_T2 = "u2_t2"; 
	public static string FIELD_TRACK0 = "track_t0"; 
	public static string FIELD_TRACK1 = "track_t1"; 
	public static string FIELD_TRACK2 = "track_t2"; 
	public static string FIELD_TRACK_VERSE0 = "track_dir0"; 
	public static string FIELD_TRACK_VERSE1 = "track_dir1"; 
	public static string FIELD_TRACK_VERSE2 = "track_dir2"; 
	public static string FIELD_TRACK_SKY0 = "track_sky0"; 
	public static string FIELD_TRACK_SKY1 = "track_sky1"; 
	public static string FIELD_TRACK_SKY2 = "track_sky2"; 
	public static string FIELD_RANDOMUSER = "match_randomuser"; 
	public static string FIELD_SESSION = "match_session"; 
	public static string FIELD_MATCH_TIME = "match_time"; 
	public static string FIELD_MATCH_POINTS = "match_points"; 
	public static string FIELD_MATCH_WINNER = "match_winner"; 

	/// <summary>
	/// Used unless debug is set; if it is empty, GetChallenges replaces it with the "server"
	/// PlayerPrefs value, falling back to debugserver.
	/// </summary>
	private string server = "https://www.challenge-server.example";
	public  readonly    string debugserver = "localhost:8888"; 
    /// <summary>
    /// path, then method, then the escaped username are appended to the server to form the request
    /// URL.
    /// </summary>
    public readonly string path = "/lorlelix.php?o=";
    public readonly string method = "challengelist&u=";
    private string url = string.Empty;
	public bool debug;
	public GUISkin skin;
	public GUIStyle userNameStyle;
    public int depth;
    /// <summary>
    /// One Dictionary&lt;string,string&gt; per accepted record, replaced by a new list at the start
    /// of every fetch.
    /// </summary>
    public ArrayList challenges = new ArrayList();
    public int rowTextDeltaX = 20;
    public int rowTextDeltaY = 10;
    public int rowHeight = 20;
    public int rowsDeltaY = 10;
	private string device = "iPad";
    public string gotoPlaySection = "GameScene";
    public string gotoDetailsSection = "MenuFinePartitaSceneiPad";
	public Rect scrollRect;
	public Rect scrollRectPosition;
	private Vector2 scrollPosition;
	public GUIStyle rowTextStyle;
	public Rect iconPos;
	/// <summary>
	/// Parallel to challenges and userIDs: entry n is the avatar for row n, or null until loaded,
	/// in which case OnGUI draws the built-in icon.
	/// </summary>
	public ArrayList userImages = new ArrayList();
    public ArrayList userIDs = new ArrayList();
	/// <summary>
	/// Raw records from the last reply; the front entries are rewritten so that index n holds the
	/// record for row n, which OnGUI stores in PlayerPrefs on click.
	/// </summary>
	private string[] challengesArray;
    private bool loading;
    public PlayNumeroInviti numberInvitiRandom;
    public PlayNumeroInviti numberInvitiMade;
	public int lightDeltaBetween = 5;
	/// <summary>
	/// Indexed by the light codes in pallini0-2: 0 neither side has a time, 1 only one side has a
	/// time, 2 the local player's time is lower or equal, 3 the opponent's time is lower.
	/// </summary>
	public Texture2D[] pallinoTextures;
	public Rect lightsRect;
	private int rowMatchStatus;
	private int kind;
	public bool flushCache;
    public AvatarsManager am;
    public Texture2D avatarMask;
    /// <summary>
    /// Read once in Awake and indexed in GetAvatar as p * avatarSize + i, so avatarMask must be
    /// readable and hold at least avatarSize by avatarSize pixels.
    /// </summary>
    private Color32[] mask;
    public int avatarSize = 64;
	/// <summary>
	/// One light code per challenge row for tracks 0, 1 and 2, sized and filled by
	/// CalculateChallengesStatus.
	/// </summary>
	public int[] pallini0;
	public int[] pallini1;
	public int[] pallini2;
    /// <summary>
    /// Last scroll offset seen by OnGUI; scrolled is true only for the GUI pass in which the offset
    /// changed.
    /// </summary>
    private float deltaY;
    private bool scrolled;
    /// <summary>
    /// On a 1280x800 screen with StatusBarShift set, the GUI group is moved down 12 px if
    /// ShiftToTop is set, and 24 px otherwise.
    /// </summary>
    public bool StatusBarShift;
    public bool ShiftToTop;
    public ArrayList downloadListAvatars = new ArrayList();	// images currently being downloaded, avoids multiple ongoing downloads for the same avatar.
	
	void Awake()
	{
		// The device suffix is appended to gotoDetailsSection when loading the details scene, for
		// example "MenuFinePartitaSceneiPad" plus "iPad".
		device = PlayerPrefs.GetString("device","iPad");
        // Awake needs avatarMask assigned; am must also be found here, since GetChallenges and
        // GetAvatar call it without a check.
        mask = avatarMask.GetPixels32();
		if(GameObject.Find("MESSAGE_MANAGER")!=null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>()!=null)
        {
            GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowServerConnection();
        }
        if (GameObject.Find("AVATARS_MANAGER") != null && GameObject.Find("AVATARS_MANAGER").GetComponent<AvatarsManager>() != null)
        {
            am = GameObject.Find("AVATARS_MANAGER").GetComponent<AvatarsManager>();
        }
        StartCoroutine(GetChallenges());
	}
	
	IEnumerator GetChallenges()
	{
		// Emptying the lists before the request lets a refetch from OnApplicationFocus start again
		// from an empty state.
		loading = true;
		challenges.RemoveRange(0,challenges.Count);
		challenges = null;
		challenges = new ArrayList();
		downloadListAvatars.RemoveRange(0,downloadListAvatars.Count);
        if (server == string.Empty)
            server = PlayerPrefs.GetString("server", debugserver);
		// Example: username "a b" with debug off gives server +
		// "/lorlelix.php?o=challengelist&u=a+b".
		url = (debug?debugserver:server) + path + method + WWW.EscapeURL(PlayerPrefs.GetString("username", "1"));
		WWWForm form = new WWWForm();
		// The password travels in the POST body as field "p", defaulting to "nopass".
		form.AddField("p", PlayerPrefs.GetString("password", "nopass"));
		if (string.IsNullOrEmpty(url))
		{
			yield break;
		}
		Debug.Log("Getting Challenges from " + url);
		WWW www = new WWW(url, form);
		yield return www;
		
		// fail
		if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text))
        {
            Debug.LogWarning(www.error);
			if(GameObject.Find("MESSAGE_MANAGER")!=null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>()!=null)
            {
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
            }
			loading = false;
			yield break;
		}

		Debug.Log("Challenges returned:" + www.text);
		challengesArray = www.text.Split('#');
		int position = 0;
        userImages.RemoveRange(0,userImages.Count);
        userIDs.RemoveRange(0, userIDs.Count);
		foreach (string challenge in challengesArray)
		{
			
			// Records with fewer than 26 fields, such as an empty piece after a trailing '#', are
			// skipped; any fields beyond the 26th are ignored.
			string[] details = challenge.Split(';');
			int i = 0;
			if(details.Length >= 26)
			{
                Dictionary<string, string> challengeDictionary = new Dictionary<string, string>();
                // i advances by one field per key, so the key order above fixes the wire format.
                challengeDictionary.Add(FIELD_FRIEND_IS_U1, details[i++]);
                challengeDictionary.Add(FIELD_USERNAME, details[i++]);
                challengeDictionary.Add(FIELD_USERID, details[i++]);
                challengeDictionary.Add(FIELD_FBID, details[i++]);
                challengeDictionary.Add(FIELD_TWID, details[i++]);
                challengeDictionary.Add(FIELD_ICON, details[i++]);
                challengeDictionary.Add(FIELD_U1_T0, details[i++]);
                challengeDictionary.Add(FIELD_U1_T1, details[i++]);
                challengeDictionary.Add(FIELD_U1_T2, details[i++]);
                challengeDictionary.Add(FIELD_U2_T0, details[i++]);
                challengeDictionary.Add(FIELD_U2_T1, details[i++]);
                challengeDictionary.Add(FIELD_U2_T2, details[i++]);
                challengeDictionary.Add(FIELD_TRACK0, details[i++]);
                challengeDictionary.Add(FIELD_TRACK1, details[i++]);
                challengeDictionary.Add(FIELD_TRACK2, details[i++]);
                challengeDictionary.Add(FIELD_TRACK_VERSE0, details[i++]);
                challengeDictionary.Add(FIELD_TRACK_VERSE1, details[i++]);
                challengeDictionary.Add(FIELD_TRACK_VERSE2, details[i++]);
                challengeDictionary.Add(FIELD_TRACK_SKY0, details[i++]);
                challengeDictionary.Add(FIELD_TRACK_SKY1, details[i++]);
                challengeDictionary.Add(FIELD_TRACK_SKY2, details[i++]);
                challengeDictionary.Add(FIELD_RANDOMUSER, details[i++]);
                challengeDictionary.Add(FIELD_SESSION, details[i++]);
                challengeDictionary.Add(FIELD_MATCH_TIME, details[i++]);
                challengeDictionary.Add(FIELD_MATCH_POINTS, details[i++]);
                challengeDictionary.Add(FIELD_MATCH_WINNER, details[i++]);
                

                challenges.Add(challengeDictionary);
                // The username field, not the userid field, is what avatar cache files and
                // GetAvatar matching are keyed by.
                userIDs.Add(challengeDictionary[FIELD_USERNAME]);
                // A null placeholder keeps userImages aligned with challenges before any avatar is
                // known.
                userImages.Add(null);
                // Compacts accepted records to the front; position counts only the records that
                // were kept.
                challengesArray[position] = challenge;
                position++;
			}
		}

        position = 0;
        // For each row, flushCache first deletes the cached file. A cache hit is stored at once; a
        // miss starts GetAvatar unless that name is already in downloadListAvatars. Two rows with
        // the same username therefore start one download, and GetAvatar fills both rows.
        foreach (string uid in userIDs)
        {
            if (flushCache) 
                am.DeleteTexture("avatar_" + uid + ".png");
            Texture2D tx = am.LoadTexturefromFile("avatar_" + uid + ".png",avatarSize);
            if(tx == null)
            {
                Debug.Log("Texture avatar_" + uid + ".png not found");
                bool found = false;
                foreach (string fid in downloadListAvatars)
                {
                    Debug.Log("Comparing " + fid + " with" + uid);
                    if (fid == uid) { found = true; Debug.Log("Break " + fid + " cause already downloading..."); break; }
                }
                if (!found)
                {
                    Debug.Log("Getting Avatar for:" + uid);
                    var dictionary = challenges[position] as Dictionary<string, string>;
                    downloadListAvatars.Add(uid);
                    StartCoroutine(GetAvatar(dictionary[FIELD_USERNAME], position,dictionary));
                }
            }else
            {
                userImages[position] = tx;
                Debug.Log("Getting CACHED Avatar for:" + uid);
            }
            position++;
        }

		// Content height is rowHeight times rows plus two; for example, 5 challenges with
		// rowHeight 20 give 140.
		scrollRect.height = (rowHeight * (challenges.Count +2));
        int count = 0;
        foreach (var d in challenges)
        {
            var dic = (Dictionary<string, string>)d;
            // FIELD_FRIEND_IS_U1 == 0 means the local player is u1. This counts random-opponent
            // challenges where all three opponent times are zero or less, for example "1" with
            // times 0;0;0.
            bool imU1 = (int.Parse(dic[ElencoSfide.FIELD_FRIEND_IS_U1]) == 0);
            if (imU1 && dic[ElencoSfide.FIELD_RANDOMUSER] == "1" && float.Parse(dic[ElencoSfide.FIELD_U2_T0], CultureInfo.InvariantCulture) <= 0f && float.Parse(dic[ElencoSfide.FIELD_U2_T1], CultureInfo.InvariantCulture) <= 0f && float.Parse(dic[ElencoSfide.FIELD_U2_T2], CultureInfo.InvariantCulture) <= 0f) count++;
        }
        if (numberInvitiRandom != null) numberInvitiRandom.counter = count;
        count = 0;
        foreach (var d in challenges)
        {
            var dic = (Dictionary<string, string>)d;
            bool imU1 = (int.Parse(dic[ElencoSfide.FIELD_FRIEND_IS_U1]) == 0);
            // Same test with FIELD_RANDOMUSER "0", counting challenges sent to a chosen opponent
            // that they have not played yet.
            if (imU1 && dic[ElencoSfide.FIELD_RANDOMUSER] == "0" && float.Parse(dic[ElencoSfide.FIELD_U2_T0], CultureInfo.InvariantCulture) <= 0f && float.Parse(dic[ElencoSfide.FIELD_U2_T1], CultureInfo.InvariantCulture) <= 0f && float.Parse(dic[ElencoSfide.FIELD_U2_T2], CultureInfo.InvariantCulture) <= 0f) count++;
        }
        if (numberInvitiMade != null) numberInvitiMade.counter = count;
        // Match Results
        StartCoroutine(CalculateChallengesStatus());	
	}

    IEnumerator CalculateChallengesStatus()
	{
        Debug.Log("CalculateChallengesStatus...");
		int index = 0;
		// Fresh arrays sized to the row count keep index n aligned with challenges and userImages.
		pallini0 = new int[challenges.Count];
		pallini1 = new int[challenges.Count];
		pallini2 = new int[challenges.Count];
		foreach (var d in challenges)
		{
			var dictionary = (Dictionary<string,string>)d;
            bool imU1 = (int.Parse(dictionary[ElencoSfide.FIELD_FRIEND_IS_U1]) == 0);
			bool uncompleted0 = false;
			bool uncompleted1 = false;
			bool uncompleted2 = false;
			int u1WinCounter = 0;
			int u2WinCounter = 0;
			int doneCounter = 0;
            float t0U1 = float.Parse(dictionary[ElencoSfide.FIELD_U1_T0], CultureInfo.InvariantCulture);
            float t0U2 = float.Parse(dictionary[ElencoSfide.FIELD_U2_T0], CultureInfo.InvariantCulture);
            // A track with exactly one positive time gets 1, and one with both times zero gets 0.
            // Otherwise the lower time wins for its side. Example: t0U1 42.5, t0U2 40.1, imU1 true
            // gives code 3 and u2WinCounter 1. Equal times count as a win for both sides and show
            // 2.
            if ((t0U1 > 0 && t0U2 == 0) || (t0U1 == 0 && t0U2 > 0))
            {
                pallini0.SetValue(1, index);
                uncompleted0 = true;
            }else
                if ((t0U1 == 0 && t0U2 == 0))
                {
                    pallini0.SetValue(0, index);
                    uncompleted0 = true;
                }
                else
                {
                    if (t0U1 < t0U2)
					{
						if (imU1) 
							pallini0.SetValue(2,index);
						else	
							pallini0.SetValue(3,index);
						u1WinCounter++;
					}else
						if(t0U1 > t0U2)
						{ 
							if (imU1)
							pallini0.SetValue(3,index);
						else	
							pallini0.SetValue(2,index);
							u2WinCounter++;
						}else
						{
							u1WinCounter++;
							u2WinCounter++;
							pallini0.SetValue(2, index);
						}
                    doneCounter++;
                }

            float t1U1 = float.Parse(dictionary[ElencoSfide.FIELD_U1_T1], CultureInfo.InvariantCulture);
            float t1U2 = float.Parse(dictionary[ElencoSfide.FIELD_U2_T1], CultureInfo.InvariantCulture);
            if ((t1U1 > 0 && t1U2 == 0) || (t1U1 == 0 && t1U2 > 0))
            {
                pallini1.SetValue(1, index);
                uncompleted1 = true;
            }else
                if ((t1U1 == 0 && t1U2 == 0))
                {
                    pallini1.SetValue(0, index);
                    uncompleted1 = true;
                }
                else
                {
                    if (t1U1 < t1U2)
					{
						if (imU1) 
							pallini1.SetValue(2,index);
						else	
							pallini1.SetValue(3,index);
						u1WinCounter++;
					}else
						if(t1U1 > t1U2)
						{ 
							if (imU1)
							pallini1.SetValue(3,index);
						else	
							pallini1.SetValue(2,index);
							u2WinCounter++;
						}else
						{
							u1WinCounter++;
							u2WinCounter++;
							pallini1.SetValue(2, index);
						}
                    doneCounter++;
                }

            float t2U1 = float.Parse(dictionary[ElencoSfide.FIELD_U1_T2], CultureInfo.InvariantCulture);
            float t2U2 = float.Parse(dictionary[ElencoSfide.FIELD_U2_T2], CultureInfo.InvariantCulture);
            if ((t2U1 > 0 && t2U2 == 0) || (t2U1 == 0 && t2U2 > 0))
            {
                pallini2.SetValue(1, index);
                uncompleted2 = true;
            }else
                if ((t2U1 == 0 && t2U2 == 0))
                {
                    pallini2.SetValue(0, index);
                    uncompleted2 = true;
                }
                else
                {
                    if (t2U1 < t2U2)
					{
						if (imU1) 
							pallini2.SetValue(2,index);
						else	
							pallini2.SetValue(3,index);
						u1WinCounter++;
					}else
						if(t2U1 > t2U2)
						{ 
							if (imU1)
							pallini2.SetValue(3,index);
						else	
							pallini2.SetValue(2,index);
							u2WinCounter++;
						}else
						{
							pallini2.SetValue(2, index);
							u1WinCounter++;
							u2WinCounter++;
						}
                    doneCounter++;
                }

			// Two track wins for one side override the third light: 2 if the local player has
			// them, 3 if the opponent does. Example: local wins tracks 0 and 1 with track 2
			// unplayed, so pallini2 changes from 0 to 2. If ties give both sides two wins, the
			// first check applies.
			if ((imU1 && u1WinCounter==2) || (!imU1 && u2WinCounter==2))
				pallini2.SetValue(2,index);
			else
			if ((imU1 && u2WinCounter==2) ||(!imU1 && u1WinCounter==2))
				pallini2.SetValue(3,index);
            index++;
		}
		// Hides the server-connection message shown by Awake or OnApplicationFocus.
		if(GameObject.Find("MESSAGE_MANAGER")!=null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>()!=null)
        {
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().Hide();
        }
		
		// On success, loading is cleared only here, so OnGUI shows the rows once the lights are
		// ready.
		loading = false;
		yield break;
	}

    IEnumerator GetAvatar(string userID, int position,Dictionary<string, string> dictionary)
    {
        string iconAddressFB = string.Empty;
        string iconAddressTW = string.Empty;
        string iconName = string.Empty;
        string avatarInfo = string.Empty;
        // Source priority: a FB id longer than one character, then a TW field longer than one
        // character, then the icon number; one-character values count as absent.
        if (dictionary[FIELD_FBID].Length > 1) 
            iconAddressFB = dictionary[FIELD_FBID];
		else
        if (dictionary[FIELD_TWID].Length > 1) 
            iconAddressTW = dictionary[FIELD_TWID];
        else
            iconName = dictionary[FIELD_ICON];
        if (iconAddressFB.Length == 0 && iconAddressTW.Length == 0)
        {
            Debug.Log("Loading avatar image a" + (string.IsNullOrEmpty(iconName) ? "0": iconName));
            // Built-in icon resource "a" plus the icon number; OnGUI casts the loaded object to
            // Texture2D.
            userImages[position] = Resources.Load("a" + iconName);
        }
        else
        {
			if(iconAddressFB.Length > 0)
            {
				// Requests the public profile picture at avatarSize square.
				avatarInfo = "http://graph.facebook.com/" + iconAddressFB + "/picture?width=" + avatarSize + "&height=" + avatarSize;
				Debug.Log("Loading avatar FB image  "+ avatarInfo);
            }else
			if(iconAddressTW.Length > 0)
            {
				// The TW field is used directly as the image URL.
				avatarInfo = iconAddressTW;
            }
			WWW www = new WWW(avatarInfo);
			yield return www;
			
			// fail
			if (www.error != null || www.texture == null)
			{
				Debug.LogWarning(www.error);
				if(GameObject.Find("MESSAGE_MANAGER")!=null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>()!=null)
				{
					GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
				}
				yield break;
			}
			Texture2D upTex = www.texture;
			// Where the mask pixel's alpha is below 1, the mask colour is kept; where it is
			// opaque, the downloaded pixel at the same coordinates is copied, which clips the
			// picture to the mask's shape.
			Texture2D backup = new Texture2D(avatarSize,avatarSize, TextureFormat.ARGB32,false);
			for(int i = 0;i < avatarSize; i++)
			{
				for(int p = 0;p < avatarSize; p++)
				{
					Color cMask = mask[p * avatarSize + i];
					if (cMask.a < 1f) 
					{
						backup.SetPixel(i,p,cMask);
					}else backup.SetPixel(i,p,upTex.GetPixel(i,p));
				}
			}
			backup.Apply();
			// Saved under the username so the next GetChallenges finds it through
			// LoadTexturefromFile.
			am.SaveTextureToFile(backup,"avatar_" + dictionary[FIELD_USERNAME] + ".png");
            int row = 0;
            foreach (string fid in userIDs)
            {
                // A case-insensitive match sets every row for this user, covering duplicate rows
                // whose download was skipped.
                if (fid.ToLower() == dictionary[FIELD_USERNAME].ToLower())
                    userImages[row] = backup;
                row++;
            }
        }
    }

    void OnGUI()
	{
        GUI.skin = skin;
        GUI.depth = depth;
        GUI.BeginGroup((Screen.width == 1280 && Screen.height == 800 && StatusBarShift) ? new Rect(0, ShiftToTop?12:24, Screen.width, Screen.height) : new Rect(0,0,Screen.width,Screen.height));
        if (challenges.Count > 0)
		{
			// scrollRectPosition is the visible area; scrollRect, sized in GetChallenges, is the
			// scrollable content.
			scrollPosition = GUI.BeginScrollView (scrollRectPosition,scrollPosition, scrollRect);
            scrolled = false;
            if (deltaY != scrollPosition.y)
            {
                deltaY = scrollPosition.y;
                scrolled = true;
            }
			// Row rectangle starts at the top of the content, 15 px narrower than the view.
			Rect playerLabelRect = new Rect(0,0,scrollRectPosition.width-15,rowHeight);
			int challengeIndex = 0;
			// No rows are drawn while a fetch or the status pass is running, but the empty scroll
			// view still is.
			if(!loading)
			{
				foreach(var d in challenges)
				{
					Dictionary<string,string> dictionary = (Dictionary<string,string>)d;
					string userName = dictionary[FIELD_USERNAME];
					// An empty username skips the row but still advances challengeIndex, keeping
					// it aligned with userImages, challengesArray and pallini0-2.
					if(string.IsNullOrEmpty(userName))
					{
						Debug.LogWarning("EMPTY USERNAME RECEIVED!!!");
						challengeIndex++;
						continue;
					}
					// Username
					playerLabelRect.y += rowTextDeltaY;
					iconPos.y = playerLabelRect.y;
					if(GUI.Button(playerLabelRect,userName,rowTextStyle))
					{
                        if (audio) audio.Play();
						// Stores the raw record, its session, the "showchallenge" flag and the
						// current scene as "from" for the details scene to read.
						PlayerPrefs.SetString("challenge",challengesArray[challengeIndex]);
						PlayerPrefs.SetString("session",(challenges[challengeIndex] as Dictionary<string,string>)[FIELD_SESSION]);
                        PlayerPrefs.SetString("showchallenge", "1");
						PlayerPrefs.Save();
						Debug.Log ("Showing details for challenge:" + challengesArray[challengeIndex]);
						
						PlayerPrefs.SetString("from", Application.loadedLevelName);
						PlayerPrefs.Save();
						Application.LoadLevel(gotoDetailsSection + device);
					}
					// Avatar
                    if (userImages[challengeIndex] != null)
                    {
                        GUI.DrawTexture(iconPos, (Texture2D)userImages[challengeIndex],ScaleMode.ScaleAndCrop);
                    }else
                    {
						string icon = dictionary[FIELD_ICON];
						GUI.DrawTexture(iconPos, (Texture2D)Resources.Load("a" + icon),ScaleMode.ScaleAndCrop);
                    }
					// Each light is drawn only once its array exists and covers this row; lights
					// are placed lightDeltaBetween apart to the right of lightsRect.
					if(pallini0 != null && pallini0.Length > 0 && challengeIndex < pallini0.Length)
					GUI.DrawTexture(new Rect(playerLabelRect.x + lightsRect.x, playerLabelRect.y + lightsRect.y, lightsRect.width, lightsRect.height), pallinoTextures[pallini0[challengeIndex]]);
					if(pallini1 != null && pallini1.Length > 0 && challengeIndex < pallini1.Length)
					GUI.DrawTexture(new Rect(playerLabelRect.x + lightsRect.x + lightDeltaBetween, playerLabelRect.y + lightsRect.y, lightsRect.width, lightsRect.height), pallinoTextures[pallini1[challengeIndex]]);
					if(pallini2 != null && pallini2.Length > 0 && challengeIndex < pallini2.Length)
					GUI.DrawTexture(new Rect(playerLabelRect.x + lightsRect.x + lightDeltaBetween*2, playerLabelRect.y + lightsRect.y, lightsRect.width, lightsRect.height), pallinoTextures[pallini2[challengeIndex]]);
					
					playerLabelRect.x = 0;
					playerLabelRect.y += (rowsDeltaY-rowTextDeltaY);
					challengeIndex++;
				}
			}
			
			GUI.EndScrollView(true);
		}
        GUI.EndGroup();
        GUI.skin = null;
	}

    /// <summary>
    /// Regaining focus refetches only if no fetch is running, and resets the list to the top.
    /// </summary>
    void OnApplicationFocus(bool focused)
    {
        if (!loading && focused)
        {
            scrollPosition = new Vector2(0, 0);
          
			if(GameObject.Find("MESSAGE_MANAGER")!=null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>()!=null)
            {
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowServerConnection();
            }
            Debug.Log("CONTACTING SERVER AFTER APPLICATION FOCUS REGAINED");
            StartCoroutine(GetChallenges());
        }	
    }

    void Update()
    {
        // Only the first moving touch per frame drags the list; its y delta, in Unity's bottom-up
        // touch coordinates, is added directly to the scroll offset.
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Moved)
            {
                scrollPosition.y += touch.deltaPosition.y;
                break;
            }
        }
    }
}
