/*
 * Switches named effect GameObjects on and off, keeping each active one alive for a lifetime that
 * DoUpdate counts down. Play either queues a DelayedFx or activates the effect and its _pair
 * partner at once. The static NumSfxes caps ordinary effects across all instances. The owner must
 * call DoUpdate every frame for delays and lifetimes to advance.
 */
using System.Collections.Generic;
using UnityEngine;

class FxSwitcherBase : ExtMonoBeh
{
	Transform _self;

	readonly List<DelayedFx> _delays = new List<DelayedFx>();
	/// <summary>
	/// _particles and _lifeTimes are parallel lists: index i in one belongs to index i in the
	/// other, so every add or remove must touch both.
	/// </summary>
	readonly List<string> _particles = new List<string>();
	readonly List<float> _lifeTimes = new List<float>();
	readonly Dictionary<string, GameObject> _effects = new Dictionary<string, GameObject>();
	readonly Dictionary<string, FxView> _views = new Dictionary<string, FxView>();

	public void Add(string n, GameObject fx)
	{
		_effects.Add(n, fx);
	}

	public int Count { get { return _effects.Count; } }

	/// <summary>
	/// A delayed request keeps the name exactly as given; it is lowercased only when DoUpdate
	/// replays it. An immediate request lowercases the name, then plays the name and name + "_pair"
	/// if each is registered.
	/// </summary>
	public void Play(string fxName, float lifeTime, float delay, Vector3 target)
	{
		if (delay > 0)
		{
			DelayedFx fx = new DelayedFx { FxName = fxName, Delay = delay, Lifetime = lifeTime, Target = target };
			_delays.Add(fx);
		}
		else
		{
			fxName = fxName.ToLowerInvariant();
			if (_effects.ContainsKey(fxName))
			{
				PlayParticles(fxName, lifeTime, target);
			}
			if (_effects.ContainsKey(fxName + "_pair"))
			{
				PlayParticles(fxName + "_pair", lifeTime, target);
			}
		}
	}

	/// <summary>
	/// Creates one clone per fx.name and caches it in _views; later calls reuse that clone, set its
	/// position and play it. DoUpdate then moves every cached view to this object's position each
	/// frame.
	/// </summary>
	public void Play(FxView fx, float lifeTime, float delay, Vector3 target)
	{
		if (!_views.ContainsKey(fx.name))
		{
			_views.Add(fx.name, fx.Clone<FxView>());
		}

		var item = _views[fx.name];
		item.Position = target;
		item.Play();
	}

	/// <summary>
	/// Static, so the limit counts effects from every instance together.
	/// </summary>
	public static int NumSfxes = 0;
	const int FxLimit = 15;
	void PlayParticles(string fxName, float lifeTime, Vector3 target)
	{
		// With 15 or more effects active, names starting with ability or special still play and
		// all others are dropped. For example, at NumSfxes 15, onhit1 is dropped but ability2
		// plays.
		if (NumSfxes >= FxLimit && !fxName.StartsWith("ability") && !fxName.StartsWith("special"))
			return;

		// Replaying a name that is already tracked overwrites its remaining time instead of adding
		// a second entry.
		int index = _particles.IndexOf(fxName);
		if ( index < 0)
		{
			index = _particles.Count;
			_particles.Add(fxName);
			_lifeTimes.Add(0);
		}
		_lifeTimes[index] = lifeTime;

		if (_effects.ContainsKey(fxName))
		{
			StretchView view = _effects[fxName].GetComponent<StretchView>();
			if (view != null)
			{
				view.Setup(target);
			}
		}

		SetActive(fxName, true);
	}

	public void SetFxPos(string fxName, Vector3 pos)
	{
		fxName = fxName.ToLowerInvariant();

		if (_effects.ContainsKey(fxName))
		{
			_effects[fxName].transform.position = pos;
			_effects[fxName].transform.SetParent(null, true);
		}
	}

	void SetActive(string fxName, bool val)
	{
		if (_effects.ContainsKey(fxName))
		{
			// Counts only the inactive-to-active change, so replaying a running effect does not
			// count it twice.
			if( !val )
				NumSfxes--;
			else if( !_effects[fxName].activeSelf )
				NumSfxes++;
				
			_effects[fxName].SetActive(val);
		}
	}

	/// <summary>
	/// When the time drops below zero, the effect is switched off and both list entries are
	/// removed; --i keeps the next entry from being skipped. Example: lifetime 1 with deltaTime 0.4
	/// gives 0.6, then 0.2, then -0.2, so the effect turns off on the third frame.
	/// </summary>
	void UpdateParticlesLifeTime()
	{
		for (int i = 0; i < _lifeTimes.Count; ++i)
		{
			float time = _lifeTimes[i] - Time.deltaTime;
			if (time < 0)
			{
				string fx = _particles[i];
				SetActive(fx, false);
				_lifeTimes.RemoveAt(i);
				_particles.RemoveAt(i);
				--i;
			}
			else
			{
				_lifeTimes[i] = time;
			}
		}
	}

	public virtual void Init()
	{
	}

	public void StopAll()
	{
		_delays.Clear();

		for (int i = 0; i < _particles.Count; ++i )
		{
			string name = _particles[i];
			SetActive(name, false);
		}

		_lifeTimes.Clear();
		_particles.Clear();
	}

	/// <summary>
	/// Matches the name exactly, with no lowercasing and no _pair partner. It removes at most one
	/// queued entry and one active entry.
	/// </summary>
	public void Stop(string fxName)
	{
		for (int i = 0; i < _delays.Count; ++i )
		{
			if (_delays[i].FxName == fxName)
			{
				_delays.RemoveAt(i);
				break;
			}
		}

		for (int i = 0; i < _particles.Count; ++i)
		{
			if (_particles[i] == fxName)
			{
				SetActive(fxName, false);
				_lifeTimes.RemoveAt(i);
				_particles.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Calls Init first so _effects is filled. Each effect is toggled directly, which bypasses
	/// NumSfxes, and every effect ends inactive.
	/// </summary>
	public void HackBundleMaterials()
	{
		Init();

		if (BuildSettings.UseBundles)
		{
			// use bundle shaders
			foreach (var pair in _effects)
			{
				pair.Value.SetActive(true);
				Helper.HackBundleMaterials(pair.Value);
				pair.Value.SetActive(false);
			}
		}
	}

	public void DoUpdate()
	{
		foreach (var fx in _delays)
		{
			// Lifetime also shrinks during the wait, so it runs from the moment of the request.
			// For example, lifetime 2 with delay 0.5 starts playing with about 1.5 left.
			fx.Delay 	-= Time.deltaTime;
			fx.Lifetime -= Time.deltaTime;
			if (fx.Delay < 0)
			{
				// Passing -1 takes Play's immediate path, which never adds to _delays, so the list
				// is not changed while it is being enumerated. Entries that have fired are removed
				// after the loop.
				Play(fx.FxName, fx.Lifetime, -1, fx.Target);
			}
		}
		_delays.RemoveAll(x => x.Delay < 0);

		UpdateParticlesLifeTime();

		if (_self == null)
			_self = transform;

		foreach (var item in _views)
		{
			item.Value.Position = _self.position;
		}
	}

	/// <summary>
	/// Exact key lookup; unlike Play, this does not lowercase the name.
	/// </summary>
	public bool HaveFx(string fxName)
	{
		return _effects.ContainsKey(fxName);
	}
}
