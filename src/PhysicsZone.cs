/*
 * Holds a push vector and slippery flag, and moves its object onto the PhysicsTriggers layer on
 * Start.
 */
using UnityEngine;

public class PhysicsZone : MonoBehaviour
{
    public Vector2 Push;
    public bool Slippery;

    void Start()
    {
        gameObject.layer = LayerMask.NameToLayer("PhysicsTriggers");
    }
}
