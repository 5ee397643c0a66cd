/*
 * An enemy driven by a delegate state machine: FixedUpdate counts frames in the current state,
 * runs it, then runs the base update. Idle picks an attack or a toss at fixed frame intervals. A
 * hit puts it into Block, which becomes the counterattacking SuperArmor state after 45 frames. KO
 * ends in destruction after one second. EnterState resets the frame counter and fires the matching
 * animator trigger.
 */
using UnityEngine;

public class Otyugh : MobileEnemy
{
    System.Action State;
    int stateDuration;
    public Collider2D StrikeHitbox;
    public Collider2D CounterHitbox;
    public Projectile Projectile;
    public GameObject ProjetileSpawnPoint;

    protected void FixedUpdate()
    {
        // The first update starts in Idle.
        if (State == null) EnterState(S_Idle);
        stateDuration++;
        State();
        base.FixedUpdate();
    }

    protected override void OnStruck(AttackData ad)
    {
        // Once KO, further hits are ignored.
        if (State == S_KO)
            return;
        // During SuperArmor a hit does not interrupt the counter; otherwise each hit re-enters
        // Block and restarts its 45-frame timer.
        if (State != S_SuperArmor)
            EnterState(S_Block);
        if (State != S_SuperArmor)
            Animator.SetTrigger("Block");
        // Turns to face the attacker only when the attack carries force.
        if (ad.Source && ad.ForceAndDirection != 0)
            FaceRight = ad.Source.transform.position.x > transform.position.x;
        ApplyFlinch(ad);
        VMomentum = 0;
        if (KO)
        {
            Destroy(gameObject,1);
            Animator.Play("KO");
            Animator.ResetTrigger("Block");
            EnterState(S_KO);
            GetComponent<Collider2D>().enabled = false;
            // The knockback goes opposite to its facing.
            HMomentum -= Forward * 2;
        }
    }

    void EnterState(System.Action state)
    {
        stateDuration = 0;
        if (state == S_Attack)
        {
            Animator.SetTrigger("Strike");
            LookAtPlayer = true;
        }
        if (state == S_SuperArmor)
        {
            Animator.SetTrigger("Counter");
            LookAtPlayer = true;
        }
        if (state == S_Toss)
        {
            Animator.SetTrigger("Toss");
            LookAtPlayer = true;
        }
        State = state;
    }

    #region states

    void S_KO()
    {
        if (Grounded)HMomentum *= .9f;
    }

    void S_Idle()
    {
        // On Easy it waits 20 frames in Idle before acting.
        if (Difficulty.Value == 1 && stateDuration < 20)
            return;
        if (!transform.OnCamera(-.5f))
            return;
        // Checked on frames 5, 11, 17 and so on: attacks when the player is roughly level and the
        // predicted distance is below a random 1 to 2 units. The toss check runs every 12 frames
        // with a 50% chance.
        if (stateDuration % 6 == 5 && DeltaY < .6f && InterceptDistance(.4f) < 1 + Random.value)
        {EnterState(S_Attack);return;}
        if (stateDuration % 12 == 5 && Random.value < .5f)
        {EnterState(S_Toss);return;}
        if (stateDuration % 30 == 1)
            FaceRight = DirectionToPlayer > 0;
    }

    void S_Attack()
    {
        // The strike lands on frame 25 and the state ends after frame 45.
        if (stateDuration == 25)
            this.Strike(StrikeHitbox, new AttackData()
            {
                Damage = 250,
                ForceAndDirection = Forward*3,
                Source = gameObject,
                StunFrames = 30
            });
        if (stateDuration > 45)
        {
            EnterState(S_Idle);
        }
    }

    void S_SuperArmor()
    {
        // The counter strike lands on frame 35, while horizontal movement is heavily damped.
        if (stateDuration == 35)
            this.Strike(StrikeHitbox, new AttackData()
            {
                Damage = 250,
                ForceAndDirection = Forward*3,
                Source = gameObject,
                StunFrames = 30
            });
        if (stateDuration > 45)
        {
            EnterState(S_Idle);
        }
        HMomentum *= .2f;
    }

    void S_Block()
    {
        // Block lasts 45 frames unless another hit restarts it.
        if (stateDuration > 45)
            EnterState(S_SuperArmor);
        HMomentum *= .6f;
    }

    void S_Toss()
    {
        if (stateDuration == 20)
        {
            // The intercept lookahead is a random 0 to 1.4, and the result is clamped between
            // min(DeltaX, 1.5) and 6.5.
            float dx = InterceptDistance(Mathf.Clamp(Random.value * 2,0,1.4f));
            float minx = DeltaX;
            if (minx > 1.5f)
                minx = 1.5f;
            dx = Mathf.Clamp(dx,minx,6.5f);
            var p = Instantiate(Projectile);
            float dy = player.transform.position.y - transform.position.y;
            // Horizontal speed scales with the clamped distance and vertical speed with the height
            // difference plus 4, each with random jitter.
            p.Direction = new Vector2(-dx*.8f+Random.value-.5f,DeltaX*.1f+dy+4+Random.value*1.5f);
            p.transform.position = ProjetileSpawnPoint.transform.position;
            p.transform.SetForward( transform.Forward());
        }
        if (stateDuration == 40)
        {
            EnterState(S_Idle);
        }
    }
    #endregion
}
