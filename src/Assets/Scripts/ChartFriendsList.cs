/*
 * Shows a scrollable ranking of the player's friends, drawn with immediate-mode GUI. On Awake,
 * GetChart posts the stored username and password to the server and parses the '#'-separated reply
 * into parallel lists of ids, positions, points, avatar info and images that share one row index.
 * It then fills each row's image from a cached PNG, or starts GetAvatar to download, mask and
 * cache it. OnGUI reads those lists every frame, so they must keep the same length; Update and
 * ScrollToUser only move the scroll offset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

[ExecuteInEditMode()]
public class ChartFriendsList : MonoBehaviour {

	public Texture2D avatarMask;
	/// <summary>
	/// Pixels of avatarMask, read once in Awake. GetAvatar indexes them as y*avatarSize+x, so the
	/// mask texture must be avatarSize by avatarSize and readable.
	/// </summary>
	private Color32[] mask;
	public GUISkin skin;
	public Rect UserLabelPosition;
	public bool debug;
	public GUIStyle style;
	public GUIStyle stylePosition;
	public GUIStyle stylePoints;
	public int depth=0;
	
	public Rect rowStartPosition;
	public float rowStartPositionDeltaY;
	public float rowStartPositionY;
	
	public Rect scrollRect;
	public Rect scrollRectPosition;
	private Vector2 scrollPosition;
	
	public int avatarDeltaX;
	public int usernameDeltaX;
	public int pointsDeltaX;
	public int positionDeltaX;
	
	public Texture2D backgroundAvatar;
	public Texture2D repeater;
	public int repeaterDeltaY;
	
	/// <summary>
	/// records, positions, userIDs, userImages and userAvatars are parallel: entry i of each
	/// describes row i, and GetChart fills them together.
	/// </summary>
	private ArrayList records=new ArrayList();
	private ArrayList positions=new ArrayList();
	
	private ArrayList userIDs=new ArrayList();
	private ArrayList userImages=new ArrayList();
	
	/// <summary>
	/// Ids whose download has been started. Entries are only ever added, so an id is requested at
	/// most once while this component lives, even across GetChart calls.
	/// </summary>
	private ArrayList downloadListAvatars=new ArrayList();
	private ArrayList userAvatars=new ArrayList();
	
	public int avatarSize=64;
	
	private string server=string.Empty;
	public readonly string debugserver= "localhost:8888";
	
	public readonly string path="/lorlelix.php?o=";
	public readonly string method="friends&u=";
	private string url= "http://www.carsfida.example";
	
	public readonly string methodAvatar="avatar&get=";
	public int positionDispl=95;
	public int imageDisp=40;
	public int pointsDisp=20;
	
	void Awake()
	{
		// Read before GetChart starts, so the mask is ready when the first download finishes.
		mask=avatarMask.GetPixels32();

		if(GameObject.Find("MESSAGE_MANAGER")!=null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>()!=null)
		{	
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowServerConnection();
		}
		
		// Started by name, so the coroutine can be stopped with StopCoroutine("GetChart").
		StartCoroutine("GetChart");
	}
	
	
	//Save a given texture to your phone
	
	void SaveTextureToFile(Texture2D texture, string fileName)
{				
		byte [] _bytes=texture.EncodeToPNG(); //Encode the Texture2D in a PNG
				
                // Files go under Application.persistentDataPath. FileMode.Create overwrites an
                // existing avatar of the same name, so a new download replaces the cached one.
                string fileSaved= Application.persistentDataPath+"/"+fileName;
		Debug.Log("Saving file into: "+fileSaved);
		FileStream _file = File.Open(fileSaved, FileMode.Create); //Create a new File in FileOpen Mode
		
		BinaryWriter _binary =  new BinaryWriter(_file);
                _binary.Write(_bytes); //Write all the information about the picture in the file
               _file.Close();		
}	
	
	//Load your image onto your Game
	Texture2D LoadTexturefromFile(string fileName)
{	
	// A missing file returns null, which GetChart treats as "not cached" and answers with a
	// download.
	if(!File.Exists(Application.persistentDataPath+"/"+fileName))
	{
		return null;
	}
	
	try
	{
		byte [] _bytes;
		FileStream _file = File.Open(Application.persistentDataPath+"/"+fileName, FileMode.Open);
		if (_file != null && _file.Length > 0)
		{
			BinaryReader _binary =  new BinaryReader(_file);
			// ReadBytes stops at the end of the stream, so this reads the whole file for any file
			// under that limit.
			_bytes = _binary.ReadBytes(100000000); //Read all the bytes from your saved image
			Texture2D _text2D= new Texture2D(avatarSize, avatarSize);
			// LoadImage resizes the texture to the decoded image's dimensions.
			_text2D.LoadImage(_bytes); //Load your raw Bytes onto your Texture2D
			_binary.Close();
			return(_text2D);
		}else
		{
			_file.Close();
			return null;
		}
	}catch (Exception e)
	{
		// Any IO or decode exception is logged and turned into null, the same result as a missing
		// file.
		Debug.LogWarning(e);
		return null;
	}
}	

/// <summary>
/// Resolves one friend's avatar from row position of userAvatars, which holds
/// "fbId;twitterUrl;iconName". With neither address it assigns the bundled resource "a"+iconName to
/// that row. Otherwise it downloads the image, masks it, saves it as avatar_&lt;username&gt;.png
/// and assigns it to every row whose id equals username.
/// </summary>
IEnumerator GetAvatar(string username, int position)
	{
		
		
		Debug.Log("Requesting image for user "+username);
		
		string[] avatarInfoArray=userAvatars[position].ToString().Split(';');
		
		string iconAddressFB=string.Empty;
		string iconAddressTW=string.Empty;
		string iconName="0";
		
		// With fewer than three fields the defaults stay, so the row gets resource "a0".
		if(avatarInfoArray.Length>=3)
		{
			iconAddressFB=avatarInfoArray[0];
			iconAddressTW=avatarInfoArray[1];
			iconName=avatarInfoArray[2];
		}
		
		// now check what is linked to the turrent user
		string avatarInfo=string.Empty;
		// For example, ";;3" gives empty addresses and icon "3", which loads resource "a3".
		if(iconAddressFB.Length==0 && iconAddressTW.Length==0)
		{
			// This user has not logged in through FB or TW, loading local resource image
			Debug.Log("Loading avatar image a"+iconName);
			userImages[position]=Resources.Load("a"+iconName);
			
		}else // this user has an aimage coming from FB or Twitter, so we need to load it
		{	
			// A Facebook id wins over a Twitter address when both are present. The id is built
			// into a Graph picture URL sized avatarSize by avatarSize.
			if(iconAddressFB.Length>0)
			{
				avatarInfo="http://graph.facebook.com/"+iconAddressFB+"/picture?width="+avatarSize+"&height="+avatarSize;
		
				Debug.Log("Loading avatar FB image  "+avatarInfo);
			}
			else if(iconAddressTW.Length>0)
			{
				avatarInfo=iconAddressTW;
			}
			
			WWW www= new WWW(avatarInfo);
			yield return www;
			
			// On failure nothing is saved and the row keeps its placeholder image.
			if(www.error!=null || www.texture==null)
			{	
				Debug.LogWarning(www.error);
				
				if(GameObject.Find("MESSAGE_MANAGER")!=null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>()!=null)
				{
					GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
				}
				
				yield break;
			}
		
			Texture2D text2D= www.texture;
			Texture2D text2DMasked= new Texture2D(avatarSize,avatarSize, TextureFormat.ARGB32, false);
			// Mask pixels with alpha below 1 (any Color32 alpha under 255) are copied from the
			// mask itself and hide the photo there. Fully opaque mask pixels let the downloaded
			// pixel through.
			for(int x=0;x<avatarSize;x++)
			{
				for(int y=0;y<avatarSize;y++)
				{	
					Color c= mask[y*avatarSize+x];
					if(c.a<1)
					text2DMasked.SetPixel(x,y,c);
					else
					text2DMasked.SetPixel(x,y,text2D.GetPixel(x,y));
					
				}
			}
			
			// Apply uploads the SetPixel changes; without it the drawn texture would not show
			// them.
			text2DMasked.Apply();
			
			SaveTextureToFile(text2DMasked,"avatar_"+username+".png");
		
			// Matches rows by id rather than by position, so every row for this user gets the
			// image.
			int row=0;
			foreach(string fid in userIDs)
			{
				if(fid==username)
				{
					userImages[row]=text2DMasked;
				}
				row++;
			}
		}
		
	}
	
	/// <summary>
	/// Fetches and parses the chart, then resolves avatars. GetAvatar is started only after the
	/// lists are rebuilt, so the row index it receives points into the new lists.
	/// </summary>
	IEnumerator GetChart()
	{	
		
		if(server==string.Empty)
		{
			// Taken from PlayerPrefs only while server is empty, so the first call fixes the value
			// for later calls.
			server=PlayerPrefs.GetString("server",debugserver);
		}
		
		// The debug flag switches to debugserver. The username goes in the query, escaped, and the
		// password goes in POST field "p".
		url=((debug==true)? debugserver : server)+path+method+WWW.EscapeURL(PlayerPrefs.GetString("username","no_user"));

		WWWForm form=new WWWForm();
		form.AddField("p",PlayerPrefs.GetString("password","nopass"));
		
		
		if(url==null || url.Length==0)
			yield break;
		
		Debug.Log("Getting chart from "+url);
		// Clearing every list first keeps them parallel when GetChart runs again.
		records.RemoveRange(0,records.Count);
		userIDs.RemoveRange(0,userIDs.Count);
		userImages.RemoveRange(0,userImages.Count);
		positions.RemoveRange(0,positions.Count);
		userAvatars.RemoveRange(0,userAvatars.Count);
		
		WWW www= new WWW(url,form);
		yield return www;
		
		if(www.error!=null || string.IsNullOrEmpty(www.text))
		{
			
			if (www.error==null)
    			{	
				Debug.LogWarning("error generic");
			}else
			{
				Debug.LogWarning(www.error);
			}
			
			if(GameObject.Find("MESSAGE_MANAGER")!=null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>()!=null)
			{
				GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
			}
			
			yield break;
		}
		
		// Newlines are stripped before splitting, so records may arrive spread over several lines.
		string recordsString=www.text.Trim().Replace("\n",string.Empty);
		
		Debug.Log("Received "+recordsString);
		
		// Records are separated by '#' and fields by ';'. For example,
		// "bob;3;120;;;2#ann;1;300;12345;;0" gives two rows: bob at position 3 with 120 points and
		// local icon 2, and ann with a Facebook id.
		string[] recordsSplitted=recordsString.Split('#');
		
		int counter=0;
		
		foreach(string rs in recordsSplitted)
		{
			string[] values=rs.Split(';');
		
			// Records with any other field count are skipped, including the empty piece after a
			// trailing '#'.
			if(values.Length==6)
			{
				userIDs.Add(values[0]);
				positions.Add(values[1]);
				records.Add(values[2]);
				userAvatars.Add(values[3]+";"+values[4]+";"+values[5]);
				// Placeholder, so every row has a texture to draw until its avatar is resolved.
				userImages.Add(Resources.Load("a0"));
			}
		}
		
		counter=0;
		// counter is the row index of uid. It is passed to GetAvatar so that local resources land
		// in the right row.
		foreach(string uid in userIDs)
		{
			// A cached PNG from an earlier download is used straight away.
			Texture2D tx=LoadTexturefromFile("avatar_"+uid+".png");
			if(tx==null)
			{
				Debug.Log("Texture avatar_"+uid+".png not found");
				
				bool found=false;
				// Linear search of ids already being downloaded, so the same id is not fetched
				// twice.
				foreach(string fid in downloadListAvatars)
				{
					Debug.Log("Comparing "+fid+" with "+uid);
				if(fid==uid)
				{    found=true;
					Debug.Log("Break "+fid+" cause already downloading...");
					break;
				}
				}
				if(found==false)
				{
					Debug.Log("Getting Avatar for:"+uid);
					downloadListAvatars.Add(uid);
					StartCoroutine(GetAvatar(uid,counter));
				}
			}else
			{
				userImages[counter]=tx;
				Debug.Log("Getting CACHED Avatar for:"+uid);
			}
			counter++;
		}
		
		// Content height for the scroll view is one row per friend plus one; for example, 5
		// friends at rowStartPositionDeltaY 60 give 360.
		scrollRect.height=(userIDs.Count+1)*rowStartPositionDeltaY;
		
		if(GameObject.Find("MESSAGE_MANAGER")!=null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>()!=null)
		{
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().Hide();
		}
		
	}
	
	/// <summary>
	/// Lays out every row inside a scroll view each frame. Each element is offset from
	/// rowStartPosition, and row a is moved down by rowStartPositionDeltaY*a.
	/// </summary>
	void OnGUI()
	{
		GUI.depth=depth;
		GUI.skin=skin;
		// On a 1280x800 screen the whole group is moved down 24 pixels; on other sizes it starts
		// at the top-left corner.
		GUI.BeginGroup(Screen.width==1280 && Screen.height==800 ? new Rect(0, 24, Screen.width, Screen.height) : new Rect(0, 0, Screen.width, Screen.height));
		scrollPosition = GUI.BeginScrollView(scrollRectPosition, scrollPosition, scrollRect);
			for(int a=0; a<records.Count;a++)
			{
					GUI.Label(new Rect(rowStartPosition.x+(positionDeltaX), rowStartPosition.y+20+(rowStartPositionDeltaY*a), 40, 40),
					positions[a]+"°", stylePosition);
		
					// avatar background	
					GUI.DrawTexture(new Rect(rowStartPosition.x+(avatarDeltaX), rowStartPosition.y+20+rowStartPositionDeltaY*a, 40, 40), backgroundAvatar, ScaleMode.ScaleToFit);	
					
					// avatar
					GUI.DrawTexture(new Rect(rowStartPosition.x+(avatarDeltaX), rowStartPosition.y+20+rowStartPositionDeltaY*a, 40, 40), (Texture2D)userImages[a], ScaleMode.ScaleToFit);	
		
					// username
					GUI.Label(new Rect(rowStartPosition.x+(usernameDeltaX), rowStartPosition.y+20+(rowStartPositionDeltaY*a), 40 , 40), userIDs[a].ToString()+string.Empty,style);
										
					//points			
					GUI.Label(new Rect(rowStartPosition.x+(pointsDeltaX), rowStartPosition.y+20+(rowStartPositionDeltaY*a), 40, 40 ),
								records[a]+" pt", stylePoints);
					
		
					// repeater
					GUI.DrawTexture(
				        	new Rect(rowStartPosition.x+(usernameDeltaX), rowStartPosition.y+repeaterDeltaY+(rowStartPositionDeltaY*a), scrollRectPosition.width, 2),
			        		repeater, ScaleMode.StretchToFill
		        		);
			}
		GUI.EndScrollView(true);
		GUI.EndGroup();
		// Resets the skin so that other GUI code does not inherit it.
		GUI.skin=null;
		
	}
	
	/// <summary>
	/// Lets a finger drag scroll the list. The first touch in the Moved phase adds its vertical
	/// delta to the scroll offset, and other touches are ignored that frame.
	/// </summary>
	void Update()
	{
		foreach(Touch touchCurrent in Input.touches)
		{
			if(touchCurrent.phase==TouchPhase.Moved)
			{
				scrollPosition.y+=touchCurrent.deltaPosition.y;
				break;
			}
		}
	}
	
	/// <summary>
	/// Sets the vertical scroll to the first case-insensitive match's index times
	/// rowStartPositionDeltaY; for example, the third id with delta 60 gives 120. If no id matches,
	/// the offset becomes userIDs.Count*rowStartPositionDeltaY, after the last row.
	/// </summary>
	public void ScrollToUser(string username)
	{
		float seekPosition=0;
		foreach(string fid in userIDs)
		{
			if(fid.ToUpper()==username.ToUpper())
			{
				break;
			}
			seekPosition+=rowStartPositionDeltaY;
		}
		
		scrollPosition.y=seekPosition;
	}
}
