// The host's part: the player's input and what the screen shows, as text commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns one line of text into an action on the running scene, or into a text report of it.
/// </summary>
public static class Commands
{
    public static string Run(string line)
    {
        // Runs of spaces count as one separator, so a blank line yields no words and returns an
        // empty string; a command missing an argument throws when w is indexed.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w.Length == 0 ? "" : w[0])
        {
            case "":
                return "";
            case "wait":
                Host.Wait(Number(w[1]));
                return "";
            case "key":
                Host.Press(Enum.Parse<KeyCode>(w[1]));
                return "";
            case "click":
                // Takes a world point, e.g. click 0 0 0, and clicks wherever the main camera shows
                // that point on screen.
                Host.Click(Camera.main.WorldToScreenPoint(new Vector3(Number(w[1]), Number(w[2]), Number(w[3]))));
                return "";
            case "call":
                Call(w[1], w[2], w.Length > 3 ? w[3] : null);
                // One frame is played after the call so that its effects show up.
                Host.Frame();
                return "";
            case "spot":
                Host.Webcam(Spot(int.Parse(w[1]), int.Parse(w[2])));
                return "";
            case "line":
                Drawing.DrawLine(new Vector2(Number(w[1]), Number(w[2])), new Vector2(Number(w[3]), Number(w[4])));
                // Reports the last entry of Host.Drawn, with its items joined by spaces.
                return string.Join(" ", Host.Drawn[Host.Drawn.Count - 1]);
            case "show":
                return Show();
            default:
                return "unknown command: " + line;
        }
    }

    /// <summary>
    /// Invariant culture, so 2.5 parses with a dot whatever the machine's locale.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // What a UI button does: the method of the object, or of the first of its components that has it.
    // The active object of that name comes first; a button's wired target may be hidden.
    static void Call(string objectName, string method, string arg)
    {
        // OrderBy is stable, so among objects that are equally active, the first one in
        // Host.Objects wins.
        GameObject go = Host.Objects.Where(o => o.name == objectName).OrderBy(o => !o.activeInHierarchy).FirstOrDefault()
            ?? throw new ArgumentException("no object " + objectName);
        // Only methods taking exactly this many parameters match; with an argument, a
        // one-parameter overload is picked and any zero-parameter one is skipped.
        int count = arg == null ? 0 : 1;
        // The GameObject itself is tried before its components, so call X SetActive false reaches
        // GameObject.SetActive.
        foreach (object target in new object[] { go }.Concat(ComponentsOf(go)))
        {
            MethodInfo m = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(mi => mi.Name == method && mi.GetParameters().Length == count);
            if (m != null)
            {
                Host.Invoke(m, target, count == 0 ? null : new[] { Arg(m.GetParameters()[0].ParameterType, arg) });
                return;
            }
        }
        throw new ArgumentException("no method " + method + " on " + objectName);
    }

    /// <summary>
    /// Only the components on go itself, not those on its children.
    /// </summary>
    static IEnumerable<Component> ComponentsOf(GameObject go) => go.GetComponentsInChildren<Component>().Where(c => c.gameObject == go);

    static object Arg(Type type, string arg)
    {
        if (type == typeof(bool))
            return bool.Parse(arg);
        if (type == typeof(int))
            return int.Parse(arg);
        if (type == typeof(float))
            return Number(arg);
        if (type == typeof(Vector3))
        {
            // Written as x,y,z, e.g. 1,0,2.5.
            float[] v = arg.Split(',').Select(Number).ToArray();
            return new Vector3(v[0], v[1], v[2]);
        }
        // Any other type names an object, looked up first among the loaded scene's prefabs and
        // then among scene objects; e.g. call BuildPanel Select Barracks passes the Barracks
        // prefab.
        GameObject go = Scenes.Prefabs.TryGetValue(arg, out GameObject prefab) ? prefab : Host.Objects.FirstOrDefault(o => o.name == arg);
        // A GameObject parameter gets the object as is, and any other type gets its component of
        // that type; if nothing has that name, the GameObject case gets null and the others throw.
        return type == typeof(GameObject) ? go : go.GetComponent(type);
    }

    // A black frame with a white 16 x 16 square at pixel (x, y).
    static Color32[] Spot(int x, int y)
    {
        var frame = new Color32[640 * 480];
        // The loop bounds clip the square at the frame's right and bottom edges: x = 630 fills
        // only columns 630 to 639.
        for (int j = y; j < Math.Min(y + 16, 480); j++)
            for (int i = x; i < Math.Min(x + 16, 640); i++)
                frame[j * 640 + i] = new Color32(255, 255, 255, 255);
        return frame;
    }

    static string Show()
    {
        var lines = new List<string>();
        // Each active object gives one line: its path from the root, its world position, its scale
        // only when that is not 1, then notes on its components.
        foreach (GameObject go in Host.Objects.Where(o => o.activeInHierarchy))
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
                path = t.name + "/" + path;
            string s = path + " " + go.transform.position;
            Vector3 scale = go.transform.localScale;
            if (scale.x != 1f || scale.y != 1f || scale.z != 1f)
                s += " scale " + scale;
            foreach (Component c in ComponentsOf(go))
            {
                // The first matching case wins, so each component adds at most one note; an
                // enabled renderer or an interactable button adds nothing, and a health percent of
                // 0.5 shows as health 50%.
                s += c switch
                {
                    Text t => " \"" + t.text.Replace('\n', ' ') + "\"",
                    GUIText t => " \"" + t.text + "\"",
                    Slider slider => " value " + F(slider.value),
                    Image image => " fill " + F(image.fillAmount),
                    Health health => " health " + F(health.GetPercent() * 100f) + "%",
                    Light light => " light " + F(light.intensity),
                    MeshFilter filter when filter.sharedMesh != null => " mesh " + filter.sharedMesh.vertexCount,
                    Renderer renderer when !renderer.enabled => " hidden",
                    Button button when !button.interactable => " locked",
                    Animator animator => " " + Host.State(animator),
                    _ => "",
                };
            }
            lines.Add(s);
        }
        return string.Join("\n", lines);
    }

    /// <summary>
    /// At most two decimals, with trailing zeros dropped: 0.5 gives 0.5 and 2 gives 2.
    /// </summary>
    static string F(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);
}
