// Stand-in for ClockStone Audio Toolkit's AudioController, AudioCategory, AudioItem and AudioObject: it keeps what plays, what is paused and the volume; nothing sounds.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AudioItem
{
    public string Name;
    public bool Loop;
    /// <summary>Seconds a non-looping item plays; 0 ends it at the next frame.</summary>
    public float length;
    public int _lastChosen = -1;
}

[Serializable]
public class AudioCategory
{
    public string Name;
    public string parentCategoryName;
    public AudioItem[] AudioItems = new AudioItem[0];
}

public class AudioObject
{
    internal AudioController controller;
    internal AudioItem item;
    internal AudioCategory category;
    internal bool paused;
    internal float timeLeft;

    public string audioID { get { return item.Name; } }

    public bool IsPaused()
    {
        return paused;
    }

    public void Stop()
    {
        controller.playing.Remove(this);
    }
}

/// <summary>
/// Items are found in the categories set on the controller; an item no category lists plays once, in no category.
/// </summary>
public class AudioController : SingletonMonoBehaviour<AudioController>
{
    public AudioCategory[] AudioCategories = new AudioCategory[0];
    public float Volume = 1f;

    internal readonly List<AudioObject> playing = new List<AudioObject>();
    private readonly Dictionary<string, AudioItem> unlisted = new Dictionary<string, AudioItem>();

    private void Update()
    {
        foreach (AudioObject audioObject in playing.ToArray())
        {
            if (!audioObject.item.Loop && !audioObject.paused && (audioObject.timeLeft -= Time.unscaledDeltaTime) <= 0f)
            {
                audioObject.Stop();
            }
        }
    }

    private AudioItem FindItem(string audioID, out AudioCategory category)
    {
        foreach (AudioCategory c in AudioCategories)
        {
            foreach (AudioItem item in c.AudioItems)
            {
                if (item.Name == audioID)
                {
                    category = c;
                    return item;
                }
            }
        }

        category = null;
        AudioItem found;
        if (!unlisted.TryGetValue(audioID, out found))
        {
            // An ID that no category lists gets a new item here, made once and reused, so Play and
            // GetAudioItem never give null in this stub; the Audio Toolkit logs a warning and
            // returns null for an unknown ID.
            found = unlisted[audioID] = new AudioItem { Name = audioID };
        }
        return found;
    }

    private bool InCategory(AudioObject audioObject, string categoryName)
    {
        for (AudioCategory c = audioObject.category; c != null; c = Array.Find(AudioCategories, p => p.Name == c.parentCategoryName))
        {
            if (c.Name == categoryName)
            {
                return true;
            }
        }
        return false;
    }

    public static AudioObject Play(string audioID)
    {
        AudioObject audioObject = new AudioObject { controller = Instance };
        audioObject.item = Instance.FindItem(audioID, out audioObject.category);
        audioObject.timeLeft = audioObject.item.length;
        Instance.playing.Add(audioObject);
        return audioObject;
    }

    public static bool Stop(string audioID)
    {
        return Instance.playing.RemoveAll(o => o.item.Name == audioID) > 0;
    }

    public static bool IsPlaying(string audioID)
    {
        return Instance.playing.Exists(o => o.item.Name == audioID && !o.paused);
    }

    public static AudioItem GetAudioItem(string audioID)
    {
        AudioCategory category;
        return Instance.FindItem(audioID, out category);
    }

    public static List<AudioObject> GetPlayingAudioObjectsInCategory(string categoryName, bool includePausedAudio = false)
    {
        return Instance.playing.FindAll(o => Instance.InCategory(o, categoryName) && (includePausedAudio || !o.paused));
    }

    /// <summary>
    /// fadeOut is ignored in this stub, so the objects pause at once, whereas the Audio Toolkit
    /// fades them out over that many seconds.
    /// </summary>
    public static void PauseCategory(string categoryName, float fadeOut = 0f)
    {
        foreach (AudioObject audioObject in GetPlayingAudioObjectsInCategory(categoryName))
        {
            audioObject.paused = true;
        }
    }

    /// <summary>
    /// fadeIn is ignored here too, so paused objects resume at once instead of fading in.
    /// </summary>
    public static void UnpauseCategory(string categoryName, float fadeIn = 0f)
    {
        foreach (AudioObject audioObject in GetPlayingAudioObjectsInCategory(categoryName, true))
        {
            audioObject.paused = false;
        }
    }

    public static void SetGlobalVolume(float volume)
    {
        Instance.Volume = volume;
    }

    public static float GetGlobalVolume()
    {
        return Instance.Volume;
    }
}
