using UnityEngine;
using Yarn.Unity;

public class InteractableDialoguestarter : Interactable
{
    public TextAsset YarnFile;
    public string StartNode;

    void Start()
    {
        OnInteract += StartDialogue;
    }

    void StartDialogue()
    {
        // The collider is off during dialogue so it cannot be opened again, and comes back when
        // that dialogue ends.
        GetComponent<Collider2D>().enabled = false;
        DialogueRunner runner = FindObjectOfType<DialogueRunner>();
        if (YarnFile)
            runner.AddScript(YarnFile);
        runner.startNode = StartNode;
        runner.StartDialogue();
        DialogueUI.OnEndDialogueOnce += (a,b)=>
        {
            // Checks Unity's destroyed state, since the object may be gone before the dialogue
            // ends.
            if (this) GetComponent<Collider2D>().enabled = true;
        };
    }
}
