// The rules the jobs rest on, each driven through the real components on the stand-in engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;
using Yarn.Unity;
using Object = UnityEngine.Object;

/// <summary>
/// xUnit builds a new instance for each test, so every test runs after this constructor and sets up
/// its own scene on top of it.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Calls EngineLoop.Reset and ProjectSettings.Apply before every test so no objects or settings
    /// carry over. Difficulty defaults to 2, and tests that need 1 set it again before building
    /// anything.
    /// </summary>
    public RuleTests()
    {
        EngineLoop.Reset();
        ProjectSettings.Apply();
        Difficulty.Value = 2;
    }

    /// <summary>
    /// Time in these tests is counted in frames. The buffer test's notes put 8 frames at 0.133 s
    /// and 10 frames at 0.167 s, which is 1/60 s per frame.
    /// </summary>
    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            EngineLoop.RunFrame();
    }

    /// <summary>The player with all its parts, standing on a wide Solid floor whose top is y 0.</summary>
    static GameObject Player()
    {
        // The ground box is centred at y -0.5 and is 1 high, so its top is at y 0. The two frames
        // run the new objects through the loop before the caller acts on them.
        var p = Kit.Common(new Vector2(0, .25f), null);
        Kit.Box("Ground", "Solid", 0, -.5f, 40, 1);
        Frames(2);
        return p;
    }

    /// <summary>
    /// A bare Mobile with no other components, placed directly with no frames run, so nothing has
    /// moved it yet.
    /// </summary>
    static Mobile Body(float x, float y)
    {
        var m = new GameObject("Body").AddComponent<Mobile>();
        m.transform.position = new Vector3(x, y);
        return m;
    }

    // ---- Mobile collision ----

    [Fact]
    public void WalkingPassesSideways_ThroughSemisolid_AndStopsAtSolidWall()
    {
        Kit.Box("Ground", "Solid", 0, -.5f, 20, 1);
        Kit.Box("Semi", "Semisolid", 1, .5f, .4f, 1);
        // The semisolid spans x 0.8 to 1.2 and the wall spans x 2.3 to 2.7. The body rests at
        // 2.05, which puts its right edge on the wall face if its half-width is 0.25, the same as
        // the 0.25 height it stands at above a top of y 0.
        Kit.Box("Wall", "Solid", 2.5f, 1, .4f, 2);
        var m = Body(0, .25f);
        m.HMomentum = 4;
        Frames(60);
        Assert.Equal(2.05f, m.transform.position.x, .03f);
        Assert.Equal(0, m.HMomentum);
        Assert.True(m.Grounded);
    }

    /// <summary>
    /// The platform spans y 0.9 to 1.1. A landing on it rests at 1.35, which is 1.1 + 0.25.
    /// Otherwise the body falls back to the ground at 0.25.
    /// </summary>
    [Theory]
    [InlineData(8, 1.35f)]
    [InlineData(6.2f, .25f)] // the feet peak inside the platform, so it falls back
    public void JumpPassesUpThroughSemisolid_LandsOnItOnlyWhenTheFeetClearIt(float jump, float restY)
    {
        Kit.Box("Ground", "Solid", 0, -.5f, 20, 1);
        Kit.Box("Semi", "Semisolid", 0, 1, 2, .2f);
        var m = Body(0, .25f);
        m.VMomentum = jump;
        Frames(90);
        Assert.True(m.Grounded);
        Assert.Equal(restY, m.transform.position.y, .02f);
    }

    [Theory]
    [InlineData("Semisolid", false, .25f)]
    [InlineData("Stairs", true, 1.35f)]
    [InlineData("Stairs", false, .25f)]
    public void FallingOntoPlatform_CollidesOnlyWhileAllowed(string layer, bool allow, float restY)
    {
        Kit.Box("Ground", "Solid", 0, -.5f, 20, 1);
        Kit.Box("Platform", layer, 0, 1, 2, .2f);
        // Dropped from y 2, the body lands on the platform top and rests at 1.35 when the platform
        // is collidable, or passes through it to the ground at 0.25.
        var m = Body(0, 2);
        // Only the flag that matches the platform's layer is set, and the other keeps its default.
        if (layer == "Stairs") m.AllowStairs = allow;
        else m.AllowSemiSolids = allow;
        Frames(60);
        Assert.True(m.Grounded);
        Assert.Equal(restY, m.transform.position.y, .02f);
    }

    // ---- InputToken ----

    [Fact]
    public void Presses_StayForTheBufferOnly_AndClear()
    {
        var t = new InputToken();
        Frames(1);
        t.PressJump();
        t.PressAttack();
        // Both presses are still held at 8 frames but gone by 10, so the buffer length lies
        // between 0.133 s and 0.167 s.
        Frames(8); // 0.133 s
        Assert.True(t.Jump);
        Assert.True(t.Attack);
        Frames(2); // 0.167 s
        Assert.False(t.Jump);
        Assert.False(t.Attack);
        t.PressJump();
        t.PressAttack();
        // Clearing one press leaves the other in place.
        t.ClearJump();
        Assert.False(t.Jump);
        Assert.True(t.Attack);
        t.ClearAttack();
        Assert.False(t.Attack);
    }

    /// <summary>
    /// xy holds x,y pairs, and each direction is held for the given number of frames. For example,
    /// (3, -1,0, 0,-1, -1,-1) is left, down, then down-left, each for 3 frames.
    /// </summary>
    static void Stick(InputToken t, int frames, params float[] xy)
    {
        for (int i = 0; i < xy.Length; i += 2)
        {
            t.SetDirection(new Vector2(xy[i], xy[i + 1]));
            Frames(frames);
        }
    }

    [Fact]
    public void DragonPunchMotion_CountsWithinTheWindowOnly()
    {
        var t = new InputToken();
        // Side, down, then down toward that same side gives DPDirection -1, the side used. The
        // motion does not also count as a half roll.
        Stick(t, 3, -1, 0, 0, -1, -1, -1);
        Assert.Equal(-1, t.DPDirection);
        Assert.Equal(0, t.HalfRollDirection);
        // Too slow: down was entered 0.5 s before the down-side.
        Stick(t, 3, 0, 0, 1, 0, 0, -1);
        // 30 neutral frames is 0.5 s at 60 frames per second.
        Stick(t, 30, 0, 0);
        Stick(t, 3, 1, -1);
        Assert.Equal(0, t.DPDirection);
        // Down then down-side without the side first, or side-down-side, is no motion.
        Stick(t, 3, 0, 0, 0, -1, 1, -1);
        Assert.Equal(0, t.DPDirection);
        Stick(t, 3, 0, 1, 1, 0, 0, -1, 1, 0);
        Assert.Equal(0, t.DPDirection);
    }

    [Fact]
    public void HalfRoll_FromOtherSideThroughDown()
    {
        var t = new InputToken();
        // Left, down-left, down, down-right, right with 2 frames each gives a half roll toward +1.
        // The down to down-right inside it does not count as a dragon punch.
        Stick(t, 2, -1, 0, -1, -1, 0, -1, 1, -1, 1, 0);
        Assert.Equal(1, t.HalfRollDirection);
        Assert.Equal(0, t.DPDirection);
        // Up breaks the roll: down to the side alone is none.
        Stick(t, 2, 0, 1, 0, -1, -1, -1, -1, 0);
        Assert.Equal(0, t.HalfRollDirection);
    }

    // ---- Health ----

    static Health Dummy(int maxHP)
    {
        var go = new GameObject("Dummy");
        go.AddComponent<SpriteRenderer>();
        var h = go.AddComponent<Health>();
        h.MaxHP = maxHP;
        // One frame runs after MaxHP is set so that start-of-life rules have been applied before
        // the caller reads it. The easy-mode test relies on this.
        Frames(1);
        return h;
    }

    [Fact]
    public void HurtAndHeal_StayWithinZeroAndMax()
    {
        Player();
        var h = Dummy(100);
        // 150 damage against a maximum of 100 leaves 0, not a negative value. Heal then clamps at
        // MaxHP, and the int overload of Hurt clamps the same way.
        h.Hurt(new AttackData { Damage = 150 });
        Assert.Equal(0, h.HPLeft);
        h.Heal(40);
        Assert.Equal(40, h.HPLeft);
        h.Heal(500);
        Assert.Equal(100, h.HPLeft);
        h.Hurt(1000);
        Assert.Equal(0, h.HPLeft);
    }

    [Fact]
    public void BeforeStruckIgnore_CancelsTheHit()
    {
        Player();
        var h = Dummy(100);
        bool ignore = true;
        int struck = 0;
        // The handler runs before the hit lands. Setting ignore leaves Loss at 0, does not raise
        // OnStruck and leaves the AttackData's hit flag false.
        h.BeforeStruck += ad => ad.ignore = ignore;
        h.OnStruck += _ => struck++;
        var hit = new AttackData { Damage = 30 };
        h.Hurt(hit);
        Assert.Equal((0, 0, false), (h.Loss, struck, hit.hit));
        ignore = false;
        h.Hurt(new AttackData { Damage = 30 });
        Assert.Equal((30, 1), (h.Loss, struck));
    }

    /// <summary>
    /// At difficulty 1, a MaxHP of 1000 becomes 500 once the dummy has run its first frame.
    /// </summary>
    [Theory]
    [InlineData(1, 500)]
    [InlineData(2, 1000)]
    public void EasyMode_HalvesMaxHPAtStart(int difficulty, int max)
    {
        Difficulty.Value = difficulty;
        Player();
        Assert.Equal(max, Dummy(1000).MaxHP);
    }

    // ---- AttackController block and counter ----

    [Theory]
    [InlineData(3, 0, 5, "Counter")]
    [InlineData(12, 0, 20, "Counter")]
    [InlineData(30, 0, 33, "Jab")]
    [InlineData(3, 40, 5, "Jab")]
    [InlineData(3, 0, 5, "Jab", false)]
    public void BlockedHit_DividedByBlockAge_AndParryOpensCounter(int blockFrames, int waitFrames, int loss, string state, bool counterSlot = true)
    {
        var p = Player();
        var h = p.GetComponent<Health>();
        if (!counterSlot) p.GetComponent<AttackController>().CounterAttack = null;
        // Holding Fire2 is what puts the controller into Blocking, which the next assert checks.
        Input.SetButton("Fire2", true);
        Frames(blockFrames);
        Assert.True(p.GetComponent<AttackController>().Blocking);
        h.Hurt(new AttackData { Damage = 100 });
        Assert.Equal(loss, h.Loss);
        Frames(waitFrames);
        Input.SetButton("Fire1", true);
        Frames(12);
        Assert.Equal(state, p.GetComponent<Animator>().State);
    }

    // ---- ResetManager soft reset ----

    [Theory]
    [InlineData(2, 0, true)]
    [InlineData(1, 0, true)]
    [InlineData(2, 900, false)]
    public void SoftReset_CostsOnHard_MovesAfterFade_UnlessKilled(int difficulty, int loss, bool moves)
    {
        Difficulty.Value = difficulty;
        var p = Player();
        var h = p.GetComponent<Health>();
        // Loss is given in thousandths of MaxHP, so it scales with the player's maximum. With 900,
        // a tenth of MaxHP is left. That is less than the eighth a hard reset costs, so HPLeft
        // ends at 0 and the player is not moved.
        h.Loss = loss * h.MaxHP / 1000;
        int before = h.HPLeft;
        var rm = ResetManager.Instance;
        rm.SoftRespawnPoint = new Vector3(3, .25f);
        rm.SoftReset();
        Assert.Equal(moves ? before - (difficulty == 2 ? h.MaxHP / 8 : 0) : 0, h.HPLeft);
        Frames(40);
        // At 40 frames the player is still at x 0, and only by 90 frames has it been moved to the
        // respawn point.
        Assert.Equal(0, p.transform.position.x, .05f);
        Frames(50);
        Assert.Equal(moves ? 3 : 0, p.transform.position.x, .05f);
    }

    // ---- EnemySpawner ----

    static EnemySpawner Spawner(bool easy, bool hard, string deathDialogue = "")
    {
        var foe = GameObject.Prefab("Foe");
        foe.AddComponent<SpriteRenderer>();
        foe.AddComponent<Health>().MaxHP = 100;
        var s = new GameObject("Spawner").AddComponent<EnemySpawner>();
        s.transform.position = new Vector3(5, 1);
        s.Easy = easy;
        s.Hard = hard;
        s.Prefab = foe;
        s.DeathDialogue = deathDialogue;
        s.transition_map = "";
        // Two frames let the spawner act on its difficulty flags before the test counts foes.
        Frames(2);
        return s;
    }

    /// <summary>
    /// Foes are found by name prefix, so this relies on spawned copies of the "Foe" prefab keeping
    /// that prefix.
    /// </summary>
    static Health[] Foes() => EngineLoop.AllObjects.Where(g => g.name.StartsWith("Foe")).Select(g => g.GetComponent<Health>()).ToArray();

    [Theory]
    [InlineData(1, false, true, false)]
    [InlineData(1, true, false, true)]
    [InlineData(2, true, false, false)]
    [InlineData(2, false, true, true)]
    public void Spawner_FollowsDifficultyFlags(int difficulty, bool easy, bool hard, bool spawns)
    {
        Difficulty.Value = difficulty;
        Player();
        var s = Spawner(easy, hard);
        Assert.Equal(spawns ? 1 : 0, Foes().Length);
        // Converting the spawner to bool reports whether it spawned. A foe appears only when the
        // flag for the current difficulty is set: Easy at 1, Hard at 2.
        Assert.Equal(spawns, (bool)s);
    }

    [Fact]
    public void SpawnerDeathEvent_FiresOncePerLife()
    {
        Player();
        Object.FindObjectOfType<DialogueRunner>().AddScript(new TextAsset("title: Dead\n---\nIt fell.\nQuiet now.\n==="));
        int lines = 0;
        System.Action<string> count = _ => lines++;
        // LineShown is static and outlives the test, so the handler is removed in the finally
        // block or it would keep counting in later tests.
        DialogueUI.LineShown += count;
        try
        {
            Spawner(true, true, "Dead");
            var foe = Foes().Single();
            foe.Hurt(new AttackData { Damage = 200 });
            Frames(10);
            // Hurting the foe again after it has died shows no further line, so the event fires
            // once per death.
            foe.Hurt(new AttackData { Damage = 200 });
            Frames(10);
            Assert.Equal(1, lines);
            ResetManager.Instance.Reset();
            Frames(2);
            // After the reset a new foe exists, and its death shows the dialogue again without
            // another frame being run.
            Foes().Single().Hurt(new AttackData { Damage = 200 });
            Assert.Equal(2, lines);
        }
        finally
        {
            DialogueUI.LineShown -= count;
        }
    }

    // ---- SmartTile ----

    [Fact]
    public void SmartTile_PicksSpritesFromNeighbours()
    {
        var tile = ScriptableObject.CreateInstance<SmartTile>();
        tile.AllAlone = Kit.Sprite("AllAlone");
        tile.Top = Kit.Sprite("Top");
        tile.TopCorner = Kit.Sprite("TopCorner");
        tile.Solid = Kit.Sprite("Solid");
        var map = new GameObject("Map").AddComponent<Tilemap>();
        // Corners first, so the bounds (0..6 each way) are final before the rest is painted.
        map.SetTile(new Vector3Int(0, 6, 0), tile);
        map.SetTile(new Vector3Int(6, 0, 0), tile);
        // Rows 0 to 2 are full from x 1 to 5. Row 4 holds x 2 to 4, and (5,5) has no painted
        // neighbour.
        for (int y = 0; y < 3; y++)
            for (int x = 1; x < 6; x++)
                map.SetTile(new Vector3Int(x, y, 0), tile);
        for (int x = 2; x < 5; x++)
            map.SetTile(new Vector3Int(x, 4, 0), tile);
        map.SetTile(new Vector3Int(5, 5, 0), tile);
        string At(int x, int y) => map.GetSprite(new Vector3Int(x, y, 0)).name;
        // The flip is read as a y rotation of the tile's matrix and rounded before comparing.
        float TurnY(int x, int y) => map.GetTransformMatrix(new Vector3Int(x, y, 0)).rotation.eulerAngles.y;
        Assert.Equal("AllAlone", At(5, 5));
        Assert.Equal("Top", At(3, 2));
        Assert.Equal("Top", At(3, 4));
        Assert.Equal("Solid", At(3, 1));
        // (1,2) and (5,2) are the two ends of the top row. The left end uses the same corner
        // sprite turned 180 degrees about y.
        Assert.Equal(("TopCorner", 180f), (At(1, 2), MathF.Round(TurnY(1, 2))));
        Assert.Equal(("TopCorner", 0f), (At(5, 2), MathF.Round(TurnY(5, 2))));
        // Up and left of (0,6) lie past the bounds, so they count as filled.
        Assert.Equal("Solid", At(0, 6));
    }

    // ---- CreditsParser ----

    [Fact]
    public void Credits_SplitTrimmed_AndShuffledPermutations()
    {
        // Spaces around each name are trimmed.
        var parser = new CreditsParser(new TextAsset(" Ann, Bob ,Cy,Dee,  Eve ,Fay"));
        var names = new[] { "Ann", "Bob", "Cy", "Dee", "Eve", "Fay" };
        var orders = new HashSet<string>();
        for (int i = 0; i < 10; i++)
        {
            var got = parser.GetRandom().ToList();
            // Sorting each draw and comparing it with all six names checks that every draw is a
            // permutation with nothing lost or doubled.
            Assert.Equal(names, got.OrderBy(n => n));
            orders.Add(string.Join(",", got));
        }
        // This fails only if all ten draws came out in the same order.
        Assert.True(orders.Count > 1);
    }

    // ---- MoveOption ----

    [Theory]
    [InlineData(1, 0, true, false, true)]
    [InlineData(3, 0, true, false, false)]
    [InlineData(.3f, 0, true, false, false)]
    [InlineData(.5f, 1.5f, true, false, false)]
    [InlineData(.5f, -1.5f, true, false, false)]
    [InlineData(1, 0, false, false, false)]
    [InlineData(1, 0, false, true, true)]
    public void MoveOption_Valid(float dx, float dy, bool grounded, bool airOkay, bool valid)
    {
        var option = ScriptableObject.CreateInstance<MoveOption>();
        option.AttackPattern = ScriptableObject.CreateInstance<AttackPattern>();
        option.AttackPattern.AirOkay = airOkay;
        option.reach = 2;
        option.minimumRange = .5f;
        option.maxy = 1;
        option.miny = -1;
        var user = Body(dx, dy);
        // Sets the grounded state directly, since no frames are run to let the body land.
        user.ForceGrounded(grounded);
        Assert.Equal(valid, option.Valid(user, Body(0, 0)));
    }
}
