/*
 * Places prefab instances at ledge corners of a terrain tilemap, as children of this object.
 * Generate first clears old children, then tests every cell within the terrain bounds and places
 * one prefab, centred in the cell, at each valid spot.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using System.Collections.Generic;

public class LedgeGeneration : MonoBehaviour
{
    public Tilemap Terrain;
    public Tilemap SemiSolid;

    public Transform Prefab;

    public void Generate()
    {
        Clear();
        foreach (Vector3Int cell in Terrain.cellBounds.allPositionsWithin)
        {
            if (ValidSpot(cell))
                Place(cell);
        }
    }

    public void Clear()
    {
        // Children are collected first so that destroying them does not change the set being
        // enumerated; DestroyImmediate also works outside play mode.
        List<Transform> zombies = new List<Transform>();
        foreach (Transform t in transform)
            zombies.Add(t);
        zombies.ForEach((Transform t)=>DestroyImmediate(t.gameObject));
    }

    public bool ValidSpot(Vector3Int spot)
    {
        // Valid when exactly one of the cell and its right neighbour is open and both cells above
        // are open, which marks a wall edge with headroom above it.
        return IsOpen(spot) != IsOpen(spot + Vector3Int.right)
            && IsOpen(spot + Vector3Int.up) && IsOpen(spot + Vector3Int.up + Vector3Int.right);
    }

    bool IsOpen(Vector3Int spot)
    {
        // A semi-solid tile with no collider counts as open.
        if (SemiSolid)
            return Terrain.GetTile(spot) == null && (SemiSolid.GetTile(spot) == null || SemiSolid.GetColliderType(spot) == Tile.ColliderType.None);
        else
            return Terrain.GetTile(spot) == null;
    }

    public void Place(Vector3Int spot)
    {
        Vector3 location = Terrain.CellToWorld(spot) + new Vector3(.5f,.5f);
        Transform t = Instantiate(Prefab);
        t.position = location;
        t.SetParent(transform);
    }
}
