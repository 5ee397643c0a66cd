/*
 * While active, the hitbox damages every Health its collider overlaps in each physics step. It
 * hits each target only once until the Struck list is cleared. Activate clears the list, and so
 * does the cooldown when it counts down to zero. Every hit resets the cooldown, so a target that
 * stays inside is hit again only after 45 steps pass with no new hit. OnHit subscribers receive
 * the same AttackData that was dealt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PassiveHitbox : MonoBehaviour
{
    public GameObject HitFab;
    public AudioClip HitSound;
    public Collider2D Collider;
    public bool startActive;
    public int verticalForce;
    public bool KnocksForward;

    public int damage = 200;

    [Range(0, 60)]
    public int stunframes = 20;

    [Range(0, 7)]
    public float force = 1;

    public bool Active { get; private set; }
    public Action<AttackData> OnHit { get; set; }

    /// <summary>
    /// Fixed steps until Struck is next cleared, counting from the first physics step.
    /// </summary>
    private int cooldown = 30;
    private List<Health> Struck = new List<Health>();

    private void Start()
    {
        if (startActive)
        {
            Activate();
        }
        else
        {
            Deactivate();
        }
    }

    private void FixedUpdate()
    {
        if (cooldown > 0)
        {
            cooldown--;
            if (cooldown == 0)
            {
                Struck.Clear();
            }
        }

        if (Active)
        {
            // Strike yields the Health components overlapping Collider, and any already in Struck
            // are skipped.
            foreach (var item in this.Strike(Collider))
            {
                if (!Struck.Contains(item)) { Hurt(item); }
            }
        }
    }

    private void Hurt(Health h)
    {
        // Knockback is force times the hitbox's Forward when it knocks forward, and otherwise
        // plain force made relative. Both are rounded, e.g. force 1.6 gives 2.
        AttackData ad = new AttackData
        {
            Damage = damage,

            ForceAndDirection = Mathf.RoundToInt(KnocksForward
                ? UsefulShit.Forward(transform) * force
                : force),

            VerticalForce = verticalForce,
            RelativeKnockback = !KnocksForward,
            StunFrames = stunframes,
            passive = true
        };

        h.Hurt(ad);
        Struck.Add(h);
        OnHit?.Invoke(ad);
        // A new hit restarts the full 45-step wait before any struck target can be hit again.
        cooldown = 45;

        if (HitSound)
        {
            AudioPool.PlaySound(transform.position, HitSound, 0.5f, 1f);
        }

        if (HitFab)
        {
            // The effect spawns midway between the hitbox and the victim.
            GameObject go = Instantiate(HitFab, ((h.transform.position + transform.position) / 2), Quaternion.identity);
            UsefulShit.SetForward(go.transform, UsefulShit.Forward(transform));
        }
    }

    public void Activate()
    {
        // Clearing here lets a reactivated hitbox strike the same targets again.
        Struck.Clear();
        Active = true;
    }

    public void Deactivate()
    {
        Active = false;
    }

}
