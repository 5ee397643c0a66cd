// Stand-in for Unity's audio: clips with a length and sources that only keep track of when they play.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>
        /// Channels and stream are ignored and the clip holds no samples; only the name and a
        /// length of samples over frequency are kept.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public static event System.Action<AudioSource> Played;

        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public int priority = 128;
        public bool loop;
        bool playing;
        float start;

        public bool isPlaying => playing && clip && Time.time >= start && (loop || Time.time < start + clip.length / pitch);

        public void Play() => PlayDelayed(0);

        public void PlayDelayed(float delay)
        {
            playing = true;
            start = Time.time + delay;
            Played?.Invoke(this);
        }

        public void Stop() => playing = false;
    }

    public class AudioListener : Behaviour { }
}
