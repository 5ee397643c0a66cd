/*
 * Runs a timed hitbox window. Trigger starts a coroutine that tries Strike once per physics step
 * for the given number of frames. It stops at the first hit or when Interrupt clears Active, then
 * plays the hit or miss sound.
 */
using UnityEngine;
using System.Collections;
using System;

public class HurtTrigger : MonoBehaviour
{
	public int damage = 100;
    [Range(0,1)]
    public float EasyMultiplier = 1;
	public int stun = 10;
	public int force = 3;
    public Collider2D Collider;
    public AudioClip HitSound;
    public AudioClip MissSound;

    /// <summary>
    /// On Easy the damage is scaled and rounded, so 100 with 0.5 becomes 50.
    /// </summary>
    int Damage => Difficulty.Value != 1 ? damage : Mathf.RoundToInt(damage * EasyMultiplier);

    public bool Active { get; set; }
    public void Interrupt()
    {
        Active = false;
    }

    public void Trigger(int frames)
    {
        StartCoroutine(HurtRoutine(frames));
    }

    IEnumerator HurtRoutine(int duration)
    {
        Active = true;
        // At least one strike attempt is made, even for a zero or negative frame count.
        if (duration < 1) duration = 1;
        bool hit = false;
        for (int i = 0; i < duration; i++)
        {
            hit = this.Strike(Collider,new AttackData(){
                Damage = Damage,
                StunFrames = stun,
                ForceAndDirection = transform.Forward() * force,
                Source = gameObject
            });
            if (hit)
                break;
            yield return new WaitForFixedUpdate();
            // Active is checked after the wait, so an Interrupt during that step stops further
            // attempts.
            if (!Active)
                break;
        }
        if (hit && HitSound != null)
            AudioPool.PlaySound(transform.position, HitSound,.5f);
        else if (!hit && MissSound != null)
            AudioPool.PlaySound(transform.position, MissSound,.5f);
        Active = false;
    }
}
