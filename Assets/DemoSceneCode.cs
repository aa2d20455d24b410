/*
 * Cycles through ten effect prefabs in a demo scene. Z and X step the shared index i backward or
 * forward, wrapping within 0 to 9, and C replays the current entry. Each choice instantiates
 * Effect[i] at the world origin, and the label shows the entry's number and name.
 */
using System;

[Serializable]
public class DemoSceneCode : UnityEngine.MonoBehaviour
{
    public string[] EffectName;
    public UnityEngine.Transform[] Effect;
    public UnityEngine.GUIText Text1;
    public int i;

    public DemoSceneCode()
    {
        EffectName = new string[] { "Explosion1", "Explosion2", "Explosion3", "Explosion4", "Explosion5", "Explosion6", "Explosion7", "Explosion8", "Explosion9", "Explosion10" };
        Effect = new UnityEngine.Transform[53];
    }

    public virtual void Start()
    {
        UnityEngine.Object.Instantiate(Effect[i], UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
    }

    public virtual void Update()
    {
        // The label is 1-based, so i = 0 shows "1:Explosion1".
        Text1.text = (i + 1) + ":" + EffectName[i];
        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Z))
        {
            // Stepping back from the first entry wraps to the last, so i = 0 becomes 9.
            if (i <= 0) i = 9;
            else i--;
            UnityEngine.Object.Instantiate(Effect[i], UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
        }
        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.X))
        {
            // Stepping forward from i = 9 wraps to 0.
            if (i < 9) i++;
            else i = 0;
            UnityEngine.Object.Instantiate(Effect[i], UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
        }

        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.C))
        {
            UnityEngine.Object.Instantiate(Effect[i], UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
        }
    }
}
