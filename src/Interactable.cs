/*
 * Base class for usable objects: subclasses add handlers to OnInteract, and Interact invokes them.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class Interactable : MonoBehaviour
{
    public System.Action OnInteract;

    void OnDrawGizmosSelected()
    {
        // The layer is assigned from this editor gizmo callback, when the object is selected,
        // rather than at runtime.
        gameObject.layer = LayerMask.NameToLayer("Interactable");
    }

    public void Interact()
    {
        OnInteract?.Invoke();
    }
}
