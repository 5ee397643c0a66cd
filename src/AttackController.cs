/*
 * Drives a character's melee attacks, blocks, parries, counters and axe throw from per-step input,
 * and filters the hits it takes. FixedUpdate reads the InputToken, picks an AttackPattern, and
 * starts PlayAttack, BlockState or Throw as coroutines that advance once per fixed update and hold
 * pc.Disable while they run. PlayAttack walks the pattern's frame components and calls Strike,
 * which casts the kick hitbox and passes AttackData to each Health it finds. BeforeStruck is
 * subscribed to Health in Start. It rewrites incoming AttackData from the armor, invulnerability
 * and block state these coroutines set, and it opens the counter window that attack selection
 * reads later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PlatformingController, Animator and Health are fetched from the same GameObject in Start.
/// InputToken must be assigned before the first FixedUpdate, because that method reads it directly.
/// </summary>
public class AttackController : MonoBehaviour, IControllable {
    private PlatformingController pc;
    private Animator Animator;
    /// <summary>
    /// Every slot except NeutralAttack may be left null; the selection in FixedUpdate skips null
    /// slots and falls back to NeutralAttack.
    /// </summary>
    [SerializeField] public AttackPattern NeutralAttack, ForwardAttack, DownAttack, DragonPunch, AirAttack, CounterAttack, BackRoll;
    [SerializeField] public Collider2D KickHitbox, LowKickHitbox, PokeHitbox;
    [SerializeField] public GameObject Projectile;
    [SerializeField] public AudioClip HitConfirmationSound, SweepSound, ParrySound, BlockSound;
    /// <summary>
    /// Seconds during which no new action may start. Throw sets it, and FixedUpdate subtracts the
    /// fixed delta every step, so it keeps going negative while idle.
    /// </summary>
    private float Lock;
    private float pushBack;
    /// <summary>
    /// Remaining fixed updates of super armor and invulnerability. FixedUpdate decrements them
    /// every step and PlayAttack components refill them, so any value above zero means the
    /// protection is active.
    /// </summary>
    private int ArmorFrames, IFrames;
    /// <summary>
    /// Level-time stamps in seconds. LastBlock is when blocking last started, and a blocked hit
    /// sets it to 0. CounterWindow is when the current counter opportunity expires.
    /// </summary>
    private float LastBlock, CounterWindow;
    /// <summary>
    /// Counts fixed updates spent in the current block. It resets to 0 only when CanPBlock holds at
    /// block start, so a block restarted within half a second keeps the old count and loses the
    /// strongest reduction.
    /// </summary>
    private int blockDuration;
    public bool Invulnerable => IFrames > 0;
    public bool SuperArmor => ArmorFrames > 0;
    public bool AxeUnlocked { get; set; }
    // Start is called before the first frame update
    void Start() {
        pc = GetComponent<PlatformingController>();
        Animator = GetComponent<Animator>();
        GetComponent<Health>().BeforeStruck += BeforeStruck;
    }
    public bool Blocking { get; set; }
    /// <summary>
    /// True once half a second has passed since the last block started. Because a blocked hit sets
    /// LastBlock to 0, this becomes true again immediately after one.
    /// </summary>
    bool CanPBlock => LastBlock + 0.5f < Time.timeSinceLevelLoad;
    /// <summary>
    /// Stays open for 0.35 seconds after a hit is blocked within the first 15 fixed updates of a
    /// block.
    /// </summary>
    bool CanCounter => CounterWindow > Time.timeSinceLevelLoad;
    bool CounterAttacking { get; set; }
    public InputToken InputToken { private get; set; }

    /// <summary>
    /// The armor and invulnerability counters tick down here on every step, even while no action is
    /// running.
    /// </summary>
    void FixedUpdate() {
        ArmorFrames--;
        IFrames--;

        // Counts as toward only when horizontal input exceeds 0.25 in the facing direction;
        // smaller input is treated as neutral.
        bool towards = InputToken.AbsHor > 0.25f ? InputToken.Horizontal > 0 == pc.FaceRight : false;
        bool down = InputToken.Vertical < -0.5f;

        // A new action starts only when the platforming controller allows it and Lock has run out.
        // Within one step, blocking takes priority over attacking, and attacking over the axe
        // throw.
        if (pc.InControl && !pc.Sliding && !pc.Suspend && Lock <= 0f) {
            if (!Blocking && InputToken.HoldBlock && pc.Grounded) {
                StartCoroutine(BlockState());
            } else if (InputToken.Attack) {
                // Checks run in a fixed priority: dragon-punch motion, roll motion away, roll
                // motion forward, airborne, down, open counter window, then toward. The first
                // match with a non-null slot wins.
                var pattern = NeutralAttack;
                if (DragonPunch != null && InputToken.DPDirection == pc.Forward) {
                    pattern = DragonPunch;
                } else if (BackRoll != null && InputToken.HalfRollDirection == -pc.Forward) {
                    pattern = BackRoll;
                } else if (BackRoll != null && pc.Grounded && InputToken.HalfRollDirection == pc.Forward) {
                    pattern = BackRoll;
                    // A forward roll reuses BackRoll after flipping the facing, so the pattern's
                    // forward-relative forces act mirrored.
                    pc.FaceRight = !pc.FaceRight;
                } else if (AirAttack != null && !pc.Grounded) {
                    pattern = AirAttack;
                } else if (DownAttack != null & down) {
                    pattern = DownAttack;
                } else if (CounterAttack != null && CanCounter) {
                    pattern = CounterAttack;
                } else if (ForwardAttack != null & towards) {
                    pattern = ForwardAttack;
                }

                StartCoroutine(PlayAttack(pattern));
                // The press is consumed once the attack starts, so the cancel checks inside
                // PlayAttack only react to a new press.
                InputToken.ClearAttack();

            } else if (AxeUnlocked && InputToken.Special && GetComponent<Mana>().Spend(40)) {
                StartCoroutine(Throw());
            }
        }

        Lock -= Time.fixedDeltaTime;
    }
    /// <summary>
    /// Advances one FrameData by one fixed update per loop pass, applying each component during its
    /// active window, then handles cancels, landing and end lag. A cancel yields into a nested
    /// PlayAttack and then forces this loop to finish, so a chain ends when its innermost attack
    /// ends.
    /// </summary>
    IEnumerator PlayAttack(AttackPattern attackPattern) {
        FrameData frameData = attackPattern.FrameData;
        // In the air, a pattern's AirVariant replaces its main frame data when one is set.
        if (!pc.Grounded && attackPattern.AirVariant != null) {
            frameData = attackPattern.AirVariant;
        }
        Animator.Play(frameData.AnimationClip);
        Animator.ResetTrigger("Jump");
        Animator.ResetTrigger("JumpStartup");

        bool hit = false;
        // Records whether the attack has left the ground, so that a later touchdown can trigger
        // the land cancel.
        bool HasBeenAir = !pc.Grounded;

        bool lag = false;
        for (int frame = 0; frame < frameData.duration; frame++) {
            if (pc.Flinching) {
                break;
            }//Get interrupted hard
             //note: pc.Disable is reset via update to -1. We use this -1 trick to get some easing on pc.Disable.
            pc.Disable = 1f;
            if (!HasBeenAir && !pc.Grounded) {
                HasBeenAir = true;
            }
            ApplySlipperySlope();

            foreach (var c in frameData.Components) {
                // A component is active from startFrame through startFrame + activeFrames - 1. The
                // equality test still fires a component with activeFrames 0 once, on its start
                // frame. For example, startFrame 3 with activeFrames 2 runs on frames 3 and 4.
                if (frame == c.startFrame || frame > c.startFrame && frame < c.startFrame + c.activeFrames) {
                    if (pc.Flinching) break;
                    // Skips a component whose precondition fails. Hit and miss refer to whether an
                    // earlier strike in this attack connected; ground and air refer to the current
                    // grounded state.
                    if (c.precondition == Precondition.hit && !hit || c.precondition == Precondition.miss & hit || c.precondition == Precondition.ground && !pc.Grounded || c.precondition == Precondition.air && pc.Grounded) {
                        continue;
                    }
                    switch (c.type) {
                        case AnimationComponentType.addForce:
                            // On slippery ground, the forward push is cut to a tenth and applied
                            // only when RelativeSlopeAngle is below 0.5. Momentum is then scaled
                            // by MomentumMultiplier + 0.8, clamped to 0..1; for example, a
                            // multiplier of 0 keeps 80 percent.
                            if (pc.Grounded && pc.SlipperyGround) {
                                if (pc.RelativeSlopeAngle < 0.5f) {
                                    pc.HMomentum += c.force.x * pc.Forward * 0.1f;
                                }
                                pc.HMomentum *= Mathf.Clamp01(c.MomentumMultiplier + 0.8f);
                            } else {
                                pc.HMomentum *= c.MomentumMultiplier;
                                pc.HMomentum += c.force.x * pc.Forward;
                            }


                            // A nonzero vertical force replaces vertical momentum instead of
                            // adding to it, and only upward forces spawn the jump clip.
                            if (c.force.y != 0) {
                                pc.VMomentum = c.force.y;
                            }
                            if (c.force.y > 0) {
                                transform.GetComponent<PlatformingAnimator>().SpawnJumpClip();
                            }
                            break;
                        case AnimationComponentType.strike: //Strike
                            // Only the first connecting strike of an attack counts; once hit is
                            // true, later strike components are skipped.
                            if (hit) break;
                            hit = Strike(c);
                            if (hit) {
                                AudioPool.PlaySound(transform.position, c.HitSound, 0.5f, c.DamageCategory.Pitch());
                                ScreenFreeze.Freeze(c.DamageCategory.FreezeFrames());
                                if (c.DamageCategory != DamageCategory.tiny) {
                                    ScreenShake.Shake(c.DamageCategory.ScreenShake());
                                }
                            } else if (frame == c.startFrame + c.activeFrames - 1) {
                                AudioPool.PlaySound(transform.position, c.MissSound, 0.5f);
                            }
                            break;
                        case AnimationComponentType.iFrames: //IFrames
                            // Sets the count so that protection lasts to the end of the window.
                            // For example, startFrame 2 with activeFrames 5 gives 5 at frame 2 and
                            // 1 at frame 6, and FixedUpdate's decrement then brings it to 0.
                            IFrames = c.activeFrames + c.startFrame - frame;
                            break;
                        case AnimationComponentType.superArmor: //Armor Frames
                            ArmorFrames = c.activeFrames + c.startFrame - frame;
                            break;
                        case AnimationComponentType.playSound: //Play Sound
                            AudioPool.PlaySound(transform.position, c.AudioClip, 0.5f);
                            break;
                        case AnimationComponentType.cancelAnimation:
                            // Pushing frame past duration ends the main loop after this step. The
                            // remaining components for this frame still run first.
                            frame = frameData.duration + frameData.endLag;
                            break;
                        case AnimationComponentType.limitedControl:
                            // Blends momentum toward twice the horizontal input by the Control
                            // fraction. For example, Control 0.25 keeps 75 percent of momentum and
                            // adds half of the input.
                            pc.HMomentum = pc.HMomentum * (1f - c.Control) + InputToken.Horizontal * c.Control * 2;
                            break;
                        case AnimationComponentType.groundFriction:
                            if (pc.Grounded && !pc.SlipperyGround) {
                                pc.HMomentum *= 0.9f;
                                // Standing on an edge stops horizontal motion entirely instead of
                                // just applying friction.
                                if (pc.OnEdge) pc.HMomentum = 0f;
                            }
                            break;
                        default:
                            Debug.LogWarning($"No support for {c.type} yet");
                            break;
                    }
                }

                // Because this check sits inside the component loop, it can run once per
                // component. Setting frame to duration ends the attack after this step, and end
                // lag longer than 10 steps plays the heavy landing animation.
                if (frameData.landCancel && HasBeenAir && pc.Grounded) {
                    frame = frameData.duration;
                    if (frameData.endLag > 10) {
                        Animator.Play("FlinchLand");
                    } else {
                        Animator.SetTrigger("LandCancel");
                    }
                    // End lag runs only after a land cancel; an attack that finishes normally
                    // skips it.
                    lag = true;
                }
            }
            // Hit cancels open only after cancelFrame and only if the attack connected. The nested
            // attack runs to completion before this one is forced to end.
            if (hit && InputToken.Attack && frame > frameData.cancelFrame) { //Cancel
                if (attackPattern.DPCancel != null && InputToken.DPDirection == pc.Forward) {
                    InputToken.ClearAttack();
                    yield return PlayAttack(attackPattern.DPCancel);
                    frame = frameData.duration;
                } else if (attackPattern.BackRollCancel != null && InputToken.HalfRollDirection == -pc.Forward) {

                    InputToken.ClearAttack();
                    yield return PlayAttack(attackPattern.BackRollCancel);
                    frame = frameData.duration;
                } else if (attackPattern.CrouchCancel != null && InputToken.CurrentDirection == Vector2.down) {
                    InputToken.ClearAttack();
                    yield return PlayAttack(attackPattern.CrouchCancel);
                    frame = frameData.duration;
                } else if (attackPattern.NeutralCancel) {
                    InputToken.ClearAttack();
                    yield return PlayAttack(attackPattern.NeutralCancel);
                    frame = frameData.duration;
                }
            }
            // A jump cancel ends the attack without clearing the Jump input.
            if (hit && InputToken.Jump && attackPattern.jumpCancel && frame > frameData.cancelFrame) {
                frame = frameData.duration;
            }

            yield return new WaitForFixedUpdate();
        }
        if (lag) {
            // During end lag, horizontal momentum is zeroed after each wait, and a flinch cuts the
            // lag short.
            for (int frame = 0; frame < frameData.endLag; frame++) {
                pc.Disable = 1f;
                yield return new WaitForFixedUpdate();
                if (pc.Flinching) break;
                pc.HMomentum = 0;
            }
        }
        // Returns control; per the note above, -1 lets Disable ease back.
        pc.Disable = -1f;
    }

    /// <summary>
    /// On slippery ground with a relative slope above 0.5, each call removes 5 percent of momentum
    /// and adds a push along SlopeAngle. Both attacks and blocks call it every step.
    /// </summary>
    void ApplySlipperySlope() {
        if (pc.SlipperyGround && pc.Grounded) {
            if (pc.RelativeSlopeAngle > 0.5f) {
                pc.HMomentum *= 0.95f;
                pc.HMomentum += pc.SlopeAngle * 0.1f;
            }
        }
    }
    /// <summary>
    /// Builds AttackData from the component's damage category, casts the kick hitbox, and on a hit
    /// recoils the attacker according to relative weight. weightScalar is the StruckWeight left on
    /// the data minus the attacker's own weight. With equal weights the factor is 0.5, so momentum
    /// keeps 75 percent and the attacker is pushed back by half the knockback force. A target 0.5
    /// lighter or more causes no recoil.
    /// </summary>
    bool Strike(AnimationComponent ac) {
        AttackData attackData = new AttackData {
            Damage = ac.DamageCategory.Damage(100),
            ForceAndDirection = pc.Forward * ac.DamageCategory.KBForce(),
            VerticalForce = ac.verticalKnockback,
            Source = gameObject,
            StunFrames = ac.DamageCategory.StunFrames(),
        };
        // Every strike component casts KickHitbox, whatever the attack.
        bool hit = this.Strike(KickHitbox, attackData);
        if (hit) {
            float weightScalar = attackData.StruckWeight - pc.Health.weight;

            pc.HMomentum *= 1f - Mathf.Clamp01(0.5f + weightScalar) * 0.5f;
            pc.HMomentum -= pc.Forward * Mathf.Clamp01(0.5f + weightScalar) * ac.DamageCategory.KBForce();

            HitEffectPool.PlayHitEffectAt(ac.powClip, attackData.impactPoint, pc.Forward);
        }
        return hit;
    }

    /// <summary>
    /// Blocks new actions for 0.65 seconds and slows grounded movement by 20 percent per step. On
    /// the eleventh step it cuts momentum further and spawns Projectile 0.2 units above the
    /// character, turned to the character's forward direction.
    /// </summary>
    IEnumerator Throw() {
        pc.Disable = 0.2f;
        Lock = 0.65f;
        Animator.SetTrigger("AxeToss");
        for (int frame = 0; frame < 11; frame++) {
            if (pc.Grounded) {
                pc.HMomentum *= 0.8f;
            }
            if (frame == 10) {
                pc.HMomentum *= 0.6f;
                Instantiate(Projectile, transform.position + new Vector3(0, 0.2f), Quaternion.identity)
                    .transform.SetForward(UsefulShit.Forward(transform));
            }
            yield return new WaitForFixedUpdate();
        }
    }
    /// <summary>
    /// Holds a block while the button is held and the character stays grounded, unflinching and not
    /// KO. An attack press during the block leaves it for CounterAttack if the counter window is
    /// open and that slot is set, otherwise for NeutralAttack.
    /// </summary>
    IEnumerator BlockState() {
        Animator.SetBool("Blocking", true);
        Animator.SetTrigger("StartBlock");
        if (CanPBlock)
            blockDuration = 0;
        Blocking = true;
        LastBlock = Time.timeSinceLevelLoad;
        pc.Disable = 0.1f;
        if (!pc.SlipperyGround) {
            pc.HMomentum *= 0.1f;
        }
        while (Blocking && InputToken.HoldBlock && !pc.KO && !pc.Flinching && pc.Grounded) {
            ApplySlipperySlope();
            // Braking depends on how long the block has lasted: under 5 steps keeps 20 percent of
            // momentum per step, 5 to 14 steps keeps 80 percent, and after that 93 percent. On
            // slippery ground braking is skipped and the character only slides.
            if (blockDuration < 5) {
                if (!pc.SlipperyGround)
                    pc.HMomentum *= 0.2f;
            } else if (blockDuration < 15) {
                if (!pc.SlipperyGround)
                    pc.HMomentum *= 0.8f;
            } else {
                if (!pc.SlipperyGround)
                    pc.HMomentum *= .93f;
            }
            if (CounterAttack != null && CanCounter && InputToken.Attack) {
                Animator.SetBool("Blocking", false);
                Animator.ResetTrigger("StartBlock");
                Blocking = false;
                InputToken.ClearAttack();
                yield return PlayAttack(CounterAttack);
                break;
            } else if (InputToken.Attack) {
                Animator.SetBool("Blocking", false);
                Animator.ResetTrigger("StartBlock");
                Blocking = false;
                InputToken.ClearAttack();
                yield return PlayAttack(NeutralAttack);
                break;
            }
            yield return new WaitForFixedUpdate();
            pc.Disable = 0.1f;
            blockDuration++;
            // On a slippery slope, the block breaks once momentum has the same sign as the slope
            // angle.
            if (pc.SlipperyGround && pc.SlopeAngle != 0f && Mathf.Sign(pc.SlopeAngle) == Mathf.Sign(pc.HMomentum))
                break;
        }
        // This reset runs on every way out of the loop, including after a counter or neutral
        // attack.
        Animator.SetBool("Blocking", false);
        Animator.ResetTrigger("StartBlock");
        Blocking = false;
        pc.Disable = 0f;
    }

    /// <summary>
    /// Runs before Health applies a hit and edits the AttackData in place. The checks stack:
    /// invulnerability zeroes damage, blocking then divides whatever remains, and every protected
    /// case zeroes knockback and marks the hit as blocked.
    /// </summary>
    private void BeforeStruck(AttackData attackData) {
        ScreenFreeze.Freeze(7);
        if (SuperArmor) {
            attackData.ForceAndDirection = 0;
            attackData.blocked = true;
        }
        if (Invulnerable) {
            attackData.ForceAndDirection = 0;
            attackData.blocked = true;
            attackData.Damage = 0;
        }
        if (CounterAttacking) {
            attackData.Damage /= 5;
            attackData.blocked = true;
            attackData.ForceAndDirection = 0;
        }
        // Integer division by block age. For 100 damage, a hit under 5 steps into a block deals 5,
        // under 15 steps deals 20, and later deals 33.
        if (Blocking) {
            // Zeroing LastBlock makes CanPBlock true, so the next block starts with a fresh count.
            LastBlock = 0;
            if (blockDuration < 5) {
                attackData.Damage /= 20;
            } else if (blockDuration < 15) {
                attackData.Damage /= 5;
            } else {
                attackData.Damage /= 3;
            }
            attackData.blocked = true;
            Animator.SetTrigger("Block");
            Animator.ResetTrigger("StartBlock");
            AudioPool.PlaySound(transform.position, BlockSound, 1f);

            // A hit blocked within the first 15 steps counts as a parry: it plays ParrySound and
            // opens the 0.35-second counter window.
            if (blockDuration < 15) {
                CounterWindow = Time.timeSinceLevelLoad + 0.35f;
                AudioPool.PlaySound(transform.position, ParrySound, 1f);
            }
        } else if (SuperArmor & !Invulnerable) {
            AudioPool.PlaySound(transform.position, ParrySound, 1f);
        }
        // Shake scales with the final damage; for example, 300 damage gives a shake of 1.
        ScreenShake.Shake(attackData.Damage / 300f);
    }
}

/// <summary>
/// Passed by reference through Strike and Health, so edits made in BeforeStruck and fields filled
/// in during a strike are visible to the caller.
/// </summary>
public class AttackData {
    /// <summary>
    /// Signed horizontal knockback. Strike multiplies it by pc.Forward so the sign carries the
    /// direction, and 0 means no push.
    /// </summary>
    public int ForceAndDirection;
    public int VerticalForce;
    public bool RelativeKnockback;
    public bool NoKnockBack;
    public int Damage;
    public DamageCategory DamageCategory;
    public GameObject Source;
    public int StunFrames;
    public float StruckWeight;
    public bool hit;
    public Health Struck;
    public bool blocked, passive, ignore;
    public Vector2 impactPoint;
    /// <summary>
    /// Horizontal distance between the struck character and the source, or 1 when either is
    /// missing.
    /// </summary>
    public float Delta => Struck != null && Source != null ?
        Mathf.Abs(Struck.transform.position.x - Source.transform.position.x) : 1f;
}

/// <summary>
/// Hit-detection helpers that cast a collider where it stands and hand attack data to every Health
/// it touches.
/// </summary>
public static class AttackExtentions {
    /// <summary>
    /// One shared 16-entry result buffer, overwritten by every cast; overlaps beyond 16 are
    /// dropped.
    /// </summary>
    private static readonly RaycastHit2D[] hit = new RaycastHit2D[16];
    public static List<Health> Strike(this MonoBehaviour source, Collider2D collider) {
        var strucks = new List<Health>();
        // A cast with a zero direction reports what the collider currently overlaps.
        int length = collider.Cast(Vector2.zero, hit);
        for (int i = 0; i < length; i++) {
            if (hit[i].transform == source.transform) continue;
            Health health = hit[i].transform.GetComponent<Health>();
            if (health) {
                strucks.Add(health);
            }
        }
        return strucks;
    }
    /// <summary>
    /// Convenience overload with a fixed 20 stun frames and no knockback.
    /// </summary>
    public static bool Strike(this MonoBehaviour source, Collider2D collider, int damage) {
        return Strike(source, collider, new AttackData {
            Damage = damage,
            Source = source.gameObject,
            StunFrames = 20,
            ForceAndDirection = 0//NO KB
        });
    }
    /// <summary>
    /// Every Health found receives the same AttackData object. impactPoint is read from the first
    /// entry of the shared buffer.
    /// </summary>
    public static bool Strike(this MonoBehaviour source, Collider2D collider, AttackData data) {
        bool didHit = false;
        foreach (Health health in source.Strike(collider)) {
            didHit = true;
            health.Hurt(data);
            data.impactPoint = hit[0].point; //Why did I even do a list here if I can only get this?
        }
        return didHit;
    }
}
