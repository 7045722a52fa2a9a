/*
 * On Awake, deletes every PlayerPrefs key, including stored credentials and device, then writes
 * back only the server address so later requests still have a host.
 */
using UnityEngine;

public class ResetAllUserInformations : MonoBehaviour {
	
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
		
		PlayerPrefs.DeleteAll();
		
		PlayerPrefs.SetString("server", remoteServer);
		PlayerPrefs.Save();
	
	}

}
