/*
 * Entrance holds a name and transition type. LocalTransition fades out, moves the player within
 * the scene, snaps the camera and fades back in, while SceneTransition hands a scene and entrance
 * name to SceneTransitionManager on trigger.
 */
using TMPro;
using System.Collections;
using UnityEngine;

public class Entrance : MonoBehaviour
{
    public string EntranceName = "1";
    public TransitionTypes transition = TransitionTypes.ZipLeft;
}   

public class LocalTransition : MonoBehaviour
{
    /// <summary>
    /// While a transition runs, further StartTransition calls are ignored until the fade-in ends.
    /// </summary>
    bool busy = false;

    public void StartTransition(Vector2 destination)
    {
        if (!busy)
            StartCoroutine(Transition(destination));
    }

    IEnumerator Transition(Vector2 destination)
    {
        busy = true;
        PlatformingController player = FindObjectOfType<PlatformingController>();
        // Blocks input for about a second of physics steps, which covers the fade-out and the
        // 0.2-second pause.
        player.Disable = 1;
        player.HMomentum = 0;
        OverlayFader fade = FindObjectOfType<OverlayFader>();
        yield return fade.Fade(Color.black, 0.65f);
        player.transform.position = destination;
        FindObjectOfType<CameraFollow>().Snap();
        yield return new WaitForSeconds(0.2f);
        yield return fade.Fade(Color.clear, 0.3f);
        busy = false;
    }
}
public class SceneTransition : MonoBehaviour
{
    public string SceneName;
    public string Entrance = "1";
    private void OnTriggerEnter2D(Collider2D collision)
    {
        SceneTransitionManager.Instance.StartTransition(SceneName, Entrance);
    }
}
