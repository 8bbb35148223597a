/*
 * Plays ship sound and animation, and toggles three named child particle effects according to
 * movement. Awake caches and hides the effects. Update compares the position from frame to frame:
 * when the ship stops, it zeroes particle start speed and hides the effects 0.8 seconds later, and
 * it re-enables them once the ship moves.
 */
using System;
using UnityEngine;

[Serializable]
public class ShipView : MonoBehaviour
{
	private AudioSource _sound;
	private Vector3 _oldPos;
	private ParticleSystem _nosEffectRight;
	private ParticleSystem _nosEffectLeft;
	private ParticleSystem _karmaEffect;
	private bool _isDeactive;

	void Awake()
	{
		// A non-null source means setup already ran, so a repeat call keeps the cached references.
		if (_sound != null)
			return;

		_sound = GetComponent<AudioSource>();
		_nosEffectRight = Helper.GetChild<ParticleSystem>(gameObject,"nos_effect_right");
		_nosEffectLeft = Helper.GetChild<ParticleSystem>(gameObject,"nos_effect_left");
		_karmaEffect = Helper.GetChild<ParticleSystem>(gameObject,"karma_effect");
		if(_karmaEffect != null)
		{
			_karmaEffect.gameObject.SetActive(false);
			_nosEffectLeft.gameObject.SetActive(false);
			_nosEffectRight.gameObject.SetActive(false);
			// Starting deactivated means the first frame of movement switches the effects on.
			_isDeactive = true;
		}
	}

	public void PlaySound(AudioClip clip)
	{
		if (clip != null && _sound != null && _sound.enabled)
		{
			SoundController.PlaySound(clip.name, _sound);
		}
	}

	public void StopSound()
	{
		_sound.Stop();
	}

	public void PlayAnim(string clip)
	{
		var comps = GetComponentInChildren<Animation>();
		if (comps != null)
		{
			comps.Play(clip);
		}
	}

	public void HideBalls()
	{
		AmmoView child = Helper.GetChild<AmmoView>(gameObject,"cannonball0");
		if (child != null)
		{
			child.gameObject.SetActive(false);
		}
		child = Helper.GetChild<AmmoView>(gameObject,"cannonball1");
		if (child != null)
		{
			child.gameObject.SetActive(false);
		}
	}

	void Update()
	{
		if(_nosEffectLeft != null)
		{
			// This is velocity from the last frame's position; on the first frame _oldPos is still
			// the zero vector.
			var delta = (this.transform.position - _oldPos)/Time.deltaTime;
			_oldPos = this.transform.position;

			if(delta.magnitude <= 0)
			{
				if(!_isDeactive)
				{
					_isDeactive = true;
					_nosEffectLeft.startSpeed = 0;
					_nosEffectRight.startSpeed = 0;
					// Hiding waits 0.8 s after start speed drops to zero; moving again within that
					// window cancels it.
					Invoke("WaitForDeactiveEffect", 0.8f);
				}
			}
			else if(_isDeactive)
			{
				CancelInvoke("WaitForDeactiveEffect");
				_isDeactive = false;
				_karmaEffect.gameObject.SetActive(true);
				_nosEffectLeft.gameObject.SetActive(true);
				_nosEffectRight.gameObject.SetActive(true);
				_nosEffectLeft.startSpeed = 3;
				_nosEffectRight.startSpeed = 3;
			}
		}
	}

	void WaitForDeactiveEffect()
	{
		_karmaEffect.gameObject.SetActive(false);
		_nosEffectLeft.gameObject.SetActive(false);
		_nosEffectRight.gameObject.SetActive(false);
	}
}
