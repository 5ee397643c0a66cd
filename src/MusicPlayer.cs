/*
 * Plays background music from an AudioSource, picking up a MusicTheme's clip at start and applying
 * the shared Volume.Music level every frame.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicPlayer : MonoBehaviour
{
    AudioSource source;

    public bool IsPlaying => source.isPlaying;

    void Start()
    {
        source = GetComponent<AudioSource>();
        // Priority 0 is the highest an AudioSource can have, so music is kept when voices run
        // short.
        source.priority = 0;
        var theme = FindObjectOfType<MusicTheme>();
        if (theme)
        {
            PlaySong(theme.clip);
        }
    }

    void Update()
    {
        source.volume = Volume.Music;
    }

    public void PlaySong(AudioClip clip)
    {
        // A null clip stops playback and forgets the clip; the same clip keeps playing, and a new
        // one starts after half a second.
        if (clip == null)
        {
            source.Stop();
            source.clip = null;
            return;
        }
        if (clip != source.clip)
        {
            source.clip = clip;
            source.PlayDelayed(.5f);
        }
    }
}

public static class Volume
{
    public static float Steps { get; set; } = 1f;
    public static float Music { get; set; } = 1f;
    public static float Effects { get; set; } = 1f;
}
