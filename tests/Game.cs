using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's stand-in is one process-wide player loop: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays a scene through the example, as the host does; quitting unloads the scene, so that no tracker
// thread outlives the test.
public abstract class Game : IDisposable
{
    readonly TextWriter Console0 = Console.Out;
    protected readonly StringWriter Output = new StringWriter();

    protected Game()
    {
        Console.SetOut(Output);
        PlayerPrefs.SetInt("LevelUnlocked", 1);
        Scenes.Register();
    }

    public void Dispose()
    {
        Host.Quit();
        Console.SetOut(Console0);
    }

    protected string Play(params string[] commands) => string.Join("\n", commands.Select(Commands.Run));

    // The line of `show` for the object at that path.
    protected string Shown(string path) => Commands.Run("show").Split('\n').FirstOrDefault(l => l.StartsWith(path + " "));

    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    protected static GameManager Manager => GameManager.Instance;
}
