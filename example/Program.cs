/*
 * Registers both scene builders, loads MainMenu, runs one frame, then reads commands from standard
 * input until quit, end of input, or the application stops. Each accepted command advances the
 * engine and prints the screen. A wrong command or a wrong number of words prints "? " with the
 * line and skips the print.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The host's stand-in: Unity would load these scripts; here the scenes MainMenu and Level1 are played
/// from commands on standard input, one a line, and the screen is printed as text after each.
/// </summary>
public static class Program
{
    public static void Main()
    {
        EngineHost.Reset();
        EngineHost.RegisterScene("MainMenu", MainMenuScene.Build);
        EngineHost.RegisterScene("Level1", Level1Scene.Build);
        EngineHost.LoadScene("MainMenu");
        // One frame runs Start on the new scene before the first print.
        EngineHost.Frame();
        var printer = new ScreenPrinter();
        Console.WriteLine("Commands: wait S | mouse X Y | press Shoot|Reload|Weapon1|Weapon2|Weapon3|Pause | click | quit");
        printer.Print();
        string line;
        while (EngineHost.IsRunning && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            switch (words[0])
            {
                case "wait" when words.Length == 2:
                    // Invariant culture makes "0.5" parse the same in every locale; Run rounds 0.5
                    // s to 30 frames at 60 a second.
                    EngineHost.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "mouse" when words.Length == 3:
                    EngineHost.MousePosition = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                    break;
                case "press" when words.Length == 2:
                    // Press marks the action for the next frame, so the frame that follows is the
                    // one that sees it.
                    EngineHost.Press(words[1]);
                    EngineHost.Frame();
                    break;
                case "click":
                    EngineHost.Click();
                    EngineHost.Frame();
                    break;
                case "quit":
                    return;
                default:
                    Console.WriteLine("? " + line);
                    continue;
            }
            printer.Print();
        }
        if (!EngineHost.IsRunning)
        {
            Console.WriteLine("The application quit.");
        }
    }
}
