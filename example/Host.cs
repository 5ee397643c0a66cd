// The engine's part: applies the project settings, registers the scenes, runs the loop on typed input and prints what happens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Yarn.Unity;
using Object = UnityEngine.Object;
using static System.Reflection.BindingFlags;

/// <summary>
/// Drives the scenes from typed commands and reports each step as text lines.
/// </summary>
public static class Host
{
    /// <summary>
    /// hooked stops the handlers from being added again when Start runs more than once, which would
    /// print each event twice. quiet mutes Print while a scene builds.
    /// </summary>
    static bool hooked, quiet;

    // Typed keys: axes take ±1, buttons (0) are held.
    static readonly Dictionary<string, (string input, int value)> Keys = new()
    {
        ["left"] = ("Horizontal", -1), ["right"] = ("Horizontal", 1), ["up"] = ("Vertical", 1), ["down"] = ("Vertical", -1),
        ["jump"] = ("Jump", 0), ["attack"] = ("Fire1", 0), ["special"] = ("Fire3", 0), ["block"] = ("Fire2", 0),
    };

    /// <summary>
    /// finally clears quiet even if build throws, so later events still print.
    /// </summary>
    static void Register(string name, Action build) => SceneManager.Register(name, () =>
    {
        // Values set while a scene is built are its saved state, not events.
        quiet = true;
        try { build(); }
        finally { quiet = false; }
    });

    static void Print(string s)
    {
        if (!quiet)
            Console.WriteLine(s);
    }

    public static void Start(string scene)
    {
        // Resets the loop, the carried money and the settings before any scene is registered or
        // loaded.
        EngineLoop.Reset();
        MoneyCounter.Held = 0;
        ProjectSettings.Apply();
        Register("MainMenu", MainMenuScene.Build);
        Register("StartingArea", StartingAreaScene.Build);
        Register("Arena", ArenaScene.Build);
        Register("BossRoom", BossRoomScene.Build);
        Register("Credits", CreditsScene.Build);
        // The handlers attach to static events, so they stay attached across Start calls.
        if (!hooked)
        {
            hooked = true;
            AudioSource.Played += s => Print($"[sound] {s.clip?.name} vol {s.volume:0.##} pitch {s.pitch:0.##}");
            TMP_Text.TextChanged += t => Print($"[text] {t.name}: {t.text}");
            DialogueUI.LineShown += l => Print("[dialogue] " + l);
            SceneManager.Loaded += n => Print("[scene] " + n);
        }
        SceneManager.LoadScene(scene);
        // The first frame builds the scene, the second runs its Starts (the menu hides its hard button).
        EngineLoop.RunFrame();
        EngineLoop.RunFrame();
    }

    public static void Hold(int frames, params string[] keys)
    {
        // Every known button is released and every axis zeroed first, so a key lasts only for the
        // command that names it.
        foreach (var (input, value) in Keys.Values)
            if (value == 0)
                Input.SetButton(input, false);
            else
                Input.SetAxis(input, 0);
        // Axes add up: "left right" gives Horizontal -1 + 1 = 0, and "left left" gives -2. Unknown
        // keys are reported and skipped.
        foreach (var key in keys)
            if (!Keys.TryGetValue(key, out var k))
                Console.WriteLine("unknown key " + key);
            else if (k.value == 0)
                Input.SetButton(k.input, true);
            else
                Input.SetAxis(k.input, Input.GetAxis(k.input) + k.value);
        // A count of 0 or less only sets the input and runs no frame. A quit request stops the
        // count early.
        for (int i = 0; i < frames && !Application.QuitRequested; i++)
            EngineLoop.RunFrame();
    }

    public static void Click(string method)
    {
        var menu = Object.FindObjectOfType<MainMenu>();
        // Only public instance methods declared on MainMenu itself count as buttons, so inherited
        // ones are refused.
        var m = typeof(MainMenu).GetMethod(method, Public | Instance | DeclaredOnly);
        if (!menu || m == null)
            Console.WriteLine($"no button {method} here");
        else if (method == "HardMode" && !menu.HardButton.activeSelf)
            Console.WriteLine("the HardMode button is hidden");
        else
            m.Invoke(menu, null);
    }

    public static string Status()
    {
        string s = $"{Time.timeSinceLevelLoad:0.00}s {SceneManager.ActiveScene}";
        var fader = Object.FindObjectOfType<OverlayFader>();
        // The overlay is reported only while its alpha is above 0.
        if (fader && fader.Color.a > 0)
            s += $" overlay {fader.Color.a:0.00}";
        if (DialogueUI.Running)
            s += " dialogue";
        var souls = Object.FindObjectOfType<DarkSouls>();
        if (souls && souls.GameOver.activeSelf)
            s += " GAME OVER";
        var pc = Object.FindObjectOfType<PlatformingController>();
        // With no player, a menu scene reports difficulty, the saved "cleared" value and the hard
        // button's state. Any other scene gets only the time and the name.
        if (!pc)
        {
            var menu = Object.FindObjectOfType<MainMenu>();
            return menu ? s + $" difficulty {Difficulty.Value} cleared {PlayerPrefs.GetInt("cleared")} hard button {(menu.HardButton.activeSelf ? "shown" : "hidden")}" : s;
        }
        var p = pc.transform.position;
        var cam = Camera.main.transform.position;
        var hp = pc.GetComponent<Health>();
        var mana = pc.GetComponent<Mana>();
        // The HUD as it is drawn: each shown portrait and bar.
        string hud = "";
        // Walks every active object. An Image counts only once it has a sprite, and each GUIBar
        // adds its object's name and fill.
        foreach (var o in EngineLoop.AllObjects.Where(o => o.activeInHierarchy))
        {
            var image = o.GetComponent<Image>();
            if (image && image.sprite)
                hud += " portrait " + image.sprite.name;
            var bar = o.GetComponent<GUIBar>();
            if (bar)
                hud += $" {o.name} {bar.Fill:0.00}";
        }
        // "ledge" shows while LedgeGrabDuration is positive. The animator state is added only when
        // it is a non-null string.
        return s + $" pos ({p.x:0.00},{p.y:0.00}) mom ({pc.HMomentum:0.00},{pc.VMomentum:0.00}) {(pc.Grounded ? "grounded" : "air")}"
            + $"{(pc.LedgeGrabDuration > 0 ? " ledge" : "")}{(pc.OnStairs ? " stairs" : "")}{(pc.Sliding ? " sliding" : "")}"
            + $" {(pc.FaceRight ? "R" : "L")} HP {hp.HPLeft}/{hp.MaxHP} mana {mana.Left}/{mana.Max} money {MoneyCounter.Held} cam ({cam.x:0.00},{cam.y:0.00}) hud{hud}" + (pc.GetComponent<Animator>().State is string a ? " anim " + a : "");
    }

    public static string Look()
    {
        var pc = Object.FindObjectOfType<PlatformingController>();
        // Centered on the player, else on the main camera, else on the origin.
        Vector2 at = pc ? pc.transform.position : Camera.main ? Camera.main.transform.position : Vector3.zero;
        // Objects within 8 units that have a sprite, health or an animator, leaving out the
        // player, listed from left to right.
        var lines = EngineLoop.AllObjects
            .Where(o => o.activeInHierarchy && (!pc || o != pc.gameObject) && Vector2.Distance(o.transform.position, at) < 8
                && (o.GetComponent<SpriteRenderer>() || o.GetComponent<Health>() || o.GetComponent<Animator>()))
            .OrderBy(o => o.transform.position.x)
            .Select(o =>
            {
                var p = o.transform.position;
                var hp = o.GetComponent<Health>();
                var an = o.GetComponent<Animator>();
                var sr = o.GetComponent<SpriteRenderer>();
                // The sprite name is added only when the object's name does not start with it, so
                // a sprite named after its object is not repeated.
                return $"  {o.name} ({p.x:0.00},{p.y:0.00})" + (hp ? $" HP {hp.HPLeft}/{hp.MaxHP}" : "") + (an && an.State != null ? " " + an.State : "")
                    + (sr && sr.sprite && !o.name.StartsWith(sr.sprite.name) ? " sprite " + sr.sprite.name : "");
            });
        // The cells of each shown tilemap within 2 units: the sprite drawn (an animated tile's current frame), turned or not.
        var tiles = Object.FindObjectsOfType<Tilemap>().SelectMany(map => map.cellBounds.allPositionsWithin
            .Where(c => map.GetTile(c) && Vector2.Distance(map.CellToWorld(c), at) <= 2)
            .Select(c =>
            {
                // An animated tile's frame index is (Time.time + start) * speed, truncated, modulo
                // the frame count. At 1.3 s, start 0, speed 5 and 4 frames, 6.5 truncates to 6,
                // and 6 % 4 picks frame 2.
                var an = map.GetAnimationData(c);
                var frames = an?.animatedSprites;
                var sprite = frames?.Length > 0 ? frames[(int)((Time.time + an.Value.animationStartTime) * an.Value.animationSpeed) % frames.Length] : map.GetSprite(c);
                // "mirrored" marks any cell whose transform has a rotation. The map's alpha is
                // shown only when it is below 1.
                return $"  {map.name} cell ({c.x},{c.y}) {(sprite ? sprite.name : "no sprite")}"
                    + (map.GetTransformMatrix(c).rotation != Quaternion.identity ? " mirrored" : "") + (map.color.a < 1 ? $" alpha {map.color.a:0.00}" : "");
            }));
        return string.Join("\n", lines.Concat(tiles).Prepend($"near ({at.x:0.00},{at.y:0.00}):"));
    }

    public static void Run(TextReader input)
    {
        string line;
        while (!Application.QuitRequested && (line = input.ReadLine()) != null)
        {
            // Words are split on spaces and empty pieces dropped. A blank line is skipped without
            // an echo or a status line.
            var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
                continue;
            Console.WriteLine("> " + line.Trim());
            // quit leaves before any status line is printed.
            if (w[0] == "quit")
                break;
            if (w[0] == "look")
                Console.WriteLine(Look());
            else if (w[0] == "click" && w.Length > 1)
                Click(w[1]);
            else if (int.TryParse(w[0], out int n))
                Hold(n, w[1..]);
            else
                Console.WriteLine("commands: N [left right up down jump attack special block], click Method, look, quit");
            // Every handled command ends with a status line, help and error messages included.
            Console.WriteLine(Status());
        }
    }
}
