/*
 * Offsets and tilts this object each frame by Perlin noise. Trauma gives a fast, decaying jolt and
 * Drunk a slow sway that never decays, both scaled by their square. Offsets are applied on top of
 * the position captured at Start.
 */
using UnityEngine;

public class Shake : MonoBehaviour
{
    public float Trauma;
    public float Drunk;

    Vector3 orig;
    float time;
    Camera c;

    // Use this for initialization
    void Start()
    {
        orig = transform.localPosition;
        c = GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 shake = Vector3.zero;
        float rotShake = 0;

        if (Trauma > 0)
        {
            // Mixing scaled and real time keeps the noise moving while a screen freeze holds
            // timeScale at 0.
            time = Time.timeSinceLevelLoad * 40 + Time.realtimeSinceStartup * 20;
            // Squaring keeps small trauma subtle; e.g. trauma 0.5 gives up to ±0.125 offset per
            // axis.
            float shakeAmt = Trauma * Trauma;
            shake += shakeAmt * new Vector3(
                0.5f - Mathf.PerlinNoise(1f, time),
                0.5f - Mathf.PerlinNoise(10, time)
            );
            rotShake += shakeAmt * (0.5f - Mathf.PerlinNoise(20, time)) * 3f;
            // Above 0.66, trauma decays in proportion to itself at 1.5 per second; below that, it
            // drops by 1 per second of unscaled time and may end slightly negative.
            Trauma -= Trauma > .66f ? Time.unscaledDeltaTime * Trauma * 1.5f : Time.unscaledDeltaTime;
        }

        if (Drunk > 0)
        {
            float shakeAmt = Drunk * Drunk;
            shake += shakeAmt * new Vector3(
                0.5f - Mathf.PerlinNoise(1f, Time.timeSinceLevelLoad * .22f),
                0.5f - Mathf.PerlinNoise(10, Time.timeSinceLevelLoad * .17f)
            );
            rotShake += shakeAmt * (0.5f - Mathf.PerlinNoise(20, Time.timeSinceLevelLoad * .2f)) * 1.5f;
        }

        if (c)
        {
            // Shake is scaled to the camera's zoom, so an orthographic size of 6 leaves it
            // unchanged.
            shake *= c.orthographicSize / 6;
        }

        transform.localPosition = orig + shake;
        transform.localRotation = Quaternion.AngleAxis(rotShake, Vector3.forward);
    }
}
