/*
 * Each frame it looks for an Interactable-layer collider overlapping a unit box at this position
 * and moves marker onto it. It interacts when vertical input exceeds 0.5. A 0.33 s cooldown then
 * hides the marker and blocks repeats, so holding up does not retrigger every frame.
 */
using UnityEngine;

public class InteractController : MonoBehaviour, IControllable
{
    public GameObject marker;
    float cooldown;

    public InputToken InputToken { get; set; }

    public bool OverInteractable { get; private set; }

    void Update()
    {
        if (cooldown > 0)
        {
            cooldown -= Time.deltaTime;
            OverInteractable = false;
            marker.SetActive(false);
            return;
        }

        // A zero-distance cast acts as an overlap test.
        var hit = Physics2D.BoxCast(transform.position, Vector2.one, 0, Vector2.zero, 0, LayerMask.GetMask("Interactable"));
        OverInteractable = hit;
        marker.SetActive(OverInteractable);
        if (hit)
        {
            marker.transform.position = hit.transform.position;
        }

        if (InputToken.Vertical > 0.5f && OverInteractable)
        {
            // GetComponentInChildren also searches the hit object itself.
            hit.transform.GetComponentInChildren<Interactable>().Interact();
            cooldown = 0.33f;
        }
    }
}
