/*
 * Spawns a hit effect prefab chosen by name at a point and facing, through an instance registered
 * in Awake.
 */
using UnityEngine;

public class HitEffectPool : MonoBehaviour
{
    public GameObject Small;
    public GameObject Big;
    public GameObject Low;
    public GameObject SRK;
    private static HitEffectPool _instance;
    private void Awake() => _instance = this;
    public static void PlayHitEffectAt(string type, Vector2 point, int forward)
    {
        // "low", "big" and "srk" pick their prefabs; any other string, including null, gives
        // Small.
        var obj = Instantiate(type == "low" ? _instance.Low : type == "big" ? _instance.Big : 
            type == "srk" ? _instance.SRK : _instance.Small);

        obj.transform.position = point;
        obj.transform.SetForward(forward);
    }
}
