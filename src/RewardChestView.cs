/*
 * Turns Effect on once, Delay seconds after ShowOpenFx is called; a _wait of -1 means no countdown
 * is running, and each call restarts it.
 */
using UnityEngine;

class RewardChestView : MonoBehaviour
{
    public GameObject Effect;
    public float Delay;
    float _wait = -1;
    
    public void ShowOpenFx()
    {
        _wait = Delay;
    }
    
    void Update()
    {
        if (_wait > -0.5f)
        {
            _wait -= Time.deltaTime;
            if (_wait < 0 && Effect != null)
            {
                _wait = -1;
                Effect.gameObject.SetActive(true);
            }
        }
    }
}
