/*
 * Runs an AttackPattern as a coroutine, one step per physics step, and applies each FrameData
 * component whose window covers that step. A landed strike sets damageDone. That unlocks hit-only
 * components, and after cancelFrame it lets attack input chain into the DP, crouch or neutral
 * follow-up, which plays as a nested run before this one ends. Mobile, InputToken and Animator
 * must be set before StartAnimation.
 */
using System.Collections;
using UnityEngine;

public class AttackPatternPlayer : MonoBehaviour
{
    public bool Attacking { get; set; }
    public bool Interupt { get; set; }
    public int ArmorFrames { get; set; }
    public int IFrames { get; set; }
    public Collider2D Hitbox;

    public InputToken InputToken { get; set; }
    public Mobile Mobile { get; set; }
    public Animator Animator { get; set; }
    public AttackPattern Playing { get; private set; }

    /// <summary>
    /// Raised once per run, on the step its first strike lands.
    /// </summary>
    public event System.Action OnHit;

    public void StartAnimation(AttackPattern attackPattern)
    {
        StartCoroutine(Play(attackPattern));
    }

    protected IEnumerator Play(AttackPattern attackPattern)
    {
        Playing = attackPattern;
        FrameData frameData = attackPattern.FrameData;
        Animator.Play(frameData.AnimationClip);
        // Animator triggers stay set until consumed, so clearing these keeps a jump queued before
        // the attack from firing during it.
        Animator.ResetTrigger("Jump");
        Animator.ResetTrigger("JumpStartup");
        bool damageDone = false;
        // Tracked so landCancel fires only on touching down after being airborne, not for an
        // attack begun on the ground.
        bool wasAirborne = !Mobile.Grounded;

        for (int i = 0; i < frameData.duration; ++i)
        {
            Attacking = true;
            if (!wasAirborne && !Mobile.Grounded)
            {
                wasAirborne = true;
            }
            // Flinching or an interrupt ends the loop at once; Attacking and Playing are then
            // cleared below.
            if (Mobile.Flinching || Interupt)
            {
                break;
            }
            var components = frameData.Components;
            foreach (var ac in components)
            {
                // A component fires on startFrame and on each step before startFrame +
                // activeFrames, so activeFrames 0 still fires once; e.g. start 4, active 3 fires
                // on steps 4, 5 and 6.
                if (i == ac.startFrame || i > ac.startFrame && i < ac.startFrame + ac.activeFrames)
                {
                    if (ac.precondition == Precondition.hit && !damageDone)
                    {
                        continue;
                    }
                    switch (ac.type)
                    {
                        case AnimationComponentType.addForce:
                            // Existing momentum is scaled first, then force.x is added in the
                            // facing direction; vertical momentum is replaced only when force.y is
                            // nonzero.
                            Mobile.HMomentum *= ac.MomentumMultiplier;
                            Mobile.HMomentum += ac.force.x * Mobile.Forward;

                            if (ac.force.y != 0)
                            {
                                Mobile.VMomentum = ac.force.y;
                            }
                            if (ac.force.y > 0)
                            {
                                var p = GetComponent<PlatformingAnimator>();

                                if (p)
                                {
                                    p.SpawnJumpClip();
                                }
                            }
                            break;
                        case AnimationComponentType.strike:
                            // Only one strike per run can land; later strike components are
                            // skipped once damageDone is true.
                            if (!damageDone)
                            {
                                damageDone = Strike(ac);
                                if (damageDone)
                                {
                                    AudioPool.PlaySound(transform.position, ac.HitSound);
                                }
                                else
                                {
                                    // A strike that keeps missing plays the miss sound just once,
                                    // on its last active step.
                                    if (i == ac.startFrame + ac.activeFrames - 1)
                                    {
                                        AudioPool.PlaySound(transform.position, ac.MissSound);
                                    }
                                }

                                if (damageDone)
                                {
                                    OnHit?.Invoke();
                                }
                            }
                            break;
                        case AnimationComponentType.iFrames:
                            // Stores the steps left in this window; e.g. start 3, active 5 gives 5
                            // at step 3 and 2 at step 6.
                            IFrames = ac.activeFrames + ac.startFrame - i;
                            break;
                        case AnimationComponentType.superArmor:
                            ArmorFrames = ac.activeFrames + ac.startFrame - i;
                            break;
                        case AnimationComponentType.playSound:
                            AudioPool.PlaySound(transform.position, ac.AudioClip);
                            break;
                        case AnimationComponentType.cancelAnimation:
                            i = frameData.duration;
                            break;
                        case AnimationComponentType.limitedControl:
                            // Blends momentum toward twice the stick input by Control; e.g.
                            // momentum 4, input 1, Control 0.25 gives 3 + 0.5 = 3.5.
                            Mobile.HMomentum = Mobile.HMomentum * (1f - ac.Control) + InputToken.Horizontal * ac.Control * 2f;
                            break;
                        case AnimationComponentType.groundFriction:
                            if(Mobile.Grounded)
                            {
                                // This is applied once per step, so five grounded steps leave
                                // about a third of the momentum.
                                Mobile.HMomentum *= 0.8f;
                            }
                            break;
                        default:
                            Debug.LogWarning($"No support for {ac.type} yet");
                            break;
                    }
                }

                if (frameData.landCancel && wasAirborne && Mobile.Grounded)
                {
                    i = frameData.duration;
                    Animator.SetTrigger("LandCancel");
                }
                // A cancel needs a landed hit, a pressed attack and a step strictly after
                // cancelFrame; DP, then crouch, then neutral are tried in that order.
                if (damageDone && InputToken.Attack && i > frameData.cancelFrame)
                {
                    if (attackPattern.DPCancel != null && InputToken.DPDirection == Mobile.Forward)
                    {
                        // Clearing the press first keeps the same input from chaining the
                        // follow-up again.
                        InputToken.ClearAttack();
                        // The nested run plays to its end before this one resumes and is ended.
                        yield return Play(attackPattern.DPCancel);
                        i = frameData.duration;
                    }
                    else if (attackPattern.CrouchCancel != null && InputToken.CurrentDirection == Vector2.down)
                    {
                        InputToken.ClearAttack();
                        yield return Play(attackPattern.CrouchCancel);
                        i = frameData.duration;
                    }
                    else if (attackPattern.NeutralCancel)
                    {
                        InputToken.ClearAttack();
                        yield return Play(attackPattern.NeutralCancel);
                        i = frameData.duration;
                    }
                    // Once a follow-up has run, the remaining components must not chain it again.
                    if (i == frameData.duration) break;
                }

                if (damageDone && InputToken.Jump && attackPattern.jumpCancel && i > frameData.cancelFrame)
                {
                    i = frameData.duration;
                }
            }

            // FrameData counts are fixed-update steps, not rendered frames.
            yield return new WaitForFixedUpdate();
        }

        Attacking = false;
        Playing = null;
    }

    /// <summary>
    /// Builds the hit from the component's DamageCategory; heavy, for example, gives 300 damage,
    /// knockback 3 toward Forward and 30 stun frames.
    /// </summary>
    private bool Strike(AnimationComponent ac)
    {
        var ad = new AttackData()
        {
            Damage = ac.DamageCategory.Damage(100),
            ForceAndDirection = Mobile.Forward * ac.DamageCategory.KBForce(),
            Source = gameObject,
            StunFrames = ac.DamageCategory.StunFrames(),
        };
        bool struck = this.Strike(Hitbox, ad);

        if (struck)
        {
            Mobile.HMomentum *= .5f;
            // On a hit, momentum halves and then loses up to 3 toward the back, scaled by
            // StruckWeight minus Delta clamped to 0..1; e.g. momentum 4 with Forward 1 and factor
            // 0.5 gives 2 - 1.5 = 0.5.
            Mobile.HMomentum -= Mobile.Forward * 3f * Mathf.Clamp01(ad.StruckWeight * 1f - ad.Delta);
        }

        return struck;
    }
}
