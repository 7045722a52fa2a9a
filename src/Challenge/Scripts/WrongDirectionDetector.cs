/*
 * Flags travel in the wrong direction through numbered checkpoints. SetTrack picks one of three
 * checkpoint arrays and gives each object a WrongDirectionTrigger carrying its step number. Those
 * triggers report through setStep, which compares the step with the last one accepted. OnGUI shows
 * the warning texture while the flag is set.
 */
using UnityEngine;


public class WrongDirectionDetector : MonoBehaviour 
{
	
	public GameObject[] verse0CheckPointsNormal;
	
	public GameObject[] verse1CheckPointsNormal;	
	
	public GameObject[] verse2CheckPointsNormal;	
	
	public GameObject[] currentCheckPointsNormal;
	
	bool reversed = false;
	int track = 0;
	
	private int currentStep = -1;
	
	public bool wrongDirection = false;
	
	public Texture2D wrongTexture2D;
	public float wrongDirectionVDisplacement; 
	
	public int depth;
	
	private float scaleFactor = 1;
	
	void Awake()
	{
		if ((Screen.width == 1024) || (Screen.height == 1024))
		{
			scaleFactor = 0.5f;
		}
	}

	public void SetTrack(int trackNumber, bool inverse)
	{
		track = trackNumber;
		reversed = inverse;
		// With -1, the next reported step is taken as the starting point without any check.
		currentStep = -1;
		switch(track)
		{
			case 0:
					currentCheckPointsNormal = verse0CheckPointsNormal;
					break;
			case 1:
					currentCheckPointsNormal = verse1CheckPointsNormal;
					break;
			case 2:
					currentCheckPointsNormal = verse2CheckPointsNormal;
					break;
		}
		
		// When reversed, steps count down from the last index: four checkpoints get 3, 2, 1, 0.
		int stepCount = 0;
		
		if (reversed)
		{
			switch(track)
			{
				case 0:
						stepCount = verse0CheckPointsNormal.Length-1;
						break;
				case 1:
						stepCount = verse1CheckPointsNormal.Length-1;
						break;
				case 2:
						stepCount = verse2CheckPointsNormal.Length-1;
						break;
			}
			
		}
		 
		foreach (GameObject gob in currentCheckPointsNormal)
		{
			gob.SetActive(true);
			gob.AddComponent<WrongDirectionTrigger>();
			gob.GetComponent<WrongDirectionTrigger>().triggerDelegate = this;
			gob.GetComponent<WrongDirectionTrigger>().step = stepCount;
			if (reversed) stepCount--;
			else
			stepCount++;
		}
	}
	
	public void setStep(int step, string caller)
	{
		if (currentStep == -1)
		{
			currentStep = step;
			Debug.Log("Recordered FIRST step "+currentStep);
			return;
		}
		
		// Going from step 0 to the last step counts as backing over the start; currentStep stays
		// 0.
		if ((step == (currentCheckPointsNormal.Length -1)) && (currentStep == 0))
		{
			wrongDirection = true;
			return;
		}
		else
		{
			wrongDirection = false;
		}
		
		// Going from the last step to 0 is the forward lap wrap. A lower step keeps currentStep,
		// so the flag stays until a step at or above it arrives.
		if (step >= currentStep ||	 ( (step == 0) && (currentStep == (currentCheckPointsNormal.Length-1))   ) )
		{
			currentStep = step;
			wrongDirection = false;

		}
		else
		{
			wrongDirection = true;
		}
			
			
		if (wrongDirection)
		Debug.Log("Wrong Direction");
		
		
	}

	void OnGUI()
	{
		if (wrongDirection)
		{
			if (wrongTexture2D != null)
			{
				GUI.DrawTexture(new Rect(Screen.width * 0.5f - (100), wrongDirectionVDisplacement, 200, 200), wrongTexture2D, ScaleMode.ScaleToFit);
			}
		}
	}
}
