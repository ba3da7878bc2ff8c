using System;
using UnityEngine;

/// <summary>
/// Does Unity's part for the play screen: builds the scene, runs frames, turns typed commands into clicks and keys.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Console.WriteLine("Onet play screen. Prefs file: " + PlayerPrefs.filePath);
        OnetScene scene = OnetScene.Build();
        Engine.RunFrame(OnetScene.FRAME);
        Console.WriteLine(scene.Screen());

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") return;

            string said = scene.Command(words);
            if (said != null) Console.WriteLine(said);
            Console.WriteLine(scene.Screen());
            if (Application.loadedLevelName != null)
            {
                Console.WriteLine("The menu scene \"" + Application.loadedLevelName + "\" is asked for: the play screen ends.");
                return;
            }
        }
    }
}
