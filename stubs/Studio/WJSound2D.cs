// Stand-in for the studio's WJSound2D sound player (not shipped with the project): no audio; it
// keeps which effects and which background music are playing and logs each play/stop.
using System.Collections.Generic;
using UnityEngine;

public static class WJSound2D
{
    // A one-shot effect counts as playing for this long (frame clock); a loop until stopped.
    public const float OneShotSeconds = 1f;
    static readonly Dictionary<string, float> sEffects = new Dictionary<string, float>(); // name -> end time

    public static string CurrentBackground { get; private set; }

    static void Log(string what) { Debug.Log("WJSound2D." + what); }

    public static void PlayEffect(string name, bool loop = false, float volume = 1f)
    {
        StudioClock.Init();
        Log("PlayEffect " + name + (loop ? " loop" : ""));
        if (string.IsNullOrEmpty(name)) return;
        sEffects[name] = loop ? float.PositiveInfinity : Time.time + OneShotSeconds;
    }
    public static void PlayEffectOneShot(string name, float volume = 1f) { PlayEffect(name, false, volume); }

    public static bool IsEffectPlaying(string name)
    {
        float end;
        if (name == null || !sEffects.TryGetValue(name, out end)) return false;
        if (end > Time.time) return true;
        sEffects.Remove(name);
        return false;
    }

    public static void StopEffect(string name)
    {
        Log("StopEffect " + name);
        if (name != null) sEffects.Remove(name);
    }
    public static void StopAllEffect()
    {
        Log("StopAllEffect");
        sEffects.Clear();
    }

    public static void PlayBackground(string name, bool loop = true, float volume = 1f)
    {
        StudioClock.Init();
        Log("PlayBackground " + name);
        CurrentBackground = name;
    }

    internal static void ResetState()
    {
        sEffects.Clear();
        CurrentBackground = null;
    }
}
