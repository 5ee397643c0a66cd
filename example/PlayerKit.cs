// The player's attack patterns and frame data as the assets hold them (a frame is one physics step, 0.02 s), and the axe.
using UnityEngine;
using static Kit;
using T = AnimationComponentType;

public static class PlayerKit
{
    /// <summary>
    /// Created once, when the class is first used, and shared by every Strike.
    /// </summary>
    static readonly AudioClip Hit = Clip("PunchHit", .2f), Miss = Clip("Whiff", .15f);

    static AnimationComponent Part(T type, int start, int active, Precondition when = Precondition.any)
        => new AnimationComponent { type = type, startFrame = start, activeFrames = active, precondition = when };

    /// <summary>
    /// pow is passed through as a clip name. up sets vertical knockback and is 0 unless given.
    /// </summary>
    static AnimationComponent Strike(int start, int active, DamageCategory dc, string pow = null, int up = 0)
    {
        var c = Part(T.strike, start, active);
        c.DamageCategory = dc;
        c.powClip = pow;
        c.verticalKnockback = up;
        c.HitSound = Hit;
        c.MissSound = Miss;
        return c;
    }

    /// <summary>
    /// Active for one frame. keep defaults to 0.
    /// </summary>
    static AnimationComponent Force(int at, float x, float y = 0, float keep = 0)
    {
        var c = Part(T.addForce, at, 1);
        c.force = new Vector2(x, y);
        c.MomentumMultiplier = keep;
        return c;
    }

    static AnimationComponent Sound(int at, AudioClip clip)
    {
        var c = Part(T.playSound, at, 1);
        c.AudioClip = clip;
        return c;
    }

    /// <summary>
    /// Changes fd in place and returns it, so it can wrap a Frames call.
    /// </summary>
    static FrameData Land(FrameData fd, int endLag)
    {
        fd.landCancel = true;
        fd.endLag = endLag;
        return fd;
    }

    public static void Fill(AttackController ac)
    {
        // The sounds are set first because the Sweep reads ac.SweepSound when it is built; if they
        // were set later, the sweep would keep the earlier value.
        ac.HitConfirmationSound = Clip("HitConfirm", .2f);
        ac.SweepSound = Clip("Sweep", .2f);
        ac.ParrySound = Clip("Parry", .3f);
        ac.BlockSound = Clip("Block", .2f);

        // 26 frames is the AirKick's whole duration, 0.52 s at 0.02 s a frame, with control at a
        // quarter.
        var control = Part(T.limitedControl, 0, 26);
        control.Control = .25f;
        // The jab lasts 16 frames (0.32 s), can be cancelled from frame 5, and strikes on frames 3
        // to 5.
        var jab = Pattern(Frames("Jab", 16, 5, Force(0, 1, 0, .5f), Strike(3, 3, DamageCategory.light), Part(T.groundFriction, 6, 10)));
        var kick = Pattern(Frames("Kick", 24, 10, Force(1, 2.5f), Part(T.superArmor, 2, 6), Strike(6, 4, DamageCategory.medium),
            Part(T.groundFriction, 10, 14), Part(T.cancelAnimation, 20, 1, Precondition.hit)));
        var sweep = Pattern(Frames("Sweep", 22, 9, Sound(2, ac.SweepSound), Strike(5, 4, DamageCategory.light, "low", 3), Part(T.groundFriction, 0, 22)));
        var dp = Pattern(Land(Frames("Rising", 36, 14, Part(T.iFrames, 0, 6), Force(3, 1, 6.5f), Strike(4, 8, DamageCategory.heavy, "srk", 4)), 12));
        dp.AirVariant = Land(Frames("RisingAir", 30, 14, Force(2, .5f, 4.5f), Strike(3, 8, DamageCategory.medium, "srk", 3)), 6);
        var air = Pattern(Land(Frames("AirKick", 26, 10, control, Strike(3, 10, DamageCategory.medium)), 4));
        var counter = Pattern(Frames("Counter", 26, 12, Part(T.iFrames, 0, 12), Force(1, 3), Strike(3, 5, DamageCategory.heavy, "big"),
            Part(T.groundFriction, 9, 17)));
        var roll = Pattern(Frames("Roll", 22, 12, Part(T.iFrames, 1, 14), Force(1, -4.5f), Sound(1, Clip("Roll", .3f)), Part(T.groundFriction, 15, 7)));

        // Cancel routes: jab to kick as the neutral follow-up, jab and kick to sweep when
        // crouching, all three to the rising attack, and jab and kick to the roll.
        jab.jumpCancel = sweep.jumpCancel = kick.jumpCancel = true;
        jab.NeutralCancel = kick;
        jab.CrouchCancel = kick.CrouchCancel = sweep;
        jab.DPCancel = kick.DPCancel = sweep.DPCancel = dp;
        jab.BackRollCancel = kick.BackRollCancel = roll;
        ac.NeutralAttack = jab;
        ac.ForwardAttack = kick;
        ac.DownAttack = sweep;
        ac.DragonPunch = dp;
        ac.AirAttack = air;
        ac.CounterAttack = counter;
        ac.BackRoll = roll;

        var axe = GameObject.Prefab("Axe");
        axe.AddComponent<SpriteRenderer>().sprite = Sprite("Axe");
        var pr = axe.AddComponent<Projectile>();
        // Direction (-5, 3) points forward for the turned player, and upward.
        pr.Direction = new Vector2(-5, 3);
        pr.DestroyOnTouchingGround = true;
        var hb = axe.AddComponent<PassiveHitbox>();
        // The blade sits ahead of the pivot so the axe never overlaps its thrower.
        hb.Collider = Hitbox("Blade", axe.transform, -.55f, 0, .3f, .3f).GetComponent<Collider2D>();
        hb.startActive = hb.KnocksForward = true;
        hb.force = 2;
        hb.HitSound = Clip("AxeHit", .2f);
        ac.Projectile = axe;
    }
}
