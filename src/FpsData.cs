/*
 * Shows the average frames per second, updated about once a second. In production builds it turns
 * itself off.
 */
using UnityEngine;
using UnityEngine.UI;

internal class FpsData : MonoBehaviour
{
    public Text Fps;

    private int _frameCount;
    private float _dt;

    private void Awake()
    {
        gameObject.SetActive(!Net.IsProduction);
    }

    private void Update()
    {
        _frameCount++;
        _dt += Time.deltaTime;
        if(_dt > 1)
        {
            // For example, 75 frames over 1.02 s gives 73.5, which "####" rounds and displays as
            // "fps:74".
            float fps = (float)_frameCount / _dt;
            Fps.text = "fps:" + fps.ToString("####");
            _frameCount = 0;
            _dt = 0;
        }
    }
}
