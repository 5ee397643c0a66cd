/*
 * Breakable object that moves as a Mobile. Each hit updates the Animator's Damage parameter from
 * health lost and throws debris in proportion to damage. It drops loot once at or below 55%
 * health, and on death it throws three extra pieces and destroys itself.
 */
using UnityEngine;

[RequireComponent(typeof(Health))]
public class Smashable : Mobile
{
    public Projectile[] Gibs;
    public GameObject Coins;
    public GameObject Drop;
    bool dropped;
    // Start is called before the first frame update
    void Start()
    {
        base.Start();
        Health.OnStruck += Hurt;
    }

    private void FixedUpdate()
    {
        base.FixedUpdate();
        // Grounded sliding keeps 95% of its speed per step on slippery ground and 50% elsewhere.
        if (Grounded && SlipperyGround)
        {
            HMomentum *= 0.95f;
        }
        else if(Grounded)
        {
            HMomentum *= 0.5f;
        }
    }

    private void Hurt(AttackData data)
    {
        GetComponent<Animator>().SetFloat("Damage", 1 - data.Struck.HPPercent);

        // The count starts at -25 and steps by 50 to 89, so 0 damage throws one piece and 100
        // damage throws two or three.
        for (int i = -25; i < data.Damage; i += UnityEngine.Random.Range(50, 90))
        {
            Gib(data.ForceAndDirection);
        }
        // The flag makes the ten coins and the drop appear at most once, however many hits cross
        // the threshold.
        if (!dropped && data.Struck.HPPercent <= 0.55f)
        {
            if (Coins)
            {
                for(int i = 0; i < 10; i++)
                Instantiate(Coins, transform.position, Quaternion.identity);
            }
            if (Drop)
            {
                Instantiate(Drop, transform.position, Quaternion.identity);
            }
            dropped = true;
        }
        if (data.Struck.HPLeft <= 0)
        {
            Gib(data.ForceAndDirection);
            Gib(data.ForceAndDirection);
            Gib(data.ForceAndDirection);
            Destroy(gameObject);
        }
        else
        {
            ApplyFlinch(data);
        }
    }

    private void Gib(int directionAndForce)
    {
        Projectile gib = Instantiate(Gibs[UnityEngine.Random.Range(0, Gibs.Length)]);
        float higher = UnityEngine.Random.value * 0.5f;
        gib.transform.position = transform.position + new Vector3(0, higher * 0.3f);
        float strength = Mathf.Abs(directionAndForce);
        // Launch strength grows with the absolute value of the argument. At strength 2 with no
        // extra height, the direction is (4, 7.5) scaled by 0.8 to 1.2, and the piece faces
        // opposite to the argument's sign.
        gib.Direction = new Vector2(2 + strength - higher * 2, 5.5f + strength + higher * 2) * UnityEngine.Random.Range(0.8f, 1.2f);
        gib.transform.SetForward(-directionAndForce);
    }
}
