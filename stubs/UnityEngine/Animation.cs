// Stand-in for Unity's Animator, AnimationClip and the Playables API: keeps parameters and the state played, animates nothing.
using System.Collections.Generic;
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public string State { get; internal set; }

        public void Play(string stateName) => State = stateName;
        /// <summary>
        /// A trigger stays at 1 until ResetTrigger in this stub, whereas in Unity a transition that
        /// uses the trigger clears it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = 1;
        public void ResetTrigger(string name) => parameters[name] = 0;
        public void SetBool(string name, bool value) => parameters[name] = value ? 1 : 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public bool GetBool(string name) => GetFloat(name) != 0;
        public bool GetTrigger(string name) => GetFloat(name) != 0;
        public float GetFloat(string name) => parameters.GetValueOrDefault(name);
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }
}

namespace UnityEngine.Playables
{
    public enum DirectorUpdateMode { DSPClock, GameTime, UnscaledGameTime, Manual }

    public struct PlayableGraph
    {
        internal class Links { public Animator Animator; public AnimationClip Clip; }
        internal Links links;

        public static PlayableGraph Create() => new PlayableGraph { links = new Links() };
        /// <summary>
        /// The mode is ignored here, while in Unity it sets how the graph's time advances.
        /// </summary>
        public void SetTimeUpdateMode(DirectorUpdateMode mode) { }
        public void Destroy() => links = null;

        public void Play()
        {
            if (links != null && links.Animator && links.Clip)
                links.Animator.State = links.Clip.name;
        }
    }
}

namespace UnityEngine.Animations
{
    using UnityEngine.Playables;

    public struct AnimationClipPlayable
    {
        internal AnimationClip Clip;

        public static AnimationClipPlayable Create(PlayableGraph graph, AnimationClip clip) => new AnimationClipPlayable { Clip = clip };
    }

    public struct AnimationPlayableOutput
    {
        PlayableGraph.Links links;

        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target)
        {
            graph.links.Animator = target;
            return new AnimationPlayableOutput { links = graph.links };
        }

        public void SetSourcePlayable(AnimationClipPlayable playable) => links.Clip = playable.Clip;
    }
}
