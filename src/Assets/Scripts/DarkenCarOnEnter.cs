/*
 * Sets the material's _Color to destColor when a collider enters the trigger, and to a fixed Awake
 * color when one exits.
 */
using UnityEngine;

public class DarkenCarOnEnter : MonoBehaviour {
	public Material scoccaMaterial;
	public Color destColor;
	Color startColor;
	
	void Awake()
	{
		startColor = new Color(0.49411765f, 0.49411765f,0.49411765f);
		 
	}
	
	void OnTriggerEnter(Collider coll)
	{
		scoccaMaterial.SetColor("_Color", destColor);
	}
	
	void OnTriggerExit(Collider coll)
	{
		scoccaMaterial.SetColor("_Color", startColor);
	}
}
