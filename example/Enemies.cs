// Prefabs and frame data of the enemies in the Arena and the BossRoom. F is the side of local x
// that faces forward (UsefulShit.SetForward(1) turns an object 180 degrees, since the art faces left).
using System.Collections;
using UnityEngine;
using T = AnimationComponentType;

/// <summary>
/// Static factories that build each enemy prefab, its hitboxes, shots and move data from the shared
/// Kit pieces.
/// </summary>
public static class Enemies
{
    /// <summary>
    /// Multiplying a local offset by F puts it on the front side: F * .8f gives x -0.8, so the
    /// Knight's strike box lies 0.8 units ahead of its center.
    /// </summary>
    const float F = -1;

    /// <summary>
    /// Parenting comes before localPosition, so x and y are measured from the parent; the mouths of
    /// the Otyugh and the boss are made this way.
    /// </summary>
    static GameObject Child(GameObject parent, string name, float x, float y)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent.transform);
        g.transform.localPosition = new Vector3(x, y);
        return g;
    }

    /// <summary>
    /// The shots, the heart, the Medusa head and the spike all use this. oy only moves the box up
    /// or down, and the box stays centered on local x 0.
    /// </summary>
    static BoxCollider2D Box(GameObject g, float w, float h, bool trigger, float oy = 0)
    {
        var c = g.AddComponent<BoxCollider2D>();
        c.size = new Vector2(w, h);
        c.offset = new Vector2(0, oy);
        c.isTrigger = trigger;
        return c;
    }

    /// <summary>
    /// The collider is looked up on g, not made here, so Box or Kit.Body must already have put a
    /// BoxCollider2D there. KnocksForward is set on every passive hitbox built here.
    /// </summary>
    static PassiveHitbox Passive(GameObject g, int damage, float force, bool active = true)
    {
        var p = g.AddComponent<PassiveHitbox>();
        p.Collider = g.GetComponent<BoxCollider2D>();
        p.damage = damage;
        p.force = force;
        p.startActive = active;
        p.KnocksForward = true;
        return p;
    }

    /// <summary>
    /// Returns the collider rather than the object, because the mobiles' hitbox fields hold
    /// colliders.
    /// </summary>
    static Collider2D Hitbox(Component parent, string name, float x, float y, float w, float h) =>
        Kit.Hitbox(name, parent.transform, x, y, w, h).GetComponent<Collider2D>();

    // Sprite, body box on layer Enemy, kinematic rigidbody, animator, health, then the mobile.
    static M Body<M>(string name, float radius, int hp, float weight = 1) where M : MobileEnemy
    {
        // Returning M lets each caller fill its own mobile's fields. The radius goes to the mobile
        // and, through Kit.Body, to a square box twice as wide, so the Knight's .45 gives a box
        // 0.9 by 0.9.
        var g = GameObject.Prefab(name);
        Kit.Body(g, "Enemy", radius);
        g.AddComponent<Animator>();
        var h = g.AddComponent<Health>();
        h.MaxHP = hp;
        h.weight = weight;
        var m = g.AddComponent<M>();
        m.radius = radius;
        return m;
    }

    // A flying hitbox; with gravity it arcs and breaks on the ground.
    static Projectile Shot(string name, float dx, float dy, float gravity, int damage, float size = .3f)
    {
        // Shots sit on layer Hitbox, with a trigger box whose side is size (0.3 unless given) and
        // passive force 2.
        var g = GameObject.Prefab(name);
        g.layer = LayerMask.NameToLayer("Hitbox");
        g.AddComponent<SpriteRenderer>().sprite = Kit.Sprite(name);
        Box(g, size, size, true);
        Passive(g, damage, 2);
        var p = g.AddComponent<Projectile>();
        p.Direction = new Vector2(dx, dy);
        p.gravity = gravity;
        // Only arcing shots break on the ground. Drip, Glob and Spit (gravity 9) do; the flat
        // Shockwave (gravity 0) does not.
        p.DestroyOnTouchingGround = gravity != 0;
        return p;
    }

    public static EnemySpawner Spawner(float x, float y, GameObject prefab, bool easy = true, bool hard = true)
    {
        // The name follows the prefab, so Knight() yields "KnightSpawner". Easy and hard default
        // to true, and the three strings are set to empty rather than left null.
        var s = new GameObject(prefab.name + "Spawner").AddComponent<EnemySpawner>();
        s.transform.position = new Vector3(x, y);
        s.Prefab = prefab;
        s.Easy = easy;
        s.Hard = hard;
        s.DeathDialogue = s.transition_map = s.transition_entrance = "";
        return s;
    }

    public static GameObject Heart()
    {
        var g = GameObject.Prefab("HealthPickup");
        g.layer = LayerMask.NameToLayer("Pickups");
        g.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Heart");
        Box(g, .5f, .5f, true);
        // 250 is a quarter of the player's 1000 MaxHP, which Kit.Common sets.
        g.AddComponent<HealthPickup>().Heal = 250;
        return g;
    }

    /// <summary>
    /// Direction (-1.5, 1), gravity 9 and 100 damage, so the Drip arcs and breaks on the ground.
    /// </summary>
    public static GameObject Drip() => Shot("Drip", -1.5f, 1, 9, 100).gameObject;

    public static GameObject Knight()
    {
        var k = Body<Knight>("Knight", .45f, 800);
        k.StrikeHitbox = Hitbox(k, "Strike", F * .8f, 0, 1.1f, .9f);
        // The sword is one child object that holds its own sprite, its 150 passive damage and a
        // Projectile, so the look, the damage and the flight travel together.
        var sword = Kit.Hitbox("Sword", k.transform, 0, .4f, .2f, .6f);
        sword.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Sword");
        Passive(sword, 150, 2);
        k.SwordProjectile = sword.AddComponent<Projectile>();
        // The sword is left inactive in the prefab.
        sword.SetActive(false);
        // F * 5 gives Direction (-5, 0): a flat run forward with a 0.6 box and 200 damage.
        var wave = Shot("Shockwave", F * 5, 0, 0, 200, .6f);
        // Raising the 0.6 box by 0.3 puts its bottom edge at the object's origin instead of 0.3
        // below it.
        wave.GetComponent<BoxCollider2D>().offset = new Vector2(0, .3f);
        k.ShockwavePrefab = wave.gameObject;
        return k.gameObject;
    }

    public static GameObject Otyugh()
    {
        // Weight 1.5 and 1000 HP. The counter box is larger than the strike box (1.6 by 1.4
        // against 1.2 by 1) and sits 0.2 higher.
        var o = Body<Otyugh>("Otyugh", .55f, 1000, 1.5f);
        o.StrikeHitbox = Hitbox(o, "Strike", F * .9f, 0, 1.2f, 1);
        o.CounterHitbox = Hitbox(o, "Counter", F * .8f, .2f, 1.6f, 1.4f);
        // The point set to ProjetileSpawnPoint is 0.3 ahead of the body and 1.1 up.
        o.ProjetileSpawnPoint = Child(o.gameObject, "Mouth", F * .3f, 1.1f);
        // Glob has a zero Direction and gravity 9, so it breaks when it touches the ground.
        o.Projectile = Shot("Glob", 0, 0, 9, 150);
        return o.gameObject;
    }

    public static GameObject Medusa()
    {
        // Built by hand rather than through Body, so it has no Animator and its 0.5 box is solid,
        // not a trigger.
        var g = GameObject.Prefab("MedusaHead");
        g.layer = LayerMask.NameToLayer("Enemy");
        g.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("MedusaHead");
        g.AddComponent<Health>().MaxHP = 100;
        Box(g, .5f, .5f, false);
        g.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        // The bite shares the body's box: a hitbox never strikes its own object.
        Passive(g, 150, 2);
        var m = g.AddComponent<MedusaHead>();
        m.Speed = 2;
        m.Wobble = 1;
        return g;
    }

    /// <summary>
    /// activeFrames defaults to 0, for one-off components such as sounds and forces.
    /// </summary>
    static AnimationComponent C(T type, int start, int active = 0) =>
        new AnimationComponent { type = type, startFrame = start, activeFrames = active };

    /// <summary>
    /// Wraps the frame data in a pattern named after it and copies the ranges onto a new
    /// MoveOption. anticipation defaults to 0, and only the Lunge sets it (.3).
    /// </summary>
    static MoveOption Move(FrameData fd, float reach, float min, float maxy, float miny, float anticipation = 0)
    {
        var m = ScriptableObject.CreateInstance<MoveOption>();
        m.AttackPattern = Kit.Pattern(fd);
        m.reach = reach;
        m.minimumRange = min;
        m.maxy = maxy;
        m.miny = miny;
        m.anticipation = anticipation;
        return m;
    }

    // The data-driven enemy: a MobileEnemy whose moves are MoveOptions picked by distance.
    public static GameObject Duelist()
    {
        var d = Body<MobileEnemy>("Duelist", .4f, 800);
        // The blade hitbox belongs to the AttackPatternPlayer. It sits 0.7 ahead and measures 1 by
        // 0.8.
        var app = d.gameObject.AddComponent<AttackPatternPlayer>();
        app.Hitbox = Hitbox(d, "Blade", F * .7f, 0, 1, .8f);
        var swing = Kit.Clip("swing", .2f);
        // Each call makes new hit and miss clips, so no two strikes share an AudioClip object.
        AnimationComponent Hit(int start, int active, DamageCategory dc) => C(T.strike, start, active) with
        { DamageCategory = dc, HitSound = Kit.Clip("slash", .2f), MissSound = Kit.Clip("whiff", .2f) };
        AnimationComponent Force(int start, float x, float y, float keep) => C(T.addForce, start) with
        { force = new Vector2(x, y), MomentumMultiplier = keep };
        // One swing sound at frame 4. The Lunge reuses it through with, which makes a copy at
        // frame 8 and leaves the Slash's copy at 4.
        var sound = C(T.playSound, 4) with { AudioClip = swing };
        // The moves in order: Slash reaches 1.6, Lunge covers 2 to 5 with .3 anticipation, and
        // RisingCut reaches 2.5. Slash and Lunge share the vertical band from .8 to -.8.
        d.gameObject.AddComponent<EnemyMovePicker>().MovementOptions = new[]
        {
            // Close: a quick slash that stops early once it lands.
            Move(Kit.Frames("Slash", 30, 20, sound, Force(6, 1.5f, 0, .5f), Hit(8, 4, DamageCategory.light),
                C(T.groundFriction, 10, 20), C(T.cancelAnimation, 18) with { precondition = Precondition.hit }),
                1.6f, 0, .8f, -.8f),
            // 2 to 5 units away on the same level: an armored lunge.
            Move(Kit.Frames("Lunge", 45, 30, C(T.superArmor, 0, 20), sound with { startFrame = 8 },
                Force(10, 6, 0, 0), Hit(12, 8, DamageCategory.medium), C(T.groundFriction, 20, 25)),
                5, 2, .8f, -.8f, .3f),
            // Player above: a rising cut with invulnerable start-up.
            Move(Kit.Frames("RisingCut", 40, 30, C(T.iFrames, 0, 12), Force(2, 3, 7, 0),
                C(T.limitedControl, 4, 20) with { Control = .1f }, Hit(8, 10, DamageCategory.heavy)),
                2.5f, 0, -.6f, -3.5f),
        };
        return d.gameObject;
    }

    static Animator Tentacle(Component boss, string name, float y)
    {
        // The tentacle sits 0.6 ahead of the boss at height y. Its Reach box is 1.6 further ahead
        // and 2 wide, so it spans local x -2.6 to -0.6 of the tentacle, which is -3.2 to -1.2 from
        // the boss center before any turn.
        var a = Kit.Add<Animator>(name, boss.transform, F * .6f, y);
        var hurt = a.gameObject.AddComponent<HurtTrigger>();
        hurt.damage = 300;
        hurt.EasyMultiplier = .7f;
        hurt.Collider = Hitbox(a, "Reach", F * 1.6f, 0, 2, .6f);
        // The strike clip's event fires the hurt trigger after the wind-up.
        ClipEvent.Add(a.gameObject, "Strike", "Strike", "Trigger", .5f, 10);
        return a;
    }

    public static GameObject Boss()
    {
        // Radius 1 gives a body box 2 by 2, with 3000 HP and weight 3.
        var b = Body<BossBlob>("BossBlob", 1, 3000, 3);
        b.gameObject.AddComponent<BossEnemy>();
        b.TopTentacle = Tentacle(b, "TopTentacle", .8f);
        b.BottomTentacle = Tentacle(b, "BottomTentacle", -.4f);
        // Spit leaves the mouth (1.2 ahead, 0.9 up) with Direction (-3.5, 5) and gravity 9, so it
        // arcs and breaks on the ground.
        b.ProjectilePrefab = Shot("Spit", F * 3.5f, 5, 9, 200);
        b.ProjectileSpawnAnchor = Child(b.gameObject, "Mouth", F * 1.2f, .9f).transform;
        // The flail's box is a child, its hitbox on the body, so the boss never strikes itself.
        b.Flailing = Passive(b.gameObject, 200, 3, false);
        b.Flailing.Collider = Hitbox(b, "Flail", 0, .2f, 3.4f, 1.8f);
        var spike = GameObject.Prefab("Spike");
        // Dropped under the boss's own body: its layer meets no enemy.
        spike.layer = LayerMask.NameToLayer("EnemyHitbox");
        spike.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("Spike");
        // A .4-high box raised by .2 sets its bottom edge at the spike's origin.
        Box(spike, .5f, .4f, true, .2f);
        Passive(spike, 150, 2);
        b.SpikePrefab = spike;
        return b.gameObject;
    }
}
