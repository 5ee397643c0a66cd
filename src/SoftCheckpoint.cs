/*
 * On Start the object becomes a trigger on the Pickups layer. Any collider that enters it sets the
 * soft respawn point to its position.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class SoftCheckpoint : MonoBehaviour
{
    private void Start()
    {
        gameObject.layer = LayerMask.NameToLayer("Pickups");
        GetComponent<Collider2D>().isTrigger = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        FindObjectOfType<ResetManager>().SoftRespawnPoint = transform.position;
    }
}
