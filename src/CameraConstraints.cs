/*
 * Turns the attached BoxCollider2D into a padded world-space rectangle that other code can read as
 * four edge limits. Each property recomputes from the current transform and collider every time it
 * is read.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class CameraConstraints : MonoBehaviour
{
    public float padY;
    public float padX;
    public float MaxX
    {
        // Example: position x 10, collider width 8, offset 1 and padX 0.5 give 10 + 4 + 1 + 0.5 =
        // 15.5.
        get { return transform.position.x + Collider.size.x / 2 + Collider.offset.x + padX; }
    }

    public float MinX
    {
        get { return transform.position.x - Collider.size.x / 2 + Collider.offset.x - padX; }
    }

    public float MaxY
    {
        get { return transform.position.y + Collider.size.y / 2 + Collider.offset.y + padY; }
    }

    public float MinY
    {
        get { return transform.position.y - Collider.size.y / 2 + Collider.offset.y - padY; }
    }

    private BoxCollider2D Collider
    {
        get { return GetComponent<BoxCollider2D>(); }
    }
}
