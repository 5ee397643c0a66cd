using System;
using UnityEngine;

/// <summary>
/// Asset that decides when an attack pattern may be used. Valid rejects a user that is airborne
/// when the pattern needs the ground, and a target inside minimumRange. It can then shift the
/// offset by the target's momentum times a random share of anticipation. The offset must then sit
/// strictly between miny and maxy vertically and within reach.
/// </summary>
[Serializable]
[CreateAssetMenu(fileName = "New Move Option", menuName = "AI Move Option", order = 0)]
public class MoveOption : ScriptableObject
{
    public AttackPattern AttackPattern;

    public float reach;
    public float minimumRange;
    public float maxy, miny;
    public float anticipation;
    public float cooldown;

    public bool Valid(Mobile user, Mobile target)
    {
        if (!AttackPattern.AirOkay && !user.Grounded) return false;

        // User minus target, so positive y means the user is above the target.
        var diff = (Vector2)(user.transform.position - target.transform.position);
        if (diff.sqrMagnitude < minimumRange * minimumRange) return false;

        if (anticipation > 0)
        {
            // Subtracting the target's scaled momentum aims at where it will be rather than where
            // it is.
            diff -= new Vector2(target.HMomentum, target.VMomentum) * UnityEngine.Random.value * anticipation;
        }

        return diff.y < maxy && diff.y > miny && diff.sqrMagnitude < reach * reach;
    }
}
