// The host's part: starts a scene (demo, menu or a level 1 to 7) and plays it with the commands on
// standard input, one a line. At the end of input it quits.
using System;
using UnityEngine;

Scenes.Register();
Scenes.Load(args.Length > 0 ? args[0] : "menu");
string line;
while ((line = Console.ReadLine()) != null)
{
    try
    {
        string output = Commands.Run(line);
        if (output.Length > 0)
        {
            Console.WriteLine(output);
        }
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + e.Message);
    }
}
Host.Quit();
