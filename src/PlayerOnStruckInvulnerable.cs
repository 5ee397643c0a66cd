/*
 * While the player is flinching, this hooks the Health pre-hit event to ignore passive attacks and
 * halve the damage of active ones. pc is fetched in Start, so the object must also carry a
 * PlatformingController.
 */
using UnityEngine;

[RequireComponent(typeof(Health))]
public class PlayerOnStruckInvulnerable : MonoBehaviour
{
    PlatformingController pc;
    bool Resisting => pc.Flinching;

    private void Start()
    {
        GetComponent<Health>().BeforeStruck += BeforeStruck;
        pc = GetComponent<PlatformingController>();
    }

    private void BeforeStruck(AttackData ad)
    {
        if (Resisting)
        {
            if (ad.passive)
            {
                ad.ignore = true;
            }
            else
            {
                ad.Damage /= 2;
            }
        }
    }
}
