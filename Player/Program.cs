using System;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The start: plays the engine's and the device's part. Builds the splash scene, runs frames, and reads one
    /// command a line from standard input until `quit` or the end of the input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scenes.Start();
            Commands commands = new Commands(Console.Out);
            string line;
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                commands.Run(line);
            }
            if (!EngineHost.QuitRequested)
            {
                Application.Quit();
            }
            return 0;
        }
    }
}
