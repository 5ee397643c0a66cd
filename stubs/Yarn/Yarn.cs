// Stand-in for Yarn Spinner: runs the nodes of yarn text a line at a time, each shown through DialogueUI and advanced by Jump or Fire1.
using System;
using System.Collections.Generic;
using UnityEngine;

// Global, as MyInput reaches it with no using of Yarn.Unity; code that uses Yarn.Unity finds it too.
public static class DialogueUI
{
    public static bool Running { get; internal set; }
    public static event Action<string, string> OnEndDialogueOnce;
    public static event Action<string> LineShown;

    internal static void Show(string line) => LineShown?.Invoke(line);

    internal static void End(string node, bool raise)
    {
        Running = false;
        var ended = OnEndDialogueOnce;
        OnEndDialogueOnce = null;
        if (raise)
            ended?.Invoke(node, "end");
    }
}

namespace Yarn.Unity
{
    public class DialogueRunner : MonoBehaviour
    {
        public string startNode = "Start";

        readonly Dictionary<string, List<string>> nodes = new Dictionary<string, List<string>>();
        List<string> lines;
        int next;
        string jump;
        float shownAt;

        public void AddScript(TextAsset asset)
        {
            string title = null;
            List<string> body = null;
            foreach (var raw in asset.text.Split('\n'))
            {
                var line = raw.Trim();
                if (body == null)
                {
                    if (line.StartsWith("title:"))
                        title = line.Substring(6).Trim();
                    else if (line == "---")
                        nodes[title] = body = new List<string>();
                }
                else if (line == "===")
                    body = null;
                else if (line.Length > 0 && !line.StartsWith("//"))
                    body.Add(line);
            }
        }

        public void StartDialogue()
        {
            DialogueUI.Running = true;
            Go(startNode);
        }

        void Go(string node)
        {
            jump = null;
            next = 0;
            if (!nodes.TryGetValue(node, out lines))
            {
                Debug.LogError("No dialogue node named " + node);
                End(true);
                return;
            }
            Advance();
        }

        void Advance()
        {
            if (jump != null)
            {
                Go(jump);
                return;
            }
            if (next == lines.Count)
            {
                End(true);
                return;
            }
            var line = lines[next++];
            // A [[text|Node]] line is shown as a plain line and followed on the next press,
            // whereas Yarn Spinner offers such lines as choices to pick; <<commands>> are not run
            // here but shown as text.
            if (line.StartsWith("[[") && line.EndsWith("]]"))
            {
                var parts = line.Substring(2, line.Length - 4).Split('|');
                if (parts.Length == 1)
                {
                    Go(parts[0].Trim());
                    return;
                }
                jump = parts[1].Trim();
                line = parts[0].Trim();
            }
            shownAt = Time.realtimeSinceStartup;
            DialogueUI.Show(line);
        }

        void End(bool raise)
        {
            lines = null;
            DialogueUI.End(startNode, raise);
        }

        void Update()
        {
            if (lines != null && Time.realtimeSinceStartup > shownAt && (Input.GetButtonDown("Jump") || Input.GetButtonDown("Fire1")))
                Advance();
        }

        // A runner destroyed mid-dialogue (a scene load) must not leave the player held by Running.
        void OnDisable()
        {
            if (lines != null)
                End(false);
        }
    }
}
