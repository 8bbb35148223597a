/*
 * Plays a lightning effect by spawning a storm light prefab and stepping the scene's ambient light
 * through a fixed sequence of phases, then reports finished. Each DoUpdate runs only the first
 * phase whose timer has not reached its limit. The phases are a 0.1 second flash, a fade of about
 * 5 seconds, a 0.2 second flash, a 0.05 second pause, a 0.1 second flash and a final setting.
 */
using UnityEngine;
using utils;

class TutorStormFx : TutorAction
{
    float _dist;
    float _light3;
    float _light;
    float _wait;
    float _light2;
    bool _finished;

    public TutorStormFx(JSONNode node)
    {
       
    }

    public override void DoStart()
    {
        base.DoStart();
        GameObject prefab = ResourcesStorage.GetPrefab("Islands/Storm_light");
        Helper.Clone(prefab);
    }
    public override bool IsFinished()
    {
        return _finished;
    }
    /// <summary>
    /// Interpolates all four channels. Mathf.Lerp clamps dist to 0..1, so the fade holds its end
    /// color if _dist overshoots 1.
    /// </summary>
    Color LerpColor(Color from, Color to, float dist)
    {
        return new Color(Mathf.Lerp(from.r, to.r, dist),
             Mathf.Lerp(from.g, to.g, dist),
             Mathf.Lerp(from.b, to.b, dist),
             Mathf.Lerp(from.a, to.a, dist));
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        if (_light3 < 0.1f)
        {
            _light3 += Time.deltaTime;
            RenderSettings.ambientLight = Helper.ColorFromInt(0xC2F0FF);
            RenderSettings.ambientIntensity = 4;
        }
        else
        if (_dist < 1)
        {
            // At 0.2 per second, _dist goes from 0 to 1 in about 5 seconds.
            _dist += 0.2f * Time.deltaTime;
            RenderSettings.ambientLight = LerpColor(Helper.ColorFromInt(0xFFF5C3), Helper.ColorFromInt(0x313DBF), _dist);
            RenderSettings.ambientIntensity = 1;
        }
        else
        if (_light < 0.2f)
        {
            _light += Time.deltaTime;
            RenderSettings.ambientLight = Helper.ColorFromInt(0xC2F0FF);
            RenderSettings.ambientIntensity = 8;
        }
        else
        if (_wait < 0.05f)
        {
            _wait += Time.deltaTime;
            RenderSettings.ambientLight = Helper.ColorFromInt(0x313DBF);
            RenderSettings.ambientIntensity = 1;
        }
        else
        if (_light2 < 0.1f)
        {
            _light2 += Time.deltaTime;
            RenderSettings.ambientLight = Helper.ColorFromInt(0xC2F0FF);
            RenderSettings.ambientIntensity = 8;
        }
        else
        {
            // The last phase fixes the final ambient setting and ends the action.
            RenderSettings.ambientLight = Helper.ColorFromInt(0x313DBF);
            RenderSettings.ambientIntensity = 1;
            _finished = true;
        }
    }
}
