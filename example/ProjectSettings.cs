// Project settings the editor would keep: the layer names and the 2D collision matrix.
using UnityEngine;

public static class ProjectSettings
{
    static readonly string[] Layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Solid", "Semisolid",
        "Stairs", "Ledges", "Interactable", "Camera", "Audio", "BodyPush", "Pickups", "PhysicsTriggers", "Player", "Enemy", "Hitbox", "EnemyHitbox" };

    public static void Apply()
    {
        for (int i = 0; i < Layers.Length; i++)
            if (Layers[i] != null)
                LayerMask.SetLayerName(i, Layers[i]);
        int push = LayerMask.NameToLayer("BodyPush"), pickups = LayerMask.NameToLayer("Pickups"), player = LayerMask.NameToLayer("Player");
        // BodyPush meets only BodyPush; Pickups meet only the player; EnemyHitbox (the boss's spikes) misses enemies.
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("EnemyHitbox"), LayerMask.NameToLayer("Enemy"));
        for (int i = 0; i < 32; i++)
        {
            if (i != push)
                Physics2D.IgnoreLayerCollision(push, i);
            if (i != player)
                Physics2D.IgnoreLayerCollision(pickups, i);
        }
    }
}
