/*
 * A door that, when used, asks LocalTransition to move to its Destination door's position; in the
 * editor it draws a line to that destination.
 */
using UnityEngine;

public class InteractableDoor : Interactable
{
    public InteractableDoor Destination;

    void Start()
    {
        OnInteract += Transiton;
        // Casting to Vector2 sets z to 0.
        transform.position = (Vector2)transform.position;
    }

    void Transiton()
    {
        FindObjectOfType<LocalTransition>().StartTransition(Destination.transform.position);
    }

    void OnDrawGizmos()
    {
        if (Destination)
        {
            Gizmos.DrawLine(transform.position,Destination.transform.position);
        }
    }
}
