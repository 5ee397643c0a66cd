/*
 * Plays one assigned clip on this object's Animator through a PlayableGraph built in Start,
 * bypassing its controller, and releases the graph when disabled.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Animations;

[RequireComponent(typeof(Animator))]
public class PlayAnimationSample : MonoBehaviour
{
    public AnimationClip clip;
    PlayableGraph playableGraph;

    // Start is called before the first frame update
    void Start()
    {
        // Creates the graph, the director and binds them together
        playableGraph = PlayableGraph.Create();
        // Game time means Time.timeScale applies, so a screen freeze that sets it to 0 also pauses
        // the clip.
        playableGraph.SetTimeUpdateMode(DirectorUpdateMode.GameTime);
        var output = AnimationPlayableOutput.Create(playableGraph, "Animation", GetComponent<Animator>());

        // Creates a playable from an animationclip and set it as the source of the output
        AnimationClipPlayable playable = AnimationClipPlayable.Create(playableGraph, clip);
        output.SetSourcePlayable(playable);

        // Starts the graph, the Playable will start playing
        playableGraph.Play();
    }

    private void OnDisable()
    {
        // PlayableGraph holds native resources that garbage collection does not free, so it must
        // be destroyed explicitly.
        playableGraph.Destroy();  // Destroys all Playables and Outputs created by the graph.
    }
}
