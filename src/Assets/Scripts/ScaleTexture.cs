/*
 * Resizes the attached GUITexture to a width and height chosen per device in the inspector. Awake
 * calls DetectDevice, which may overwrite CurrentDevice on Android, then copies the matching Rect
 * into textureDimensions and applies its size.
 */
using UnityEngine;

/// <summary>
/// Makes Awake run in the editor as well, so the resize also shows outside play mode.
/// </summary>
[ExecuteInEditMode()]
public class ScaleTexture : MonoBehaviour {

		#region Custom classes	
		public enum Device {unknow, iphone3gs, iphone4,iphone5, ipad, ipadRetina, android, androidtablet};
		#endregion Custom classes
		
		#region Public variables
		public Rect textureDimensionsiPhone4;
		public Rect textureDimensionsiPhone5;
		public Rect textureDimensionsiPad;
		public Rect textureDimensionsAndroid;
		public Rect textureDimensionsAndroidTablet;
		public Rect textureDimensions;
		public float scaleFactor=1f;
		public Device CurrentDevice;
		#endregion Public variables

	
		void DetectDevice()
		{	
		// On other platforms CurrentDevice keeps its inspector value.
		if (Application.platform == RuntimePlatform.Android)
		{
					// Android
					bool TABLET =false;
					// A longer screen side above 1000 pixels means tablet, so 1280x800 is a tablet
					// and 960x540 a phone.
					float MaxDimention=(Screen.height > Screen.width) ? Screen.height : Screen.width;
					if (MaxDimention > 1000)
					TABLET = true;
					
					// ANDROID TABLET
					if (TABLET){
						CurrentDevice = Device.androidtablet;
						scaleFactor=1f;  
					}else{
					// ANDROID PHONE
						CurrentDevice = Device.android;
						scaleFactor=1f;
					}			
		}
		}
		
		void Awake()
		{
		DetectDevice(); // Detect the device
		
		// Set the size for the texture depending on the device selected
		switch (CurrentDevice) {
				// Device.unknow matches no case, so textureDimensions keeps its inspector value.
				case Device.iphone3gs:
				case Device.iphone4:
						textureDimensions = textureDimensionsiPhone4;
						break;
				case Device.iphone5:
						textureDimensions = textureDimensionsiPhone5;
						break;		
				case Device.ipad:
				case Device.ipadRetina:
						textureDimensions = textureDimensionsiPad;
						break;
				case Device.android:
						textureDimensions = textureDimensionsAndroid;
						break;
				case Device.androidtablet:
						textureDimensions = textureDimensionsAndroidTablet;
						break;	
				}
			
			
		// Keeps the inset's x and y offsets, and only width and height change.
		guiTexture.pixelInset=new Rect(guiTexture.pixelInset.x, guiTexture.pixelInset.y, textureDimensions.width, textureDimensions.height);
		}
}
