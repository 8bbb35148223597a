/*
 * Animates a ship's sails opening and closing and turns its flags to the wind. SetState starts a
 * staggered transition: each sail gets a random delay, and FixedUpdate counts a shared timer down,
 * firing a sail's cross-fade when the timer reaches that sail's delay. SetStateQuick skips the
 * transition and jumps straight to the final animation. Flags are re-aimed every physics step.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipCloth : MonoBehaviour
{
    public List<Animation> sails;
    public List<Transform> flags;

    public bool startState = false;
    /// <summary>
    /// Angle in degrees about the world up axis, applied to every flag in FixedUpdate.
    /// </summary>
    public float wind = 0; // 0 - 360
    private bool state;
    
    /// <summary>
    /// -1 means no transition is running; otherwise it counts down from timerMax once per
    /// FixedUpdate.
    /// </summary>
    private int timer = 0;
    private int timerMax = 50;
    private List<int> delays = new List<int>();

    public void SetWind(float newWind)
    {
        wind = newWind;
    }

    /// <summary>
    /// Ignored when the state is unchanged, so repeated calls don't restart the stagger. Integer
    /// Random.Range excludes its maximum, so delays lie in 0 to 49 and each is hit once as the
    /// timer goes from 50 to 0; a delay of 10 fires 40 steps later.
    /// </summary>
    public void SetState(bool newState)
    {
        if (newState != state)
        {
            state = newState;
            timer = timerMax;
            delays.Clear();
            for (int i = 0; i < sails.Count; i++)
                delays.Add(Mathf.CeilToInt(Random.Range(0, timerMax)));
        }
    }

    public void SetStateQuick(bool newState)
    {
        state = newState;
        timer = -1;
        string animName = "closed";
        if (newState)
        {
            animName = "wind";
            foreach (var sail in sails)
                sail[animName].normalizedTime = Random.Range(0, 1f);
        }
        foreach (var sail in sails)
            sail.Play(animName);
    }

    void Awake()
    {
        SetStateQuick(startState);
        foreach (var f in flags)
        {
            var anim = f.gameObject.GetComponent<Animation>();
            anim["idle"].normalizedTime = Random.Range(0, 1f);
        }
    }

    void FixedUpdate()
    {
        if (timer > -1)
        {
            for (int i = 0; i < delays.Count; i++)
            {
                if (timer == delays[i])
                {
                    if (state)
                    {
                        sails[i].CrossFade("open", 0.2f);
                        // Opening queues the wind loop to follow the open animation; closing has
                        // no follow-up.
                        sails[i].CrossFadeQueued("wind", 0.2f);
                    }
                    else
                    {
                        sails[i].CrossFade("close", 0.2f);
                    }
                }
            }
            timer--;
        }
        foreach (var f in flags)
            f.rotation = Quaternion.AngleAxis(wind, Vector3.up);
    }
}
