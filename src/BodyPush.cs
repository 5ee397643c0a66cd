/*
 * Pushes overlapping characters apart by giving each Mobile a separate kinematic trigger object.
 * Create builds that object and sizes it from the Mobile's radius and weight. FixedUpdate keeps it
 * on the target and destroys it once the target is gone. Trigger callbacks track the overlapping
 * push objects, and GetPush turns the first one into a horizontal push.
 */
using System.Collections.Generic;
using UnityEngine;

public class BodyPush : MonoBehaviour {
    private Mobile target;
    private List<BodyPush> activeCollisions = new List<BodyPush>();
    private float weight = 1f, radius = 1f;
    /// <summary>
    /// Returns a signed push away from the first overlapping body, scaled by weight ratio. Equal
    /// weights at close range give 2 × 1.1 = 2.2. A body more than 1.8 times heavier than the other
    /// gets no push. One destroyed entry is removed per call.
    /// </summary>
    public float GetPush() {
        if (activeCollisions.Count == 0) return 0f;
        if (activeCollisions[0]) {
            float w = activeCollisions[0].weight;
            if (w * 1.8f < weight) return  0f;
            float scalar = Mathf.Abs(activeCollisions[0].transform.position.x - transform.position.x);
            scalar = scalar < radius + activeCollisions[0].radius ? 1.1f : 0.75f;

            if (activeCollisions[0].transform.position.x < transform.position.x) {
                return 2 * w/weight * scalar;
            }
            return  -2 * w / weight * scalar;
        } else {
            activeCollisions.RemoveAt(0);
            return 0f;
        }
    }
    private void OnTriggerEnter2D(Collider2D collision) {
        Debug.Log("Enter");
        var bp = collision.transform.GetComponent<BodyPush>();
        if (!activeCollisions.Contains(bp)) {
            activeCollisions.Add(bp);
        }
    }
    private void OnTriggerExit2D(Collider2D collision) {
        Debug.Log("Leave");
        activeCollisions.Remove(collision.transform.GetComponent<BodyPush>());
    }
    private void FixedUpdate() {
        if (target) {
            transform.position = target.transform.position;
        } else {
            Destroy(gameObject);
        }
    }
    public static BodyPush Create(Mobile mobile) {
        GameObject g = new GameObject("Push");
        g.transform.SetParent(mobile.transform);
        g.transform.SetParent(null);
        g.layer = LayerMask.NameToLayer("BodyPush");

        BodyPush b = g.AddComponent<BodyPush>();
        b.target = mobile;
        // Weight is clamped to 0.5..3. The kinematic Rigidbody2D lets the trigger report overlaps
        // with other push objects.
        b.weight = Mathf.Clamp(mobile.Health.weight, 0.5f, 3f);
        b.radius = mobile.radius * .5f;

        var collider = g.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(mobile.radius * 1.5f, mobile.radius * 1.5f);
        collider.isTrigger = true;
        var rb = g.AddComponent<Rigidbody2D>();
        rb.bodyType = RigidbodyType2D.Kinematic;
        return b;
    }
}
