/*
 * Hazard trigger. The player is soft-reset, any other body with Health loses all its remaining HP
 * without knockback, the optional sound plays either way, and colliders without Health are
 * ignored.
 */
using UnityEngine;

public class SoftReset : MonoBehaviour
{
    public AudioClip Sound;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        Health health = collision.GetComponent<Health>();
        if (health)
        {
            if (collision.GetComponent<PlatformingController>())
            {
                ResetManager.Instance.SoftReset();
            }
            else
            {
                health.Hurt(new AttackData()
                {
                    Damage = health.HPLeft,
                    NoKnockBack = true,
                });
            }
            if (Sound)
            {
                AudioPool.PlaySound(collision.transform.position, Sound, 1, 1);
            }
        }
    }
}
