/*
 * Moves the camera toward a followed Mobile each physics step, limiting vertical speed and
 * clamping to bounds taken from overlapping Camera-layer areas. GetConstraints casts every step
 * but recomputes the bounds only when the number of overlapping areas changes.
 * CalculateConstraints merges the areas and shrinks them by half the view. The lerp factor drops
 * while the target is suspended or flinching, resets to zero when the bounds change, and then
 * recovers.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {
    /// <summary>
    /// The height the camera aims for: the feet while grounded, the center while suspended, and
    /// within 3 units below the target while airborne.
    /// </summary>
    private float plane;
    public Mobile Follow;
    public float MaxX, MinX, MaxY, MinY;
    private int count;
    private float ease = 1f, slowEase = 1f;
    private float Ease => Mathf.Min(ease, slowEase);
    private void FixedUpdate() {
        GetConstraints();
        // ease recovers 0.1 per step, while slowEase recovers 0.03, so full speed after a bounds
        // change takes about 34 steps.
        ease = Follow.Suspend || Follow.Flinching ? 0.1f : ease + 0.1f;
        ease = Mathf.Clamp01(ease);
        slowEase += 0.03f;
        slowEase = Mathf.Clamp01(slowEase);
        if (Follow.Grounded || Follow.Suspend) {
            plane = Follow.Suspend ? Follow.transform.position.y : Follow.transform.position.y - Follow.radius;
        } else {
            plane = Mathf.Clamp(plane, Follow.transform.position.y - 3f, Follow.transform.position.y);
        }
        // Caps vertical travel per step at 7 units per second downward and 5 upward.
        float y = Mathf.Clamp(plane, transform.position.y - Time.fixedDeltaTime * 7f, transform.position.y + Time.fixedDeltaTime * 5f);
        y = Mathf.Clamp(y, Follow.transform.position.y - 3, Follow.transform.position.y + 3);
        y = Mathf.Clamp(y, MinY, MaxY);
        float x = Mathf.Clamp(Follow.transform.position.x, MinX, MaxX);
        transform.position = Vector3.Lerp(transform.position, new Vector3(x, y), Ease);
    }

    private void GetConstraints() {
        var hits = Physics2D.BoxCastAll(Follow.transform.position, Vector2.one, 0, Vector2.zero, 0f, LayerMask.GetMask("Camera"));
        //If there is more or less constraints, update.
        if (hits.Length != count) {
            CalculateConstraints(hits);
        }
    }

    /// <summary>
    /// Calculates the constraints for the camera at follow's position. If hits is null, it will get the constraints.
    /// </summary>
    /// <param name="hits"></param>
    public void CalculateConstraints(RaycastHit2D[] hits = null) {
        slowEase = 0f;
        if (hits == null) {
            hits = Physics2D.BoxCastAll(Follow.transform.position, Vector2.one, 0, Vector2.zero, 0f, LayerMask.GetMask("Camera"));
        }
        count = hits.Length;
        // With no overlapping areas, the previous bounds are kept.
        if (count == 0) {
            return;
        }
        MaxX = -100000;
        MinX = 100000;
        MaxY = -100000;
        MinY = 100000;
        foreach (var h in hits) {
            var c = h.transform.GetComponent<CameraConstraints>();
            // The bounds are the union of every overlapping area.
            MaxX = Mathf.Max(c.MaxX, MaxX);
            MinX = Mathf.Min(c.MinX, MinX);
            MaxY = Mathf.Max(c.MaxY, MaxY);
            MinY = Mathf.Min(c.MinY, MinY);
        }

        // Half the view is taken as 3 units tall and aspect × 3 wide. The vertical bounds shrink
        // by 3.5 at the top and 2.5 at the bottom.
        float y = 3f;
        float x = Camera.main.aspect * 3;

        MaxX = MaxX - x;
        MinX = MinX + x;
        MaxY = MaxY - (y + 0.5f);
        MinY = MinY + (y - 0.5f);
        // When an area is smaller than the view, the camera is pinned to its middle.
        if (MaxX < MinX) {
            MaxX = (MaxX + MinX) * 0.5f;
            MinX = MaxX;
        }
        if (MaxY < MinY) {
            MaxY = (MaxY + MinY) * 0.5f;
            MinY = MaxY;
        }
    }

    /// <summary>
    /// Jumps straight to the target without clamping. Because slowEase is now 0, the following
    /// steps move back toward the bounds slowly.
    /// </summary>
    public void Snap() {
        CalculateConstraints();
        transform.position = Follow.transform.position;
    }
}
