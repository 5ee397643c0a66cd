/*
 * Shows a pooled text popup for a health change, colored and signed by direction, and returns it
 * to the pool after 0.75 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class FloatingNumbers : ObjectPooling.ObjectPool
{
    public Color HurtColor;
    public Color HealColor;

    /// <summary>
    /// Set in Start, so SpawnText needs a FloatingNumbers whose Start has already run.
    /// </summary>
    static FloatingNumbers Instance { get; set; }
    void Start()
    {
        Instance = this;
    }

    public static void SpawnText(Vector3 location, int healthChange)
    {
        if(healthChange == 0)
        {
            return;
        }

        Instance.StartCoroutine(Instance.SpawnTextRoutine(location, healthChange));
    }

    IEnumerator SpawnTextRoutine(Vector3 location, int healthChange)
    {
        var c = Create();
        // Negative values already carry their sign; positive ones get a plus, e.g. "+5".
        c.GetComponent<TextMeshPro>().text = healthChange < 0 ? healthChange.ToString() : "+" + healthChange;
        c.GetComponent<TextMeshPro>().color = healthChange < 0 ? HurtColor : HealColor;
        c.GetComponent<Animator>().SetTrigger("Play");
        c.transform.position = location;

        // Measured in scaled time, so freezes keep the popup up longer.
        yield return new WaitForSeconds(.75f);
        Dispose(c);
    }
}
