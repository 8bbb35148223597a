/*
 * Keeps every AudioSource used for music or sound effects in two static lists, so volume changes
 * from the options also reach sources already playing. The play methods load a clip through
 * ResourcesStorage only when the source holds a different one, then set the volume from Options,
 * register the source and start it. The volume setters first drop destroyed sources, and Awake and
 * Clean empty both lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundController : MonoBehaviour
{
    /// <summary>
    /// A source is added on every play call, so the same source can appear many times and simply
    /// receives the same volume more than once.
    /// </summary>
    static readonly List<AudioSource> SoundList = new List<AudioSource>();
    static readonly List<AudioSource> MusicList = new List<AudioSource>();

    void Awake()
    {
        SoundList.Clear();
        MusicList.Clear();
    }

    public static void MusicVolume(float value)
    {
        if (MusicList.Count > 0)
        {            
            // Destroyed Unity objects compare equal to null, so they are removed before their
            // volume is set.
            MusicList.RemoveAll(x=> x == null);
            foreach (AudioSource music in MusicList)
            {
                music.volume = value * 0.5f;
            }
        }
    }

    public static void SoundVolume(float value)
    {
        if (SoundList.Count > 0)
        {           
            SoundList.RemoveAll(x => x == null);
            foreach (AudioSource sound in SoundList)
            {
                sound.volume = value;
            }
        }        
    }

    public static void PlayMusic(string clip, AudioSource source)
    {
        if (source.clip == null || source.clip.name != clip) //exclude multiple ResourcesStorage.GetSoundClip calls
        {
            source.clip = ResourcesStorage.GetSoundClip(clip);
        }
        // Music plays at half the chosen volume, here and in MusicVolume; a setting of 0.8 gives 0.4.
        source.volume = Options.Instance.MusicVolume * 0.5f;
        MusicList.Add(source);
        source.Play();
    }

    /// <summary>
    /// Same as the overload below, except that playback starts after the given delay in seconds.
    /// </summary>
    public static void PlaySound(string clip, AudioSource source, float delay)
    {
        if (!string.IsNullOrEmpty(clip) && source != null)
        {
            if (source.clip == null || source.clip.name != clip) source.clip = ResourcesStorage.GetSoundClip(clip);
            source.volume = Options.Instance.SoundVolume;
            SoundList.Add(source);
            source.PlayDelayed(delay);
        }        
    }

    public static void PlaySound(string clip, AudioSource source)
    {
        if(!string.IsNullOrEmpty(clip) && source != null)
        {
            if (source.clip == null || source.clip.name != clip) source.clip = ResourcesStorage.GetSoundClip(clip);
            source.volume = Options.Instance.SoundVolume;
            SoundList.Add(source);
            source.Play();
        }
    }

    public static void Clean()
    {
        SoundList.Clear();
        MusicList.Clear();
    }
}
