/*
 * Feeds the animator a Look value taken from the player's horizontal offset from this object.
 */
using UnityEngine;

public class LookAtPlayer : MonoBehaviour
{
    Transform player;
    Animator animator;

    void Start()
    {
        player = FindObjectOfType<PlatformingController>().transform;
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        var dif = player.transform.position.x - transform.position.x;
        // Offsets are shifted by 0.5 and clamped, so a player 0.2 to the right gives 0.7.
        dif = Mathf.Clamp(dif + 0.5f, 0.01f, 0.99f);

        animator.SetFloat("Look", dif);
    }
}
