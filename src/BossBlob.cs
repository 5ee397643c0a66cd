/*
 * Boss that chooses a new action whenever cooldown runs out. FixedUpdate rolls among a shockwave
 * charge, projectile volleys, single tentacle strikes through two child animators, a flailing
 * combo, or a shuffle to keep distance. Coroutines keep rewriting cooldown while they run, so
 * FixedUpdate picks nothing new mid-sequence. Aggro rises from 0.75 to 1 below half health,
 * speeding strikes and volleys and shortening waits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossBlob : MobileEnemy
{
    int cooldown = 60;
    int specialCooldown = 300;
    public Animator TopTentacle;
    public Animator BottomTentacle;

    public Projectile ProjectilePrefab;
    public Transform ProjectileSpawnAnchor;

    public PassiveHitbox Flailing;

    public GameObject SpikePrefab;

    /// <summary>
    /// Checks against 0.9 elsewhere effectively mean "below half health".
    /// </summary>
    float Aggro => Health.HPPercent < 0.5f ? 1f : 0.75f;
    bool Unflinchable;

    void FixedUpdate()
    {
        // Once knocked out, no decisions are made and base physics is skipped.
        if (KO) return;

        cooldown--;
        specialCooldown--;
        chargeCooldown--;
        if (cooldown < 1)
        {
            // Off camera it halts and re-checks after 60 steps.
            if (!UsefulShit.OnCamera(transform))
            {
                HMomentum = 0;
                cooldown = 60;
                return;
            }

            LookAtPlayer = true;

            // chargeCooldown starts at 0 and is decremented before this check, so the first
            // shockwave is available immediately.
            if (Difficulty.Value == 2 && UnityEngine.Random.value < 0.5f && Health.HPPercent < 0.8f && chargeCooldown < 0)
            {
                StartCoroutine(ShockWave());
            }
            else if (UnityEngine.Random.value < DeltaX * 0.15f)
            {
                // Chance grows with horizontal distance: DeltaX 4 gives 60%, and any distance
                // above about 6.7 always passes.
                Shuffle();
                StartCoroutine(SpawnProjectiles());
                cooldown = 90 + UnityEngine.Random.Range(0, 30);
            }
            else if (player.transform.position.y < transform.position.y && Aggro > 0.9f && specialCooldown < 1 && DeltaX < 3)
            {
                // Flail combo only at low health, player below and within 3 horizontally, with
                // specialCooldown expired.
                StartCoroutine(SpecialMove());
            }
            else if (player.transform.position.y < transform.position.y && UnityEngine.Random.value < 0.5f)
            {
                HMomentum = 0;
                var tentacle = UnityEngine.Random.value < 0.5f ? TopTentacle : BottomTentacle;
                tentacle.SetFloat("Speed", Aggro);
                tentacle.SetTrigger("Strike");
                // Example: Aggro 0.75 and a roll of 15 give (120 + 15) / 0.75 = 180 steps.
                cooldown = Mathf.RoundToInt((120 + UnityEngine.Random.Range(0, 30)) / Aggro);
            }
            else if (player.transform.position.y > transform.position.y)
            {
                StartCoroutine(SpawnProjectiles());
                cooldown = 90 + UnityEngine.Random.Range(0, 30);
            }
            else
            {
                Shuffle();
                cooldown = 15 + UnityEngine.Random.Range(0, 30);
            }
        }

        base.FixedUpdate();
    }

    void Shuffle()
    {
        // Keeps DeltaX between 2 and 6 by approaching or retreating. Inside that band it reverses
        // any current drift or picks a random direction.
        if (DeltaX > 6)
        {
            HMomentum = Forward * Aggro;
        }
        else if (DeltaX < 2)
        {
            HMomentum = Forward * Aggro * -1f;
        }
        else if (HMomentum > 0.1f)
        {
            HMomentum = Aggro * -1f;
        }
        else if (HMomentum < -0.1f)
        {
            HMomentum = Aggro;
        }
        else
        {
            HMomentum = Aggro * (UnityEngine.Random.value < 0.5f ? 1f : -1f);
        }
    }

    IEnumerator SpawnProjectiles()
    {
        // One shot at 0.75 Aggro, two at 1, plus Difficulty.Value. Example: difficulty 2 at low
        // health fires 4.
        int projectiles = Aggro < 0.9f ? 1 : 2;
        projectiles += Difficulty.Value;
        for (int i = 0; i < projectiles; i++)
        {
            var next = Instantiate(ProjectilePrefab);
            next.transform.position = ProjectileSpawnAnchor.position;
            UsefulShit.SetForward(next.transform, Forward);
            // Speed factor is 0.23, plus up to 0.28 random, plus up to 0.6 scaling with distance
            // (full at 5 units), clamped to 0.5 to 1.1.
            next.Direction *= Mathf.Clamp(0.23f + UnityEngine.Random.value * 0.28f + Mathf.Clamp01(DistanceToPlayer * 0.2f) * 0.6f, 0.5f, 1.1f);

            // 0.38 s between shots at full Aggro and about 0.51 s at 0.75.
            yield return new WaitForSeconds(0.38f / Aggro);
        }
    }

    IEnumerator SpecialMove()
    {
        cooldown = 60;

        Animator.SetBool("Flailing", true);
        Flailing.Activate();

        yield return new WaitForSeconds(0.3f);

        HMomentum = 0;

        TopTentacle.SetFloat("Speed", 0.7f);
        BottomTentacle.SetFloat("Speed", 0.7f);
        // fatigue grows by 0.1 after each strike, lengthening the next wait and the final tired
        // pause. Example: all four strikes wait 0.6, 0.7, 0.8 and 0.9, then rest 2.25 s.
        float fatigue = 0.6f;

        if (UnityEngine.Random.value < 0.5f)
        {
            BottomTentacle.SetTrigger("Strike");
            cooldown = 60;
            yield return new WaitForSeconds(fatigue);
            fatigue += 0.1f;
            BottomTentacle.SetFloat("Speed", 1f);
        }

        TopTentacle.SetTrigger("Strike");
        cooldown = 60;
        yield return new WaitForSeconds(fatigue);
        fatigue += 0.1f;
        BottomTentacle.SetTrigger("Strike");
        cooldown = 60;
        yield return new WaitForSeconds(fatigue);
        fatigue += 0.1f;

        if (UnityEngine.Random.value < 0.5f)
        {
            TopTentacle.SetFloat("Speed", 1f);
            TopTentacle.SetTrigger("Strike");
            cooldown = 60;
            yield return new WaitForSeconds(fatigue);
            fatigue += 0.1f;
        }

        // Held high during the volley and the rest, then shortened at the end.
        cooldown = 500;
        // Yielding the enumerator runs the whole volley before continuing.
        yield return SpawnProjectiles();

        HMomentum = 0;
        Animator.SetBool("Flailing", false);
        Flailing.Deactivate();
        Animator.SetBool("Tired", true);
        yield return new WaitForSeconds(1.25f + fatigue);

        Animator.SetBool("Tired", false);
        cooldown = 15 + UnityEngine.Random.Range(0, 30);
        specialCooldown = 500;
    }

    IEnumerator ShockWave()
    {
        // OnStruck skips the flinch animation while this is set.
        Unflinchable = true;
        LookAtPlayer = true;

        Animator.SetTrigger("SlamWindup");

        TopTentacle.SetBool("Folded", true);
        HMomentum = 0;
        cooldown = 250;

        // Wind-up is 0.4 s when far, 0.9 s when near at low health, and 0.7 s when near otherwise.
        if (DeltaX > 3)
        {
            yield return new WaitForSeconds(0.4f);
        }
        else if (Aggro > 0.9f)
        {
            yield return new WaitForSeconds(0.9f);
        }
        else
        {
            yield return new WaitForSeconds(0.7f);
        }

        Animator.SetTrigger("Slam");

        yield return new WaitForSeconds(0.15f);

        float start = transform.position.x;
        float covered = 1;
        // BodyPush is disabled for the charge and restored after it.
        BodyPush.gameObject.SetActive(false);
        // Keeps charging while the boss moved more than 0.25 units in the last 0.2 s, so it ends
        // once blocked. Speed on difficulty 2 is 1 + 2.5 = 3.5.
        while (covered > 0.25f)
        {
            cooldown = 60;
            HMomentum = Forward * (1 + Difficulty.Value * 1.25f);
            SpawnSpike();
            yield return new WaitForSeconds(0.2f);
            covered = Mathf.Abs(transform.position.x - start);
            start = transform.position.x;
        }
        BodyPush.gameObject.SetActive(true);
        Animator.SetTrigger("Exit");
        TopTentacle.SetBool("Folded",false);
        HMomentum = 0;
        Unflinchable = false;
        cooldown = 90 + UnityEngine.Random.Range(0, 30);
        chargeCooldown = 300 + UnityEngine.Random.Range(0, 150);
    }
    int chargeCooldown;
    void SpawnSpike()
    {
        // Spike appears at the boss's foot, radius below its centre.
        var pos = transform.position - new Vector3(0, radius);
        var next = Instantiate(SpikePrefab, pos, Quaternion.identity);
        UsefulShit.SetForward(next.transform, Forward);
        // The spike stops hurting after 0.4 s and disappears after 1 s.
        Destroy(next.GetComponent<PassiveHitbox>(), 0.4f);
        Destroy(next, 1f);
    }

    protected override void OnStruck(AttackData ad)
    {
        if (KO)
        {
            Destroy(gameObject, 1f);
        }

        if (Unflinchable) return;
        Animator.SetTrigger("Flinch");
    }
}
