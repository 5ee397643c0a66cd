// Arena. Map (flat ground, top at y = 0; x ranges):
//   (the axe is unlocked here) x < 0 wall | 0-0.8 trigger back to StartingArea "2" | 2 entrance "1" (from StartingArea)
//   16 Knight (spawner; death dialogue KnightDown, drops) | 19-22 semisolid platform at y 1 (a jump lands on it)
//   32 Otyugh (spawner, drops) | 44.5-46.5 semisolid platform at y 1
//   48 Duelist, the data-driven enemy (spawner, drops)
//   58 Knight on hard mode only | 64 soft checkpoint | 66-69 pit, SoftReset at its bottom
//   72-92 AreaEnemy zone: medusa heads come from the camera's right side
//   98 (y 5) ContinousSpawner dropping globs | 106 entrance "2" (from BossRoom)
//   109-110 trigger to BossRoom "1" | x > 110 wall
using UnityEngine;
using Yarn.Unity;

public static class ArenaScene
{
    const string Yarn = @"title: KnightDown
---
Knight: Well struck. The way east is yours.
Knight: Mind the pit, and what flies above it.
===
";

    public static void Build()
    {
        // Past the starting area the axe is unlocked.
        Kit.Common(new Vector2(2, .5f), Kit.Clip("ArenaTheme", 60)).GetComponent<AttackController>().AxeUnlocked = true;
        UnityEngine.Object.FindObjectOfType<DialogueRunner>().AddScript(new TextAsset(Yarn));
        Kit.Entrance("1", 2, .5f, TransitionTypes.ZipRight);
        Kit.Entrance("2", 106, .5f, TransitionTypes.ZipLeft);
        Kit.CameraArea(0, -3, 64, 8);
        Kit.CameraArea(60, -6, 110, 8);

        Kit.Box("Ground", "Solid", 32, -2, 68, 4);
        Kit.Box("Ground", "Solid", 89.5f, -2, 41, 4);
        Kit.Box("PitFloor", "Solid", 67.5f, -5, 3, 2);
        Kit.Box("WallLeft", "Solid", -1, 4, 2, 12);
        Kit.Box("WallRight", "Solid", 111, 4, 2, 12);
        Kit.Box("Platform", "Semisolid", 20.5f, .85f, 3, .3f);
        Kit.Box("Platform", "Semisolid", 45.5f, .85f, 2, .3f);
        Kit.Box("Pit", "Default", 67.5f, -3.5f, 3, 1, 0, true).AddComponent<SoftReset>().Sound = Kit.Clip("splash", .5f);
        Kit.Box("SoftCheckpoint", "Pickups", 64, 1, 1, 3, 0, true).AddComponent<SoftCheckpoint>();

        var heart = Enemies.Heart();
        var knight = Enemies.Spawner(16, .5f, Enemies.Knight());
        knight.DeathDialogue = "KnightDown";
        knight.Drops = heart;
        Enemies.Spawner(32, .6f, Enemies.Otyugh()).Drops = heart;
        Enemies.Spawner(48, .5f, Enemies.Duelist()).Drops = heart;
        Enemies.Spawner(58, .5f, knight.Prefab, false);

        var area = Kit.Box("MedusaZone", "Pickups", 82, 2.5f, 20, 6, 0, true).AddComponent<AreaEnemy>();
        area.Prefab = Enemies.Medusa();
        var drips = new GameObject("Dripper").AddComponent<ContinousSpawner>();
        drips.transform.position = new Vector3(98, 5);
        drips.Prefab = Enemies.Drip();
        drips.cooldown = 1.5f;
        drips.LifeTime = 6;

        Transition("ToStartingArea", .3f, "StartingArea", "2");
        Transition("ToBossRoom", 109.5f, "BossRoom", "1");
    }

    static void Transition(string name, float x, string scene, string entrance)
    {
        var t = Kit.Box(name, "Pickups", x, 1.5f, 1, 3, 0, true).AddComponent<SceneTransition>();
        t.SceneName = scene;
        t.Entrance = entrance;
    }
}
