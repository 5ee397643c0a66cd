/*
 * Runs the credits as a timed sequence: a fixed list of lines, a thank-you heading, then supporter
 * names read from a comma-separated text asset and shuffled. A small pool of TextMeshPro objects
 * parented to the camera is reused round-robin. Each line animates in its own coroutine, so
 * several lines can be on screen at once.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class CreditsRunner : MonoBehaviour
{
    public TextMeshPro[] Texts;
    int count;
    public TextAsset Patreons;
    public Color TextColor;

    CreditsParser patreonParser;

    /// <summary>
    /// The shared counter advances before indexing, so with three texts the calls return 1, 2, 0,
    /// 1, and so on. Supporter lines start every 1.15 s and live about 2.75 s (1 s rise, 0.75 s
    /// hold, 1 s fade), so about three can be on screen together.
    /// </summary>
    public TextMeshPro Next { get { return Texts[++count % Texts.Length]; } }
    string[] Developers
    {
        get
        {
            return new string[] { "Created by", "Pixel Forge", "Grey Lantern", "Quiet Harbor", "Moss Wanderer", "Velvet Dawn" };
        }
    }

    void Start()
    {
        // Reaching the credits clears the game, which offers hard mode in the main menu.
        PlayerPrefs.SetInt("cleared", 1);
        // A failure here is logged, and Start still goes on to launch the credits.
        try
        {
            patreonParser = new CreditsParser(Patreons);
        }
        catch(System.Exception e)
        {
            Debug.LogException(e);
        }
        StartCoroutine(RunCredits());
        foreach (var t in Texts)
        {
            t.transform.SetParent(Camera.main.transform);
            // Parks each text far off to one side of the camera until Show moves it into view.
            t.transform.localPosition = new Vector3(100, 100);
        }
    }

    IEnumerator RunCredits()
    {
        yield return new WaitForSeconds(2);

        foreach (string s in Developers)
        {
            StartCoroutine(Show(1.75f, Next, s));
            yield return new WaitForSeconds(2.5f);
        }

        yield return new WaitForSeconds(1);

        StartCoroutine(Show(1f, Next, "A Special thanks to all of our Patreons!"));

        yield return new WaitForSeconds(1.5f);

        foreach (string s in patreonParser.GetRandom())
        {
            StartCoroutine(Show(0.75f, Next, s));
            yield return new WaitForSeconds(1.15f);
        }
    }

    IEnumerator Show(float duration, TextMeshPro uiText, string text)
    {
        Vector3 start = new Vector3(0, -2, 10);
        Vector3 end = new Vector3(0, 2, 10);
        Vector3 fadeEnd = new Vector3(0, 4, 10);

        uiText.transform.localPosition = start;
        uiText.text = text;
        uiText.color = TextColor;

        for (float t = 0; t < 1; t += Time.deltaTime)
        {
            // Ease-out curve: at t = 0.5 it gives 1 - 0.25 = 0.75, so three quarters of the rise
            // happens in the first half second.
            uiText.transform.localPosition = Vector3.Lerp(start, end, 1 - (1 - t) * (1 - t));
            yield return null;
        }

        uiText.transform.localPosition = end;

        yield return new WaitForSeconds(duration);

        for (float t = 0; t < 1; t += Time.deltaTime)
        {
            uiText.color = Color.Lerp(TextColor, Color.clear, t);
            // Fades and drifts up to y 4 over about a second; afterwards the colour is forced
            // clear because the loop stops just short of t = 1.
            uiText.transform.localPosition = Vector3.Slerp(end, fadeEnd, t);
            yield return null;
        }

        uiText.color = Color.clear;
    }
}

public class CreditsParser
{
    List<string> names;

    public CreditsParser(TextAsset textAsset)
    {
        Parse(textAsset);
    }

    void Parse(TextAsset textAsset)
    {
        // Splits on commas, trims whitespace and sorts; GetRandom later reorders this same list.
        names = textAsset.text.Split(',').Select(s => s.Trim()).OrderBy(s => s).ToList();
    }

    public IEnumerable<string> GetRandom()
    {
        // In-place Fisher–Yates shuffle: each slot from the end swaps with a random index at or
        // below it (the int Range excludes its max, hence i + 1). The stored list itself is
        // returned, so each call reshuffles it.
        for (int i = names.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            var temp = names[i];
            names[i] = names[j];
            names[j] = temp;
        }
        return names;
    }
}
