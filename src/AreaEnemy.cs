/*
 * Spawns copies of Prefab while something occupies this object's trigger, keeping the number alive
 * between Minimum and Limit. The trigger callbacks record occupancy and the entering collider's
 * Mobile. FixedUpdate samples every tenth physics step, adds to a random timer, and calls Spawn.
 * Spawn places the copy beside the camera at that Mobile's height, tracks it and restarts the
 * timer. Destroyed copies are pruned from the list so both counts stay current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AreaEnemy : MonoBehaviour
{
    public int spawnDirection = 1;

    public GameObject Prefab;
    public int Limit = 2;
    public int Minimum = 1;
    public float averageDelay = 3;


    /// <summary>
    /// Live spawned instances; ForceSpawn compares their count with Minimum and CanSpawn with
    /// Limit.
    /// </summary>
    List<GameObject> Active = new List<GameObject>();


    bool playerInside;
    int frameCount;

    float counter;
    Mobile player;
    bool ForceSpawn => Active.Count < Minimum;
    bool CanSpawn => Active.Count < Limit;

    void Start()
    {
        if (Difficulty.Value == 1)
        {
            Limit = 1;
            Minimum = 0;
        }

        // Example: the default 3 becomes 3.75 on difficulty 1 and 2.55 on any other value.
        averageDelay *= Difficulty.Value == 1 ? 1.25f : 0.85f;

        gameObject.layer = LayerMask.NameToLayer("Pickups");
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        playerInside = true;
        player = collision.GetComponent<Mobile>();
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        playerInside = false;
    }

    void FixedUpdate()
    {
        frameCount++;
        // Samples on steps 5, 15, 25 and so on. counter gains about 1/6 per sample on average, so
        // a delay of 3 takes roughly 18 samples.
        if (playerInside && frameCount % 10 == 5)
        {
            counter += UnityEngine.Random.value / 3;
            if (CanSpawn)
            {
                // Below Minimum the timer is ignored and a spawn happens at once.
                if (ForceSpawn)
                {
                    Spawn();
                }
                else if (counter > averageDelay)
                {
                    Spawn();
                }
            }

            // Destroyed Unity objects compare as false, so this drops instances that were
            // destroyed elsewhere.
            Active.RemoveAll((GameObject o) => !o);
        }
    }

    void Spawn()
    {
        var next = Instantiate(Prefab);
        // spawnDirection 1 gives +8 and -1 gives -8; 0 picks a side at random. The offset is
        // measured from the camera's x, not from the player's.
        float dir = spawnDirection * 8;
        if (dir == 0) dir = UnityEngine.Random.value < 0.5f ? -8f : 8f;
        // Height is the Mobile captured on trigger entry plus a random 0 to 1.
        next.transform.position = new Vector3(UsefulShit.Camera.transform.position.x + dir, player.transform.position.y + UnityEngine.Random.value);
        Active.Add(next);
        counter = 0;
    }
}
