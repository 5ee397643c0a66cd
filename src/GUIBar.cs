/*
 * A bar that shows a value out of a maximum by stretching its transform along x.
 */
using UnityEngine;

public class GUIBar : MonoBehaviour
{
    /// <summary>
    /// The part shown, from 0 to 1.
    /// </summary>
    public float Fill { get; private set; }

    public void SetScale(int value, int max)
    {
        Fill = max == 0 ? 0 : Mathf.Clamp01(value / (float)max);
        var scale = transform.localScale;
        scale.x = Fill;
        transform.localScale = scale;
    }
}
