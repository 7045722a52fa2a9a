/*
 * Advances to the next car camera when a touch ends or the left mouse button is released over this
 * object's GUITexture; Start caches that texture and the CarCamerasController on the main camera.
 */
using UnityEngine;

public class ChangeCamera : MonoBehaviour 
{
	private GUITexture cameraButton;
	private CarCamerasController controller;
	
	void Start () 
	{
		cameraButton = guiTexture;
		controller = Camera.mainCamera.GetComponent< CarCamerasController >();
	}
	
	
	void Update () 
	{
		for(int i = 0; i < Input.touchCount;i++)
		{
			Touch t = Input.GetTouch(i);
			Debug.Log(t.position);
			if(t.phase == TouchPhase.Ended && cameraButton.texture != null && cameraButton.HitTest( t.position ))
			{
				controller.NextCamera();
				// Returning on the first hit means one camera change per frame.
				return;
			}		
		}//end for
		
			if(Input.GetMouseButtonUp(0) && cameraButton.texture != null && cameraButton.HitTest( Input.mousePosition ))
			{
				
				controller.NextCamera();
				Debug.Log( Input.mousePosition );
				return;
			}
	}//end Update
}
