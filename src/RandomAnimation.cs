/*
 * Plays one clip picked at random through a PlayableGraph, then destroys the whole object once
 * that clip's length has passed.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Animations;

[RequireComponent(typeof(Animator))]
public class RandomAnimation : MonoBehaviour
{
    public AnimationClip[] clips;
    PlayableGraph playableGraph;

    // Start is called before the first frame update
    void Start()
    {
        // Creates the graph, the director and binds them together
        playableGraph = PlayableGraph.Create();
        playableGraph.SetTimeUpdateMode(DirectorUpdateMode.GameTime);
        var output = AnimationPlayableOutput.Create(playableGraph, "Animation", GetComponent<Animator>());

        // Creates a playable from an animationclip and set it as the source of the output
        var clip = clips[Random.Range(0, clips.Length)];
        AnimationClipPlayable playable = AnimationClipPlayable.Create(playableGraph, clip);
        output.SetSourcePlayable(playable);

        // Starts the graph, the Playable will start playing
        playableGraph.Play();

        // The delay runs in scaled time, so freezes stretch the object's lifetime along with the
        // clip.
        Destroy(gameObject, clip.length);
    }

    private void OnDisable()
    {
        playableGraph.Destroy();  // Destroys all Playables and Outputs created by the graph.
    }
}
