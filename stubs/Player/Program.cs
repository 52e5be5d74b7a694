// The start: loads a scene by name (default: the splash), then reads the Player's commands.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Player.Start(args.Length > 0 ? args[0] : "Splash");
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            try
            {
                Player.Run(line);
            }
            catch (ArgumentException e)
            {
                Console.WriteLine("? " + e.Message);
            }
        }
        // The end of the input ends the game, as quit does.
        if (!Engine.QuitRequested) Application.Quit();
        return 0;
    }
}
