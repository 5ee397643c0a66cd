/*
 * Spawns a child copy of Prefab every cooldown seconds and destroys each one after LifeTime
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContinousSpawner : MonoBehaviour
{
    public GameObject Prefab;
    public float cooldown = 4;
    public float LifeTime = 500;

    float timer;

    private void Update()
    {
        // The timer starts at 0, so the first copy spawns on the first Update; adding cooldown
        // back keeps spacing steady.
        if ((timer -= Time.deltaTime) < 0)
        {
            timer += cooldown;
            var i = Instantiate(Prefab, transform.position, Quaternion.identity);
            i.transform.SetParent(transform);
            Destroy(i, LifeTime);
        }
    }
}
