/*
 * The pickup heals a Health that has lost some hit points. With Respawn set it hides instead of
 * being destroyed, and ResetManager re-enables it through Reset.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class HealthPickup : MonoBehaviour, ResetManager.IOnReset
{
    public int Heal = 100;
    public bool Respawn;

    void Start()
    {
        if (Respawn)
            ResetManager.Instance.Observers.Add(this);
    }

    public void Reset()
    {
        this.gameObject.SetActive(true);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Health h = collision.GetComponent<Health>();

        // At zero Loss the pickup is left untouched for later.
        if (h && h.Loss > 0)
        {
            h.Heal(this.Heal);
            if (Respawn)
                this.gameObject.SetActive(false);
            else
                Destroy(this.gameObject);
        }
    }
}
