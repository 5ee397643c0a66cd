/*
 * Maps each DamageCategory to freeze frames, shake, stun, knockback, damage and pitch. Light,
 * medium and heavy step up in size, and any other value takes the heavy result. FrameData is the
 * asset that AttackPatternPlayer steps through frame by frame.
 */
using UnityEngine;

public static class DamageCategoryExtentions
{
    public static int FreezeFrames(this DamageCategory dc)
    {
        switch (dc)
        {
            case DamageCategory.light:
                return 5;
            case DamageCategory.medium:
                return 7;
            case DamageCategory.heavy:
            default:
                return 9;
        }
    }

    public static float ScreenShake(this DamageCategory dc)
    {
        switch (dc)
        {
            case DamageCategory.light:
                return .14f;
            case DamageCategory.medium:
                return .3f;
            case DamageCategory.heavy:
            default:
                return .45f;
        }
    }

    public static int StunFrames(this DamageCategory dc)
    {
        switch (dc)
        {
            case DamageCategory.light:
                return 10;
            case DamageCategory.medium:
                return 20;
            case DamageCategory.heavy:
            default:
                return 30;
        }
    }

    /// <summary>
    /// Returns a magnitude that the caller multiplies by the facing direction.
    /// </summary>
    public static int KBForce(this DamageCategory dc)
    {
        switch (dc)
        {
            case DamageCategory.light:
                return 1;
            case DamageCategory.medium:
                return 2;
            case DamageCategory.heavy:
            default:
                return 3;
        }
    }

    /// <summary>
    /// Power is scaled by weight; e.g. the player's Damage(100) gives 100, 200 or 300.
    /// </summary>
    public static int Damage(this DamageCategory dc, int power)
    {
        switch (dc)
        {
            case DamageCategory.light:
                return power;
            case DamageCategory.medium:
                return power * 2;
            case DamageCategory.heavy:
            default:
                return power * 3;
        }
    }

    /// <summary>
    /// Each step down is seven eighths: 0.875, then 0.875 squared, which is 0.765625.
    /// </summary>
    public static float Pitch(this DamageCategory dc)
    {
        switch (dc)
        {
            case DamageCategory.light:
                return 1;
            case DamageCategory.medium:
                return .875f;
            case DamageCategory.heavy:
            default:
                return .765625f;
        }
    }
}

[CreateAssetMenu(fileName = "New Framedata", menuName = "Frame Data")]
[System.Serializable]
public class FrameData : ScriptableObject
{
    /// <summary>
    /// State name passed to Animator.Play, not a clip asset.
    /// </summary>
    public string AnimationClip;
    /// <summary>
    /// The length in fixed-update steps that the player loops for.
    /// </summary>
    public int duration;
    /// <summary>
    /// Cancels are allowed only on steps strictly after this one.
    /// </summary>
    public int cancelFrame;
    public bool landCancel;
    public int endLag;
    public AnimationComponent[] Components;
}
