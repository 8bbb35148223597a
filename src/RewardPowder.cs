/*
 * Keeps a set of spline effects hidden until Run restarts one, then moves each shown one along its
 * spline every frame and hides it past the end.
 */
using UnityEngine;

class RewardPowder : MonoBehaviour
{
	public LocalSpline[] Splines;

	void Awake ()
	{
		for (var i = 0; i < Splines.Length; i++) {
			Splines[i].Setup();
			Splines[i].gameObject.SetActive(false);
		}
	}

	public void Run(int idx, AudioSource sound)
	{
		if (idx < Splines.Length)
		{
			Splines[idx].SplinePos = 0;
			Splines[idx].gameObject.SetActive(true);
			if (sound != null)
			{
				SoundController.PlaySound("magic_dust", sound);
			}
		}
	}

	void Update ()
	{
		for (var i = 0; i < Splines.Length; i++) {
			if (Splines[i].gameObject.activeSelf) {
				Splines[i].SetPosition (Splines[i].SplinePos + Time.deltaTime * 0.8f);
				// At 0.8 per second, reaching 1.4 from 0 takes 1.75 seconds.
				if (Splines[i].SplinePos >= 1.4f) {
					Splines[i].gameObject.SetActive (false);
				}
			}
		}
	}

}
