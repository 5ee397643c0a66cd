/*
 * Moves between scenes. StartTransition fades the scene out, keeps the entrance name and loads the
 * next scene; that scene's own manager then puts the player at the Entrance of that name, snaps
 * the camera and brings the view back as the entrance's TransitionTypes says.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneTransitionManager : MonoBehaviour
{
    public static SceneTransitionManager Instance { get; private set; }
    /// <summary>
    /// The entrance waiting for the next scene's manager, or null.
    /// </summary>
    static string pendingEntrance;

    public bool Busy { get; private set; }
    /// <summary>
    /// How far the overlay has slid off the screen during a zip, from 0 to -1 (left) or 1 (right).
    /// </summary>
    public float Slide { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (pendingEntrance != null)
            StartCoroutine(Enter());
    }

    /// <summary>
    /// Ignored while a transition runs.
    /// </summary>
    public void StartTransition(string scene, string entrance)
    {
        if (!Busy)
            StartCoroutine(Leave(scene, entrance));
    }

    IEnumerator Leave(string scene, string entrance)
    {
        Busy = true;
        var fader = FindObjectOfType<OverlayFader>();
        if (fader)
            yield return fader.Fade(Color.black, 0.5f);
        pendingEntrance = entrance;
        SceneManager.LoadScene(scene);
    }

    IEnumerator Enter()
    {
        Busy = true;
        var entrance = System.Array.Find(FindObjectsOfType<Entrance>(), e => e.EntranceName == pendingEntrance);
        pendingEntrance = null;
        var player = FindObjectOfType<PlatformingController>();
        if (entrance && player)
        {
            player.transform.position = entrance.transform.position;
            player.HMomentum = 0;
            player.VMomentum = 0;
        }
        FindObjectOfType<CameraFollow>()?.Snap();

        var fader = FindObjectOfType<OverlayFader>();
        if (fader)
        {
            fader.Color = Color.black;
            var type = entrance ? entrance.transition : TransitionTypes.Fade;
            if (type == TransitionTypes.Fade)
            {
                yield return fader.Fade(Color.clear, 0.5f);
            }
            else if (type != TransitionTypes.none)
            {
                float side = type == TransitionTypes.ZipLeft ? -1 : 1;
                for (float t = 0; t < 0.3f; t += Time.deltaTime)
                {
                    Slide = side * t / 0.3f;
                    yield return null;
                }
                Slide = 0;
            }
            fader.Color = Color.clear;
        }
        Busy = false;
    }
}
