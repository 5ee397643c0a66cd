using UnityEngine;
using System;
using UnityEngine.Tilemaps;

namespace UnityEngine.Tilemaps
{
    [Serializable]
    [CreateAssetMenu(fileName = "New Random Tile", menuName = "Tiles/Random Tile")]
    public class RandomTile : Tile
    {
        [SerializeField]
        public Sprite[] m_Sprites;

        public override void GetTileData(Vector3Int location, ITilemap tileMap, ref TileData tileData)
        {
            base.GetTileData(location, tileMap, ref tileData);
            if (m_Sprites != null && m_Sprites.Length > 0)
            {
                // Mixes x and y into one seed so each cell always gets the same sprite on every
                // refresh, while neighbouring cells tend to differ.
                long seed = location.x;
                seed = (seed + 2882343476L + (seed << 15));
                seed = (seed + 159903659L) ^ (seed >> 11);
                seed ^= location.y;
                seed = (seed + 1185682173L + (seed << 7));
                seed = (seed + 3197579439L) ^ (seed << 11);
                // This reseeds Unity's shared generator for the pick only, then puts its state back,
                // so later Random calls elsewhere go on as before. The cast keeps only the low 32
                // bits of the seed.
                var state = UnityEngine.Random.state;
                UnityEngine.Random.InitState((int)seed);
                tileData.sprite = m_Sprites[(int)(m_Sprites.Length * UnityEngine.Random.value)];
                UnityEngine.Random.state = state;
            }
        }
    }
}
