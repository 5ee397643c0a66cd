/*
 * StartingArea, laid out left to right; ground top at y = 0 unless noted, the player starts at entrance "1" (x 1). Terrain
 * cells are 1 unit; a solid face with nothing beside it stands 0.2 inside its cell (the block's faces are at 18.2 and 20.8).
 * Camera areas: -16..48 and 44..91 (they overlap at 44..48).
 *  -15..-3  secret room behind the left wall, reached only by door B (-5): Secret trigger (-11) fades the cover tilemap; coins (-13..-12)
 *   -3..-1  the wall left of the start
 *    3      door A (up: to door B and back)      5  sign (text bubble)      7  Silver (talks, looks back)
 *    9      Elder (yarn dialogue)                8..14  stone floor (AudioZone)   10..12  owl (LookAtPlayer), flag (PlayAnimationSample), weeds (RandomCrapScript)
 *   13..16  semisolid plank, top y 1 (ledges at both ends; a coyote jump off its right end reaches the block top)
 *   18..21  solid block, top y 2: ledges at (18,2) and (21,2)
 *   23..27  stairs up (hold up) to the balcony (27..31, top y 2); down with down
 *   31..35  slippery slope down to the ground; slippery floor to 38
 *   39.5..41.5  wind pushing left (push zone)        43.5  checkpoint
 *   45..46  bump (1 high)   46..53  creeping blob   51.5  soft checkpoint
 *   53..55  pit (soft reset; jump or long jump over it; ledges at its edges)
 *   57..63  low ceiling (y 1.7): lurking blob (59), ceiling blob dripping (61.5)
 *   64.5  spikes (HurtTrigger)   66  heart (HealthPickup, respawns)   68..69  coins   71  crate (drops a coin)   74  barrel (Smashable)
 *   76..80  tiles: random grass, animated torch (77, y 1), object tile lamp (79); 81..82 invisible block (PlaceholderTile)
 *   84  entrance "2"   86  cave door (up: Arena)   88.5  walk-in transition to Arena   90  right wall
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using static Kit;
using Object = UnityEngine.Object;

public static class StartingAreaScene
{
    static Tilemap Map(string name)
    {
        // Cells of 1 unit with the tile anchor at the cell origin: cell c covers c..c+1.
        return Add<Tilemap>(name, null, .5f, .5f);
    }

    static void Paint(Tilemap map, TileBase tile, int x0, int y0, int x1, int y1)
    {
        for (int x = x0; x <= x1; x++)
            for (int y = y0; y <= y1; y++)
                map.SetTile(new Vector3Int(x, y), tile);
    }

    /// <summary>
    /// The engine's TilemapCollider2D: each row's run of colliding cells becomes one box, the top `height` of the cells. Sprite
    /// colliders follow the edge sprites' physics shape, which leaves 0.2 of the cell open on a side with no neighbour.
    /// </summary>
    static void Collide(Tilemap map, string layer, float height = 1, float inset = .2f)
    {
        var b = map.cellBounds;
        for (int y = b.position.y; y < b.position.y + b.size.y; y++)
            for (int x = b.position.x; x < b.position.x + b.size.x; x++)
            {
                int start = x;
                while (map.GetColliderType(new Vector3Int(x, y)) != Tile.ColliderType.None)
                    x++;
                if (x == start)
                    continue;
                float left = map.CellToWorld(new Vector3Int(start, y)).x - .5f, right = left + x - start;
                if (map.GetColliderType(new Vector3Int(start, y)) == Tile.ColliderType.Sprite && !map.GetTile(new Vector3Int(start - 1, y)))
                    left += inset;
                if (map.GetColliderType(new Vector3Int(x - 1, y)) == Tile.ColliderType.Sprite && !map.GetTile(new Vector3Int(x, y)))
                    right -= inset;
                Box(map.name + " collider", layer, (left + right) / 2, map.CellToWorld(new Vector3Int(start, y)).y + .5f - height / 2, right - left, height);
            }
    }

    /// <summary>A box whose top face runs from (x0,y0) to (x1,y1).</summary>
    static GameObject Ramp(string name, string layer, float x0, float y0, float x1, float y1, float thickness)
    {
        var d = new Vector2(x1 - x0, y1 - y0);
        var n = new Vector2(-d.y, d.x).normalized * thickness / 2;
        return Box(name, layer, (x0 + x1) / 2 - n.x, (y0 + y1) / 2 - n.y, d.magnitude, thickness, System.MathF.Atan2(d.y, d.x) * Mathf.Rad2Deg);
    }

    static T Trigger<T>(string name, string layer, float x, float y, float w = 1, float h = 1) where T : Component
    {
        var go = Box(name, layer, x, y, w, h, 0, true);
        if (layer == "Interactable")
            go.AddComponent<SpriteRenderer>().sprite = Sprite(name);
        return go.AddComponent<T>();
    }

    static T Asset<T>(string name) where T : ScriptableObject
    {
        var t = ScriptableObject.CreateInstance<T>();
        t.name = name;
        return t;
    }

    static GameObject Prop(string name, float x, float y, string layer = "Default", float size = .5f)
    {
        var go = Box(name, layer, x, y, size, size);
        go.AddComponent<SpriteRenderer>().sprite = Sprite(name);
        return go;
    }

    static Health Hp(GameObject go, int max)
    {
        var h = go.AddComponent<Health>();
        h.MaxHP = max;
        return h;
    }

    static void Blob(string name, float x, float y, bool lurk)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y);
        Body(go, "Enemy", .25f);
        go.AddComponent<Animator>();
        Hp(go, 600);
        var blob = go.AddComponent<Blob>();
        blob.Lurk = lurk;
        blob.StrikeHurtbox = Hitbox("Strike", go.transform, -.4f, 0, .6f, .5f).GetComponent<Collider2D>();
        blob.QuickStrikeHurtbox = Hitbox("QuickStrike", go.transform, -.35f, 0, .4f, .4f).GetComponent<Collider2D>();
        blob.PassiveHitbox = go.AddComponent<PassiveHitbox>();
        blob.PassiveHitbox.Collider = go.GetComponent<Collider2D>();
        blob.PassiveHitbox.startActive = true;
        blob.PassiveHitbox.HitFab = Effect("BlobHit", Anim("Splat", .2f));
        // The heavy attack clip's event strikes 0.6 s in.
        ClipEvent.Add(go, "Attack", "Attack", "TriggerStrike", .6f);
    }

    static GameObject Shot(string name, float size)
    {
        var go = GameObject.Prefab(name);
        go.AddComponent<SpriteRenderer>().sprite = Sprite(name);
        go.AddComponent<BoxCollider2D>().size = Vector2.one * size;
        go.AddComponent<Projectile>().DestroyOnTouchingGround = true;
        return go;
    }

    public static void Build()
    {
        Common(new Vector2(1, .25f), Clip("Meadow", 90));
        Entrance("1", 1, .25f, TransitionTypes.Fade);
        Entrance("2", 84, .25f, TransitionTypes.ZipLeft);
        CameraArea(-16, -5, 48, 8);
        CameraArea(44, -5, 91, 9);
        var sky = Add<Paralax>("Sky", Object.FindObjectOfType<CameraFollow>().transform);
        sky.Near = Add<SpriteRenderer>("Hills", sky.transform).transform;
        sky.Far = Add<SpriteRenderer>("Clouds", sky.transform).transform;
        var mountains = Add<BackgroundElement>("Mountains", null, 40, 2);
        mountains.element = Add<SpriteRenderer>("MountainArt", mountains.transform).transform;

        // Terrain: SmartTile everywhere, a PlaceholderTile block; plank semisolids; decor and the secret's cover.
        var smart = Asset<SmartTile>("Rock");
        foreach (var f in typeof(SmartTile).GetFields())
            f.SetValue(smart, Sprite("Rock" + f.Name));
        var terrain = Map("Terrain");
        Paint(terrain, smart, -16, -3, 52, -1);
        Paint(terrain, smart, 53, -3, 54, -3);
        Paint(terrain, smart, 55, -3, 90, -1);
        Paint(terrain, smart, -16, 0, -16, 4);
        Paint(terrain, smart, -15, 4, -2, 4);
        Paint(terrain, smart, -3, 0, -2, 3);
        Paint(terrain, smart, 18, 0, 20, 1);
        Paint(terrain, smart, 45, 0, 45, 0);
        Paint(terrain, smart, 90, 0, 90, 6);
        var invisible = Asset<PlaceholderTile>("Invisible");
        invisible.EditorGFX = Sprite("InvisibleGizmo");
        Paint(terrain, invisible, 81, 0, 81, 0);
        // Painting grows the map's bounds; the saved scene holds what each cell picks in the finished map.
        terrain.RefreshAllTiles();
        Collide(terrain, "Solid");

        var plank = Asset<Tile>("Plank");
        plank.sprite = Sprite("Plank");
        var semi = Map("SemiSolid");
        Paint(semi, plank, 13, 0, 15, 0);
        Collide(semi, "Semisolid", .2f, 0);

        var decor = Map("Decor");
        var grass = Asset<RandomTile>("Grass");
        grass.m_Sprites = Sprites("GrassA", "GrassB", "GrassC");
        grass.colliderType = Tile.ColliderType.None;
        Paint(decor, grass, 76, 0, 80, 0);
        var torch = Asset<AnimatedTile>("Torch");
        torch.Frames = Sprites("Torch0", "Torch1", "Torch2", "Torch3");
        torch.FPS = 8;
        Paint(decor, torch, 77, 1, 77, 1);
        var lamp = GameObject.Prefab("Lamp");
        lamp.AddComponent<SpriteRenderer>();
        lamp.AddComponent<PlayAnimationSample>().clip = Anim("LampFlicker", 1);
        var lampTile = Asset<ObjectTile>("LampTile");
        lampTile.Ledge = lamp;
        Paint(decor, lampTile, 79, 0, 79, 0);

        var cover = Map("SecretCover");
        var dark = Asset<Tile>("Dark");
        dark.sprite = Sprite("Dark");
        dark.colliderType = Tile.ColliderType.None;
        Paint(cover, dark, -15, 0, -4, 3);

        var ledge = GameObject.Prefab("Ledge");
        ledge.layer = LayerMask.NameToLayer("Ledges");
        var grab = ledge.AddComponent<WallGrabPoint>().GetComponent<BoxCollider2D>();
        grab.size = new Vector2(.5f, 1);
        grab.isTrigger = true;
        var ledges = Add<LedgeGeneration>("Ledges");
        ledges.Terrain = terrain;
        ledges.SemiSolid = semi;
        ledges.Prefab = ledge.transform;
        ledges.Generate();

        // Hand-placed solids: stairs, balcony, slippery slope, low ceiling.
        Ramp("Stairs", "Stairs", 23, 0, 27, 2, .3f);
        Box("Balcony", "Solid", 29, 1, 4, 2);
        Ramp("Slope", "Solid", 31, 2, 35, 0, 2);
        Trigger<PhysicsZone>("Ice", "PhysicsTriggers", 34.5f, 1, 7, 3).Slippery = true;
        Trigger<PhysicsZone>("Wind", "PhysicsTriggers", 40.5f, 1, 2, 2).Push = new Vector2(-1.5f, 0);
        Box("Ceiling", "Solid", 60, 1.95f, 6, .5f);

        // Interactables and talkers.
        var doorA = Trigger<InteractableDoor>("DoorA", "Interactable", 3, .5f);
        var doorB = Trigger<InteractableDoor>("DoorB", "Interactable", -5, .5f);
        doorA.Destination = doorB;
        doorB.Destination = doorA;
        Trigger<InteractableTextBubble>("Sign", "Interactable", 5, .5f).Text = "East lies the arena. Mind the pit.";
        var silver = new GameObject("Silver");
        silver.transform.position = new Vector3(7, .25f);
        silver.AddComponent<Animator>();
        silver.AddComponent<SpriteRenderer>().sprite = Sprite("Silver");
        var talk = Trigger<SilverInterctableTalk>("SilverTalk", "Interactable", 7, .5f);
        talk.transform.SetParent(silver.transform);
        talk.Text = new[] { "Oh, hello.", "The blobs creep, but they fear a kick.", "Go on then." };
        var elder = Trigger<InteractableDialoguestarter>("Elder", "Interactable", 9, .5f);
        elder.StartNode = "Elder";
        elder.YarnFile = new TextAsset("title: Elder\n---\nElder: The road east is long.\nElder: Hold block as a blow lands to parry.\n[[Elder2]]\n===\n"
            + "title: Elder2\n---\nElder: And jump with down held to leap far.\n===\n");

        // Sound and decor.
        Trigger<AudioZone>("StoneFloor", "Audio", 11, -.25f, 6, .5f).StepSound = Clip("StoneStep", .1f);
        Prop("Owl", 10.5f, 1.5f).AddComponent<LookAtPlayer>().gameObject.AddComponent<Animator>();
        Prop("Flag", 11.5f, 1).AddComponent<PlayAnimationSample>().clip = Anim("FlagWave", 2);
        foreach (var x in new[] { 10f, 10.5f, 11f, 11.5f, 12f })
            Prop("Weeds", x, .1f).AddComponent<RandomCrapScript>().Sprites = Sprites("WeedA", "WeedB", "WeedC");

        // Secret room.
        var secret = Trigger<Secret>("Secret", "Pickups", -11, 1, 1, 2);
        secret.SoundEffect = Clip("SecretJingle", 1.5f);
        secret.SecretCover = cover;

        // Pickups and their prefabs.
        var coin = GameObject.Prefab("Coin");
        coin.layer = LayerMask.NameToLayer("Pickups");
        coin.AddComponent<SpriteRenderer>().sprite = Sprite("Coin");
        coin.AddComponent<Coin>().radius = .1f;
        coin.GetComponent<BoxCollider2D>().size = Vector2.one * .2f;
        coin.GetComponent<BoxCollider2D>().isTrigger = true;
        foreach (var x in new[] { -13f, -12.5f, -12f, 68f, 68.5f, 69f })
            Object.Instantiate(coin, new Vector3(x, .1f), Quaternion.identity);
        var heart = GameObject.Prefab("Heart");
        heart.layer = LayerMask.NameToLayer("Pickups");
        heart.AddComponent<SpriteRenderer>().sprite = Sprite("Heart");
        heart.AddComponent<BoxCollider2D>().isTrigger = true;
        heart.GetComponent<BoxCollider2D>().size = Vector2.one * .4f;
        heart.AddComponent<HealthPickup>().Heal = 200;
        Object.Instantiate(heart, new Vector3(66, .3f), Quaternion.identity).GetComponent<HealthPickup>().Respawn = true;

        // Checkpoints and the pit.
        Trigger<Checkpoint>("Checkpoint", "Pickups", 43.5f, .5f);
        Trigger<SoftCheckpoint>("SoftCheckpoint", "Pickups", 51.5f, .5f);
        Trigger<SoftReset>("PitBottom", "Default", 54, -1.75f, 2, .5f).Sound = Clip("Splash", .5f);

        // Enemies and hazards.
        Blob("Blob", 48, .25f, false);
        Blob("Lurker", 59, 1.44f, true);
        var ceiling = Prop("CeilingBlob", 61.5f, 1.6f, "Enemy");
        ceiling.GetComponent<BoxCollider2D>().size = new Vector2(.4f, .2f);
        ceiling.AddComponent<Animator>();
        Hp(ceiling, 200);
        var drip = Shot("Drip", .16f);
        var dripHit = drip.AddComponent<PassiveHitbox>();
        dripHit.Collider = drip.GetComponent<Collider2D>();
        dripHit.startActive = true;
        dripHit.damage = 100;
        ceiling.AddComponent<CeilingBlob>().Drop = drip.GetComponent<Projectile>();
        var spikes = Prop("Spikes", 64.5f, .15f, "Hitbox", .3f).AddComponent<HurtTrigger>();
        spikes.Collider = spikes.GetComponent<Collider2D>();
        // A looping clip whose event pokes the spikes out for 20 steps every 2 seconds.
        spikes.gameObject.AddComponent<Animator>();
        ClipEvent.Add(spikes.gameObject, null, null, "Trigger", 1, 20).Length = 2;

        // Breakables.
        var crate = Prop("Crate", 71, .4f, "Solid", .8f);
        Hp(crate, 300);
        crate.AddComponent<Destructible>().Drop = coin;
        var barrel = new GameObject("Barrel");
        barrel.transform.position = new Vector3(74, .3f);
        Body(barrel, "Enemy", .3f);
        barrel.AddComponent<Animator>();
        Hp(barrel, 600).weight = 2;
        var smash = barrel.AddComponent<Smashable>();
        smash.radius = .3f;
        smash.Gibs = new[] { Shot("Splinter", .2f).GetComponent<Projectile>(), Shot("Hoop", .2f).GetComponent<Projectile>() };
        smash.Coins = coin;
        smash.Drop = heart;

        // Ways out.
        var cave = Trigger<InteractableTransition>("CaveDoor", "Interactable", 86, .5f);
        cave.targetScene = "Arena";
        cave.targetEntrance = "1";
        var exit = Trigger<SceneTransition>("ToArena", "Pickups", 88.75f, 1, .5f, 2);
        exit.SceneName = "Arena";
    }
}
