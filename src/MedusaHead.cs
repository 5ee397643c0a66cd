/*
 * Flies horizontally at Speed toward the side the player was on at spawn, bobbing around its spawn
 * height. After a hit it pauses for a flinch, turning its hitbox off and back on when the flinch
 * ends. It is destroyed half a second after HP reaches 0, or once it is off camera after more than
 * 3 seconds of flight.
 */
using UnityEngine;

public class MedusaHead : MonoBehaviour
{
    PassiveHitbox phb;
    public float Speed;
    public float Wobble;
    float sinOffset;
    int Forward;
    PlatformingController Player;
    float plane;
    // Start is called before the first frame update
    void Start()
    {
        Player = FindObjectOfType<PlatformingController>();
        if (Player.transform.position.x < transform.position.x) 
            Forward = -1;
        else
            Forward = 1;
        if (Forward == 1)
        {
            // Facing right is shown by a 180 degree turn around y.
            transform.localEulerAngles = new Vector3(0,180,0);
        }
        GetComponent<Health>().OnStruck += OnStruck;

        plane = transform.position.y;
        phb = GetComponentInChildren<PassiveHitbox>();
        // A random phase keeps heads spawned together from bobbing in sync.
        sinOffset = Random.value * Mathf.PI * 2;
    }
    float lifetime;
    float flinch;

    private void OnStruck(AttackData obj)
    {
        phb.Deactivate();
        if (obj.Struck.HPLeft == 0)
        {
            Destroy(gameObject,.5f);
            enabled = false;
            flinch = 1;
        } else 
            flinch = (obj.StunFrames / 60f) + .4f;
    }

    void FixedUpdate()
    {
        if (flinch > 0)
        {
            flinch -= Time.fixedDeltaTime;
            if (flinch <= 0)
                phb.Activate();
        }else
        {
            lifetime += Time.fixedDeltaTime;
            // The sine is clipped to ±0.5, so the path flattens at its peaks and stays within ±0.5
            // × Wobble of the plane.
            transform.position = new Vector2(transform.position.x + Forward * Speed * Time.fixedDeltaTime, plane + Mathf.Clamp(Mathf.Sin(sinOffset + lifetime * Speed * 1.5f),-.5f,.5f) * Wobble);
        }
        // lifetime only advances while not flinching.
        if (lifetime > 3 && !transform.OnCamera())
            Destroy(gameObject);
    }
}
