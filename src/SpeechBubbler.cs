/*
 * Shows one speech bubble at a time: the text appears above the speaker for a time that grows
 * with its length, then clears.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class SpeechBubbler : MonoBehaviour
{
    public TextMeshPro Text;
    bool showing;

    /// <summary>
    /// False, and nothing shown, while a bubble is already up.
    /// </summary>
    public bool Run(GameObject speaker, string text)
    {
        if (showing) return false;
        showing = true;
        StartCoroutine(Show(speaker, text));
        return true;
    }

    /// <summary>
    /// Stays 1.5 seconds plus 0.05 per character, e.g. 3.5 seconds for 40 characters.
    /// </summary>
    IEnumerator Show(GameObject speaker, string text)
    {
        Text.transform.position = speaker.transform.position + Vector3.up;
        Text.text = text;
        yield return new WaitForSeconds(1.5f + 0.05f * text.Length);
        Text.text = "";
        showing = false;
    }
}
