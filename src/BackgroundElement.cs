/*
 * Moves a background child toward the camera by a fraction of the offset, for parallax: 1 follows
 * the camera fully and 0 stays fixed.
 */
using UnityEngine;

public class BackgroundElement : MonoBehaviour
{
    [Range(-0.15f, 1f)] public float distance = 0.8f;
    public Transform element;
    private Transform Camera;
    void Start() {
        Camera = FindObjectOfType<CameraFollow>().transform;
    }
    void Update() {
        element.localPosition = (Vector2)(Camera.position - transform.position) * distance;
    }
}
