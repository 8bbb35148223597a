using UnityEngine;

/// <summary>
/// Lighting of one time of day: the ambient light and the main directional light. Camera spline
/// nodes carry one each and the camera blends between neighbours as it moves; a screen can carry
/// one for its own preview lighting.
/// </summary>
public class DayTimeSettings : MonoBehaviour
{
    public Color AmbientColor = Color.white;
    public float AmbientIntensity = 1f;
    public Color LightColor = Color.white;
    public float LightIntensity = 1f;

    private static DayTimeSettings _lastFrom;
    private static DayTimeSettings _lastTo;
    private static float _lastT = -1f;

    /// <summary>
    /// Applies these settings as they are, even if they were the last applied.
    /// </summary>
    public void Apply()
    {
        Apply(null, 0f, true);
    }

    public void Apply(float t, bool force)
    {
        Apply(null, t, force);
    }

    /// <summary>
    /// Applies the blend from these settings (t = 0) to next (t = 1); with no next, these settings.
    /// Without force, the same blend as the last applied is skipped.
    /// </summary>
    public void Apply(DayTimeSettings next, float t, bool force)
    {
        t = Mathf.Clamp(t, 0f, 1f);
        if (next == null)
        {
            next = this;
        }
        if (!force && _lastFrom == this && _lastTo == next && _lastT == t)
        {
            return;
        }
        _lastFrom = this;
        _lastTo = next;
        _lastT = t;

        RenderSettings.ambientLight = Lerp(AmbientColor, next.AmbientColor, t);
        RenderSettings.ambientIntensity = AmbientIntensity + (next.AmbientIntensity - AmbientIntensity) * t;
        var lights = Light.GetLights(LightType.Directional, 0);
        if (lights.Length > 0)
        {
            lights[0].color = Lerp(LightColor, next.LightColor, t);
            lights[0].intensity = LightIntensity + (next.LightIntensity - LightIntensity) * t;
        }
    }

    private static Color Lerp(Color a, Color b, float t)
    {
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t,
            a.a + (b.a - a.a) * t);
    }
}
