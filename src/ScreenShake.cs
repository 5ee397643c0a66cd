/*
 * Gives static access to the camera's Shake, with the latest instance registered in Awake.
 */
using UnityEngine;

public class ScreenShake : Shake
{
    private static ScreenShake _instance;

    private void Awake()
    {
        _instance = this;
    }

    public static void Shake(float trauma)
    {
        // Keeps the stronger shake rather than adding them.
        _instance.Trauma = Mathf.Max(trauma, _instance.Trauma);
    }

    public static void Wobble(float drunk)
    {
        _instance.Drunk = drunk;
    }

    public static void Shake(float trauma, Vector2 sourceLocation)
    {
        // Distance in half-screen units, 8 wide and 4 tall; e.g. a source 10 units right gives
        // 1.25, so the trauma is scaled by 0.25.
        float offScreen = Mathf.Max(
            Mathf.Abs((sourceLocation.x - _instance.transform.position.x) / 8),
            Mathf.Abs((sourceLocation.y - _instance.transform.position.y) / 4)
        );

        if (offScreen < 1)
        {
            Shake(trauma);
        }
        else if (offScreen < 1.4f)
        {
            // Between 1 and 1.4 the shake fades linearly; beyond 1.4 there is none.
            Shake(trauma * (1.5f - offScreen));
        }
    }
}
