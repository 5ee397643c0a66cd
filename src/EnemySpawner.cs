/*
 * Spawns a creature prefab at this object's position and spawns it again on every reset. When that
 * creature dies it can start a dialogue node, roll for an item drop and fade out into another
 * scene. Start either destroys the spawner when the current difficulty disallows spawning, or
 * spawns and registers with ResetManager so that Reset is called later. Spawn hooks OnHurt to the
 * creature's Health only when a death effect is configured, and eventFired limits those effects to
 * one run per spawn.
 */
using UnityEngine;
using Yarn.Unity;
using System.Collections;

public class EnemySpawner : MonoBehaviour, ResetManager.IOnReset
{
    public bool Easy = true;
    public bool Hard = true;

    /// <summary>
    /// Difficulty value 1 selects the Easy flag; any other value selects Hard.
    /// </summary>
    bool ShouldSpawn => Difficulty.Value == 1 ? Easy : Hard;
    public GameObject Prefab;
    GameObject Creature;
    bool eventFired;
    public string DeathDialogue;
    public string transition_map;
    public string transition_entrance;
    public GameObject Drops;

    void OnDisable()
    {
        if (Creature)
            Destroy(Creature);
    }

    void Start()
    {
        if (ShouldSpawn)
        {
            Reset();
            ResetManager.Instance.Observers.Add(this);
        }
        else
            Destroy(gameObject);
    }

    public void Spawn()
    {
        if (Creature)Destroy(Creature);
        Creature = Instantiate(Prefab);
        Creature.transform.position = transform.position;
        // The Health subscription is made only when at least one death effect is configured.
        if (DeathDialogue.Length > 0 || Drops || transition_map.Length > 0)
            Creature.GetComponent<Health>().OnStruck += OnHurt;
    }

    public void Reset()
    {
        Spawn();
        // Cleared after Spawn so the new creature's death can fire the effects again.
        eventFired = false;
    }

    void OnHurt(AttackData ad)
    {
        // HPLeft reaching 0 is the death test, and eventFired stops later hits on the dead
        // creature from repeating the effects.
        if (ad.Struck && !eventFired && ad.Struck.HPLeft == 0)
        {
            eventFired = true;
            if (DeathDialogue.Length > 0)
            {
                DialogueRunner runner = FindObjectOfType<DialogueRunner>();
                runner.startNode = DeathDialogue;
                runner.StartDialogue();
            }
            if (Drops)DropOnDeath();
            if (!string.IsNullOrWhiteSpace(transition_map))
                StartCoroutine(Transition());
        }
    }
    /// <summary>
    /// Static, so drop progress is shared by all spawners and carries over between spawns.
    /// </summary>
    static int count;
    void DropOnDeath()
    {
        if (Drops)
        {
            float hp = FindObjectOfType<PlatformingController>().GetComponent<Health>().HPPercent;
            // Lower player health adds more points. For example, at 30% HP each kill adds 2 or 3
            // because the int upper bound is exclusive, so a drop appears by the fourth kill at
            // the latest.
            if (hp < .45f)
                count += Random.Range(2,4);
            else if (hp < .75f)
                count += Random.Range(1,3);
            else
                count += Random.Range(0,2);
            // On Easy, one extra point is added with probability 1 - hp.
            if (Difficulty.Value == 1 && hp < Random.value)
                count++;
            // The counter resets only when a drop is actually spawned.
            if (count > 6)
            {
                Instantiate(Drops).transform.position = Creature.transform.position;
                count = 0;
            }
        }
    }

    IEnumerator Transition()
    {
        yield return new WaitForSeconds(.5f);
        // The fade is yielded so the scene change starts only after the screen has turned black.
        yield return FindObjectOfType<OverlayFader>().Fade(Color.black, 1);
        FindObjectOfType<SceneTransitionManager>().StartTransition(transition_map,transition_entrance);
    }
}
