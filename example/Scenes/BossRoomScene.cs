// BossRoom, a closed room. Map (floor top at y = 0, ceiling at y = 8; x ranges):
//   x < 0 wall | 0.5-1.5 door back to Arena "2" (press up) | 2 entrance "1"
//   9 BossBlob (spawner; its KO fades to the Credits scene) | x > 20 wall
using UnityEngine;

public static class BossRoomScene
{
    public static void Build()
    {
        Kit.Common(new Vector2(2, .5f), Kit.Clip("BossTheme", 90)).GetComponent<AttackController>().AxeUnlocked = true;
        Kit.Entrance("1", 2, .5f, TransitionTypes.Fade);
        Kit.CameraArea(0, -1, 20, 8);
        Kit.Box("Floor", "Solid", 10, -1, 22, 2);
        Kit.Box("Ceiling", "Solid", 10, 9, 22, 2);
        Kit.Box("WallLeft", "Solid", -1, 4, 2, 10);
        Kit.Box("WallRight", "Solid", 21, 4, 2, 10);
        var door = Kit.Box("Door", "Interactable", 1, 1, 1, 2, 0, true).AddComponent<InteractableTransition>();
        door.targetScene = "Arena";
        door.targetEntrance = "2";
        Enemies.Spawner(9, 1.2f, Enemies.Boss()).transition_map = "Credits";
    }
}
