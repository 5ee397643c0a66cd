/*
 * On interaction, starts a scene change to targetScene at targetEntrance through the
 * SceneTransitionManager singleton.
 */
using UnityEngine;

public class InteractableTransition : Interactable
{
    public string targetScene;
    public string targetEntrance;

    void Start()
    {
        OnInteract += Transition;
    }

    void Transition()
    {
        SceneTransitionManager.Instance.StartTransition(targetScene, targetEntrance);
    }
}
