/*
 * Knight enemy run as a state machine: State holds the per-step behaviour method. FixedUpdate
 * starts it in Idle, advances stateDuration, runs the state, then base physics. Idle and Shuffle
 * poll ConsiderAttack every tenth step, which can switch to a sword toss at a high or airborne
 * player or to a melee strike. EnterState faces the player, stops horizontal movement, resets the
 * counter and sets the animator. A lethal hit enters an empty state and destroys the knight 0.5 s
 * later.
 */
using System;
using UnityEngine;

public class Knight : MobileEnemy
{
    Action State { get; set; }
    int stateDuration;

    public Collider2D StrikeHitbox;
    public Projectile SwordProjectile;
    public GameObject ShockwavePrefab;

    protected override void OnStruck(AttackData ad)
    {
        if (GetComponent<Health>().HPLeft <= 0)
        {
            Destroy(gameObject, 0.5f);
            EnterState(S_Dying);
        }
    }

    void S_Dying()
    {
    }

    void S_Idle()
    {
        // ConsiderAttack runs only when on camera and may itself change state; only if it declines
        // is there a 20% chance to shuffle.
        if (stateDuration % 10 == 0 && UsefulShit.OnCamera(transform, -1f) && !ConsiderAttack())
        {
            if (UnityEngine.Random.value < 0.2f)
            {
                EnterState(S_Shuffle);
            }
        }
    }

    void S_Attack()
    {
        // Strike on step 40, shockwave on step 45 one unit ahead at foot level, and back to Idle
        // after step 60.
        if (stateDuration == 40)
        {
            this.Strike(StrikeHitbox, new AttackData { Damage = 450, ForceAndDirection = 5 * Forward, StunFrames = 30, Source = gameObject });
        }

        if (stateDuration == 45)
        {
            var shockwave = Instantiate(ShockwavePrefab);
            shockwave.transform.position = new Vector3(transform.position.x + Forward, transform.position.y - radius, 0);
            UsefulShit.SetForward(shockwave.transform, Forward);
        }

        if (stateDuration > 60)
        {
            EnterState(S_Idle);
        }
    }

    void S_Toss()
    {
        if (stateDuration == 15)
        {
            // The sword is one reused object: it is placed above the knight, launched straight up
            // at 7 and re-enabled.
            SwordProjectile.transform.position = transform.position + new Vector3(0.2f, 0.4f);
            SwordProjectile.gameObject.SetActive(true);
            SwordProjectile.Direction = new Vector2(0, 7);
            UsefulShit.SetForward(SwordProjectile.transform, Forward);
        }

        // After step 20, the sword is caught once it falls below the knight's centre; disabling it
        // then ends the state.
        if (stateDuration > 20 && SwordProjectile.transform.position.y < transform.position.y)
        {
            Animator.SetTrigger("Grab");
            SwordProjectile.gameObject.SetActive(false);
        }

        if (stateDuration > 20 && !SwordProjectile.gameObject.activeSelf)
        {
            EnterState(S_Idle);
        }
    }

    void S_Shuffle()
    {
        if (stateDuration % 10 == 0 && ConsiderAttack())
        {
            return;
        }

        // && binds tighter than ||, so it stops at an edge, or after 30 steps with a 5% chance per
        // step.
        if (OnEdge || stateDuration > 30 && UnityEngine.Random.value < 0.05f)
        {
            EnterState(S_Idle);
            return;
        }

        HMomentum = Forward;
    }

    bool ConsiderAttack()
    {
        // Toss is considered for an airborne player or one more than a unit above. The acceptance
        // threshold is randomised between 0.2 and 1.2.
        if (!player.Grounded || player.transform.position.y > transform.position.y + 1)
        {
            if (InterceptDistance(0.4f * UnityEngine.Random.value) < 0.2f + UnityEngine.Random.value)
            {
                EnterState(S_Toss);
                return true;
            }
        }

        // Melee when the intercept, with a random lead of up to 0.5, is within 1 and the player is
        // roughly level.
        if (InterceptDistance(UnityEngine.Random.value * 0.5f) < 1 && DeltaY < 1f)
        {

            EnterState(S_Attack);
            return true;
        }

        // Otherwise a 10% chance to attack anyway within 4 horizontal units.
        if (DeltaY < 1 && DeltaX < 4 && UnityEngine.Random.value < 0.1f)
        {
            EnterState(S_Attack);
            return true;
        }

        return false;
    }

    protected void FixedUpdate()
    {
        if (State == null)
        {
            EnterState(S_Idle);
        }

        // The increment comes before State(), so a state first observes a duration of 1.
        stateDuration++;
        State();
        base.FixedUpdate();
    }

    void EnterState(Action State)
    {
        LookAtPlayer = true;
        HMomentum = 0;
        stateDuration = 0;
        this.State = State;

        Animator.SetBool("Shuffling", State == S_Shuffle);

        if (State == S_Toss)
        {
            Animator.SetTrigger("Toss");
        }

        if (State == S_Attack)
        {
            Animator.SetTrigger("Attack");
        }
    }
}
