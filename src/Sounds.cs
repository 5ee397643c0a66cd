/*
 * Plays footstep and hurt sounds for a Mobile. FixedUpdate plays a half-intensity step each time
 * the body becomes grounded or suspended. Step takes the clip from an AudioZone found below the
 * body and falls back to StepSound only while the music is not playing.
 */
using UnityEngine;

public class Sounds : MonoBehaviour
{
    public AudioClip StepSound;
    public AudioClip HurtSound;
    Mobile mobile;
    LayerMask Audio;
    MusicPlayer Music;
    /// <summary>
    /// Starts true, so spawning on the ground makes no landing sound.
    /// </summary>
    bool grounded = true;
    // Start is called before the first frame update
    void Start()
    {
        mobile = GetComponent<Mobile>();
        // The hurt handler is subscribed only when a clip is set, so no Health lookup happens
        // without one.
        if (HurtSound)
        {
            GetComponent<Health>().OnStruck += OnStruck;
        }
        Audio = LayerMask.GetMask(new string[] { "Audio" });
        Music = FindObjectOfType<MusicPlayer>();
    }

    private void FixedUpdate()
    {
        if (grounded != (mobile.Grounded || mobile.Suspend))
        {
            grounded = mobile.Grounded || mobile.Suspend;
            if (grounded)
            {
                Step(0.5f);
            }
        }
    }

    public void Step(float intensity = 1)
    {
        if (mobile.Grounded || mobile.Suspend)
        {
            RaycastHit2D ray = Physics2D.BoxCast(transform.position, new Vector2(0.1f, 0.1f), 0, Vector2.down, 0.25f, Audio);
            if (ray)
            {
                AudioZone zone = ray.collider.GetComponent<AudioZone>();
                // Volume scales with the square of intensity and of Volume.Steps, so a landing at
                // 0.5 plays at a quarter of the zone's volume.
                AudioPool.PlaySoundBypass(transform.position, zone.StepSound, zone.Volume * intensity * intensity * Volume.Steps * Volume.Steps, 1);
            }
            else if (!Music.IsPlaying)
            {
                AudioPool.PlaySoundBypass(transform.position, StepSound, intensity * intensity * Volume.Steps * Volume.Steps, 1);
            }
        }
    }
    public void OnStruck(AttackData attackData)
    {
        // A blocked hit plays the same clip at 0.3 volume with 0.9 as the last argument.
        if (!attackData.blocked)
        {
            AudioPool.PlaySound(transform.position, HurtSound, 1, 1);
        }
        else
        {
            AudioPool.PlaySound(transform.position, HurtSound, 0.3f, 0.9f);
        }
    }
}
