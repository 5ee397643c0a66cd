/*
 * Pauses the game for a number of 60 Hz frames by zeroing Time.timeScale, then restores GameSpeed,
 * using a host object created on first use.
 */
using UnityEngine;

public class ScreenFreeze : MonoBehaviour
{
    public static float GameSpeed { get; set; } = 1f;

    static ScreenFreeze _instance;

    public static void Freeze(int frames)
    {
        if (frames == 0)
        {
            return;
        }
        if (!_instance)
        {
            // The time scale is captured only when the host is created; afterwards GameSpeed is
            // what gets restored.
            GameSpeed = Time.timeScale;
            var go = new GameObject("Screen Freeze");
            _instance = go.AddComponent<ScreenFreeze>();
        }

        float seconds = frames / 60f;
        // Overlapping freezes keep the longer one; e.g. 9 frames is 0.15 s, and a later 5-frame
        // freeze does not shorten it.
        _instance.duration = Mathf.Max(seconds, _instance.duration);
    }

    float duration;

    void Update()
    {
        if (duration > 0)
        {
            Time.timeScale = 0f;
            // Unscaled time is needed because scaled time stops at timeScale 0.
            duration -= Time.unscaledDeltaTime;
        }
        else
        {
            Time.timeScale = GameSpeed;
        }
    }
}
