/*
 * The host's stand-in for an animation clip's event, since the engine stand-in plays no clips. When
 * the Animator's Trigger starts the clip (or, with no Trigger, every Length seconds as a looping clip
 * does), Function is called on this object's scripts At seconds in, with Argument if it takes one.
 * A "Speed" float on the Animator plays the clip faster. A looping clip with While plays only while its
 * state's condition holds, from its start each time the state is entered.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class ClipEvent : MonoBehaviour
{
    public string Trigger, Clip, Function;
    public float At, Length = 1;
    public int Argument;
    public System.Func<Animator, bool> While;
    float loop;

    void Update()
    {
        var a = GetComponent<Animator>();
        if (string.IsNullOrEmpty(Trigger) && While != null && !While(a))
            loop = 0;
        else if (string.IsNullOrEmpty(Trigger) ? (loop -= Time.deltaTime) <= 0 : a.GetTrigger(Trigger))
        {
            if (string.IsNullOrEmpty(Trigger)) loop += Length;
            else a.ResetTrigger(Trigger);
            StartCoroutine(Play(a));
        }
    }

    IEnumerator Play(Animator a)
    {
        float speed = a.GetFloat("Speed");
        if (Clip != null) a.Play(Clip);
        yield return new WaitForSeconds(At / (speed > 0 ? speed : 1));
        foreach (var script in GetComponents<MonoBehaviour>())
        {
            var m = script.GetType().GetMethods().FirstOrDefault(f => f.Name == Function);
            if (m != null) m.Invoke(script, m.GetParameters().Length == 1 ? new object[] { Argument } : null);
        }
    }

    public static ClipEvent Add(GameObject go, string trigger, string clip, string function, float at, int argument = 0)
    {
        var e = go.AddComponent<ClipEvent>();
        e.Trigger = trigger;
        e.Clip = clip;
        e.Function = function;
        e.At = at;
        e.Argument = argument;
        return e;
    }
}
