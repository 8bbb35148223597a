/*
 * Hides a target in Awake, shows it after DelayStart seconds and hides it again after DelayEnd
 * seconds, with both timers counted from Awake on their own. When hiding, it also turns off the
 * trail object of any TrailEffect on the target and removes the TrailEffect. The delays are copied
 * in Awake, so later changes to the public fields have no effect.
 */
using UnityEngine;

internal class DelayActivator : MonoBehaviour
{
    public GameObject What;
    public float DelayStart = 0.1f;
    public float DelayEnd = 1.0f;
    private float _delayStart;
    private float _delayEnd;

    private void Awake()
    {
        _delayStart = DelayStart;
        _delayEnd = DelayEnd;
        if (What != null)
        {
            What.SetActive(false);
        }
    }

    private void Update()
    {
        // -1 marks a finished timer; a running timer is never below -0.5 before this subtraction.
        // A DelayStart of -0.5 or less never fires, and the target stays hidden.
        if (_delayStart > -0.5f)
        {
            _delayStart -= Time.deltaTime;
            if (_delayStart < 0)
            {
                _delayStart = -1;
                if (What != null)
                {
                    What.SetActive(true);
                }
            }
        }
        if (_delayEnd > -0.5f)
        {
            // If DelayEnd is shorter than DelayStart, the hide happens first and the target then
            // stays shown.
            _delayEnd -= Time.deltaTime;
            if (_delayEnd < 0)
            {
                _delayEnd = -1;
                if (What != null)
                {
                    What.SetActive(false);
                    TrailEffect trail = What.GetComponent<TrailEffect>();
                    if (trail != null)
                    {
                        if (trail.trailObj != null)
                        {
                            trail.trailObj.SetActive(false);
                        }
                        Destroy(trail);
                    }
                }
            }
        }
    }
}
