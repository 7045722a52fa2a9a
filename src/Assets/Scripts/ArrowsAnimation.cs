/*
 * Blinks this renderer's material once per second between its starting color and the same color at
 * half alpha, using an endless coroutine started in Start.
 */
using UnityEngine;
using System.Collections;

public class ArrowsAnimation : MonoBehaviour {
	Color StartColor;
	Color EndColor = new Color(1, 1, 1, 0.5f);
	void Start () {   
	    StartColor = renderer.material.color;
		EndColor = new Color(StartColor.r, StartColor.g , StartColor.b, 0.5f);
		StartCoroutine("AnimateMe");
	}
	
	 
	
	IEnumerator AnimateMe()
	{
		while(true)
		{
			yield return new WaitForSeconds(1);
			renderer.material.color = renderer.material.color == StartColor? EndColor : StartColor;
		}
	}//end AnimateMe
}
