/*
 * Get creates a channel record the first time a name is used, so every method works on any channel
 * name without setup. Play builds a child GameObject and AudioSource for a new id and reuses it on
 * later calls. Each channel remembers which ids Pause and PauseAll stopped, so ResumeAll restarts
 * only those; Stop and a new Play remove an id from that set. Turning a channel off pauses
 * everything in it, and Play and ResumeAll then return at once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sound channels ("music", "sound") with a volume and an off switch. Each id of a channel plays
/// on its own AudioSource, with the clip Resources holds at "Sound/channel/id".
/// </summary>
public class IceSoundManager : MonoBehaviour
{
    private class Channel
    {
        public float volume = 1;
        public bool off;
        public readonly Dictionary<int, AudioSource> sources = new Dictionary<int, AudioSource>();
        public readonly HashSet<int> paused = new HashSet<int>();
    }

    private readonly Dictionary<string, Channel> channels = new Dictionary<string, Channel>();

    private Channel Get(string channel)
    {
        Channel c;
        if (!channels.TryGetValue(channel, out c))
        {
            c = channels[channel] = new Channel();
        }
        return c;
    }

    public void SetChannelSoundOff(string channel, bool off)
    {
        Get(channel).off = off;
        if (off)
        {
            PauseAll(channel);
        }
    }

    public void SetChannelVolume(string channel, float volume)
    {
        Channel c = Get(channel);
        // The stored volume is applied only to sources that already exist; Play sets the volume
        // from its own argument and does not read this value.
        c.volume = volume;
        foreach (AudioSource s in c.sources.Values)
        {
            s.volume = volume;
        }
    }

    /// <summary>
    /// Nothing plays while the channel is off.
    /// </summary>
    public void Play(string channel, int id, bool loop, float volume, float pitch, AudioRolloffMode rolloffMode, float delay = 0)
    {
        Channel c = Get(channel);
        if (c.off)
        {
            return;
        }
        AudioSource s;
        if (!c.sources.TryGetValue(id, out s))
        {
            GameObject go = new GameObject(channel + id);
            go.transform.parent = transform;
            s = go.AddComponent<AudioSource>();
            s.clip = (AudioClip)Resources.Load("Sound/" + channel + "/" + id, typeof(AudioClip));
            c.sources[id] = s;
        }
        c.paused.Remove(id);
        s.loop = loop;
        s.volume = volume;
        s.pitch = pitch;
        s.rolloffMode = rolloffMode;
        // The delay in seconds becomes a sample count at 44100 per second: a delay of 0.5 gives
        // 22050.
        s.Play((ulong)(delay * 44100));
    }

    public void Stop(string channel, int id)
    {
        AudioSource s;
        if (Get(channel).sources.TryGetValue(id, out s))
        {
            Get(channel).paused.Remove(id);
            s.Stop();
        }
    }

    public void Pause(string channel, int id)
    {
        AudioSource s;
        if (Get(channel).sources.TryGetValue(id, out s) && s.isPlaying)
        {
            Get(channel).paused.Add(id);
            s.Pause();
        }
    }

    public void PauseAll(string channel)
    {
        // Pause records an id only if its source is playing at that moment, so sources that are
        // stopped or already paused stay out of the paused set.
        foreach (int id in new List<int>(Get(channel).sources.Keys))
        {
            Pause(channel, id);
        }
    }

    /// <summary>
    /// Plays again, at the given volume, what PauseAll or Pause stopped.
    /// </summary>
    public void ResumeAll(string channel, float volume)
    {
        Channel c = Get(channel);
        if (c.off)
        {
            return;
        }
        foreach (int id in new List<int>(c.paused))
        {
            // Every id in paused has a source, because Pause adds only ids it found in sources, so
            // this indexing never misses.
            c.sources[id].volume = volume;
            c.sources[id].Play();
        }
        c.paused.Clear();
    }
}
