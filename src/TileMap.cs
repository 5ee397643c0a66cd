/*
 * Tile assets for a Unity Tilemap: a frame-animated tile, a tile that spawns a GameObject, an
 * invisible collider tile, and an auto-tiling SmartTile. SmartTile picks its sprite by testing
 * which neighbouring cells are empty and inside the map bounds. Left-facing cases reuse the
 * right-facing sprite mirrored by a 180° Y rotation. Changing any cell refreshes its 3x3
 * neighbourhood so the surrounding tiles pick their sprites again.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[System.Serializable]
[CreateAssetMenu(fileName = "New Animated Tile", menuName = "Tiles/Animated Tile")]
public class AnimatedTile : TileBase
{
    /// <summary>
    /// Frames[0] is the static sprite; the whole array is the animation.
    /// </summary>
    public Sprite[] Frames;
    public Tile.ColliderType ColliderType;
    /// <summary>
    /// Frames per second, passed straight through as animationSpeed.
    /// </summary>
    public int FPS = 12;

    public override bool GetTileAnimationData(Vector3Int position, ITilemap tilemap, ref TileAnimationData tileAnimationData)
    {
        tileAnimationData.animatedSprites = Frames;
        tileAnimationData.animationSpeed = 1 * FPS;
        // Every placed copy gets the same start time of 0.
        tileAnimationData.animationStartTime = 0;
        return true;
    }

    public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
    {
		// A null or empty Frames leaves the sprite unset instead of throwing.
		if (Frames != null && Frames.Length > 0)
			tileData.sprite = Frames[0];
        tileData.colliderType = ColliderType;
    }
}

[CreateAssetMenu(fileName = "New Object Tile", menuName = "Object Tile", order = 0)]
public class ObjectTile : TileBase
{
    public Sprite Sprite;
    public Tile.ColliderType colliderType;
    /// <summary>
    /// Prefab that the tilemap creates on each cell holding this tile.
    /// </summary>
    public GameObject Ledge;
    /// <summary>
    /// Shift applied to the spawned object; a zero offset skips the adjustment entirely.
    /// </summary>
    public Vector2 OffSet = new Vector2(0.25f, -0.25f);

    public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
    {
        base.GetTileData(position, tilemap, ref tileData);
        tileData.sprite = Sprite;
        tileData.gameObject = Ledge;
        tileData.colliderType = colliderType;
    }

    public override bool StartUp(Vector3Int position, ITilemap tilemap, GameObject go)
    {
        if(go != null && OffSet != Vector2.zero)
        {
            // An unrotated cell applies the offset as is; any other rotation negates x, so (0.25,
            // -0.25) becomes (-0.25, -0.25).
            if(tilemap.GetTransformMatrix(position).rotation == Quaternion.identity)
                go.transform.position += (Vector3)OffSet;
            else
                go.transform.position += new Vector3(-OffSet.x, OffSet.y);
        }

        return base.StartUp(position, tilemap, go);
    }
}

[CreateAssetMenu(fileName = "New Invisible Tile", menuName = "Invisible Tile", order = 0)]
public class PlaceholderTile : TileBase
{
    public Sprite EditorGFX;

    public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
    {
        base.GetTileData(position, tilemap, ref tileData);
        // No sprite is drawn, but a full grid-cell collider stays, so the cell collides while
        // invisible.
        tileData.sprite = null;
        tileData.colliderType = Tile.ColliderType.Grid;
    }

    public override void RefreshTile(Vector3Int position, ITilemap tilemap)
    {
        base.RefreshTile(position, tilemap);
    }

    public override bool GetTileAnimationData(Vector3Int position, ITilemap tilemap, ref TileAnimationData tileAnimationData)
    {
        tileAnimationData.animatedSprites = new Sprite[1];
        return true;
    }
}

public class SmartTile : TileBase
{
    public Sprite Solid;
    public Sprite Top;
    public Sprite TopCorner;
    public Sprite Side;
    public Sprite BottomCorner;
    public Sprite Bottom;
    [Space(10)] public Sprite DoubleInnerCorner;
    public Sprite TopInnerCorner;
    public Sprite DoubleInnerTopCorner;
    public Sprite BottomInnerCorner;
    public Sprite DoubleBottomInnerCorner;
    [Space(10)] public Sprite TopSingle;
    public Sprite DoubleWall;
    public Sprite BottomSingle;
    public Sprite AllAlone;
    [Space(10)] public Sprite ThinWalkaway;
    public Sprite ThinLedge;

    /// <summary>
    /// The cell currently being evaluated. GetTileData sets these before any IsOpen call, and the
    /// helpers read them instead of taking parameters, so they hold meaning only during that call.
    /// </summary>
    Vector3Int position;
    ITilemap tilemap;

    public override void RefreshTile(Vector3Int position, ITilemap tilemap)
    {
        // Refreshes the whole 3x3 block, including the cell itself, because each neighbour's
        // sprite depends on whether this cell is filled.
        for (int y = -1; y <= 1; y++)
            for (int x = -1; x <= 1; x++)
            {
                base.RefreshTile(position + new Vector3Int(x, y, 0), tilemap);
            }
    }

    public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
    {
        base.GetTileData(position, tilemap, ref tileData);
        this.position = position;
        this.tilemap = tilemap;

        // Collision follows the chosen sprite's physics shape, so corner and edge sprites give
        // matching colliders.
        tileData.colliderType = Tile.ColliderType.Sprite;

        var m = tileData.transform;
        // Starts from identity; only the left-facing branches replace this with a 180° Y rotation
        // that mirrors the sprite.
        m.SetTRS(Vector3.zero, Quaternion.identity, Vector3.one);

        // Branches run from most specific to least: isolated tile, single-width caps and walls,
        // thin ledges, outer corners, edges, then diagonal inner corners, with Solid as the
        // fallback. Each test also needs its sprite assigned, so a null slot falls through to a
        // later case. Example: with empty cells above and left and filled cells right and below,
        // every earlier test fails and the mirrored TopCorner branch wins.
        if (AllAlone && IsOpen(Vector3Int.up) && IsOpen(Vector3Int.down) && IsOpen(Vector3Int.right) && IsOpen(Vector3Int.left))
        {
            tileData.sprite = AllAlone;
        }
        else if (TopSingle && IsOpen(Vector3Int.left) && IsOpen(Vector3Int.right) && IsOpen(Vector3Int.up))
        {
            tileData.sprite = TopSingle;
        }
        else if (BottomSingle && IsOpen(Vector3Int.left) && IsOpen(Vector3Int.right) && IsOpen(Vector3Int.down))
        {
            tileData.sprite = BottomSingle;
        }
        else if (DoubleWall && IsOpen(Vector3Int.left) && IsOpen(Vector3Int.right))
        {
            tileData.sprite = DoubleWall;
        }
        else if (ThinLedge && IsOpen(Vector3Int.up) && IsOpen(Vector3Int.down) && IsOpen(Vector3Int.right))
        {
            tileData.sprite = ThinLedge;
        }
        else if (ThinLedge && IsOpen(Vector3Int.up) && IsOpen(Vector3Int.down) && IsOpen(Vector3Int.left))
        {
            tileData.sprite = ThinLedge;
            m.SetTRS(Vector3.zero, Quaternion.Euler(0, 180, 0), Vector3.one);
            tileData.transform = m;
            tileData.flags = TileFlags.LockTransform;
        }
        else if (ThinWalkaway && IsOpen(Vector3Int.up) && IsOpen(Vector3Int.down))
        {
            tileData.sprite = ThinWalkaway;
        }
        else if (TopCorner && IsOpen(Vector3Int.up) && IsOpen(Vector3Int.right))
        {
            tileData.sprite = TopCorner;
        }
        else if (TopCorner && IsOpen(Vector3Int.up) && IsOpen(Vector3Int.left))
        {
            tileData.sprite = TopCorner;
            m.SetTRS(Vector3.zero, Quaternion.Euler(0, 180, 0), Vector3.one);
            tileData.transform = m;
            tileData.flags = TileFlags.LockTransform;
        }
        else if (BottomCorner && IsOpen(Vector3Int.down) && IsOpen(Vector3Int.right))
        {
            tileData.sprite = BottomCorner;
        }
        else if (BottomCorner && IsOpen(Vector3Int.down) && IsOpen(Vector3Int.left))
        {
            tileData.sprite = BottomCorner;
            m.SetTRS(Vector3.zero, Quaternion.Euler(0, 180, 0), Vector3.one);
            tileData.transform = m;
            tileData.flags = TileFlags.LockTransform;
        }
        else if (Top && IsOpen(Vector3Int.up))
        {
            tileData.sprite = Top;
        }
        else if (Side && IsOpen(Vector3Int.right))
        {
            tileData.sprite = Side;
        }
        else if (Side && IsOpen(Vector3Int.left))
        {
            tileData.sprite = Side;
            m.SetTRS(Vector3.zero, Quaternion.Euler(0, 180, 0), Vector3.one);
            tileData.transform = m;
        }
        else if (Bottom && IsOpen(Vector3Int.down))
        {
            tileData.sprite = Bottom;
        }
        else if (DoubleBottomInnerCorner && IsOpen(new Vector3Int(1, 1, 0)) && IsOpen(new Vector3Int(-1, 1, 0)))
        {
            tileData.sprite = DoubleBottomInnerCorner;
        }
        else if (DoubleInnerCorner && IsOpen(new Vector3Int(1, 1, 0)) && IsOpen(new Vector3Int(1, -1, 0)))
        {
            tileData.sprite = DoubleInnerCorner;
        }
        else if (DoubleInnerCorner && IsOpen(new Vector3Int(-1, 1, 0)) && IsOpen(new Vector3Int(-1, -1, 0)))
        {
            tileData.sprite = DoubleInnerCorner;
            m.SetTRS(Vector3.zero, Quaternion.Euler(0, 180, 0), Vector3.one);
            tileData.transform = m;
        }
        else if (DoubleInnerTopCorner && IsOpen(new Vector3Int(1, -1, 0)) && IsOpen(new Vector3Int(-1, -1, 0)))
        {
            tileData.sprite = DoubleInnerTopCorner;
        }
        else if (TopInnerCorner && IsOpen(new Vector3Int(1, -1, 0)))
        {
            tileData.sprite = TopInnerCorner;
        }
        else if (TopInnerCorner && IsOpen(new Vector3Int(-1, -1, 0)))
        {
            tileData.sprite = TopInnerCorner;
            m.SetTRS(Vector3.zero, Quaternion.Euler(0, 180, 0), Vector3.one);
            tileData.transform = m;
        }
        else if (BottomInnerCorner && IsOpen(new Vector3Int(1, 1, 0)))
        {
            tileData.sprite = BottomInnerCorner;
        }
        else if (BottomInnerCorner && IsOpen(new Vector3Int(-1, 1, 0)))
        {
            tileData.sprite = BottomInnerCorner;
            m.SetTRS(Vector3.zero, Quaternion.Euler(0, 180, 0), Vector3.one);
            tileData.transform = m;
        }
        else
        {
            tileData.sprite = Solid;
        }

        // Set for every branch, so whichever transform was chosen above stays fixed on the tile.
        tileData.flags = TileFlags.LockTransform;
    }

    /// <summary>
    /// Open means empty and inside the tilemap's cell bounds, so cells past the painted area count
    /// as filled and the map's outer border gets no edge sprites.
    /// </summary>
    bool IsOpen(Vector3Int direction)
    {
        return !HasTile(direction) && WithinBounds(direction);
    }

    bool HasTile(Vector3Int direction)
    {
        // Any tile asset counts as filled, not only SmartTiles.
        return tilemap.GetTile(position + direction) != null;
    }

    bool WithinBounds(Vector3Int direction)
    {
        return tilemap.cellBounds.Contains(position + direction);
    }
}
