/*
 * Plays one-shot sounds at a position through a few reused AudioSources, kept on a host object
 * made on first use (and made again after a scene load removed it). A free source is taken, or
 * else the one started longest ago.
 */
using UnityEngine;

public static class AudioPool
{
    static AudioSource[] sources;
    static float[] started;

    /// <summary>
    /// Plays clip with the volume scaled by Volume.Effects.
    /// </summary>
    public static void PlaySound(Vector3 position, AudioClip clip, float volume = 1, float pitch = 1)
    {
        PlaySoundBypass(position, clip, volume * Volume.Effects, pitch);
    }

    /// <summary>
    /// Plays clip at exactly the volume given. A null clip plays nothing.
    /// </summary>
    public static void PlaySoundBypass(Vector3 position, AudioClip clip, float volume, float pitch)
    {
        if (!clip) return;
        if (sources == null || !sources[0])
        {
            var host = new GameObject("Audio Pool");
            sources = new AudioSource[8];
            started = new float[8];
            for (int i = 0; i < sources.Length; i++)
            {
                var go = new GameObject("Sound");
                go.transform.SetParent(host.transform);
                sources[i] = go.AddComponent<AudioSource>();
            }
        }

        int pick = 0;
        for (int i = 0; i < sources.Length; i++)
        {
            if (!sources[i].isPlaying)
            {
                pick = i;
                break;
            }
            if (started[i] < started[pick]) pick = i;
        }

        var source = sources[pick];
        started[pick] = Time.realtimeSinceStartup;
        source.transform.position = position;
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.Play();
    }
}
