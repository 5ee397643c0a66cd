// One test per job the game offers (README's table names where each one is), each driven through the start's own scenes and host as the program runs them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;
using Yarn.Unity;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class JobTests
{
    /// <summary>Counts the physics steps after the components added before it.</summary>
    class Steps : MonoBehaviour
    {
        public int N;
        void FixedUpdate() => N++;
    }

    static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
            EngineLoop.RunFrame();
    }

    static bool Until(Func<bool> done, int frames)
    {
        for (int i = 0; i < frames && !done(); i++)
            EngineLoop.RunFrame();
        return done();
    }

    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    static GameObject Named(string name) => EngineLoop.AllObjects.FirstOrDefault(o => o.name == name);
    static int Count(string name) => EngineLoop.AllObjects.Count(o => o.name == name && o.activeInHierarchy);
    static PlatformingController Player => Find<PlatformingController>();
    static Health PlayerHP => Player.GetComponent<Health>();
    static string Anim(Component c) => c.GetComponent<Animator>().State;

    /// <summary>Runs frames, gathering every object of that name seen at the end of one.</summary>
    static HashSet<GameObject> Seen(string name, int frames, Action each = null)
    {
        var seen = new HashSet<GameObject>();
        for (int i = 0; i < frames; i++)
        {
            EngineLoop.RunFrame();
            seen.UnionWith(EngineLoop.AllObjects.Where(o => o.name == name));
            each?.Invoke();
        }
        return seen;
    }

    /// <summary>Puts the player at rest at x (on the ground) and snaps the camera there.</summary>
    static PlatformingController Place(float x, float y = .25f)
    {
        var pc = Player;
        pc.transform.position = new Vector3(x, y);
        pc.HMomentum = pc.VMomentum = 0;
        Find<CameraFollow>().Snap();
        return pc;
    }

    /// <summary>Holds the keys for three frames, then lets go (Host.Hold leaves them held).</summary>
    static void Tap(params string[] keys)
    {
        Host.Hold(3, keys);
        Host.Hold(0);
    }

    static void Start(string scene, int difficulty = 1)
    {
        Difficulty.Value = difficulty;
        Host.Start(scene);
        Run(1);
    }

    [Fact]
    public void Job01_MainMenu()
    {
        PlayerPrefs.DeleteAll();
        Start("MainMenu", 2);
        Assert.False(Find<MainMenu>().HardButton.activeSelf);
        Host.Click("StartGame");
        Assert.True(Until(() => SceneManager.ActiveScene == "StartingArea", 60));
        Run(2);
        Assert.True(Find<OverlayFader>().Color.a > .9f); // the entrance fades in
        Run(40);
        Assert.Equal((1, 1), (Difficulty.Value, PlayerPrefs.GetInt("difficulty")));
        Assert.Equal(Object.FindObjectsOfType<Entrance>().First(e => e.EntranceName == "1").transform.position, Player.transform.position);
        Assert.Equal(0, Find<OverlayFader>().Color.a);

        // The credits clear the game, which shows the hard button.
        Start("Credits");
        Assert.Equal(1, PlayerPrefs.GetInt("cleared"));
        Start("MainMenu");
        Assert.True(Find<MainMenu>().HardButton.activeSelf);
        Host.Click("HardMode");
        Assert.True(Until(() => SceneManager.ActiveScene == "StartingArea", 60));
        Run(40);
        Assert.Equal(2, Difficulty.Value);
        var saved = File.ReadAllLines(Environment.GetEnvironmentVariable("PLAYERPREFS_PATH"));
        Assert.Contains("difficulty=2", saved);
        Assert.Contains("cleared=1", saved);
        Start("MainMenu");
        Host.Click("Quit");
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void Job02_Move()
    {
        Start("StartingArea");
        var pc = Player;
        Input.SetAxis("Horizontal", .25f);
        Run(10);
        Assert.Equal(0, pc.HMomentum); // the dead zone
        Host.Hold(30, "right");
        Assert.Equal(3.5f, pc.HMomentum);
        Host.Hold(1, "jump");
        var steps = pc.gameObject.AddComponent<Steps>();
        Assert.True(Until(() => pc.VMomentum > 0, 20));
        Assert.Equal(5, steps.N); // armed on the first step, launched four steps later
        Run(60);
        Host.Hold(90, "left");
        Assert.Equal(-.95f, pc.transform.position.x, .02f); // the wall's face stands at -1.2
        Assert.Equal(0, pc.HMomentum);
        Assert.True(pc.Grounded);
    }

    [Fact]
    public void Job03_Ledges()
    {
        Start("StartingArea");
        var pc = Place(17.6f);
        Host.Hold(20, "right");
        Host.Hold(3, "jump");
        Run(30);
        Assert.True(pc.LedgeGrabDuration > 0);
        Assert.Equal(new Vector3(18, 2), pc.transform.position); // the marker LedgeGeneration put at the block's corner
        Host.Hold(2, "down");
        Assert.Equal(17.625f, pc.transform.position.x, .01f); // a drop steps back and down, unlike a climb
        Assert.True(pc.transform.position.y < 1.7f);
        Host.Hold(30);
        Host.Hold(3, "right", "jump");
        Run(30);
        Host.Hold(20, "up");
        Assert.True(pc.LedgeGrabDuration <= 0);
        Assert.True(pc.Grounded);
        Assert.Equal(new Vector3(18.2f, 2.25f), pc.transform.position);
    }

    [Fact]
    public void Job04_PlayerCombat()
    {
        Start("StartingArea");
        var pc = Place(70.35f);
        var mana = pc.GetComponent<Mana>();
        Host.Hold(3, "special");
        Run(20);
        Assert.Equal((100, 0), (mana.Left, Count("Axe(Clone)"))); // the axe is locked here
        var crate = Named("Crate").GetComponent<Health>();
        Host.Hold(3, "attack");
        Assert.Equal("Jab", Anim(pc));
        Assert.True(Until(() => crate.Loss > 0, 20));
        Assert.Equal(100, crate.Loss);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(1, Count("HitSmall(Clone)"));
        Assert.True(Find<ScreenShake>().Trauma > 0);
        Run(40);
        Host.Hold(10, "block");
        Host.Hold(3, "block", "attack"); // one press from a block is one jab, even when it lands
        Host.Hold(0);
        Assert.Equal("Jab", Anim(pc));
        Assert.False(Until(() => Anim(pc) == "Kick", 40));
        Assert.False(crate);
        Host.Hold(3, "down", "attack");
        Assert.Equal("Sweep", Anim(pc));
        Run(40);
        Host.Hold(3, "right", "attack");
        Assert.Equal("Kick", Anim(pc));

        Start("Arena"); // past the starting area the axe is unlocked
        Host.Hold(3, "special");
        Run(30);
        Assert.Equal(60, Player.GetComponent<Mana>().Left);
        Assert.True(Named("Axe(Clone)").transform.position.x > Player.transform.position.x + .5f);
    }

    [Fact]
    public void Job05_DamageDeathAndReturn()
    {
        Start("StartingArea");
        var pc = Place(43.5f);
        Run(3); // the checkpoint
        var hp = PlayerHP;
        Place(Named("Blob").transform.position.x - .3f);
        Assert.True(Until(() => hp.Loss > 0, 10));
        Assert.Equal((200, 500), (hp.Loss, hp.MaxHP));
        Assert.True(pc.Flinching);
        Assert.True(pc.HMomentum < 0);
        Assert.NotEqual(Color.white, pc.GetComponent<SpriteRenderer>().color);
        Assert.Equal("-200", Named("FloatingNumber(Clone)").GetComponent<TMP_Text>().text);

        hp.Hurt(1000);
        var souls = Find<DarkSouls>();
        Assert.True(Until(() => souls.GameOver.activeSelf, 30));
        Assert.True(Until(() => Find<OverlayFader>().Color.a == 1, 300));
        Assert.True(Until(() => hp.Loss == 0, 400));
        Assert.False(souls.GameOver.activeSelf);
        Assert.Equal(43.5f, pc.transform.position.x, .05f);
    }

    [Fact]
    public void Job06_HUD()
    {
        Start("StartingArea");
        var bar = Named("HealthBar").GetComponent<GUIBar>();
        Assert.Equal(1, bar.Fill);
        PlayerHP.Hurt(250);
        Run(1);
        Assert.Equal(.5f, bar.Fill, .001f);
        Assert.Equal("HealthHalf", Named("Health").GetComponent<Image>().sprite.name);
        Player.GetComponent<Mana>().Spend(40);
        Assert.Equal(.6f, Named("ManaFill").GetComponent<GUIBar>().Fill, .001f);
        MoneyCounter.Held = 30;
        var money = Named("Money").GetComponent<TMP_Text>();
        var counts = new List<string>();
        for (int i = 0; i < 70; i++, EngineLoop.RunFrame())
            if (money.text != null && counts.LastOrDefault() != money.text)
                counts.Add(money.text);
        Assert.Equal(new[] { 10, 16, 20, 23, 25, 26, 27, 28, 29, 30 }.Select(n => "$ " + n), counts); // a third of the gap a step

        Start("BossRoom");
        var bossBar = Named("BossBar");
        Assert.True(Until(() => bossBar.activeSelf, 60));
        Run(1);
        Assert.Equal(1, bossBar.GetComponentInChildren<GUIBar>().Fill);
        Object.Destroy(Find<BossBlob>().gameObject);
        Run(2);
        Assert.False(bossBar.activeSelf);
    }

    [Fact]
    public void Job07_Blob()
    {
        Start("StartingArea");
        Place(40);
        var blob = Find<Blob>();
        float min = 99;
        for (int i = 0; i < 200; i++, EngineLoop.RunFrame())
            min = Mathf.Min(min, blob.transform.position.x);
        Assert.Equal(46.05f, min, .05f); // turned at the bump's face (45.8)
        Assert.True(blob.FaceRight);

        var lurker = Named("Lurker").GetComponent<Blob>();
        Place(lurker.transform.position.x);
        Assert.True(Until(() => lurker.Grounded, 90)); // dropped from the ceiling

        blob.Health.Hurt(new AttackData { Damage = 600 });
        Assert.True(blob.Flinching);
        Run(120);
        Assert.True(blob);
        Assert.True(Until(() => !blob, 60)); // removed 120 steps after the KO
    }

    [Fact]
    public void Job08_Knight()
    {
        Start("Arena");
        Random.InitState(1);
        var knight = Find<Knight>();
        var sword = knight.SwordProjectile.gameObject;
        Place(knight.transform.position.x - .6f);
        Host.Hold(1, "jump");
        Assert.True(Until(() => sword.activeSelf, 60)); // tossed while the player is up
        Assert.True(Until(() => knight.GetComponent<Animator>().GetTrigger("Grab"), 150));
        Assert.False(sword.activeSelf); // caught
        Assert.True(Until(() => PlayerHP.Loss > 0, 90));
        Assert.Equal(450, PlayerHP.Loss);
        Assert.True(Until(() => Named("Shockwave(Clone)"), 20));
        var wave = Named("Shockwave(Clone)").transform;
        float x = wave.position.x;
        Run(30);
        Assert.True(wave.position.x < x - 1); // rolls on ahead
        knight.Health.Hurt(new AttackData { Damage = 400 });
        Run(30);
        Assert.True(knight);
        Assert.True(Until(() => !knight, 20)); // gone half a second after dying
    }

    [Fact]
    public void Job09_Otyugh()
    {
        Start("Arena");
        Random.InitState(1);
        var oty = Find<Otyugh>();
        Place(oty.transform.position.x - 3);
        Assert.True(Until(() => Named("Glob(Clone)"), 120));
        var glob = Named("Glob(Clone)").transform;
        float start = glob.position.y, top = start;
        Assert.True(Until(() =>
        {
            top = Mathf.Max(top, glob.position.y);
            return PlayerHP.Loss > 0;
        }, 120));
        Assert.True(top > start + .5f); // an arc
        Assert.Equal(150, PlayerHP.Loss);
        Assert.True(Until(() => !glob, 30)); // breaks on the ground

        Run(30);
        var pc = Place(oty.transform.position.x - .9f);
        Host.Hold(3, "attack");
        Assert.True(Until(() => oty.GetComponent<Animator>().GetTrigger("Block"), 20));
        Run(30);
        oty.Health.Hurt(new AttackData { Damage = 10 }); // a new hit restarts the block's 45 steps
        Assert.False(Until(() => oty.GetComponent<Animator>().GetTrigger("Counter"), 50));
        Assert.True(Until(() => oty.GetComponent<Animator>().GetTrigger("Counter"), 10));
        int before = PlayerHP.Loss;
        Assert.True(Until(() => PlayerHP.Loss > before, 60));
        Assert.Equal(250, PlayerHP.Loss - before);

        oty.Health.Hurt(new AttackData { Damage = 1000 });
        float x = oty.transform.position.x;
        Run(20);
        Assert.True(oty.transform.position.x > x + .2f); // slides back, away from the player
        Assert.True(Until(() => !oty, 60));
    }

    [Fact]
    public void Job10_BossBlob()
    {
        Start("BossRoom", 2);
        Random.InitState(1);
        var boss = Find<BossBlob>();
        Assert.True(Until(() => Count("Spit(Clone)") == 3, 150)); // a volley of 1 + difficulty
        Place(boss.transform.position.x - 1.5f);
        Tap("attack");
        Assert.True(Until(() => boss.Health.Loss > 0, 10)); // a grounded jab lands
        Random.InitState(1); // the jab's flinch took other draws: the same seed brings the charge as before
        boss.Health.Hurt(new AttackData { Damage = 1800 - boss.Health.Loss });
        Assert.True(boss.GetComponent<Animator>().GetTrigger("Flinch"));
        Place(boss.transform.position.x - 2);
        Assert.True(Until(() => Named("Spike(Clone)"), 200)); // hard mode's charge drops spikes
        Assert.True(Until(() => boss.GetComponent<Animator>().GetTrigger("Exit"), 300));
        Assert.Equal(1800, boss.Health.Loss); // its own spikes never hurt it
        Place(boss.transform.position.x + 2);
        Assert.True(Until(() => boss.Flailing.Active, 400)); // the special under half health
        Assert.True(Until(() => boss.TopTentacle.State == "Strike" || boss.BottomTentacle.State == "Strike", 60));
        boss.Health.Hurt(new AttackData { Damage = 1200 });
        Run(50);
        Assert.True(boss);
        Assert.True(Until(() => !boss, 40)); // removed a second after the KO
    }

    [Fact]
    public void Job11_SmallHazards()
    {
        Start("StartingArea");
        Place(58);
        Assert.Equal(2, Seen("Drip(Clone)", 150).Count); // the ceiling blob drips every 60 steps
        var ceiling = Find<CeilingBlob>().gameObject;
        ceiling.GetComponent<Health>().Hurt(new AttackData { Damage = 200 });
        Run(40);
        Assert.False(ceiling.activeSelf);
        ResetManager.Instance.Reset();
        Assert.True(ceiling.activeSelf);

        var crate = Named("Crate"); // a body that stays on the spikes, 150 HP on easy
        crate.transform.position = new Vector3(64.5f, .4f);
        var hp = crate.GetComponent<Health>();
        Assert.True(Until(() => hp.Loss > 0, 130));
        Run(60);
        Assert.Equal(100, hp.Loss); // once per poke
        Assert.True(Until(() => !crate, 90)); // the next poke breaks it

        var blob = Named("Blob").GetComponent<Blob>();
        blob.transform.position = new Vector3(54, -1);
        Assert.True(Until(() => blob.KO, 30)); // the pit kills others
        var pc = Place(51.5f);
        Run(12); // the soft checkpoint, once the KO's freeze is over
        Place(54, -1);
        Assert.True(Until(() => pc.transform.position.x == 51.5f, 120)); // and soft-resets the player

        Start("Arena", 2);
        Random.InitState(1);
        Place(80);
        Assert.True(Until(() => Named("MedusaHead(Clone)"), 30));
        var head = Named("MedusaHead(Clone)").transform;
        float x = head.position.x;
        var ys = new List<float>();
        Assert.Equal(2, Seen("Drip(Clone)", 210, () => ys.Add(head.position.y)).Count); // the dripper repeats every 1.5 s
        Assert.Equal(1, ys.Max() - ys.Min(), .01f); // a wave clamped to half its wobble either way
        Assert.True(ys.Count(y => y == ys.Max()) > 5);
        Assert.InRange(x - head.position.x, 6.5f, 7.05f); // at 2 a second toward the player
    }

    [Fact]
    public void Job12_DataDrivenEnemy()
    {
        Start("Arena");
        Random.InitState(1);
        var duelist = Find<EnemyMovePicker>().GetComponent<MobileEnemy>();
        Place(duelist.transform.position.x - 1);
        Assert.True(Until(() => Anim(duelist) == "Slash", 30)); // the only move in reach
        Assert.True(Until(() => PlayerHP.Loss > 0, 30));
        Assert.Equal(100, PlayerHP.Loss);
        Run(90);
        Place(duelist.transform.position.x - 3.5f);
        Assert.True(Until(() => Anim(duelist) == "Lunge", 30));
        Run(90);
        Place(duelist.transform.position.x - 1);
        var rig = Find<CameraFollow>();
        rig.enabled = false;
        rig.transform.position += new Vector3(20, 0); // the duelist is off camera
        Run(60);
        Assert.Equal("Lunge", Anim(duelist)); // so the slash in reach is not picked
    }

    [Fact]
    public void Job13_Spawners()
    {
        Start("Arena", 2);
        Random.InitState(1);
        var knight = EngineLoop.AllObjects.First(o => o.name == "Knight(Clone)" && o.transform.position.x < 20);
        knight.GetComponent<Health>().Hurt(new AttackData { Damage = 800 });
        Assert.True(DialogueUI.Running); // its death dialogue
        Assert.Equal("KnightDown", Find<DialogueRunner>().startNode);
        Run(40);
        Assert.False(knight);
        ResetManager.Instance.Reset();
        Assert.Contains(EngineLoop.AllObjects, o => o.name == "Knight(Clone)" && o.transform.position.x == 16);

        Place(80);
        Assert.True(Until(() => Named("MedusaHead(Clone)"), 30));
        Assert.Equal(Camera.main.transform.position.x + 8, Named("MedusaHead(Clone)").transform.position.x, .1f);
        int most = 0;
        var heads = Seen("MedusaHead(Clone)", 500, () => most = Math.Max(most, Count("MedusaHead(Clone)")));
        Assert.Equal((3, 2), (heads.Count, most)); // a third only once one is gone: the hard limit
        Place(60);
        Assert.Empty(Seen("MedusaHead(Clone)", 300).Except(heads)); // none while outside

        Start("BossRoom");
        Find<BossBlob>().Health.Hurt(new AttackData { Damage = 3000 });
        Assert.True(Until(() => SceneManager.ActiveScene == "Credits", 200));
        Run(1); // its manager takes the pending entrance
    }

    [Fact]
    public void Job14_PickupsAndBreakables()
    {
        Start("StartingArea", 2);
        Run(60); // the coins at 68..69 pop up and land
        Place(65.5f);
        Host.Hold(70, "right"); // over the heart at 66 and the coins
        Host.Hold(0);
        Assert.Equal(3, MoneyCounter.Held);
        var heart = Named("Heart(Clone)");
        Assert.True(heart.activeSelf); // the unhurt take nothing
        PlayerHP.Hurt(300);
        Place(66);
        Run(3);
        Assert.Equal(100, PlayerHP.Loss);
        Assert.False(heart.activeSelf);
        ResetManager.Instance.Reset();
        Assert.True(heart.activeSelf);

        int coins = Count("Coin(Clone)");
        Named("Crate").GetComponent<Health>().Hurt(new AttackData { Damage = 300 });
        Run(2);
        Assert.Null(Named("Crate"));
        Assert.Equal(coins + 1, Count("Coin(Clone)"));
        var barrel = Find<Smashable>();
        barrel.Health.Hurt(new AttackData { Damage = 300, ForceAndDirection = 2 });
        Assert.Equal(coins + 11, Count("Coin(Clone)")); // coins and loot once at 55 %
        Assert.Equal(2, Count("Heart(Clone)"));
        Assert.True(Count("Splinter(Clone)") + Count("Hoop(Clone)") >= 2);
        barrel.Health.Hurt(new AttackData { Damage = 100 });
        Assert.Equal(coins + 11, Count("Coin(Clone)"));
        barrel.Health.Hurt(new AttackData { Damage = 200 });
        Run(1);
        Assert.False(barrel);
    }

    [Fact]
    public void Job15_InteractAndTravel()
    {
        Start("StartingArea");
        var pc = Place(3);
        var marker = Named("Marker");
        Run(1);
        Assert.True(marker.activeSelf); // over door A
        Tap("up");
        Assert.False(marker.activeSelf); // the cooldown hides it
        Assert.True(Find<OverlayFader>().Color.a > 0);
        Assert.True(Until(() => pc.transform.position.x == -5, 60)); // at door B
        Run(40);
        Assert.Equal(0, Find<OverlayFader>().Color.a);

        Place(86);
        Tap("up"); // the cave door
        Assert.True(Until(() => SceneManager.ActiveScene == "Arena", 60));
        Run(2);
        Assert.Equal(2, Player.transform.position.x); // entrance "1"
        Run(30);
        Place(.5f);
        Assert.True(Until(() => SceneManager.ActiveScene == "StartingArea", 60));
        Run(2);
        Assert.Equal(84, Player.transform.position.x); // entrance "2"
    }

    [Fact]
    public void Job16_Talk()
    {
        Start("StartingArea");
        var bubble = Named("Bubble").GetComponent<TMP_Text>();
        Place(6.8f);
        Tap("up");
        Assert.Equal("Oh, hello.", bubble.text);
        Assert.Equal(new Vector3(7, 1.5f), bubble.transform.position); // above the speaker
        Assert.True(Until(() => bubble.text == "", 150));
        Tap("up");
        Assert.Equal("The blobs creep, but they fear a kick.", bubble.text);
        Assert.True(Named("Silver").GetComponent<Animator>().GetTrigger("LookBack")); // the player is on its left

        Run(20);
        var pc = Place(9);
        var elder = Named("Elder").GetComponent<Collider2D>();
        Tap("up");
        Assert.True(DialogueUI.Running);
        Assert.False(elder.enabled);
        Host.Hold(30, "right");
        Assert.Equal(9, pc.transform.position.x, .05f); // held still while it runs
        for (int i = 0; i < 3; i++)
        {
            Host.Hold(1, "jump");
            Host.Hold(1);
        }
        Assert.False(DialogueUI.Running);
        Assert.True(elder.enabled);
    }

    [Fact]
    public void Job17_Camera()
    {
        Start("StartingArea");
        var rig = Find<CameraFollow>().transform;
        Place(42);
        Host.Hold(120, "right"); // to the bump at 45, where the two camera areas overlap
        Assert.Equal(44.95f, Player.transform.position.x, .02f);
        Host.Hold(60);
        Assert.Equal(44.95f, rig.position.x, .05f); // past the first area's bound (42.67): their union
        Place(87.5f);
        Run(120);
        Assert.Equal(91 - 3 * 16 / 9f, rig.position.x, .01f); // held inside the second area
        Assert.Equal(-.2f * rig.position.x, Named("Hills").transform.localPosition.x, .001f); // parallax
        Assert.Equal(.8f * (rig.position.x - 40), Named("MountainArt").transform.localPosition.x, .001f);

        var pc = Place(3);
        Tap("up"); // door A
        Assert.True(Until(() => pc.transform.position.x == -5, 60));
        Assert.Equal(pc.transform.position, rig.position); // snapped with the player
    }

    [Fact]
    public void Job18_Sound()
    {
        var played = new List<(string, float)>();
        Action<AudioSource> log = s => played.Add((s.clip.name, s.volume));
        AudioSource.Played += log;
        try
        {
            Start("StartingArea");
            var music = Find<MusicPlayer>();
            Assert.Contains(("Meadow", 1f), played);
            Assert.False(music.IsPlaying);
            Run(30);
            Assert.True(music.IsPlaying); // half a second later
            Place(11, 1);
            Run(30);
            Assert.Contains(("StoneStep", .25f), played); // a landing on the stone floor takes its clip
            played.Clear();
            Place(8.5f);
            Host.Hold(40, "right");
            Host.Hold(0);
            Assert.Equal(3, played.Count(p => p == ("StoneStep", 1f))); // running: a step every 0.3 s
            played.Clear();
            Place(20, 3);
            Run(30);
            Assert.Empty(played); // nothing of the body's own while the music plays
            music.PlaySong(null);
            Place(20, 3);
            Run(30);
            Assert.Equal(new[] { ("Step", .25f) }, played);
            Host.Hold(10, "block");
            PlayerHP.Hurt(new AttackData { Damage = 100 });
            Assert.Equal(("Hurt", .3f), played.Last()); // softer when blocked
            music.PlaySong(Find<MusicTheme>().clip); // the theme asked for again after a stop
            Assert.True(Until(() => music.IsPlaying, 60));
        }
        finally
        {
            AudioSource.Played -= log;
        }
    }

    [Fact]
    public void Job19_Secret()
    {
        Start("StartingArea");
        var cover = Named("SecretCover").GetComponent<Tilemap>();
        Place(-11);
        Run(30);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip && s.clip.name == "SecretJingle" && s.isPlaying);
        Assert.InRange(cover.color.a, .1f, .9f); // fading
        Assert.True(Until(() => !cover.gameObject.activeSelf, 40));
    }

    [Fact]
    public void Job20_Credits()
    {
        var shown = new List<string>();
        Action<TMP_Text> log = t => { if (t.text != "") shown.Add(t.text); };
        TMP_Text.TextChanged += log;
        try
        {
            Start("Credits");
            Random.InitState(1);
            var line = Named("Line B").GetComponent<TMP_Text>(); // the first one used
            Run(150);
            Assert.Equal("Created by", line.text);
            Assert.InRange(line.transform.localPosition.y, 0, 2); // rising
            Run(60);
            Assert.Equal((2f, Color.white), (line.transform.localPosition.y, line.color));
            Run(150);
            Assert.Equal(Color.clear, line.color); // faded
            Run(1100);
        }
        finally
        {
            TMP_Text.TextChanged -= log;
        }
        Assert.Equal(new[] { "Created by", "Pixel Forge", "Grey Lantern", "Quiet Harbor", "Moss Wanderer", "Velvet Dawn",
            "A Special thanks to all of our Patreons!" }, shown.Take(7));
        Assert.Equal(new[] { "Ada Marsh", "Bram Okafor", "Cleo Lind", "Wren Hollis" }, shown.Skip(7).Order());
    }

    [Fact]
    public void Job21_Tiles()
    {
        Start("StartingArea");
        var decor = Named("Decor").GetComponent<Tilemap>();
        var cells = new[] { 76, 77, 78, 80 }.Select(x => new Vector3Int(x, 0)).ToArray(); // 79 holds the lamp
        var grass = cells.Select(c => decor.GetSprite(c).name).ToArray();
        Assert.All(grass, n => Assert.Contains(n, new[] { "GrassA", "GrassB", "GrassC" }));
        foreach (var c in cells)
            decor.RefreshTile(c);
        Assert.Equal(grass, cells.Select(c => decor.GetSprite(c).name)); // the same per cell
        var torch = decor.GetAnimationData(new Vector3Int(77, 1)).Value;
        Assert.Equal(new[] { "Torch0", "Torch1", "Torch2", "Torch3" }, torch.animatedSprites.Select(f => f.name));
        Assert.Equal(8, torch.animationSpeed);
        Assert.Equal(new Vector3(79.75f, .25f), Named("Lamp(Clone)").transform.position); // in its cell (79..80), with the offset
        var terrain = Named("Terrain").GetComponent<Tilemap>();
        Assert.Equal("RockTop", terrain.GetSprite(new Vector3Int(0, -1)).name); // picked in the finished map
        Assert.Null(terrain.GetSprite(new Vector3Int(81, 0)));
        var pc = Place(80);
        Host.Hold(40, "right");
        Assert.Equal(80.75f, pc.transform.position.x, .02f); // the invisible block stops the player
    }

    [Fact]
    public void Job22_AnimationHelpers()
    {
        Start("StartingArea");
        var pc = Place(10.7f);
        var a = pc.GetComponent<Animator>();
        Run(2);
        Assert.Equal(.7f, Named("Owl").GetComponent<Animator>().GetFloat("Look"), .001f);
        Assert.Equal("FlagWave", Anim(Named("Flag").transform));
        Assert.All(EngineLoop.AllObjects.Where(o => o.name == "Weeds"),
            w => Assert.Contains(w.GetComponent<SpriteRenderer>().sprite.name, new[] { "WeedA", "WeedB", "WeedC" }));
        Host.Hold(30, "right");
        Assert.Equal((3.5f, true), (a.GetFloat("Speed"), a.GetBool("Grounded")));
        Tap("jump");
        Assert.True(Until(() => Named("JumpDust(Clone)"), 10));
        var dust = Named("JumpDust(Clone)");
        Assert.Equal("Dust", Anim(dust.transform));
        Assert.True(Until(() => !dust, 20)); // removed after its clip
        Assert.True(Until(() => a.GetBool("Falling"), 60));
        PlayerHP.Hurt(1000);
        Run(1);
        Assert.True(a.GetBool("KO"));
    }
}
