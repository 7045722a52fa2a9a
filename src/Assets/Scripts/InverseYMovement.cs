/*
 * Each frame, mirrors the object's height about the ground onto a shadow transform.
 */
using UnityEngine;

public class InverseYMovement : MonoBehaviour
{
    public Transform shadow;
    private float initialY;
    private float groundHeight = 0;
    public float characterHeight = 5;
    
    private int groundLayers = 1 << 5;
	
    void Start()
	{
        initialY = shadow.transform.position.y;
    }
	
    void LateUpdate()
	{
        Vector3 shadowY = transform.position;
        // For example, with ground 0 and initialY 0, an object at y 3 puts the shadow at -3.
        shadowY.y = groundHeight + initialY - (transform.position.y-groundHeight);
        shadow.transform.position = shadowY;
        shadow.transform.rotation = transform.rotation;
        RaycastHit hit;
        // Mask 1 << 5 hits layer 5 only; the new height applies next frame.
        if( Physics.Raycast( transform.position + new Vector3(0,characterHeight,0), -Vector3.up, out hit, Mathf.Infinity, groundLayers) ){
            groundHeight=hit.point.y;
        }
    }
}
