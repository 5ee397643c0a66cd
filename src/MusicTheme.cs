/*
 * Unity component that only stores one audio clip and never plays it.
 */
using UnityEngine;

public class MusicTheme : MonoBehaviour
{
    /// <summary>
    /// Public, so Unity serializes it and it can be set in the Inspector; stays null until
    /// assigned.
    /// </summary>
    public AudioClip clip;
}
