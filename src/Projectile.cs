/*
 * Moves by its Direction velocity each physics step with optional gravity. It pauses for 4 steps
 * after its hitbox hits something. It is destroyed on touching Solid if DestroyOnTouchingGround is
 * set, or once it leaves the camera area with a margin of 5.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public Vector2 Direction;
    /// <summary>
    /// Lazy defers the mask lookup until its first use.
    /// </summary>
    static System.Lazy<LayerMask> Solid = new System.Lazy<LayerMask>(()=>LayerMask.GetMask("Solid"));
    public float gravity = 9;
    int lag;
    public bool DestroyOnTouchingGround;

    // Start is called before the first frame update
    void Start()
    {
        var phb = GetComponent<PassiveHitbox>();
        if (phb)
            phb.OnHit += (AttackData d)=>lag = 4;
    }

    void FixedUpdate()
    {
        if (lag > 0)
        {lag--;return;}
        if (DestroyOnTouchingGround && Physics2D.BoxCast(transform.position,new Vector2(.01f,.01f),0,Vector2.zero,0,Solid.Value))
        {Destroy(gameObject);return;}
        if (transform.OnCamera(5))
        {
            if (gravity != 0)
                Direction += Vector2.down * Time.fixedDeltaTime * gravity;
            // Translate defaults to local space, so a rotated projectile moves along its own axes.
            transform.Translate(Direction * Time.fixedDeltaTime);
        }
        else Destroy(gameObject);
    }
}
