/*
 * The body that characters, coins and breakables move with. Each physics step it applies gravity
 * and moves by HMomentum and VMomentum (units per second), plus the body push and the push of any
 * PhysicsZone it is in, colliding through box casts: Solid from every side, Semisolid only from
 * above while falling, Stairs only while allowed. Walkable slopes are followed up and down and
 * steeper faces act as walls. Facing is the transform's Y turn, and hits become knockback.
 */
using UnityEngine;

public class Mobile : MonoBehaviour
{
    /// <summary>
    /// The cast box is shrunk by this much on each side, so the body can slide along what it
    /// touches.
    /// </summary>
    const float Skin = 0.01f;

    /// <summary>
    /// Half the body's size: the body is a 2r box with its feet at y - radius.
    /// </summary>
    public float radius = 0.25f;
    public float Gravity = 18;
    public float HMomentum, VMomentum;
    public LayerMask Stairs;
    public bool AllowSemiSolids = true, AllowStairs;
    /// <summary>
    /// No gravity and no motion while true, e.g. while hanging from a ledge.
    /// </summary>
    public bool Suspend;
    /// <summary>
    /// When false, a knockback turns the body to face where the hit came from.
    /// </summary>
    public bool LockFacing;

    public virtual bool Flinching { get; set; }
    public bool Grounded { get; private set; }
    public bool SlipperyGround { get; private set; }
    /// <summary>
    /// The x of the ground's normal: above 0 where the ground falls to the right, 0 on flat ground
    /// and in the air. 45 degrees gives about 0.71.
    /// </summary>
    public float SlopeAngle { get; private set; }
    public float RelativeSlopeAngle => SlopeAngle * Forward;
    public float Speed => Mathf.Abs(HMomentum);
    public BodyPush BodyPush { get; private set; }

    Health health;
    public Health Health => health ? health : health = GetComponent<Health>();
    public bool KO => Health && Health.HPLeft <= 0;

    public int Forward => transform.Forward();
    public bool FaceRight
    {
        get => Forward == 1;
        set => transform.SetForward(value ? 1 : -1);
    }

    int solid, semisolid, semisolidLayer, zones;
    int Mask => solid | (AllowSemiSolids ? semisolid : 0) | (AllowStairs ? (int)Stairs : 0);
    Vector2 Box => Vector2.one * (radius * 2 - Skin * 2);
    float Feet => transform.position.y - radius;

    /// <summary>
    /// The feet y while grounded; in the air, where the feet would land, or far below.
    /// </summary>
    public float GroundLevel
    {
        get
        {
            if (Grounded) return Feet;
            var hit = Cast(transform.position, Box, Vector2.down, 100, Feet);
            return hit ? Feet + Skin - hit.distance : -1000;
        }
    }

    /// <summary>
    /// A face that is not walkable ground lies just ahead.
    /// </summary>
    public bool TouchingWall
    {
        get
        {
            var hit = Cast(transform.position, Box, new Vector2(Forward, 0), Skin + 0.02f, Feet);
            return hit && hit.normal.y < 0.5f;
        }
    }

    /// <summary>
    /// Grounded with nothing under the front edge within 0.25, plus the drop the current slope
    /// explains.
    /// </summary>
    public bool OnEdge
    {
        get
        {
            if (!Grounded) return false;
            float drop = 0.25f + radius * 2 * Mathf.Abs(SlopeAngle) / Mathf.Sqrt(1 - SlopeAngle * SlopeAngle);
            var origin = new Vector2(transform.position.x + Forward * (radius - Skin), Feet + 0.05f);
            return !Cast(origin, Vector2.one * 0.02f, Vector2.down, drop + 0.04f, Feet);
        }
    }

    public void ForceGrounded(bool grounded) => Grounded = grounded;

    protected void Start()
    {
        solid = LayerMask.GetMask("Solid");
        semisolid = LayerMask.GetMask("Semisolid");
        semisolidLayer = LayerMask.NameToLayer("Semisolid");
        zones = LayerMask.GetMask("PhysicsTriggers");
        Stairs = LayerMask.GetMask("Stairs");
        if (Health) BodyPush = BodyPush.Create(this);
    }

    protected void Update()
    {
    }

    protected void FixedUpdate()
    {
        if (Suspend) return;
        float dt = Time.fixedDeltaTime;
        float feet = Feet;

        // Zones are found with a box reaching a little below the feet, so standing on one counts.
        Vector2 push = Vector2.zero;
        bool slippery = false;
        foreach (var h in Physics2D.BoxCastAll((Vector2)transform.position + Vector2.down * 0.05f, new Vector2(radius * 2, radius * 2 + 0.1f), 0, Vector2.zero, 0, zones))
        {
            var zone = h.collider.GetComponent<PhysicsZone>();
            if (zone)
            {
                push += zone.Push;
                slippery |= zone.Slippery;
            }
        }
        if (BodyPush && BodyPush.gameObject.activeSelf) push.x += BodyPush.GetPush();

        // An upward launch leaves the ground at once; gravity acts only off the ground.
        bool wasGrounded = Grounded && VMomentum <= 0;
        if (!wasGrounded) VMomentum -= Gravity * dt;
        Vector2 move = new Vector2(HMomentum + push.x, VMomentum + push.y) * dt;
        Move(move, feet);

        // The ground is looked for from a radius above, so a body sunk a little into it is lifted
        // out. A grounded body is kept on ground that falls away by a little, e.g. downhill.
        Grounded = false;
        SlopeAngle = 0;
        if (VMomentum <= 0)
        {
            float snap = wasGrounded ? Mathf.Abs(move.x) * 2 + 0.02f : 0.005f;
            var hit = Cast((Vector2)transform.position + Vector2.up * radius, Box, Vector2.down, radius + Skin + snap, feet);
            if (hit && hit.normal.y >= 0.5f)
            {
                transform.position += Vector3.up * (radius + Skin - hit.distance);
                Grounded = true;
                VMomentum = 0;
                SlopeAngle = Mathf.Abs(hit.normal.x) < 0.01f ? 0 : hit.normal.x;
            }
        }
        SlipperyGround = Grounded && slippery;
    }

    /// <summary>
    /// Moves by delta, sliding along what it meets: walkable ground is followed with the same
    /// horizontal distance, walls stop HMomentum toward them and ceilings stop an upward
    /// VMomentum.
    /// </summary>
    void Move(Vector2 delta, float feet)
    {
        for (int i = 0; i < 3 && delta.sqrMagnitude > 1e-10f; i++)
        {
            float length = delta.magnitude;
            Vector2 direction = delta / length;
            var hit = Cast(transform.position, Box, direction, length + Skin, feet);
            if (!hit)
            {
                transform.position += (Vector3)delta;
                return;
            }
            float travel = Mathf.Max(hit.distance - Skin, 0);
            transform.position += (Vector3)(direction * travel);
            delta -= direction * travel;
            Vector2 n = hit.normal;
            if (n.y >= 0.5f)
            {
                if (VMomentum < 0) VMomentum = 0;
                delta = new Vector2(delta.x, -delta.x * n.x / n.y);
            }
            else
            {
                // A wall or ceiling is slid along, but a steep face lifts only a rising body.
                delta -= Vector2.Dot(delta, n) * n;
                if (delta.y > 0 && VMomentum <= 0) delta.y = 0;
                if (n.y <= -0.5f)
                {
                    if (VMomentum > 0) VMomentum = 0;
                }
                else if (HMomentum * n.x < 0)
                {
                    HMomentum = 0;
                }
            }
        }
    }

    /// <summary>
    /// The nearest hit of a box cast against what the body collides with. Hits on colliders the
    /// box starts inside are left out. A semisolid counts only from above, while falling, when its
    /// top is not above the feet.
    /// </summary>
    RaycastHit2D Cast(Vector2 origin, Vector2 size, Vector2 direction, float distance, float feet)
    {
        RaycastHit2D best = default;
        foreach (var h in Physics2D.BoxCastAll(origin, size, 0, direction, distance, Mask))
        {
            if (h.distance <= 0 || h.transform == transform || best && best.distance <= h.distance) continue;
            if (h.collider.gameObject.layer == semisolidLayer &&
                (VMomentum > 0 || h.normal.y < 0.5f || origin.y - size.y / 2 - h.distance > feet + 0.001f)) continue;
            best = h;
        }
        return best;
    }

    /// <summary>
    /// Knockback in units per second, divided by the Health's weight. RelativeKnockback pushes
    /// against the body's own facing; VerticalForce replaces VMomentum when set.
    /// </summary>
    public void ApplyFlinch(AttackData ad)
    {
        if (ad.NoKnockBack) return;
        float weight = Health ? Mathf.Max(Health.weight, 0.1f) : 1;
        if (ad.ForceAndDirection != 0)
        {
            if (!LockFacing && !ad.RelativeKnockback) FaceRight = ad.ForceAndDirection < 0;
            HMomentum = (ad.RelativeKnockback ? -Forward : 1) * ad.ForceAndDirection / weight;
        }
        if (ad.VerticalForce != 0) VMomentum = ad.VerticalForce / weight;
    }
}
