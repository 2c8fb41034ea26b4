using System;
using UnityEngine;

/// <summary>
/// Starts the game: registers the scenes, loads the Menu and plays typed commands.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Engine.RunConsole("Menu", Console.In);
    }
}
