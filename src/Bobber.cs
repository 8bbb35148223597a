/*
 * Makes an object bob in place by setting its height and its x and z rotation to cosine waves
 * around the pose taken in Start, at freq radians per second.
 */
using UnityEngine;

public class Bobber : MonoBehaviour
{
	private Vector3 startPos;
	private Vector3 startRot;
	private Vector3 rot = new Vector3(0, 0, 0);
    
    public float ampPosY = 0.05f;
    public float ampRotX = -5;
    public float ampRotZ = 2.5f;

	public float freq = 2;
   
    private Vector3 phi;
    private float tmp;

	void Start ()
	{
		startPos = transform.position;
		startRot = transform.rotation.eulerAngles;
		float val = Random.Range(0f, 2*Mathf.PI);
		// A random base phase desynchronises bobbers, and the three waves are offset by about a
		// third of a cycle.
		phi = new Vector3(val, val - 0.66f*Mathf.PI, val + 0.66f*Mathf.PI);
	}
	
	void Update ()
	{
		tmp = Time.time * freq;

        transform.position = new Vector3(0, ampPosY * Mathf.Cos(tmp + phi.x), 0) + startPos;

        rot.x = ampRotX * Mathf.Cos(tmp + phi.y);
        rot.z = ampRotZ * Mathf.Cos(tmp + phi.z);
        transform.rotation = Quaternion.Euler(rot + startRot);
	}
}
