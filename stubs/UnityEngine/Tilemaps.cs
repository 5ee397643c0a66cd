// Stand-in for Unity's Tilemap: stores tiles by cell, asks them for their data and spawns their objects; draws nothing.
// A tile's object stands at CellToWorld: the tile anchor is the cell origin, as on the host's maps.
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine.Tilemaps
{
    public enum TileFlags { None = 0, LockTransform = 2 }

    public struct TileData
    {
        public Sprite sprite;
        public Color color;
        public Matrix4x4 transform;
        public GameObject gameObject;
        public TileFlags flags;
        public Tile.ColliderType colliderType;
    }

    public struct TileAnimationData
    {
        public Sprite[] animatedSprites;
        public float animationSpeed;
        public float animationStartTime;
    }

    public abstract class TileBase : ScriptableObject
    {
        public virtual void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData) { }
        public virtual bool GetTileAnimationData(Vector3Int position, ITilemap tilemap, ref TileAnimationData tileAnimationData) => false;
        public virtual bool StartUp(Vector3Int position, ITilemap tilemap, GameObject go) => true;
        public virtual void RefreshTile(Vector3Int position, ITilemap tilemap) => tilemap.RefreshTile(position);
    }

    public class Tile : TileBase
    {
        public enum ColliderType { None, Sprite, Grid }

        public Sprite sprite;
        public ColliderType colliderType = ColliderType.Sprite;

        /// <summary>
        /// Sets only the sprite, the collider type and an identity matrix. This Tile has no color,
        /// transform, gameObject or flags fields, while Unity's Tile also passes those on, so tints
        /// and spawned objects reach the tilemap there.
        /// </summary>
        public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
            tileData.sprite = sprite;
            tileData.colliderType = colliderType;
            tileData.transform = Matrix4x4.identity;
        }
    }

    public class ITilemap
    {
        readonly Tilemap map;

        internal ITilemap(Tilemap map) => this.map = map;

        public BoundsInt cellBounds => map.cellBounds;
        public TileBase GetTile(Vector3Int position) => map.GetTile(position);
        public T GetTile<T>(Vector3Int position) where T : TileBase => map.GetTile<T>(position);
        public Matrix4x4 GetTransformMatrix(Vector3Int position) => map.GetTransformMatrix(position);
        public void RefreshTile(Vector3Int position) => map.RefreshTile(position);
    }

    public class Tilemap : Behaviour
    {
        class Cell
        {
            public TileBase tile;
            public TileData data;
            public TileAnimationData? animation;
            public GameObject spawned;
        }

        readonly Dictionary<Vector3Int, Cell> cells = new Dictionary<Vector3Int, Cell>();
        ITilemap wrapper;
        ITilemap Wrapper => wrapper ??= new ITilemap(this);
        Vector3Int min, max;

        public Color color = Color.white;

        public BoundsInt cellBounds => new BoundsInt(min, new Vector3Int(max.x - min.x, max.y - min.y, max.z - min.z));

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile)
            {
                if (min == max)
                    (min, max) = (position, position);
                min = new Vector3Int(Mathf.Min(min.x, position.x), Mathf.Min(min.y, position.y), Mathf.Min(min.z, position.z));
                max = new Vector3Int(Mathf.Max(max.x, position.x + 1), Mathf.Max(max.y, position.y + 1), Mathf.Max(max.z, position.z + 1));
                if (!cells.TryGetValue(position, out var cell))
                    cells[position] = cell = new Cell();
                cell.tile = tile;
                tile.RefreshTile(position, Wrapper);
            }
            else if (cells.Remove(position, out var cell))
            {
                if (cell.spawned)
                    DestroyImmediate(cell.spawned);
                for (int y = -1; y <= 1; y++)
                    for (int x = -1; x <= 1; x++)
                    {
                        var near = position + new Vector3Int(x, y, 0);
                        var t = GetTile(near);
                        if (t)
                            t.RefreshTile(near, Wrapper);
                    }
            }
        }

        public void RefreshTile(Vector3Int position)
        {
            if (!cells.TryGetValue(position, out var cell))
                return;
            var data = new TileData { transform = Matrix4x4.identity, color = Color.white };
            cell.tile.GetTileData(position, Wrapper, ref data);
            var animation = new TileAnimationData();
            cell.animation = cell.tile.GetTileAnimationData(position, Wrapper, ref animation) ? animation : null;
            cell.data = data;
            if (cell.spawned)
                DestroyImmediate(cell.spawned);
            cell.spawned = null;
            if (data.gameObject)
            {
                cell.spawned = Instantiate(data.gameObject, CellToWorld(position), data.transform.rotation);
                cell.spawned.transform.SetParent(transform);
            }
            cell.tile.StartUp(position, Wrapper, cell.spawned);
        }

        public void RefreshAllTiles()
        {
            foreach (var position in cells.Keys.ToList())
                RefreshTile(position);
        }

        public TileBase GetTile(Vector3Int position) => cells.TryGetValue(position, out var cell) ? cell.tile : null;
        public T GetTile<T>(Vector3Int position) where T : TileBase => GetTile(position) as T;
        public Sprite GetSprite(Vector3Int position) => cells.TryGetValue(position, out var cell) ? cell.data.sprite : null;
        public Tile.ColliderType GetColliderType(Vector3Int position) => cells.TryGetValue(position, out var cell) ? cell.data.colliderType : Tile.ColliderType.None;
        public Matrix4x4 GetTransformMatrix(Vector3Int position) => cells.TryGetValue(position, out var cell) ? cell.data.transform : Matrix4x4.identity;
        public TileAnimationData? GetAnimationData(Vector3Int position) => cells.TryGetValue(position, out var cell) ? cell.animation : null;
        /// <summary>
        /// Cells are one unit apart, and the transform's rotation and scale are ignored. Unity's
        /// CellToWorld goes through the parent Grid's cell size, gap and layout and the tilemap's
        /// full transform.
        /// </summary>
        public Vector3 CellToWorld(Vector3Int position) => transform.position + new Vector3(position.x, position.y, position.z);
    }
}
