/*
 * Turns the horizontal, vertical and jump input read from InputToken into HMomentum, VMomentum,
 * Gravity and facing for the Mobile base, then passes each physics step to base.FixedUpdate.
 * FixedUpdate is a chain of early exits: ledge hanging first, then knockout, then loss of control,
 * then ledge detection, and only after those the stairs, slope, running and jump logic. Jumps are
 * delayed: a press arms JumpStartFrames, and GroundJump fires four steps later using the direction
 * and long-jump choice captured at the press. LedgeGrabDuration is both the hang state and the
 * climb progress, and the body is lifted onto the ledge when it reaches zero.
 */
using UnityEngine;

public class PlatformingController : Mobile, IControllable
{
    /// <summary>
    /// Grounded rate of approach to the target speed, scaled by Time.fixedDeltaTime each step.
    /// Sliding uses a fifth of it and slippery ground a tenth; with a 0.02 step, ordinary ground
    /// changes speed by 0.6 per step.
    /// </summary>
    float Acceleration = 30f;

    /// <summary>
    /// Used whenever the body is not grounded, so steering in the air is ten times weaker than on
    /// ordinary ground.
    /// </summary>
    float AirAcceleration = 3f;

    private float JumpForce => 7;

    float MovementSpeed => 3.5f;

    public bool OnStairs { get; set; }


    public event System.Action OnJump;
    /// <summary>
    /// GroundJump and LedgeJump set this to zero so that CanAirJump cannot grant a second jump
    /// straight after one.
    /// </summary>
    float lastGrounded;

    public event System.Action OnStartJump;
    /// <summary>
    /// Jump is still accepted for 0.1 seconds after leaving the ground, and OnStairs is kept while
    /// airborne inside this same window.
    /// </summary>
    public bool CanAirJump => Time.timeSinceLevelLoad - lastGrounded < 0.1f;

    public float Disable { get; set; }
    /// <summary>
    /// Disable only counts down in FixedUpdate while control is lost, so a Disable of 1 blocks
    /// input for about one second of physics steps.
    /// </summary>
    public bool InControl => Disable <= 0 && !Flinching && !KO;
    /// <summary>
    /// Zero means not hanging. Values above 1 are the hang phase, which drains in real time; 0.7 to
    /// 1 waits for input; below 0.7 the climb runs at four times real time until it reaches zero.
    /// </summary>
    public float LedgeGrabDuration
    {
        get; private set;
    }
    public float FlinchEnd;
    /// <summary>
    /// Setting true starts a half-second flinch and setting false ends it at once. Struck writes
    /// FlinchEnd directly to give a longer stun.
    /// </summary>
    public override bool Flinching
    {
        get => FlinchEnd > Time.timeSinceLevelLoad;
        set => FlinchEnd = value ? Time.timeSinceLevelLoad + 0.5f : 0;
    }
    public float FlinchLeft => FlinchEnd - Time.timeSinceLevelLoad;
    /// <summary>
    /// Physics steps left before an armed jump launches. While it is above zero the target speed is
    /// forced to zero.
    /// </summary>
    int JumpStartFrames = 0;
    int JumpDirection;
    bool LongJump;
    public InputToken InputToken { private get; set; }
    /// <summary>
    /// Absolute time before which no ledge can be grabbed, so grabs are off for the first 0.3
    /// seconds after level load. Drop sets it 0.2 seconds ahead so the ledge just left is not
    /// grabbed again at once.
    /// </summary>
    float ledgeGrabCooldown = 0.3f;
    bool Climbable;
    bool CanLedgeGrab => ledgeGrabCooldown < Time.timeSinceLevelLoad;

    /// <summary>
    /// LostGrip persists while airborne, so sliding resumes on landing unless flat or non-slippery
    /// ground clears it.
    /// </summary>
    public bool Sliding => LostGrip && Grounded;

    public bool LostGrip { get; private set; }

    protected void Start()
    {
        // LockFacing is set only after base.Start has run.
        GetComponent<Health>().OnStruck += Struck;
        base.Start();
        LockFacing = true;
    }

    /// <summary>
    /// An unblocked hit replaces the flinch length with StunFrames at 60 per second (150 frames
    /// gives 2.5 seconds), cancels any hang and restores the semi-solid and stair flags.
    /// </summary>
    private void Struck(AttackData ad)
    {
        ApplyFlinch(ad);
        if (!ad.blocked)
        {
            FlinchEnd = Time.timeSinceLevelLoad + (ad.StunFrames / 60f);
            LedgeGrabDuration = 0;
            Suspend = false;
            AllowSemiSolids = true;
            AllowStairs = true;
        }
    }

    protected void FixedUpdate()
    {
        // Falling faster than 0.25 or losing control raises gravity back to 18, which ends the
        // lighter 12 that a long directional jump sets.
        if (Gravity < 18 && (!InControl || VMomentum < -0.25f))
        {
            Gravity = 18;
        }

        float vertical = InputToken.Vertical;
        float horizontal = InputToken.Horizontal;

        if (LedgeGrabDuration > 0)
        {
            JumpStartFrames = 0;
            // The jump away from the ledge is accepted only between 0.66 and 1.02. That covers the
            // end of the hang phase and the waiting phase but not the climb, and it applies unless
            // the stick is pushed fully toward the ledge's facing.
            if (InputToken.Jump && LedgeGrabDuration < 1.02f && LedgeGrabDuration > 0.66f && horizontal != Forward)
            {
                LedgeJump();
                return;
            }
            // From a normal grab at 1.12, down can drop only after 0.12 seconds. From the 1.5 set
            // by DropToGrabLedge, the wait is 0.38 seconds.
            if (LedgeGrabDuration > 1f)
            {
                LedgeGrabDuration -= Time.deltaTime;
                if (vertical < -0.5f && LedgeGrabDuration < 1.12f)
                {
                    Drop();
                    return;
                }
            }
            else if (LedgeGrabDuration > 0.7f)
            {
                if (Climbable && vertical > 0.2f)
                {
                    // The climb rate grows with the square of stick tilt. Full up drains 8 per
                    // second, so the 0.3 gap down to 0.7 closes in about 0.04 seconds and the
                    // climb phase takes over.
                    LedgeGrabDuration -= vertical * vertical * Time.deltaTime * 8;
                }
                else if (vertical < -0.7f)
                {
                    Drop();
                    return;
                }
                else
                {
                    if (InputToken.Jump && horizontal != Forward)
                    {
                        LedgeJump();
                        return;
                    }

                    // Mathf.Sign returns 1 for zero, so with no input while facing right this
                    // branch runs but drains nothing. Any other input resets the value to 1 and
                    // holds the waiting phase.
                    if (Climbable && Mathf.Sign(horizontal) == Forward)
                    {
                        LedgeGrabDuration -= horizontal * horizontal * Time.deltaTime * 8;
                    }
                    else { LedgeGrabDuration = 1; }
                }
            }
            else
            {
                // The climb from 0.7 to zero takes 0.175 seconds. A grab from the ground starts at
                // 0.66 and so enters this phase directly.
                LedgeGrabDuration -= Time.deltaTime * 4;
            }

            // Finishing the climb lifts the body forward 0.2 and up by radius, ends the suspension
            // and gives a slight downward momentum before the base step.
            if (LedgeGrabDuration <= 0)
            {
                transform.position += new Vector3(Forward * 0.2f, radius);
                Suspend = false;
                VMomentum = -0.1f;
                base.FixedUpdate();
            }
            // Every hanging step returns here, so the knockout, movement and jump logic never run
            // while LedgeGrabDuration is above zero.
            return;
        }
        if (KO)
        {
            // A knocked-out body keeps 97% of its speed per step on slippery ground and 80%
            // otherwise, snapping to zero below 0.1. Starting at 2 on ordinary ground, it stops
            // after 14 steps.
            if (Grounded && HMomentum != 0)
            {
                if (SlipperyGround)
                {
                    HMomentum *= 0.97f;
                }
                else
                {
                    HMomentum *= 0.8f;
                }

                if (HMomentum < 0.1f && HMomentum > -0.1f)
                {
                    HMomentum = 0;
                }
            }
            base.FixedUpdate();
            JumpStartFrames = 0;
            return;
        }
        // Stair state is dropped once the body is airborne past the coyote window.
        if (OnStairs && !Grounded && !CanAirJump)
        {
            OnStairs = false;
        }
        if (!InControl)
        {
            Disable -= Time.fixedDeltaTime;
            JumpStartFrames = 0;
            base.FixedUpdate();
            return;
        }

        if (CanLedgeGrab)
        {
            // A grab is tried when pressing against a wall while not rising fast, when jump is
            // pressed in the air, or when falling without holding down.
            if ((TouchingWall && VMomentum < 3 && vertical > -0.5f) || (InputToken.Jump && !Grounded) || (!Grounded && vertical > -0.5f && VMomentum < 0))
            {
                // A zero-distance box cast acts as an overlap test at the body's centre against
                // the Ledges layer.
                RaycastHit2D ray = Physics2D.BoxCast(transform.position, Vector2.one * 0.1f, 0, Vector2.zero, 0, LayerMask.GetMask(new string[] { "Ledges" }));
                // Grab points lower than 0.4 minus radius above the centre are ignored.
                if (ray && ray.transform.position.y > transform.position.y + 0.4f - radius)
                {
                    WallGrabPoint point = ray.collider.GetComponent<WallGrabPoint>();
                    // In the air, facing the point's direction or pushing toward it grabs. On the
                    // ground, only pushing toward it grabs, and HangToLedge then starts the climb
                    // at once.
                    if (!Grounded || horizontal != 0)
                    {
                        if (Forward == point.Forward && !Grounded)
                        {
                            HangToLedge(point);
                            base.FixedUpdate();
                            return;
                        }
                        else if (Mathf.Sign(horizontal) == point.Forward && !Grounded && horizontal != 0)
                        {
                            HangToLedge(point);
                            base.FixedUpdate();
                            return;
                        }
                        else if (Mathf.Sign(horizontal) == point.Forward)
                        {
                            HangToLedge(point);
                            base.FixedUpdate();
                            return;
                        }
                    }
                }
            }
        }

        if (Grounded)
        {
            lastGrounded = Time.timeSinceLevelLoad;
        }

        float targetMove = horizontal * MovementSpeed;
        if (JumpStartFrames > 0)
        {
            targetMove = 0;
        }

        // These are the defaults for each step, and only a confirmed stair contact below reverses
        // them.
        AllowStairs = false;
        AllowSemiSolids = true;

        if (OnStairs || InputToken.AbsVer > 0.5f)
        {
            if (Grounded)
            {
                OnStairs = false;
                if (InputToken.Vertical > 0)
                {
                    // Going up, the cast runs forward and downward. A hit counts only if it lies
                    // below the body's centre, and the body is then driven forward at full speed.
                    RaycastHit2D stair = Physics2D.CircleCast(transform.position, radius * 0.95f, new Vector2(Forward, -0.7f), 0.2f, Stairs);
                    if (stair && stair.point.y < transform.position.y)
                    {
                        targetMove = MovementSpeed * Forward;
                        OnStairs = true;
                    }
                }
                else if (InputToken.Vertical < 0)
                {
                    // Going down requires stairs directly beneath and none straight ahead. The -2
                    // vertical momentum presses the body onto the slope.
                    if (Physics2D.CircleCast(transform.position, radius * 0.95f, Vector2.down, 0.2f, Stairs) &&
                        !Physics2D.CircleCast(transform.position, radius * 0.95f, new Vector2(Forward, 0), 0.2f, Stairs))
                    {
                        targetMove = MovementSpeed * Forward;
                        OnStairs = true;
                        VMomentum = -2;
                    }
                }
                else
                {
                    // This neutral case is reached only when already on stairs. Stair state is
                    // kept only while a stair lies below the centre.
                    RaycastHit2D stair = Physics2D.CircleCast(transform.position, radius, Vector2.down, 0.1f, Stairs);
                    OnStairs = stair && stair.point.y < transform.position.y;
                    VMomentum = -2;
                }
            }
        }
        if (OnStairs)
        {
            AllowStairs = true;
            AllowSemiSolids = false;
            // Stair speed is 40% of the target, so full input moves at 1.4.
            targetMove *= 0.4f;
        }

        if (!Sliding)
        {
            if (Grounded && InControl && !Sliding && targetMove > 0)
            {
                FaceRight = true;
            }
            else if (Grounded && InControl && !Sliding && targetMove < 0)
            {
                FaceRight = false;
            }
            else if (Grounded && targetMove != 0 && HMomentum != 0 && Mathf.Sign(targetMove) != Mathf.Sign(HMomentum))
            {
                HMomentum *= 0.9f;
            }

        }
        else
        {
            // Sliding on non-slippery ground with no input stops dead on an edge and is otherwise
            // damped by 10% per step.
            if (Grounded && targetMove == 0 && !SlipperyGround)
            {
                if (OnEdge)
                {
                    HMomentum = 0;
                }
                else { HMomentum *= 0.9f; }
            }
        }
        // On slippery ground, flat footing restores grip. On a slope the target becomes SlopeAngle
        // times 4.5, with facing downhill, and momentum against the slope is damped by 15% per
        // step.
        if (Sliding && SlipperyGround)
        {
            if (SlopeAngle == 0)
            {
                LostGrip = false;
            }
            else if (Mathf.Sign(SlopeAngle) != Mathf.Sign(HMomentum))
            {
                HMomentum *= 0.85f;
            }
            targetMove = SlopeAngle * 4.5f;
            if (SlopeAngle != 0)
                FaceRight = SlopeAngle > 0;
        }
        else if (Grounded && SlipperyGround && SlopeAngle != 0)
        {
            // Grip is lost when RelativeSlopeAngle is negative or the body already moves downhill.
            // Otherwise uphill momentum is damped, and the target drifts at 2.5 times SlopeAngle.
            if (RelativeSlopeAngle < 0 || Mathf.Sign(SlopeAngle) == Mathf.Sign(HMomentum))
            {
                LostGrip = true;
                FaceRight = SlopeAngle > 0;
            }
            else
            {
                HMomentum *= 0.9f;
            }
            targetMove = SlopeAngle * 2.5f;
        }
        else if (Grounded)
        {
            LostGrip = false;
        }

        if (targetMove != HMomentum)
        {
            // Speed moves toward the target by at most acc per step and is clamped at the target,
            // so it never overshoots. Grounded from 0 toward 3.5 with a 0.02 step, it arrives in
            // six steps.
            float acc = Sliding ? Acceleration * 0.2f * Time.fixedDeltaTime :
                Grounded && SlipperyGround ? Acceleration * 0.1f * Time.fixedDeltaTime :
                Grounded ? Acceleration * Time.fixedDeltaTime :
                AirAcceleration * Time.fixedDeltaTime;
            if (HMomentum < targetMove)
            {
                HMomentum += acc;
                if (HMomentum > targetMove)
                {
                    HMomentum = targetMove;
                }
            }
            else
            {
                HMomentum -= acc;
                if (HMomentum < targetMove)
                {
                    HMomentum = targetMove;
                }
            }
        }


        // ClearJump makes a held button arm only one jump. Ordinary ground stops horizontal motion
        // during the wind-up, direction uses a 0.2 deadzone, and holding down picks the long jump.
        if ((Grounded || CanAirJump) && InputToken.Jump)
        {
            JumpStartFrames = 4;
            OnStartJump?.Invoke();
            InputToken.ClearJump();
            if(!SlipperyGround)
            {
                HMomentum = 0;
            }
            JumpDirection = InputToken.Horizontal < -0.2f ? -1 : InputToken.Horizontal > 0.2f ? 1 : 0;

            LongJump = InputToken.Vertical < -0.5f;
        }
        else if (JumpStartFrames > 0)
        {
            // Armed at 4 on the press step, the counter reaches zero on the fourth following step,
            // and the jump launches then.
            if (--JumpStartFrames == 0)
            {
                GroundJump();
            }
        }
        else if (Grounded && InputToken.Vertical < 0 && OnEdge && JumpStartFrames == 0)
        {
            // Standing on an edge while pressing down looks below for a ledge point within radius
            // and hangs from it.
            RaycastHit2D ray = Physics2D.BoxCast(transform.position, Vector2.one * 0.2f, 0, Vector2.down, radius, LayerMask.GetMask(new string[] { "Ledges" }));
            if (ray)
            {
                DropToGrabLedge(ray.collider.GetComponent<WallGrabPoint>());
            }
        }

        // Fall speed is capped at 10 downward.
        VMomentum = VMomentum < -10 ? -10 : VMomentum;
        base.FixedUpdate();
    }

    /// <summary>
    /// From the ground, a climbable point starts at 0.66 and climbs at once; otherwise 1.12 gives a
    /// 0.12-second hang before input is read.
    /// </summary>
    private void HangToLedge(WallGrabPoint point)
    {
        FaceRight = point.Forward == 1;
        Climbable = !point.HangOnly;
        transform.position = point.transform.position;
        HMomentum = 0;
        VMomentum = 0;
        LedgeGrabDuration = (Grounded && !point.HangOnly) ? 0.66f : 1.12f;

        Suspend = true;
    }

    /// <summary>
    /// 1.5 gives a half-second hang phase after stepping off. Grounded is forced false, so no
    /// ground jump fires from the hang.
    /// </summary>
    private void DropToGrabLedge(WallGrabPoint point)
    {
        FaceRight = point.Forward == 1;
        Climbable = !point.HangOnly;
        transform.position = point.transform.position;
        HMomentum = 0;
        VMomentum = 0;
        LedgeGrabDuration = 1.5f;

        Suspend = true;
        ForceGrounded(false);
    }

    /// <summary>
    /// The vertical speed is 7, or 4.55 for a long jump. On ordinary ground the horizontal speed is
    /// 3.5 times direction times 0.83 (2.905), or 1.25 for a long jump (4.375). Slippery ground
    /// adds a smaller amount to the existing momentum and marks the grip as lost, and a body
    /// without grip launches at 5 along its facing plus 2 per unit of input direction.
    /// </summary>
    private void GroundJump()
    {
        VMomentum = LongJump ? JumpForce * 0.65f : JumpForce;
        lastGrounded = 0;
        if (LostGrip)
        {
            HMomentum = (5f * Forward) + JumpDirection * 2;
        }
        else if (SlipperyGround)
        {
            HMomentum += (MovementSpeed * 0.35f) * JumpDirection * (LongJump ? 1.25f : 0.83f);
            LostGrip = true;
        }
        else
        {
            HMomentum = MovementSpeed * JumpDirection * (LongJump ? 1.25f : 0.83f);
        }
        Gravity = LongJump && JumpDirection != 0 ? 12f : 18f;

        OnJump?.Invoke();
    }

    /// <summary>
    /// After facing is flipped, the body is moved by (-0.2, radius) in the transform's own space
    /// and launched at 5.95 upward and 2.625 along the new facing.
    /// </summary>
    private void LedgeJump()
    {
        FaceRight = !FaceRight;
        transform.Translate(new Vector3(-0.2f, radius, 0));
        VMomentum = JumpForce * 0.85f;
        lastGrounded = 0;
        HMomentum = Forward * MovementSpeed * 0.75f;
        OnJump?.Invoke();
        InputToken.ClearJump();
        Suspend = false;
        LedgeGrabDuration = 0;
    }

    /// <summary>
    /// Only strong sideways input (squared above 0.5) adds 1.225 of drift. The body steps back 1.5
    /// radius from its facing and down 0.35.
    /// </summary>
    private void Drop()
    {
        float horizontal = InputToken.Horizontal;
        if (horizontal * horizontal > 0.5f)
        {
            HMomentum = Mathf.Sign(horizontal) * MovementSpeed * 0.35f;
        }
        transform.position += new Vector3(Forward * radius * -1.5f, -0.35f);
        Suspend = false;
        LedgeGrabDuration = 0;
        ledgeGrabCooldown = Time.timeSinceLevelLoad + 0.2f;
    }
}
