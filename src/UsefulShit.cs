/*
 * Small helpers shared by many scripts: facing as the transform's Y turn, whether a transform is
 * inside the main camera's view, and ForEach over any collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class UsefulShit
{
    public static Camera Camera => Camera.main;

    /// <summary>
    /// Inside the main camera's view grown by margin on every side (negative shrinks it), e.g. at
    /// size 3 and aspect 16/9, within 5.33 across and 3 up or down of the camera, plus margin.
    /// </summary>
    public static bool OnCamera(this Transform transform, float margin = 0)
    {
        var camera = Camera.main;
        if (!camera) return false;
        Vector2 d = transform.position - camera.transform.position;
        return Mathf.Abs(d.x) <= camera.aspect * camera.orthographicSize + margin && Mathf.Abs(d.y) <= camera.orthographicSize + margin;
    }

    /// <summary>
    /// The art faces left, so a positive value (right) is a 180 degree Y turn and a negative one
    /// none: MedusaHead turns 180 to fly right, and projectiles with a negative x fly forward.
    /// </summary>
    public static void SetForward(this Transform transform, int forward)
    {
        transform.rotation = Quaternion.Euler(0, forward < 0 ? 0 : 180, 0);
    }

    public static int Forward(this Transform transform) => transform.right.x < 0 ? 1 : -1;

    /// <summary>
    /// Runs over a copy, so the action may change the collection.
    /// </summary>
    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (var item in items.ToArray()) action(item);
    }
}
