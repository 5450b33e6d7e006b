/*
 * Reads typed commands from standard input one line at a time, echoes each with a "> " prefix and
 * hands it to Run, which maps the first word to a Host call and parses the remaining words as
 * numbers or as a path. Scenes are registered before Launch names the first one. The loop ends on
 * end of input or on "quit", and Host.Quit runs in both cases.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The host's part: builds the scenes in code, starts at Loading and drives the frame loop with typed
// commands read from standard input, one a line.
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Host.Launch("Loading");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries drops runs of spaces, so "down  3 4" still gives three words.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped without being echoed.
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            Host.Output("> " + line.Trim());
            if (words[0] == "quit")
            {
                break;
            }
            Run(words);
        }
        Host.Quit();
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same way on any locale.
    /// </summary>
    static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

    static void Run(string[] words)
    {
        switch (words[0])
        {
            case "frames":
                // The cast truncates, so "frames 2.9" runs 2 frames.
                Host.Frames((int)Number(words[1]));
                break;
            case "wait":
                Host.Wait(Number(words[1]));
                break;
            case "down":
                Host.TouchDown(Number(words[1]), Number(words[2]));
                break;
            case "move":
                Host.TouchMove(Number(words[1]), Number(words[2]));
                break;
            case "up":
                Host.TouchUp();
                break;
            case "click":
                string path = string.Join(" ", words.Skip(1));
                Host.Output(Host.Click(path) ? "clicked " + path : "no active button at " + path);
                break;
            case "scroll":
                // Every word between the command and the last one forms the view path, so "scroll
                // Song List -1" scrolls "Song List" by -1.
                string view = string.Join(" ", words.Skip(1).Take(words.Length - 2));
                Host.Output(Host.Scroll(view, Number(words[words.Length - 1])) ? "scrolled " + view : "no scroll view at " + view);
                break;
            case "tree":
                Host.Output("scene " + Host.ActiveScene);
                foreach (string row in Tree.Rows(words.Length > 1 ? string.Join(" ", words.Skip(1)) : null))
                {
                    Host.Output(row);
                }
                break;
            case "pause":
                Host.Pause(true);
                break;
            case "resume":
                Host.Pause(false);
                break;
            default:
                Host.Output("unknown command " + words[0]);
                break;
        }
    }
}
