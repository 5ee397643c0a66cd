// Blank assets and the pieces every playable scene shares, built in code as the scene assets would hold them.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Yarn.Unity;

/// <summary>
/// Builders for blank assets and the parts the scenes and enemy factories share.
/// </summary>
public static class Kit
{
    /// <summary>
    /// Only the name is set.
    /// </summary>
    public static Sprite Sprite(string name) => new Sprite { name = name };

    public static Sprite[] Sprites(params string[] names) => System.Array.ConvertAll(names, Sprite);

    /// <summary>
    /// One channel at 1000 samples per second, so the clip holds seconds * 1000 samples, truncated:
    /// 0.2 s gives 200.
    /// </summary>
    public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);

    public static AnimationClip Anim(string name, float seconds) => new AnimationClip { name = name, length = seconds };

    /// <summary>
    /// Position and rotation are world values, with angle in degrees about z. The collider is solid
    /// unless trigger is set.
    /// </summary>
    public static GameObject Box(string name, string layer, float x, float y, float w, float h, float angle = 0, bool trigger = false)
    {
        var go = new GameObject(name);
        go.layer = LayerMask.NameToLayer(layer);
        go.transform.position = new Vector3(x, y);
        go.transform.rotation = Quaternion.Euler(0, 0, angle);
        var c = go.AddComponent<BoxCollider2D>();
        c.size = new Vector2(w, h);
        c.isTrigger = trigger;
        return go;
    }

    /// <summary>A new object holding T, under parent (children of prefabs are parented before T is added).</summary>
    public static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
    {
        var go = new GameObject(name);
        // Parenting comes before localPosition, so x and y are relative to the parent. With no
        // parent they are world coordinates.
        if (parent)
            go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y);
        return go.AddComponent<T>();
    }

    /// <summary>The art faces left: a turned object's front is its local -x.</summary>
    public static GameObject Hitbox(string name, Transform parent, float x, float y, float w, float h)
    {
        var c = Add<BoxCollider2D>(name, parent, x, y);
        // Always a trigger on layer Hitbox. It returns the object so callers can add a sprite,
        // passive damage or a projectile.
        c.gameObject.layer = LayerMask.NameToLayer("Hitbox");
        c.size = new Vector2(w, h);
        c.isTrigger = true;
        return c.gameObject;
    }

    /// <summary>Body collider and kinematic rigidbody of a Mobile (half size = radius).</summary>
    public static void Body(GameObject go, string layer, float radius)
    {
        go.layer = LayerMask.NameToLayer(layer);
        // The sprite takes the object's name, for example "Knight".
        go.AddComponent<SpriteRenderer>().sprite = Sprite(go.name);
        // The side is twice the radius: the player's .25 gives a 0.5 square.
        go.AddComponent<BoxCollider2D>().size = Vector2.one * radius * 2;
        go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
    }

    /// <summary>A prefab that plays one of its clips and is removed after it (hit sparks, dust).</summary>
    public static GameObject Effect(string name, params AnimationClip[] clips)
    {
        var go = GameObject.Prefab(name);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<RandomAnimation>().clips = clips;
        return go;
    }

    /// <summary>
    /// The clip name also serves as the asset name. duration and cancelFrame are counts of frames.
    /// </summary>
    public static FrameData Frames(string clip, int duration, int cancelFrame, params AnimationComponent[] components)
    {
        var fd = ScriptableObject.CreateInstance<FrameData>();
        fd.name = clip;
        fd.AnimationClip = clip;
        fd.duration = duration;
        fd.cancelFrame = cancelFrame;
        fd.Components = components;
        return fd;
    }

    public static AttackPattern Pattern(FrameData fd)
    {
        var p = ScriptableObject.CreateInstance<AttackPattern>();
        p.name = fd.name;
        p.FrameData = fd;
        return p;
    }

    public static Entrance Entrance(string name, float x, float y, TransitionTypes type)
    {
        // Placed in world space with no parent and named "Entrance " plus the name.
        var e = Add<Entrance>("Entrance " + name, null, x, y);
        e.EntranceName = name;
        e.transition = type;
        return e;
    }

    /// <summary>
    /// A trigger box on layer Camera that spans the bounds: minX 0 and maxX 20 give center x 10 and
    /// width 20.
    /// </summary>
    public static CameraConstraints CameraArea(float minX, float minY, float maxX, float maxY)
        => Box("CameraArea", "Camera", (minX + maxX) / 2, (minY + maxY) / 2, maxX - minX, maxY - minY, 0, true).AddComponent<CameraConstraints>();

    static GUIBar Bar(string name, Transform parent) => Add<GUIBar>(name, parent);

    /// <summary>
    /// Every sprite name comes from name. "Health" yields HealthHealthy, HealthKO, HealthLow,
    /// HealthHalf, HealthHigh and a child bar HealthBar. The target may be null, as it is for the
    /// boss display.
    /// </summary>
    static HealthDisplay Display(string name, Transform parent, Health target)
    {
        var d = Add<HealthDisplay>(name, parent);
        d.Target = target;
        d.Portrait = d.gameObject.AddComponent<Image>();
        d.HealthySprite = Sprite(name + "Healthy");
        d.KOSprite = Sprite(name + "KO");
        d.HealthSprites = Sprites(name + "Low", name + "Half", name + "High");
        d.HealthBar = Bar(name + "Bar", d.transform);
        return d;
    }

    /// <summary>The player with all its parts, the camera rig, the HUD and the scene systems. Returns the player.</summary>
    public static GameObject Common(Vector2 playerAt, AudioClip theme)
    {
        var p = new GameObject("Player");
        // Kept inactive while its parts are added and filled, then activated once, at the end of
        // the player block.
        p.SetActive(false);
        p.transform.position = playerAt;
        // Turned so the left-facing art looks right, which is why the player's hitboxes below use
        // negative local x.
        p.transform.SetForward(1);
        Body(p, "Player", .25f);
        p.AddComponent<Animator>();
        var health = p.AddComponent<Health>();
        health.MaxHP = 1000;
        p.AddComponent<Mana>().Max = 100;
        var pc = p.AddComponent<PlatformingController>();
        p.AddComponent<PlayerOnStruckInvulnerable>();
        var ac = p.AddComponent<AttackController>();
        // The attack patterns, their sounds and the axe come from PlayerKit before the three
        // hitboxes are set.
        PlayerKit.Fill(ac);
        ac.KickHitbox = Hitbox("KickHitbox", p.transform, -.4f, 0, .5f, .4f).GetComponent<Collider2D>();
        ac.LowKickHitbox = Hitbox("LowKickHitbox", p.transform, -.4f, -.15f, .6f, .2f).GetComponent<Collider2D>();
        ac.PokeHitbox = Hitbox("PokeHitbox", p.transform, -.5f, .05f, .5f, .2f).GetComponent<Collider2D>();
        p.AddComponent<PlatformingAnimator>().JumpClip = Effect("JumpDust", Anim("Dust", .3f));
        var marker = Add<SpriteRenderer>("Marker", p.transform);
        marker.sprite = Sprite("Marker");
        p.AddComponent<InteractController>().marker = marker.gameObject;
        var sounds = p.AddComponent<Sounds>();
        sounds.StepSound = Clip("Step", .1f);
        sounds.HurtSound = Clip("Hurt", .3f);
        // The run clip's event: a footstep every 0.3 s while the animator runs (grounded, with speed).
        var run = ClipEvent.Add(p, null, null, "Step", 0, 1);
        run.Length = .3f;
        run.While = a => a.GetBool("Grounded") && a.GetFloat("Speed") > .1f;
        p.AddComponent<MyInput>();
        p.SetActive(true);

        // The rig starts at the player and follows its controller. The camera is the rig's child
        // and the HUD is the camera's child, so both move with the rig.
        var rig = Add<CameraFollow>("CameraRig", null, playerAt.x, playerAt.y);
        rig.Follow = pc;
        var cam = Add<Camera>("Main Camera", rig.transform);
        cam.gameObject.AddComponent<ScreenShake>();
        cam.gameObject.AddComponent<AudioListener>();

        var hud = new GameObject("HUD").transform;
        hud.SetParent(cam.transform);
        Display("Health", hud, health);
        var mana = Add<ManaBar>("ManaBar", hud);
        mana.Bar = Bar("ManaFill", mana.transform);
        var money = Add<MoneyCounter>("Money", hud);
        money.Text = money.gameObject.AddComponent<TextMeshProUGUI>();
        money.CountBlip = Clip("Blip", .05f);
        var boss = Add<BossHealth>("BossHealth", hud);
        // The boss display has no target and starts hidden.
        boss.display = Display("BossBar", boss.transform, null);
        boss.display.gameObject.SetActive(false);

        // Made before the ResetManager, so the player is at the entrance when its Start takes the respawn point.
        Add<SceneTransitionManager>("SceneTransitionManager");
        Add<OverlayFader>("OverlayFader");
        Add<ResetManager>("ResetManager").Player = p.transform;
        var souls = Add<DarkSouls>("DarkSouls");
        souls.Player = health;
        souls.GameOver = Add<TextMeshProUGUI>("GameOver", hud).gameObject;
        souls.GameOver.GetComponent<TextMeshProUGUI>().text = "YOU DIED";
        souls.GameOver.SetActive(false);

        // The prefab cloned for damage and heal numbers, with red for hurt and green for heal.
        var number = GameObject.Prefab("FloatingNumber");
        number.AddComponent<TextMeshPro>();
        number.AddComponent<Animator>();
        var numbers = Add<FloatingNumbers>("FloatingNumbers");
        numbers.prefab = number;
        numbers.HurtColor = new Color(1, .2f, .2f);
        numbers.HealColor = new Color(.2f, 1, .2f);

        var hits = Add<HitEffectPool>("HitEffects");
        // Small has two clips to pick from; Big, Low and SRK have one each.
        hits.Small = Effect("HitSmall", Anim("HitSmallA", .2f), Anim("HitSmallB", .25f));
        hits.Big = Effect("HitBig", Anim("HitBig", .35f));
        hits.Low = Effect("HitLow", Anim("HitLow", .25f));
        hits.SRK = Effect("HitSRK", Anim("HitSRK", .4f));

        // The scene's music source loops, as the scene's AudioSource is set.
        Add<MusicPlayer>("Music").GetComponent<AudioSource>().loop = true;
        Add<MusicTheme>("Theme").clip = theme;
        var bubbler = Add<SpeechBubbler>("SpeechBubbler");
        bubbler.Text = Add<TextMeshPro>("Bubble", bubbler.transform);
        Add<DialogueRunner>("DialogueRunner");
        Add<LocalTransition>("LocalTransition");
        return p;
    }
}
