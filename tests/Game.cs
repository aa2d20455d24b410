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
        Host.Webcam(new Color32[640 * 480]);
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

    protected static void Level(int level = 1) => Scenes.Load(level.ToString());

    // Opens the build panel (the BuildButton's target), picks the prefab, places it and waits.
    protected GameObject Build(string prefab, int x, int z, float wait = 2.5f)
    {
        Play("call BuildPanel SetActive true", "call BuildPanel Select " + prefab, $"click {x} 0 {z}", "wait " + wait);
        return Host.Objects.LastOrDefault(o => o.name == prefab + "(Clone)");
    }

    // A unit that joins the game as CallWave adds its enemies.
    protected static GameObject Add(string prefab, float x, float z)
    {
        var go = (GameObject)UnityEngine.Object.Instantiate(Scenes.Prefabs[prefab], new Vector3(x, 0, z), Quaternion.identity);
        Manager.AddObject(go);
        return go;
    }

    // A click on the top of the object's box.
    protected static string ClickOn(GameObject go)
    {
        Bounds b = go.GetComponent<Collider>().bounds;
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "click {0} {1} {2}", b.center.x, b.max.y, b.center.z);
    }

    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    protected static GameManager Manager => GameManager.Instance;
}
