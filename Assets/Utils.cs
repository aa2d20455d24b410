/*
 * Static helpers: a search by name among a transform's children, a quadratic Bézier point, and a
 * shader or float shader parameter set on all renderers under an object.
 */
using UnityEngine;

public static class Utils
{
    /// <summary>
    /// Returns the first child with that name, inactive ones included. A recursive search goes
    /// through the whole subtree, each child before its own children.
    /// </summary>
    public static Transform GetChild(Transform parent, string name, bool recursive = false)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            // Names are compared exactly, case included.
            if (child.name == name)
            {
                return child;
            }
            if (recursive)
            {
                // A match deep inside child i is returned before child i + 1 is checked.
                Transform found = GetChild(child, name, true);
                if (found != null)
                {
                    return found;
                }
            }
        }

        return null;
    }

    public static Vector3 QuadraticBezier(Vector3 p0, Vector3 p1, Vector3 p2, float t)
    {
        float u = 1.0f - t;
        // t = 0 gives p0 and t = 1 gives p2; t = 0.5 gives a quarter of p0, half of p1 and a
        // quarter of p2. t is not clamped.
        return u * u * p0 + 2.0f * u * t * p1 + t * t * p2;
    }

    public static void SetShaderInChildren(GameObject go, Shader shader)
    {
        // GetComponentsInChildren includes go's own renderers and, by default, skips inactive
        // objects.
        foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
        {
            renderer.material.shader = shader;
        }
    }

    public static void SetShaderParamInChildren(GameObject go, string name, float value)
    {
        foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
        {
            renderer.material.SetFloat(name, value);
        }
    }
}
