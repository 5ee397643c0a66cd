/*
 * A coin launches on a random arc, slows while grounded and is collected on any trigger contact.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class Coin : Mobile
{
    private void Start()
    {
        float Scale = Random.value * 0.4f + 0.8f;
        // Scale lies in 0.8–1.2, and smaller coins launch higher, e.g. Scale 0.8 gives VMomentum
        // 6.25.
        HMomentum = (0.7f - Random.value * 1.4f) * Scale;
        VMomentum = 5 / Scale;

        base.Start();
    }

    private void FixedUpdate()
    {
        base.FixedUpdate();

        if (Grounded)
        {
            HMomentum *= 0.95f;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Destroy(gameObject);
        MoneyCounter.Held++;
    }
}
