/*
 * Serializable data for one timed effect in an animation: a frame window, a precondition and a
 * type. Through MyBox's ConditionalField, the type decides which of the per-type fields below the
 * Unity inspector shows.
 */
using UnityEngine;
using MyBox;

[System.Serializable]
public struct AnimationComponent
{
    public int startFrame;
    public int activeFrames;
    public Precondition precondition;

    /// <summary>
    /// Changing type only changes which fields the inspector displays. Every field stays in the
    /// struct and is still serialized.
    /// </summary>
    public AnimationComponentType type;
    [ConditionalField("type", AnimationComponentType.strike)] public DamageCategory DamageCategory;
    [ConditionalField("type", AnimationComponentType.strike)] public int verticalKnockback;
    [ConditionalField("type", AnimationComponentType.strike)] public string powClip;
    [ConditionalField("type", AnimationComponentType.addForce)] public Vector2 force;
    [ConditionalField("type", AnimationComponentType.addForce)] public float MomentumMultiplier;

    [ConditionalField("type", AnimationComponentType.strike)] public AudioClip HitSound;
    [ConditionalField("type", AnimationComponentType.strike)] public AudioClip MissSound;

    /// <summary>
    /// This clip is separate from HitSound and MissSound, and is the one shown for playSound
    /// components.
    /// </summary>
    [ConditionalField("type", AnimationComponentType.playSound)] public AudioClip AudioClip;

    [ConditionalField("type", AnimationComponentType.limitedControl)] public float Control;
}

[System.Serializable]
public enum AnimationComponentType
{
    strike,
    superArmor,
    iFrames,
    addForce,
    playSound,
    cancelAnimation,
    limitedControl,
    groundFriction
}

[System.Serializable]
public enum Precondition
{
    any,
    hit,
    miss,
    air,
    ground
}

[System.Serializable]
public enum DamageCategory
{
    light,
    medium,
    heavy,
    tiny
}
