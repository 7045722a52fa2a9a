/*
 * Times a run through a trigger-based start/finish line: the first exit from the trigger starts
 * the Timer coroutine, and a later exit finishes only when middleTrackPassed is set and the
 * WrongDirectionDetector reports no wrong direction. Finishing or timing out disables the car's
 * driving components, stops replay recording and saves results in PlayerPrefs. OnGUI shows the
 * running time, then a RESTART button after a finish.
 */
using UnityEngine;
using System.Collections;

public class EndTrackDetector : MonoBehaviour {
	
	public bool paused = false;
	float timer = 0;
	bool timeout = false;
	public GUIStyle skin;
	public GUIStyle skinFinishedTrack;
	public bool middleTrackPassed = false;
	bool started = false;
	bool finishedTrack = false;
	public Rect timerPositionRect = new Rect(20, 20, 100, 50);
	
	Vector2 timerPosition;
	public Vector2 timerPositioniPad;
	public Vector2 timerPositioniPadRetina;
	public Vector2 timerPositioniPhone;
	public Vector2 timerPositioniPhone5;
	public Vector2 timerPositionAndroid;
	public Vector2 timerPositionAndroidTablet;
	public int timeoutSeconds = 120;
	public WrongDirectionDetector wrongDetector;
	
	public int depth = 0;
	
	GameObject replayController;
	GameObject carObject;
	float distanceTravelled;
	public GameObject pauseObject;
	public GameObject timeoutObject;
	
	public GameTimeIn timeInObject;
	
	
	public bool debug = false;
    /// <summary>
    /// Finds the car and replay objects by scene name, and runs CheckDevice so the timer rectangle
    /// is placed before the first OnGUI.
    /// </summary>
    void Awake()
    {
		carObject = GameObject.Find("lorlelix");
		replayController = GameObject.Find("REPLAY_CAR");
		//if the replayManager is not found, then signal it to the console
		if(replayController == null)
		{
			Debug.LogError("REPLACY_CAR NOT FOUND");
		}
		//get the audiolistener of the main camera and enable it so when returning to the menu the AudioListener is active
		Camera.mainCamera.GetComponent<AudioListener>().enabled = true;
		CheckDevice();
		paused = false;
	}
	/// <summary>
	/// The first exit of any collider starts timing; later exits count as a finish only under both
	/// checked conditions, so exits before the midpoint or in the wrong direction do nothing.
	/// </summary>
	void OnTriggerExit(Collider other)
	{
		if(!started)
		{
			started  = true;	
			StartCoroutine("Timer");
		}
		else
	    if(middleTrackPassed && !wrongDetector.wrongDirection)
		{
			finishedTrack = true;
			GameObject replay = GameObject.FindGameObjectWithTag("ReplayManager");
			
			replay.SendMessage("stopRec");
			
			if(carObject)
			{
				distanceTravelled = carObject.GetComponent<Pedometer>().distance;
				carObject.GetComponent<Pedometer>().enabled = false;
				carObject.GetComponent<MobileCarController>().enabled = false;
				carObject.GetComponent<CarDynamics>().enabled = false;
				carObject.GetComponent<Axles>().enabled = false;
				carObject.GetComponent<Drivetrain>().enabled = false;
			}
			// Adds the whole meters of this run to the stored total, e.g. 1234.7 on a stored 5000
			// gives 6234.
			PlayerPrefs.SetInt("meters", PlayerPrefs.GetInt("meters", 0 ) + Mathf.FloorToInt(distanceTravelled));
			PlayerPrefs.Save();
			Debug.Log("SAVED METERS: " + PlayerPrefs.GetInt("meters", 0 ));
			
			// lastTrackTimer holds the finish timer value; the timeout path writes -1 to the same
			// key instead.
			PlayerPrefs.SetFloat("lastTrackTimer", timer);
			PlayerPrefs.Save();
			Debug.Log("SAVED TIME FOR TRACK: " + PlayerPrefs.GetFloat("lastTrackTimer", 0 ));
			
			
			timeInObject.gameObject.SetActive(true);
			// The saved value is read back and formatted as mm:ss:mmm for the end screen.
			timeInObject.timer = FormatTime(PlayerPrefs.GetFloat("lastTrackTimer", 0));
			
			PlayerPrefs.SetString("finishedTrack", "1");
			PlayerPrefs.Save();
			
			if(GameObject.Find("TROPHY_MANAGER") != null && GameObject.Find("TROPHY_MANAGER").GetComponent<TrophyManagement>() != null)
			{
				TrophyManagement trophy = GameObject.Find("TROPHY_MANAGER").GetComponent<TrophyManagement>();
				trophy.CheckTrophyStatus();
			}
			else
			{
				Debug.LogWarning("TROPHY_MANAGER NOT FOUND");
			}
					
			if(GameObject.Find("GUI_CAMERA"))
			{
				GameObject.Find("GUI_CAMERA").SetActive(false);
			}
		}
	}
	
	IEnumerator EnableRestartingDelayed()
	{
			yield return new WaitForSeconds(2f);
			
	}//end EnableRestartingDelayed
	
	
	/// <summary>
	/// Each tick adds 0.1 plus a random 0.001 to 0.01, and the loop runs while timer is at most
	/// timeoutSeconds and the track is unfinished; while paused it keeps waiting without adding.
	/// </summary>
	IEnumerator Timer()
	{
		while(timer <= timeoutSeconds  && !finishedTrack)
		{
			if(!paused)
			{
			timer+= 0.1f;
			timer+= Random.Range(0.001f, 0.01f);
			}
			yield return new WaitForSeconds(0.1f);
		}
		// Reached only by running out of time: stops recording and car animation, disables
		// driving, stores -1 as the time and shows the timeout object.
		if(!finishedTrack)
		{
			Debug.Log("TIMER :" + timer);
			timeout = true;
			
			Camera.mainCamera.gameObject.GetComponent<CarCamerasController>().ResetCamera();
			
			if(replayController)
			{
				replayController.GetComponent("ReplayManager").SendMessage("stopRec");
				
			}
			if(carObject)
			{
				carObject.GetComponentInChildren<Animation>().Stop();
				
			}
			if(carObject)
			{
				carObject.GetComponentInChildren<Animation>().enabled = false;
			}
			carObject.GetComponent<MobileCarController>().enabled = false;
			carObject.GetComponent<CarDynamics>().enabled = false;
			carObject.GetComponent<Axles>().enabled = false;
			carObject.GetComponent<Drivetrain>().enabled = false;
			distanceTravelled = carObject.GetComponent<Pedometer>().distance;
			carObject.GetComponent<Pedometer>().enabled = false;
			
			
			
			PlayerPrefs.SetFloat("lastTrackTimer", -1);
			PlayerPrefs.Save();
			Debug.Log("SAVED TIME FOR TRACK: " + PlayerPrefs.GetFloat("lastTrackTimer", 0 ));
			
			timeoutObject.SetActive(true);
			
		}
	}//end Timer
	
	/// <summary>
	/// Builds mm:ss:mmm by left-padding with zeros and keeping the last digits, e.g. 75.25 gives
	/// 01:15:250; minutes over 99 keep only their last two digits.
	/// </summary>
	string  FormatTime( float time  ){ 
		
		var minutes = Mathf.FloorToInt(time / 60.0f);
		var seconds = Mathf.FloorToInt(time - minutes * 60.0f);
		float milli =  time - Mathf.Floor(time);
		milli  = Mathf.Floor(milli*1000);
		
		string ms = "00"+minutes.ToString();
		ms = ms.Substring(ms.Length - 2);
		
		string ss = "00"+seconds.ToString();
		ss = ss.Substring(ss.Length - 2);
		
		string mms = "000"+milli.ToString();
		mms = mms.Substring(mms.Length - 3);
		
		string formatted = ms + ":" + ss + ":" + mms;
	
		return formatted; 
	} 	
	
	/// <summary>
	/// Tests screen sizes in order so the first match wins; a 480 side overrides any earlier choice
	/// and sets the font to 34, and an unmatched size keeps the previous position, zero before any
	/// match.
	/// </summary>
	void CheckDevice()
	{
		if(Screen.width == 1024 || Screen.height == 1024)
		timerPosition = timerPositioniPad;
		else if(Screen.width == 2048   ||   Screen.height == 2048)
		timerPosition = timerPositioniPadRetina;
		else if(Screen.width == 1136 || Screen.height == 1136 || Camera.main.aspect >= 1.77f)
		timerPosition = timerPositioniPhone5;
		else if(Screen.width == 960 || Screen.height == 960)
		timerPosition = timerPositioniPhone;
		else if(Screen.width == 640 || Screen.height == 640)
		timerPosition = timerPositioniPhone;
		else if(Screen.width == 1280 || Screen.height == 1280)
		timerPosition = timerPositionAndroidTablet;
		
		if(Screen.width == 480 || Screen.height == 480)
		{
		timerPosition = timerPositionAndroid;	
		skin.fontSize = 34;	
		}
		
		timerPositionRect.x = timerPosition.x;
		timerPositionRect.y = timerPosition.y;
	}
	
	void OnGUI()
	{
		GUI.depth = depth;
		if(debug)
		{
			CheckDevice();
			
		}
		if(!timeout && !finishedTrack)
		{
			GUI.Label(timerPositionRect, FormatTime(timer), skin);
		}
		else if(finishedTrack)
		{
			if(replayController)
			{
				replayController.GetComponent("ReplayManager").SendMessage("stopRec");
			}
			if(carObject != null)
			{
				carObject.GetComponentInChildren<Animation>().Stop();
			}
			
			if(carObject)
			{
				carObject.GetComponentInChildren<Animation>().enabled = false;
			}
			if(GUI.Button(new Rect(Screen.width*0.5f - 150, Screen.height * 0.5f - 25, 300, 50), "RESTART"))
			{
				Application.LoadLevel(Application.loadedLevel);
			}
		}
	}//end OnGUI
	
	
	/// <summary>
	/// Only a pause is handled here; resuming does not clear the paused flag, listener pause or
	/// pause object in this method.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
    {
		//pause only when the application goes to background and the timeout screen is not shown, otherwise the pause would loop over the error screen
		if(pauseStatus == true && !timeout){
			Debug.Log("OnApplicationPause");
			paused = pauseStatus;
		AudioListener.pause = pauseStatus;
		pauseObject.SetActive(pauseStatus);
		}
	}
}
