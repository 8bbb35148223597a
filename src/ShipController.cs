/// <summary>
/// Spawns the support ship view at a given transform and fires support projectiles from it. It
/// keeps a growing pool of AmmoControllers, built from AmmoView templates found under the ship, and
/// turns one support use into one or more timed shots. DoUpdate must be called each frame to
/// advance every pooled shot.
/// </summary>
internal class ShipController
{
    private readonly System.Collections.Generic.List<AmmoController> _bullets = new System.Collections.Generic.List<AmmoController>();
    private readonly AmmoView[] _samples;
    public ShipController(UnityEngine.Transform pos)
    {
        this.View = ShipStorage.Instance.Instantiate("battle_ship");
        if (this.View != null)
        {
            this.View.gameObject.SetActive(true);
            this.View.transform.position = pos.position;
            this.View.transform.rotation = pos.rotation;
            // These children serve as shot templates; if the ship view fails to load they stay
            // unset.
            this._samples = this.View.GetComponentsInChildren<AmmoView>();
        }
    }
    public ShipView View
    {
        get;
        private set;
    }
    private AmmoController GetAmmo(string prefab)
    {
        // Reuses a pooled shot whose view name matches and that is ready; otherwise builds one
        // from the template of that name, or from the first template when no name matches.
        foreach (AmmoController bullet in this._bullets)
        {
            if (bullet.View.name == prefab && bullet.IsReadyForShoot())
            {
                return bullet;
            }
        }
        AmmoView sample = this._samples[0];
        for (int i = 0; i < this._samples.Length; ++i)
        {
            if (this._samples[i].name == prefab)
            {
                sample = this._samples[i];
                break;
            }
        }
        AmmoController ammo = new AmmoController(sample);
        this._bullets.Add(ammo);
        return ammo;
    }
    public AmmoView UseSupport(UnityEngine.Vector3 target, SupportController support, float animDelay, System.Collections.Generic.List<BattleImpact> impacts, UnityEngine.AudioClip shot, UnityEngine.AudioClip hit)
    {
        this.View.PlaySound(shot);
        // The shot sound plays even when no projectile follows.
        if (this._samples.Length == 0 || string.IsNullOrEmpty(support.Model.BulletPrefab))
        {
            return null;
        }
        AmmoController ammo = null;
        if (support.Model.AmmoCount <= 1)
        {
            ammo = this.GetAmmo(support.Model.BulletPrefab);
            ammo.DoShoot(target, support.Model.BulletSpeed, animDelay + 0.3f, support.Model.TrajectoryType, hit);
            return ammo.View;
        }
        for (int i = 0; i < support.Model.AmmoCount; ++i)
        {
            ammo = this.GetAmmo(support.Model.BulletPrefab);
            // When the support also deals direct damage, each ammo owns a pair of impacts (area,
            // then point), so a stride of 2 reaches each ammo's area impact.
            int step = support.Model.Damage > 0 ? 2 : 1;
            if (impacts.Count > i * step && impacts[i * step].AoeDamage > 0)
            {
                // Shots leave 0.2 s apart: with animDelay 0.5 and three ammo they start at 0.6,
                // 0.8 and 1.0.
                ammo.DoShoot(impacts[i * step].AoeCenter, support.Model.BulletSpeed, animDelay + i * 0.2f + 0.1f, support.Model.TrajectoryType, hit);
            }
            else
            {
                ammo.DoShoot(target, support.Model.BulletSpeed, animDelay + i * 0.2f + 0.1f, support.Model.TrajectoryType, hit);
            }
        }
        // Only the last shot's view is returned.
        return ammo != null ? ammo.View : null;
    }
    public void DoUpdate()
    {
        foreach (AmmoController bullet in this._bullets)
        {
            bullet.DoUpdate();
        }
    }
    public UnityEngine.Vector3 Position
    {
        get
        {
            return this.View.transform.position;
        }
    }
}
