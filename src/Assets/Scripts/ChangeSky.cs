/*
 * Applies one indexed preset of skybox, fog color, fog density, and SUN light color and intensity,
 * so each of those five arrays needs an entry at the index passed in.
 */
using UnityEngine;

public class ChangeSky : MonoBehaviour {
	public Material[] skyboxes;
	public Color[] fogColors;
	public float[] fogDensities;
	public Color[] sunColors;
	public float[] sunIntensity;
	public GameObject rainEffect;
	
	public int skyChoosen;
    public void SetSky(int sky )   
	{
		skyChoosen = sky;
	   RenderSettings.skybox = skyboxes[sky];
	   RenderSettings.fogColor = fogColors[sky];
	   RenderSettings.fogDensity = fogDensities[sky];
	   GameObject.Find("SUN").light.color = sunColors[sky];
	   GameObject.Find("SUN").light.intensity = sunIntensity[sky];
	   
	}
}
