/*
 * MobileEnemy gives an enemy the player's position relative to itself and a timed flinch state,
 * and Paralax scrolls two background layers. On Start the enemy finds the PlatformingController as
 * its player and subscribes OnStruck to its Health. A hit sets Flinching with an expiry time, and
 * Update clears it once that time passes. Paralax moves each layer against its own position to
 * make the layers scroll.
 */
using UnityEngine;

public class MobileEnemy : Mobile
{
    public Mobile player;
    protected Animator Animator;
    private float flinchExpire;

    public float DirectionToPlayer => Mathf.Sign(player.transform.position.x - transform.position.x);
    public float DistanceToPlayer => Vector2.Distance(player.transform.position, transform.position);
    public float DeltaX => Mathf.Abs(player.transform.position.x - transform.position.x);
    public float DeltaY => Mathf.Abs(player.transform.position.y - transform.position.y);
    /// <summary>
    /// Horizontal gap plus the player's signed drift over time, e.g. gap 4, HMomentum 2, time 1,
    /// player to the right: 4 + 2 = 6.
    /// </summary>
    public float InterceptDistance(float time) => DeltaX + (player.HMomentum * time * DirectionToPlayer);
    /// <summary>
    /// True turns the enemy toward the player and false turns it away.
    /// </summary>
    public bool LookAtPlayer { set => FaceRight = (value == (DirectionToPlayer > 0f)); }

    protected void Start()
    {
        base.Start();
        player = FindObjectOfType<PlatformingController>();
        Animator = GetComponent<Animator>();
        GetComponent<Health>().OnStruck += OnStruck;
    }

    protected virtual void OnStruck(AttackData ad)
    {
        ApplyFlinch(ad);
        // Stun frames become seconds from now, e.g. 20 frames at a 0.02 step end 0.4 s later.
        flinchExpire = ad.StunFrames * Time.fixedDeltaTime + Time.timeSinceLevelLoad;
        Flinching = true;
    }

    protected void Update()
    {
        // True when flinching with its time passed, or when neither holds; either way Flinching
        // ends false.
        if (Flinching == (flinchExpire <= Time.timeSinceLevelLoad))
        {
            Flinching = false;
        }
        base.Update();
    }
}

public class Paralax : MonoBehaviour
{
    [Range(0f, 1f)]
    public float NearScrollSpeed = 0.2f;

    [Range(0f, 1f)]
    public float FarScrollSpeed = 0.05f;

    public Transform Near;
    public Transform Far;

    private void Start()
    {

    }

    private void Update()
    {
        // Layers shift opposite to this transform, scaled by speed, e.g. x = 10 puts Near at -2
        // and Far at -0.5.
        Near.localPosition = transform.position * -NearScrollSpeed;
        Far.localPosition = transform.position * -FarScrollSpeed;
    }


}
