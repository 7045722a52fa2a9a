/*
 * Sets up a race scene on Awake. It reads the track, direction (verse) and sky from PlayerPrefs,
 * or picks them at random in the editor. It then switches on the matching track variant and
 * arrows, moves the area detectors, places and freezes the car, and starts the track music. The
 * Semaphors coroutine steps through the start-light frames and then unfreezes the car. OnGUI draws
 * the track label and the current light frame. Every per-track array is indexed by selectedTrack,
 * so each needs at least selectedTrack+1 entries.
 */
using UnityEngine;
using System.Collections;

public class RandomTrackChooser : MonoBehaviour 
{
	public GameObject[] trackVariants;
	public GameObject[] startingPositionsNormal;
	public GameObject[] startingPositionsReversed;
	
	public GameObject[] directionalArrowsNormal;
	public GameObject[] directionalArrowsReversed;
	
	public GameObject middleAreaDetector;
	public GameObject endingAreaDetector;
	
	public GameObject[] middleAreasPositions;
	public GameObject[] endingAreasPositions;
	
	public Vector2 trackPosition = new Vector2(0,0);
	public Rect trackPositionRect = new Rect(160,25,100,50);
	
	public string[] backgroundMusicName;
	
	public GUIStyle skin;
	
	public int selectedTrack = -1;
	public int verse = -1;
	public int sky = -1;
	
	public Texture2D[] semaphorAnimations;
	public Texture2D semaphorAnimation;
	
	public float scaleFactor = 1;
	public Rect semaphoneDimPhone4;
	public Rect semaphoneDimPhone5;
	public Rect semaphoneDimiPad;
	public Rect semaphoneDimAndroid;
	public Rect semaphoneDimAndroidTablet;
	
	public Vector2 trackPositionPhone4;
	public Vector2 trackPositionPhone5;
	public Vector2 trackPositioniPad;
	public Vector2 trackPositionAndroid;
	public Vector2 trackPositionAndroidTablet;
	
	public Rect semaphoneDimensions;
	
	public enum Device { unknow, iphone3gs, iphone4, iphone5, ipad, ipadRetina, android, androidtablet };
	
	GameObject carObject;
	
	//One debug
	public Texture2D deviceMargin;
	public bool random;
	public Device CurrentDevice;
	//One debug
	public int depth;
	public bool debug;
	
	
	
	/// <summary>
	/// Only two resolutions are recognised; any other screen keeps the CurrentDevice,
	/// trackPosition, font size and scaleFactor set in the Inspector.
	/// </summary>
	void DetectDevice()
	{
		if (Screen.width == 1280 || Screen.height == 1280 )
		{
			trackPosition = trackPositionAndroidTablet;
			CurrentDevice = Device.androidtablet;
			skin.fontSize = 38;
		}
		// This check runs after the tablet check, so a 1280x480 screen ends up as android with
		// scaleFactor 0.5.
		if (Screen.width == 480 || Screen.height == 480 )
		{
			trackPosition = trackPositionAndroid;
			CurrentDevice = Device.android;			
			skin.fontSize = 34;
			scaleFactor =0.5f;
		}
		
		//Debug
		if (debug) Debug.Log("Detected screen:"+Screen.width+":"+Screen.height);
		
		// Only the label's origin changes; its width and height come from the existing rect.
		trackPositionRect = new Rect(trackPosition.x,trackPosition.y,trackPositionRect.width,trackPositionRect.height);
	}
	
	void Awake()
	{
		if ((GameObject.Find("MESSAGE_MANAGER") != null) && (GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null))
		{
			GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().Hide();
		}
		
		DetectDevice();

		// This is reached only when ipadRetina is set in the Inspector, because DetectDevice never
		// assigns it.
		if (CurrentDevice == Device.ipadRetina )
		{
			semaphoneDimiPad.width = semaphorAnimation.width;
			semaphoneDimiPad.height = semaphorAnimation.height;
		}
		
		//HR GUI
		switch(CurrentDevice)
		{
			case Device.iphone3gs:
			case Device.iphone4:  semaphoneDimensions = semaphoneDimPhone4;
								  break;
			case Device.iphone5:  semaphoneDimensions = semaphoneDimPhone5;
								  break;
			case Device.ipad: 
			case Device.ipadRetina:  semaphoneDimensions = semaphoneDimiPad;
								  break;
			case Device.android:  semaphoneDimensions = semaphoneDimAndroid;
								  break;
			case Device.androidtablet:  semaphoneDimensions = semaphoneDimAndroidTablet;
								  break;
								  
		}
		
		// The height follows the light texture's aspect ratio, so semaphorAnimation must already
		// be assigned. A width of 300 with a 200x100 texture gives 150, and scaleFactor 0.5 makes
		// it 75. The width itself is not scaled.
		semaphoneDimensions.height = ( semaphoneDimensions.width * semaphorAnimation.height ) / semaphorAnimation.width;
		semaphoneDimensions.height *= scaleFactor; 
		semaphoneDimensions.y *= scaleFactor; 
		//end HR
		
		selectedTrack = PlayerPrefs.GetInt("lastTrack",0);
		// With no saved values, the defaults are track 0, verse 1 (normal) and sky 0.
		verse = PlayerPrefs.GetInt("lastTrackVerse",1);
		sky = PlayerPrefs.GetInt("lastTrackSky",0);
		
		// ONE DEBUG
		if (random && Application.isEditor)
		{
			// Random.Range with integers excludes its upper bound, so verse and sky come out as 0
			// or 1.
			selectedTrack =  Random.Range(0,trackVariants.Length);
			verse = Random.Range(0,2);
			sky = Random.Range(0,2); 
		}		
		
		GetComponent<ChangeSky>().SetSky(sky);
		GetComponent<WrongDirectionDetector>().SetTrack(selectedTrack,verse==1);
		// ONE DEBUG
		Debug.Log ("LOADED TRACK: "+selectedTrack + " VERSE  "+((verse==1) ? "NORMAL":"REVERSED")+" SKY:"+sky);
		
		//Disable Starting & Ending Directional Arrow Waymarks
		for (int a=0; a < directionalArrowsNormal.Length; a++)
		{
			// At most one arrow set is shown: the one for the selected track, and only in the
			// matching direction.
			directionalArrowsNormal[a].SetActive((a == selectedTrack) && (verse == 1));
		}
		for (int b=0; b < directionalArrowsReversed.Length; b++)
		{
			directionalArrowsReversed[b].SetActive((b == selectedTrack) && (verse == 0));
		}
		
		//Adjust Middle & Ending Areas
		middleAreaDetector.transform.position = middleAreasPositions[selectedTrack].transform.position;
		endingAreaDetector.transform.position = endingAreasPositions[selectedTrack].transform.position;
		middleAreaDetector.transform.rotation = middleAreasPositions[selectedTrack].transform.rotation;
		endingAreaDetector.transform.rotation = endingAreasPositions[selectedTrack].transform.rotation;
		
		carObject = GameObject.Find("lorlelix");

		if (carObject)
		{
			// These components stay off until Semaphors turns them back on, so the car cannot move
			// during the countdown.
			carObject.GetComponent<MobileCarController>().enabled = false;
			carObject.GetComponent<CarDynamics>().enabled = false;
			carObject.GetComponent<Axles>().enabled = false;
		}
		else
		{
			Debug.LogWarning("Missing car for RANDOMTRACKCHOOSER script! Is NEEDED TO STOP THE CAR");
		}
		// Place the car at correct traking starting position 
		if (carObject) carObject.transform.position = (verse==0) ? startingPositionsNormal[selectedTrack].transform.position : startingPositionsReversed[selectedTrack].transform.position; 
		if (carObject) carObject.transform.rotation = (verse==0) ? startingPositionsNormal[selectedTrack].transform.rotation : startingPositionsReversed[selectedTrack].transform.rotation; 
		
		int variant=0;
		foreach (GameObject t in trackVariants)
		{
			t.SetActive(variant == selectedTrack);
			variant++;
		}
		
		// The clip is loaded from Resources by name, so backgroundMusicName needs an entry for
		// every track.
		AudioClip clip = Resources.Load(backgroundMusicName[selectedTrack]) as AudioClip;
		audio.clip = clip;
        // Set audio background Volume
        audio.volume = PlayerPrefs.GetFloat("music", 1);
		audio.Play();
		Debug.Log("track :"+selectedTrack+" variant: "+((verse==1) ? "N":"R"));
		
		// Semaphors reads frames 0 to 4, so fewer than five images would throw partway through the
		// countdown.
		if (semaphorAnimations.Length >= 5)
		StartCoroutine("Semaphors");
		else
		Debug.LogError("Missing SEMAPHOR ANIMATIONS IMAGES INTO RANDOMTRACKCHOOSER script");

		// force removal
		PlayerPrefs.DeleteKey("finishedTrack");
        // save destructive ops
        PlayerPrefs.Save();

		// The trophy check runs after finishedTrack has been removed and saved.
		if ((GameObject.Find("TROPHY_MANAGER") != null) && (GameObject.Find("TROPHY_MANAGER").GetComponent<TrophyManagement>() != null))
		{
			TrophyManagement trophy = GameObject.Find("TROPHY_MANAGER").GetComponent<TrophyManagement>();
			// Update number of Track played
			trophy.CheckTrophyStatus();
		}
		else
		{
			Debug.LogWarning("TROPHY_MANAGER NOT FOUND");
		}

	} 

	/// <summary>
	/// The countdown shows frame 0 for one second, then beeps and advances once per second through
	/// frames 1 to 3. At four seconds it plays the start sound and re-enables the car, including
	/// the Pedometer, which Awake never disabled.
	/// </summary>
	IEnumerator Semaphors()
	{

		Debug.Log("Starting Semaphors");
		float volume = PlayerPrefs.GetFloat("effects",1);
		AudioClip bip = Resources.Load("semaphorBip") as AudioClip;
	
		// Empty Semaphors
		semaphorAnimation =  semaphorAnimations[0];
		yield return new WaitForSeconds(1); 
		// Bip
		AudioSource.PlayClipAtPoint(bip,transform.position,volume);	
		
		// 1 Semaphors Red Animation
		semaphorAnimation =  semaphorAnimations[1];
		yield return new WaitForSeconds(1); 
		// Bip
		AudioSource.PlayClipAtPoint(bip,transform.position,volume);		
		
		// 2 Semaphors Red Animation
		semaphorAnimation =  semaphorAnimations[2];
		yield return new WaitForSeconds(1); 
		// Bip
		AudioSource.PlayClipAtPoint(bip,transform.position,volume);
		
		// 3 Semaphors RedAnimation
		semaphorAnimation =  semaphorAnimations[3];
		yield return new WaitForSeconds(1); 
		
		// Start Animation
		bip = Resources.Load("semaphorStart") as AudioClip;
		AudioSource.PlayClipAtPoint(bip,transform.position,volume);		
		semaphorAnimation =  semaphorAnimations[4];
		
		// Enable the Car to start moving...
		if (carObject)
		{
			carObject.GetComponent<MobileCarController>().enabled = true;
			carObject.GetComponent<CarDynamics>().enabled = true;
			carObject.GetComponent<Axles>().enabled = true;
			carObject.GetComponent<Pedometer>().enabled = true;
		}
		else
		{
			Debug.LogWarning("Missing car for RANDOMTRACKCHOOSER script! Is NEEDED TO STOP THE CAR");
		}
		
		Camera.main.GetComponent<CarCameras>().rotationAnimation = 1;
		
		// Clearing the frame stops OnGUI from drawing the light; this happens in the same step as
		// the car release.
		semaphorAnimation = null;
	}

	void Update()
	{
		 //One debug
		 if (Input.GetKeyDown(KeyCode.M))
		 {
			// M toggles the music source on and off.
			audio.enabled = !audio.enabled;
		 }
	}
	
	void OnGUI()
	{
		if (debug)
		{
			// In debug mode, detection runs again on every GUI event, so resolution changes in the
			// editor are picked up at once.
			DetectDevice();
			if (deviceMargin != null)
			{
				GUI.DrawTexture(new Rect(0,0,1136,640),deviceMargin);
			}
		}
		
		GUI.depth = depth;
		// For selectedTrack 2 the label reads "T3" in the normal direction and "T3R" in reverse.
		GUI.Label(trackPositionRect,"T"+(selectedTrack+1)+string.Empty+((verse==1) ? string.Empty : "R"),skin);
		
		//HR
		if (semaphorAnimation)
		{
			// The light is centred horizontally: on a 1024-wide screen with width 300, x is 512 -
			// 150 = 362.
			GUI.DrawTexture(new Rect((Screen.width * 0.5f)-(semaphoneDimensions.width/2),semaphoneDimensions.y,semaphoneDimensions.width,semaphoneDimensions.height),semaphorAnimation,ScaleMode.ScaleToFit);
		}
	}
	
}
