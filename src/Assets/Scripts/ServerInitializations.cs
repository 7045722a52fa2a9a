/*
 * On Awake, stores the remote server address in PlayerPrefs. On Android only, it then passes the
 * current Unity activity to an ad-tracker receiver's singleton and reports an app download goal.
 */
using UnityEngine;

public class ServerInitializations : MonoBehaviour {
	
	public enum Device
	{
		unknow,
		iphone3gs,
		iphone4,
		iphone5,
		ipad,
		ipadRetina,
		android,
		androidtablet
	}
	
	private string remoteServer = "https://www.gameserver.example";
		
	void Awake ()  {
	
		PlayerPrefs.SetString("server", remoteServer);
		PlayerPrefs.Save();
	
		// Other platforms stop here, since the Java classes below are only reached through
		// Android's Java bridge.
		if (Application.platform != RuntimePlatform.Android) return;
		AndroidJavaObject playerActivityContext;
		// The using blocks dispose the Java class wrappers. The activity reference is declared
		// outside them so the second block can pass it to init.
		using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			playerActivityContext = player.GetStatic<AndroidJavaObject>("currentActivity");
			Debug.Log("UNITY currentActivity:" + playerActivityContext);
		}
		using (var jc = new AndroidJavaClass("com.inmobi.adtracker.androidsdk.IMAdTrackerReceiver"))
		{
			AndroidJavaObject jo = jc.CallStatic<AndroidJavaObject>("getInstance");
			jo.Call("init", playerActivityContext, "YOUR_INMOBI_APP_ID");
			jo.Call("reportAppDownloadGoal");
		}
	}

}
