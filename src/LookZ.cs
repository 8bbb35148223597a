using UnityEngine;
using System.Collections.Generic;

public class LookZ : MonoBehaviour
{
    public List<GameObject> obj;
	// Use this for initialization
	void Start ()
    {
        foreach (GameObject go in obj)
        {
            // All targets start hidden; only ones activated later are turned.
            go.SetActive(false);
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
	    foreach(GameObject go in obj)
        {
            if (go.activeSelf)
            {
                // Each active object turns its forward axis toward this object every frame.
                go.transform.LookAt(transform);
            }
        }
	}
}
