using System;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The start: does the engine's part of running scene 0 and no more. Runs the frame loop until
    /// the game asks for its next scene or the frame limit passes.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var maxFrames = args.Length > 0 ? int.Parse(args[0]) : 3000;
            Scene0.Build();
            EngineLoop.RunUntil(() => EngineLoop.LastRequestedScene != null, maxFrames);

            if (!DataLoader.IsLoaded)
            {
                Console.Error.WriteLine("The game's data did not load within " + maxFrames + " frames.");
                return 1;
            }
            Console.WriteLine("Loaded; the game asked for scene " + EngineLoop.LastRequestedScene + " on its way to " + InterimGui.LoadScene);
            return 0;
        }
    }
}
