/*
 * Spins the scene skybox by raising its _Rotation shader value at speed units per second, scaled
 * by frame time so it doesn't depend on frame rate.
 */
using UnityEngine;

public class SkyRotate : MonoBehaviour
{
    public float speed;

    private float ang;
    private Material skybox;

    void Start()
    {
        skybox = RenderSettings.skybox;
    }
	
    void Update()
    {
        ang += speed * Time.deltaTime;
        skybox.SetFloat("_Rotation", ang);
    }
}
