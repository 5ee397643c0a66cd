/*
 * The full-screen overlay colour used for fades between places. Fade moves it to a target colour
 * over a time and is yielded by the scripts that wait for it.
 */
using System.Collections;
using UnityEngine;

public class OverlayFader : MonoBehaviour
{
    public Color Color = Color.clear;

    /// <summary>
    /// Blends from the current colour to target over seconds of scaled time, one step per frame,
    /// and ends exactly at target.
    /// </summary>
    public IEnumerator Fade(Color target, float seconds)
    {
        Color from = Color;
        for (float t = 0; t < seconds; t += Time.deltaTime)
        {
            Color = Color.Lerp(from, target, t / seconds);
            yield return null;
        }
        Color = target;
    }
}
