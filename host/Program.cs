// The start of the game (Unity's part): loads scene 0, runs the frame loop and prints the log. Each line of
// standard input names a GameObject that the player clicks; the end of input quits the application.
// Written for this project.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;

namespace GameHost
{
    public static class Program
    {
        /// <summary>Game time run after the start and after each click.</summary>
        const float SettleSeconds = 5f;

        public static void Main()
        {
            Console.WriteLine("Data folder: " + Host.DataFolder);
            Scenes.Register();
            SceneManager.LoadScene(0);
            Host.Run(SettleSeconds);
            string line;
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                GameObject target = GameObject.Find(line);
                if (target == null)
                {
                    Console.WriteLine("> no active GameObject named '" + line + "'");
                    continue;
                }
                Console.WriteLine(Scenes.Click(target) ? "> click " + line : "> nothing on '" + line + "' takes a click");
                Host.Run(SettleSeconds);
            }
            Host.Quit();
        }
    }
}
