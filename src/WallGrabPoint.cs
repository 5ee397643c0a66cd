/*
 * Works out once, on first read, which horizontal side of a grab point faces a wall: -1 for left,
 * 1 for right.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class WallGrabPoint : MonoBehaviour
{
    /// <summary>
    /// Zero means not yet computed; the getter stores -1 or 1 here, so the casts run only once.
    /// </summary>
    int forward;
    public bool HangOnly;

    public int Forward
    {
        get {
            if (forward == 0)
            {
                // A zero-distance cast acts as an overlap test of a 0.1 box just left of and
                // slightly below the point.
                var leftWall = Physics2D.BoxCast(transform.position + new Vector3(-0.2f, -0.1f), new Vector2(0.1f, 0.1f), 0, Vector2.zero, 0, LayerMask.GetMask("Solid"));

                if (leftWall)
                {
                    forward = -1;
                }
                else
                {
                    var rightWall = Physics2D.BoxCast(transform.position + new Vector3(0.2f, -0.1f), new Vector2(0.1f, 0.1f), 0, Vector2.zero, 0, LayerMask.GetMask("Solid"));
                    if (rightWall)
                    {
                        forward = 1;
                    }
                    else
                    {
                        // With no Solid wall on either side, a Semisolid on the left still gives
                        // -1; anything else falls back to 1.
                        var leftSemisolid = Physics2D.BoxCast(transform.position + new Vector3(-0.2f, -0.1f), new Vector2(0.1f, 0.1f), 0, Vector2.zero, 0, LayerMask.GetMask("Semisolid"));
                        forward = leftSemisolid ? -1 : 1;
                    }
                }
            }

            return forward;
        }
    }
}
