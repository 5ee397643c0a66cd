/*
 * PlatformingAnimator copies the PlatformingController's state into Animator parameters every
 * frame. Jump events from the controller and OnStruck from Health fire triggers. Update writes the
 * parameters in order, and later writes override earlier ones. The Grounded and Falling values are
 * replaced while sliding. The Turn trigger is cleared whenever a turn should not play.
 */
using UnityEngine;

public class PlatformingAnimator : MonoBehaviour, IControllable
{
    Animator Animator;
    /// <summary>
    /// Last facing seen, compared each frame to detect a turn.
    /// </summary>
    bool right;
    PlatformingController pc;
    public GameObject JumpClip;
    public InputToken InputToken { get; set; }

    // Start is called before the first frame update
    void Start()
    {
        Animator = GetComponent<Animator>();
        pc = GetComponent<PlatformingController>();

        pc.OnJump += Jump;
        pc.OnStartJump += StartJump;

        right = pc.FaceRight;
        GetComponent<Health>().OnStruck += Flinch;
    }

    void StartJump()
    {
        Animator.SetTrigger("JumpStartup");
    }
    void Jump()
    {
        Animator.SetTrigger("Jump");
        SpawnJumpClip();
    }

    public void SpawnJumpClip()
    {
        // Dust spawns only when the character is above ground by less than 0.5, e.g. ground 2 and
        // y 2.3 spawns, but y 2.6 does not.
        if ((pc.GroundLevel - pc.transform.position.y) > -0.5f && (pc.GroundLevel < pc.transform.position.y))
        {
            GameObject go = Instantiate(JumpClip, new Vector3(transform.position.x, pc.GroundLevel, 0), Quaternion.identity);
            UsefulShit.SetForward(go.transform, pc.Forward);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // A facing change during a flinch plays no turn, and a pending Turn is cleared so it
        // cannot fire late.
        if (right != pc.FaceRight && !pc.Flinching)
        {
            Animator.SetTrigger("Turn");
            right = pc.FaceRight;
        }
        else
        {
            Animator.ResetTrigger("Turn");
            right = pc.FaceRight;
        }

        // Above 1.14 the drop-to-ledge state plays. Between 0 and 1.14 the character hangs with
        // progress 1 − duration, e.g. 0.4 gives 0.6.
        if (pc.LedgeGrabDuration > 1.14f)
        {
            Animator.ResetTrigger("Turn");
            Animator.SetBool("DropToLedge", true);
            Animator.SetBool("OnLedge", false);
        }
        else if (pc.LedgeGrabDuration > 0f)
        {
            Animator.SetBool("DropToLedge", false);
            Animator.SetFloat("StateProgression", 1 - pc.LedgeGrabDuration);
            Animator.SetBool("OnLedge", true);
        }
        else
        {
            Animator.SetBool("OnLedge", false);
            Animator.SetBool("DropToLedge", false);
        }

        Animator.SetBool("Flinching", pc.FlinchLeft > 0.1f);
        

        if (pc.Sliding)
        {
            Animator.SetFloat("Speed", 0);
        }

        // On slippery ground, speed follows input instead, e.g. AbsHor 0.5 gives 2, or 3 when
        // input is held while momentum runs against facing.
        if (pc.SlipperyGround)
        {
            float Speed = this.InputToken.AbsHor * 4;
            if (this.InputToken.Horizontal != 0f && Mathf.Sign(pc.HMomentum) != pc.Forward)
            {
                Speed *= 1.5f;
            }


            Animator.SetFloat("Speed", Speed);
        }
        else
        {
            Animator.SetFloat("Speed", Mathf.Abs(pc.HMomentum));
        }


        Animator.SetBool("Grounded", pc.Grounded);
        Animator.SetBool("Falling", pc.VMomentum < -3f);

        GetComponent<Animator>().SetBool("KO", pc.KO);


        // Sliding replaces the values above, so the slide shows as airborne and falling.
        if (pc.Sliding)
        {
            Animator.SetBool("Grounded", false);
            Animator.SetBool("Falling", true);
        }
    }

    private void Flinch(AttackData ad)
    {
        // Blocked hits cause no flinch unless the character is KO.
        if (!ad.blocked || pc.KO)
        {
            Animator.SetTrigger("Flinch");
            Animator.ResetTrigger("Turn");
            Animator.SetBool("Flinching", true);
        }
    }
}
