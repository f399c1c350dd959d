/*
 * Reads one typed line at a time, echoes it, and turns it into an action on the running game. The
 * actions are waiting, printing the display or the last GUI frame, pressing a GUI control,
 * touching or typing on an object found by path, sending a key or pause event, and quitting. Input
 * commands then run a few frames so their result shows before the next command. Missing arguments
 * and unparsable numbers are reported as error lines instead of ending the session; other
 * exceptions pass up to the caller.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Player
{
    /// <summary>The typed commands: what a player does to the device, and what they see on it.</summary>
    public class Commands
    {
        /// <summary>Frames run after a touch, so its handlers and the next frame's updates take effect.</summary>
        private const int FramesAfterInput = 3;

        /// <summary>
        /// Every echo, listing and error goes to this writer.
        /// </summary>
        private readonly TextWriter m_out;

        public Commands(TextWriter output)
        {
            m_out = output;
        }

        public void Run(string line)
        {
            // Words are split on spaces with empty entries dropped, so repeated spaces never
            // produce empty words.
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped without an echo.
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return;
            }
            m_out.WriteLine("> " + line.Trim());
            try
            {
                switch (words[0])
                {
                    case "wait":
                        // InvariantCulture makes "wait 1.5" mean one and a half seconds whatever
                        // the machine's locale.
                        EngineHost.RunFor(float.Parse(Arg(words, 1), CultureInfo.InvariantCulture));
                        break;
                    case "screen":
                        Screen();
                        break;
                    case "gui":
                        foreach (string item in GUI.LastFrame)
                        {
                            m_out.WriteLine("  " + item);
                        }
                        break;
                    case "press":
                        GUI.Press(Rest(words, 1));
                        // Press runs one frame so the GUI can take the press, fails if nothing
                        // drawn took it, then runs the remaining two frames, three in all like the
                        // touch commands. On failure only that first frame has run.
                        Frames(1);
                        if (GUI.DropUntakenPresses())
                        {
                            throw new ArgumentException("no enabled button or toggle '" + Rest(words, 1) + "' drawn");
                        }
                        Frames(FramesAfterInput - 1);
                        break;
                    case "tap":
                        Touch.Tap(Find(Arg(words, 1)));
                        Frames(FramesAfterInput);
                        break;
                    case "drag":
                        Touch.Drag(Find(Arg(words, 1)), float.Parse(Arg(words, 2), CultureInfo.InvariantCulture), float.Parse(Arg(words, 3), CultureInfo.InvariantCulture));
                        Frames(FramesAfterInput);
                        break;
                    case "type":
                        // Everything after the target is typed, so "type Name hello world" types
                        // "hello world".
                        Touch.Type(Find(Arg(words, 1)), Rest(words, 2));
                        Frames(FramesAfterInput);
                        break;
                    case "key":
                        Touch.Key(Arg(words, 1));
                        Frames(FramesAfterInput);
                        break;
                    case "pause":
                    case "resume":
                        // Both words send OnApplicationPause: true for pause and false for resume.
                        EngineHost.Broadcast("OnApplicationPause", words[0] == "pause");
                        Frames(FramesAfterInput);
                        break;
                    case "quit":
                        Application.Quit();
                        break;
                    default:
                        m_out.WriteLine("error: unknown command '" + words[0] + "' (wait, screen, gui, press, tap, drag, type, key, pause, resume, quit)");
                        break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                m_out.WriteLine("error: " + e.Message);
            }
        }

        /// <summary>
        /// Throws an error that names the command, so "drag Foo 10" reports missing argument 3 for
        /// drag.
        /// </summary>
        private static string Arg(string[] words, int index)
        {
            if (index >= words.Length)
            {
                throw new ArgumentException("missing argument " + index + " for " + words[0]);
            }
            return words[index];
        }

        private static string Rest(string[] words, int index)
        {
            // Joins the remaining words with single spaces, so runs of spaces inside the text
            // collapse to one. Past the end it gives an empty string.
            return string.Join(" ", words.Skip(index));
        }

        private static void Frames(int count)
        {
            // Stops early once a quit is requested, so no frame runs after the game has asked to
            // quit.
            for (int i = 0; i < count && !EngineHost.QuitRequested; i++)
            {
                EngineHost.Frame();
            }
        }

        /// <summary>
        /// Finds an active object by its path from the root, or by the end of its path; PATH#N takes the N-th
        /// (from 1) of the objects that match, in the order `screen` lists them.
        /// </summary>
        public static GameObject Find(string path)
        {
            // Only a path with one # followed by an integer takes the counted route. Anything
            // else, such as "A#B" or "A#1#2", goes whole to GameObject.Find.
            string[] parts = path.Split('#');
            // For Label#2, the active objects under every root whose path is Label or ends in
            // /Label are listed and the second is taken. An N of 0 or below skips nothing and
            // gives the first; an N past the count gives null.
            GameObject found = parts.Length == 2 && int.TryParse(parts[1], out int n)
                ? UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).SelectMany(Matches(parts[0])).Skip(n - 1).FirstOrDefault()
                : GameObject.Find(path);
            if (found == null)
            {
                throw new ArgumentException("nothing active at '" + path + "'");
            }
            return found;
        }

        /// <summary>The active objects under a root whose path is the given path or ends with it, in hierarchy order.</summary>
        private static Func<Transform, System.Collections.Generic.IEnumerable<GameObject>> Matches(string path)
        {
            // The / before the path stops names that merely end the same way from matching, so
            // Label doesn't match MyLabel.
            return root => root.GetComponentsInChildren<Transform>().Select(t => t.gameObject)
                .Where(go => go.HierarchyPath() == path || go.HierarchyPath().EndsWith("/" + path));
        }

        /// <summary>Prints what the display shows: each active text and button, by path.</summary>
        private void Screen()
        {
            foreach (string row in Display.Rows())
            {
                m_out.WriteLine("  " + row);
            }
        }
    }
}
