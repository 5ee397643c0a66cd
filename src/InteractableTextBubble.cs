/*
 * On interaction, shows Text in a speech bubble over this object through SpeechBubbler.
 */
using UnityEngine;

public class InteractableTextBubble : Interactable
{
    [TextArea]
    public string Text;

    void Start()
    {
        OnInteract += StartDialogue;
    }

    void StartDialogue()
    {
        FindObjectOfType<SpeechBubbler>().Run(gameObject, Text);
    }
}
