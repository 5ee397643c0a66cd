/*
 * Shows the next line of Text on each interaction, advancing only when SpeechBubbler accepts it,
 * and repeats the last line. Once count exceeds 1 after a line is accepted, fires the LookBack
 * trigger whenever the player is to the left.
 */
using UnityEngine;

public class SilverInterctableTalk : Interactable
{
    [TextArea]
    public string[] Text;

    void Start()
    {
        OnInteract += StartDialogue;
    }

    int count;

    void StartDialogue()
    {
        if (FindObjectOfType<SpeechBubbler>().Run(gameObject, Text[count]))
        {
            count++;
            // count stays at the last index.
            count = count < Text.Length ? count : Text.Length-1;
            if (count > 1 && FindObjectOfType<PlatformingController>().transform.position.x < transform.position.x)
            {
                GetComponentInParent<Animator>().SetTrigger("LookBack");
            }
        }
    }
}
