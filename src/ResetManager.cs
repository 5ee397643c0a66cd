/*
 * Keeps two respawn positions. Reset moves the player to RespawnPoint and calls every registered
 * IOnReset, while SoftReset fades out and moves the player to SoftRespawnPoint. Setting
 * RespawnPoint also moves SoftRespawnPoint, so a new checkpoint overrides any earlier soft one.
 */
using System.Collections.Generic;
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        FindObjectOfType<ResetManager>().RespawnPoint = transform.position;
    }
}

public class ResetManager : MonoBehaviour
{
    public readonly HashSet<IOnReset> Observers = new HashSet<IOnReset>();
    public Transform Player;
    public static ResetManager Instance { get; private set; }
    private void Awake()
    {
        Instance = this;
    }

    public interface IOnReset
    {
        void Reset();
    }

    Vector3 _respawnPoint;
    public Vector3 RespawnPoint
    {
        get => _respawnPoint;
        set
        {
            _respawnPoint = value;
            SoftRespawnPoint = value;
        }
    }
    public Vector3 SoftRespawnPoint { get; set; }
    public void Reset()
    {
        Player.transform.position = RespawnPoint;

        // Removing entries that equal null drops destroyed Unity objects as well as null
        // references before the observers are called.
        Observers.RemoveWhere(o => o == null || o.Equals(null));
        Observers.ForEach(o => o.Reset());
    }
    #region Soft Reset
    bool lockout;
    public void SoftReset()
    {
        // Blocks overlapping resets. The lockout is released after the move but before the fade
        // back in, so a reset is accepted again during that fade.
        if (lockout) return;

        // At difficulty 2 a soft reset costs an eighth of max HP with a 150-frame stun. If that
        // kills the player, no fade or move follows.
        if (Difficulty.Value == 2)
        {
            Health health = Player.GetComponent<Health>();
            AttackData data = new AttackData()
            {
                Damage = health.MaxHP / 8,
                NoKnockBack = true,
                StunFrames = 150
            };
            health.Hurt(data);
            if (health.HPLeft <= 0) return;
        }
        StartCoroutine(SoftResetting());
    }

    private System.Collections.IEnumerator SoftResetting()
    {
        lockout = true;
        OverlayFader fade = FindObjectOfType<OverlayFader>();
        yield return fade.Fade(Color.black, 1f);
        Player.transform.position = SoftRespawnPoint;
        Player.GetComponent<Mobile>().HMomentum = 0;
        lockout = false;
        
        yield return fade.Fade(Color.clear, 1f);
    }
    #endregion

    private void Start()
    {
        // Seeds both respawn points with the player's starting position.
        RespawnPoint = Player.transform.position;
    }
}
