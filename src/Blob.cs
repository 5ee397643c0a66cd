/*
 * Blob enemy run as a state machine: State holds the per-step behaviour method. EnterState swaps
 * it, zeroes StateDuration and lag, toggles the passive hitbox and fires the matching animator
 * trigger. FixedUpdate starts in Lurk or Creep, runs the current state each step, then base
 * physics. Idle is the hub, branching to small jumps, quick or heavy attacks, charged jumps or
 * creeping. Being struck moves it to Flinching, and bump hits add to lag.
 */
using System;
using UnityEngine;

public class Blob : MobileEnemy
{
    /// <summary>
    /// Null until the first FixedUpdate, which picks the starting state.
    /// </summary>
    Action State;
    int StateDuration;

    public Collider2D StrikeHurtbox;
    public Collider2D QuickStrikeHurtbox;
    public PassiveHitbox PassiveHitbox;

    float jumpDirection;
    /// <summary>
    /// Counter whose meaning depends on the state: a landing delay, a drop delay or extra recovery
    /// frames. EnterState zeroes it.
    /// </summary>
    int lag;

    public bool Lurk;
    /// <summary>
    /// Reports true only while S_Flinching is the current state; setting writes through to the
    /// base.
    /// </summary>
    public override bool Flinching { get => State == S_Flinching; set => base.Flinching = value; }

    void Start()
    {
        base.Start();
        PassiveHitbox.OnHit += OnBumpHit;
    }

    protected void FixedUpdate()
    {
        StateDuration++;

        if (State == null && Lurk)
        {
            EnterState(S_Lurk);
        }
        else if (State == null)
        {
            EnterState(S_Creep);
        }

        State();

        base.FixedUpdate();
    }


    /// <summary>
    /// The parameter shadows the field, so every comparison below tests the incoming state; the
    /// field is assigned only at the end.
    /// </summary>
    void EnterState(Action State)
    {
        StateDuration = 0;

        // The hitbox is switched off while flinching. Entering Idle or SmolJump does not switch it
        // on, and SmolJump enables it at its own leap frame.
        if (State == S_Flinching)
        {
            PassiveHitbox.Deactivate();
        }
        else if (!PassiveHitbox.Active && State != S_Idle && State != S_SmolJump)
        {
            PassiveHitbox.Activate();
        }

        if (State == S_HeavyAttack)
        {
            FaceRight = DirectionToPlayer > 0;
            Animator.SetTrigger("Attack");
        }

        if (State == S_QuickAttack)
        {
            FaceRight = DirectionToPlayer > 0;
            Animator.SetTrigger("QuickAttack");
        }

        if (State == S_ChargeJump)
        {
            Animator.SetTrigger("BigJump");
        }

        if (State == S_SmolJump)
        {
            FaceRight = DirectionToPlayer > 0;
            Animator.SetTrigger("MiniJump");
        }

        if (State == S_CreepForward)
        {
            FaceRight = DirectionToPlayer > 0;
        }

        Animator.SetBool("Creeping", State == S_Creep || State == S_CreepForward);
        Animator.SetBool("Hanging", State == S_Lurk);

        this.State = State;
        lag = 0;
    }

    /// <summary>
    /// Holds VMomentum at 2 each step while hanging. lag counts down only while on camera (margin
    /// -0.5) and jumps back to 15 off camera. It therefore drops only after about 15 on-camera
    /// steps with the player below.
    /// </summary>
    void S_Lurk()
    {
        VMomentum = 2;
        if (UsefulShit.OnCamera(transform, -0.5f))
        {
            lag--;
        }
        else
        {
            lag = 15;
        }

        if (player.transform.position.y < transform.position.y && lag <= 0)
        {
            // Drops when the predicted intercept is under 1 or the player is within 0.6
            // horizontally.
            if (InterceptDistance(DeltaY * 0.1f) < 1 || DeltaX < 0.6f)
            {
                EnterState(Airborne);
                // Cleared after EnterState so the fall starts from rest.
                VMomentum = 0;
            }
        }
    }

    void S_Idle()
    {
        if (Grounded)
        {
            HMomentum *= 0.8f;

            if (Speed < 0.2f)
            {
                HMomentum = 0;
            }
        }

        // Point-blank and level: on difficulty 2 half the time a quick attack, otherwise a small
        // jump.
        if (DeltaY < 0.5f && DistanceToPlayer < 1f)
        {
            if (Difficulty.Value == 2 && UnityEngine.Random.value < 0.5)
            {
                EnterState(S_QuickAttack);
            }
            else
            {
                EnterState(S_SmolJump);
            }
        }

        else if (DistanceToPlayer < 5 && Grounded && StateDuration > 30)
        {
            // After 30 idle steps with the player within 5 units, the rolls chain in order. 30%
            // small jump; then on difficulty 2, level and close or soon intercepted, 60% heavy
            // attack. Then 50% charged jump, else creep toward the player.
            if (UnityEngine.Random.value < 0.3f)
            {
                EnterState(S_SmolJump);
            }
            else if (Difficulty.Value == 2 && DeltaY < 0.5f && UnityEngine.Random.value < 0.6f
                && (DistanceToPlayer < 2 || InterceptDistance(0.4f) < 2f))
            {
                EnterState(S_HeavyAttack);
            }
            else if (UnityEngine.Random.value < 0.5f)
            {
                EnterState(S_ChargeJump);
            }
            else
            {
                EnterState(S_CreepForward);
            }
        }
    }

    void S_HeavyAttack()
    {
        HMomentum *= 0.2f;

        // Only slows and waits 60 steps here; the damage comes from TriggerStrike.
        if (StateDuration > 60)
        {
            EnterState(S_Idle);
        }
    }

    void S_ChargeJump()
    {
        // Six-step wind-up. If the player will soon be nearly overhead, it makes a high jump with
        // little drift. Otherwise it makes a lower, full-direction jump facing the player.
        // Example: jumpForce 1.4 with direction 0.2 gives VMomentum 7.28 and HMomentum 0.98.
        if (StateDuration > 6)
        {
            if (InterceptDistance(0.2f) < 0.5f)
            {
                jumpDirection = DirectionToPlayer * 0.2f;
                Animator.SetBool("Moving", false);
                jumpForce = 1.4f + UnityEngine.Random.value * 0.1f;
            }
            else
            {
                jumpForce = 0.9f + UnityEngine.Random.value * 0.17f;
                jumpDirection = DirectionToPlayer;
                Animator.SetBool("Moving", true);
                FaceRight = DirectionToPlayer > 0;
            }
            EnterState(Jumping);
        }
    }

    void Jumping()
    {
        // Waits 12 more steps before launching, unless TriggerJump is called first.
        if (StateDuration > 12)
        {
            TriggerJump();
        }
    }

    void Airborne()
    {
        // lag is reset to 10 on every airborne step, so after landing it damps speed for 10
        // grounded steps before returning to Idle.
        if (Grounded)
        {
            Animator.SetBool("Grounded", true);
            lag--;
            if (lag <= 0)
            {
                EnterState(S_Idle);
                HMomentum = 0;
            }
            else
            {
                HMomentum *= 0.8f;
            }
        }
        else
        {
            lag = 10;
        }
    }

    void S_Flinching()
    {
        Animator.SetBool("Grounded", Grounded);

        if (Grounded)
        {
            HMomentum *= 0.5f;
        }

        // A knocked-out blob never leaves this state and is destroyed 120 steps in.
        if (KO && StateDuration > 120)
        {
            Destroy(gameObject);
        }

        if (KO) return;

        if (StateDuration > StunFrames)
        {
            EnterState(S_Idle);
        }
    }

    int StunFrames;
    protected override void OnStruck(AttackData data)
    {
        // Further hits are ignored once knocked out and flinching.
        if (KO && State == S_Flinching) return;

        ApplyFlinch(data);
        StunFrames = data.StunFrames;
        EnterState(S_Flinching);
        Animator.SetTrigger("Flinch");
        Animator.ResetTrigger("QuickAttack");
        // Grounded shows as false only when the knockback gives upward momentum.
        Animator.SetBool("Grounded", VMomentum <= 0);
        Animator.SetBool("KO", KO);
        if (KO)
        {
            GetComponent<Collider2D>().enabled = false;
        }
    }

    void S_SmolJump()
    {
        if (Grounded)
        {
            HMomentum *= 0.8f;
        }

        // Leap on step 17: 3 units forward and 2 up.
        if (StateDuration == 17)
        {
            HMomentum = Forward * 3;
            VMomentum = 2;
            if (!PassiveHitbox.Active)
            {
                PassiveHitbox.Activate();
            }
        }

        // From step 26 each airborne step pushes the exit one step later. The state ends once
        // StateDuration exceeds 35 plus the airborne steps and any bump-hit additions.
        if (StateDuration > 25)
        {
            if (!Grounded)
            {
                lag++;
            }

            if (StateDuration > 35 + lag)
            {
                EnterState(S_Idle);
            }
        }
    }

    void S_JumpCancel()
    {
        if (StateDuration > 5)
        {
            EnterState(S_ChargeJump);
        }
    }

    void S_QuickAttack()
    {
        HMomentum *= 0.2f;

        // Single strike on step 15; a landed hit extends recovery from 45 to 55 steps.
        if (StateDuration == 15)
        {
            if (this.Strike(QuickStrikeHurtbox, new AttackData { Damage = 100, ForceAndDirection = Forward * 2, Source = gameObject, StunFrames = 20 }))
            {
                lag += 10;
            }
        }

        if (StateDuration > 45 + lag)
        {
            EnterState(S_Idle);
        }
    }

    void S_Creep()
    {
        if (TouchingWall || OnEdge)
        {
            FaceRight = !FaceRight;
        }

        HMomentum = Forward;
        Animator.SetBool("Creeping", true);
    }

    void S_CreepForward()
    {
        // Mathf.Sign returns 1 for zero, so a player at exactly zero offset counts as to the
        // right.
        if (Mathf.Sign(DirectionToPlayer) != Forward)
        {
            EnterState(S_Idle);
            return;
        }

        // On every tenth step it may stop, more likely the closer the player is (distance below a
        // random 0 to 3). Momentum is not set on that check step.
        if (StateDuration % 10 == 9)
        {
            if (DistanceToPlayer < UnityEngine.Random.value * 3)
            {
                EnterState(S_Idle);
                return;
            }
        }
        else
        {
            HMomentum = Forward;
            Animator.SetBool("Creeping", true);
        }
    }

    float jumpForce = 1;
    public void TriggerJump()
    {
        // Example: jumpForce 1 and jumpDirection 1 give 5.2 up and 3.5 across.
        VMomentum = 5.2f * jumpForce;
        HMomentum = 3.5f * jumpDirection * jumpForce;
        EnterState(Airborne);
        Animator.SetBool("Grounded", false);
    }

    public void TriggerStrike()
    {
        this.Strike(StrikeHurtbox, new AttackData { Damage = 300, ForceAndDirection = 3 * Forward, Source = gameObject, StunFrames = 30 });
    }

    private void OnBumpHit(AttackData attackData)
    {
        // Blocked bump: it bounces back with at least 1.5 upward and at least 2.5 horizontal
        // speed. Example: HMomentum 1 becomes -1, then -2.5.
        if (attackData.blocked)
        {
            HMomentum *= -1;
            if (VMomentum < 0)
            {
                VMomentum = 0;
            }
            VMomentum += 1.5f;
            if (Mathf.Abs(HMomentum) < 2.5f)
            {
                HMomentum = HMomentum < 0 ? -2.5f : 2.5f;
            }
        }

        // Any bump adds 15 to lag, delaying the exits of states that read it.
        lag += 15;
    }
}
