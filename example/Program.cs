/*
 * Drives the forest scene from typed commands until input ends or "quit" is entered. Each accepted
 * command runs time forward: a button press for one frame, or "wait" for the given seconds. The
 * state is printed once after the opening and then after each accepted command. Rejected input
 * prints the usage instead and changes nothing.
 */
using System;
using System.Globalization;
using MelvaTor;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The host's part: builds the scene, runs frames of 1/30 s, turns typed commands into the
    /// Rewired buttons the game reads, and prints what the game shows after each command.
    /// </summary>
    public static class Program
    {
        private const float Frame = 1f / 30f;
        private const string Usage = "commands: next | prev | interact | cancel | wait <seconds> | quit";

        public static void Main()
        {
            ForestScene scene = ForestScene.Build();

            scene.RunOpening(Frame);
            Print(scene);

            string line;
            // ReadLine returns null at end of input, which ends the loop the same way quit does.
            while ((line = Console.ReadLine()) != null)
            {
                // RemoveEmptyEntries lets runs of spaces separate words; a blank line leaves no
                // words and is skipped.
                string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                string command = words[0].ToLowerInvariant();
                if (command == "quit")
                    break;

                // Button commands must stand alone, so "next 2" falls to the usage line. Wait
                // parses with the invariant culture so "1.5" works in any locale, and a negative
                // time is rejected.
                if (command == "next" && words.Length == 1)
                    ForestScene.Press(ForestScene.ButtonNext, Frame);
                else if (command == "prev" && words.Length == 1)
                    ForestScene.Press(ForestScene.ButtonPrevious, Frame);
                else if (command == "interact" && words.Length == 1)
                    ForestScene.Press(ForestScene.ButtonInteract, Frame);
                else if (command == "cancel" && words.Length == 1)
                    ForestScene.Press(ForestScene.ButtonCancel, Frame);
                else if (command == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0)
                    Host.Run(seconds, Frame);
                else
                {
                    Console.WriteLine(Usage);
                    // Skipping Print keeps the state output to commands that actually ran time
                    // forward.
                    continue;
                }
                Print(scene);
            }
        }

        private static void Print(ForestScene scene)
        {
            ForestArea area = scene.currentArea;
            // The area shows "-" whenever no area is current.
            Console.WriteLine($"[{Time.time:0.0}s] area: {(area ? area.name : "-")} | health: {scene.HpView.text} | inspiration: {scene.InspiredView.text} | travellers: {scene.TravelersView.text}");
            foreach (string subtitle in scene.subtitlesShown)
                Console.WriteLine("  subtitle: " + subtitle);
        }
    }
}
