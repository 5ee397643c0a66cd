/*
 * Holds a step sound and volume for a zone and moves its object onto the Audio layer at startup.
 */
using UnityEngine;

public class AudioZone : MonoBehaviour
{
    public AudioClip StepSound;
    [Range(.1f, 2f)] public float Volume = 1f;

    private void Start()
    {
        gameObject.layer = LayerMask.NameToLayer("Audio");
    }
}
