/*
 * One controller's input, written by MyInput (or left empty for enemies) and read by the movement
 * and attack scripts. Presses stay readable for a short buffer so a press made in Update is seen
 * by the next physics steps, and the recent stick directions give the dragon-punch and half-roll
 * motions.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputToken
{
    /// <summary>
    /// Seconds of level time that a press stays readable. Level time stops during a screen
    /// freeze, so a press made then is kept.
    /// </summary>
    const float Buffer = 0.15f;
    /// <summary>
    /// A motion counts when its down was entered at most this long ago.
    /// </summary>
    const float MotionWindow = 0.3f;

    float jump = float.NegativeInfinity, attack = float.NegativeInfinity, special = float.NegativeInfinity;
    /// <summary>
    /// Each distinct non-neutral direction with the time it was entered, newest last.
    /// </summary>
    readonly List<(Vector2 direction, float time)> history = new List<(Vector2, float)>();

    public float Horizontal { get; private set; }
    public float Vertical { get; private set; }
    public float AbsHor => Mathf.Abs(Horizontal);
    public float AbsVer => Mathf.Abs(Vertical);
    /// <summary>
    /// Each axis as -1, 0 or 1, so holding down gives exactly Vector2.down.
    /// </summary>
    public Vector2 CurrentDirection => new Vector2(Sign(Horizontal), Sign(Vertical));
    public bool HoldBlock { get; set; }

    public bool Jump => Time.timeSinceLevelLoad - jump < Buffer;
    public bool Attack => Time.timeSinceLevelLoad - attack < Buffer;
    public bool Special => Time.timeSinceLevelLoad - special < Buffer;

    public void PressJump() => jump = Time.timeSinceLevelLoad;
    public void PressAttack() => attack = Time.timeSinceLevelLoad;
    public void PressSpecial() => special = Time.timeSinceLevelLoad;
    public void ClearJump() => jump = float.NegativeInfinity;
    public void ClearAttack() => attack = float.NegativeInfinity;

    public void SetDirection(Vector2 direction)
    {
        Horizontal = direction.x;
        Vertical = direction.y;
        var current = CurrentDirection;
        if (current != Vector2.zero && (history.Count == 0 || history[history.Count - 1].direction != current))
        {
            history.Add((current, Time.timeSinceLevelLoad));
            if (history.Count > 8) history.RemoveAt(0);
        }
    }

    /// <summary>
    /// ±1 after side, down, down-side of that same side; else 0.
    /// </summary>
    public int DPDirection => Motion(false);

    /// <summary>
    /// ±1 after a roll from the other side through down to that side; else 0.
    /// </summary>
    public int HalfRollDirection => Motion(true);

    int Motion(bool roll)
    {
        int i = history.Count - 1;
        if (i < 2) return 0;
        var last = history[i].direction;
        int side = (int)last.x;
        if (side == 0 || last.y != (roll ? 0 : -1)) return 0;
        // A roll may pass through either diagonal on its way.
        if (roll && history[i - 1].direction == new Vector2(side, -1)) i--;
        i--;
        if (i < 1 || history[i].direction != Vector2.down || Time.timeSinceLevelLoad - history[i].time > MotionWindow) return 0;
        i--;
        if (roll && i > 0 && history[i].direction == new Vector2(-side, -1)) i--;
        return history[i].direction == new Vector2(roll ? -side : side, 0) ? side : 0;
    }

    static float Sign(float value) => value > 0 ? 1 : value < 0 ? -1 : 0;
}
