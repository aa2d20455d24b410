// Stand-in for the Unity engine (not the engine's own code): renderers, meshes, textures, lights,
// particles, sound, immediate GUI and the animator. Nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        bool ownMaterial;

        public Material[] sharedMaterials => new[] { sharedMaterial };

        // The first read gives the renderer its own copy of its shared material.
        public Material material
        {
            get
            {
                if (!ownMaterial)
                {
                    // The copy keeps the source's name here; Unity appends " (Instance)" to the
                    // name of a renderer's instanced material.
                    sharedMaterial = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial);
                    ownMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownMaterial = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            // Any name yields a shader here, made on the first request and reused after that;
            // Unity returns null for a shader it cannot find.
            if (!Shaders.TryGetValue(name, out Shader shader))
                Shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        internal Dictionary<string, object> values = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            values = new Dictionary<string, object>(source.values);
        }

        public void SetFloat(string name, float value) => values[name] = value;
        public void SetTexture(string name, Texture value) => values[name] = value;
    }

    public class Mesh : Object
    {
        List<int[]> subMeshes = new List<int[]> { new int[0] };
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];

        public int vertexCount => vertices.Length;
        public int subMeshCount => subMeshes.Count;

        public int[] triangles
        {
            get => subMeshes.SelectMany(t => t).ToArray();
            // Indices are not checked against the vertices here; Unity rejects out-of-range
            // triangles with an error.
            set => subMeshes = new List<int[]> { value };
        }

        public int[] GetTriangles(int submesh) => subMeshes[submesh];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            // Gives the shared mesh itself, so edits reach every filter that shares it; Unity's
            // mesh getter gives the filter its own copy on first access.
            get => sharedMesh;
            set => sharedMesh = value;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    // The webcam: 16 x 16 until it plays, then 640 x 480 frames of what the host last set.
    public class WebCamTexture : Texture
    {
        public WebCamTexture()
        {
            width = height = 16;
        }

        public void Play()
        {
            width = 640;
            height = 480;
        }

        public Color32[] GetPixels32() => (Color32[])Host.webcam.Clone();
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    // Plays for its duration, one second.
    public class ParticleSystem : Component
    {
        float playedAt = float.NegativeInfinity;

        public bool isStopped => Time.time >= playedAt + 1f;
        public void Play() => playedAt = Time.time;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) =>
            Console.WriteLine("sound " + (clip == null ? "" : clip.name) + " at " + position);
    }

    public class GUIText : Behaviour
    {
        public string text = "";
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static Color contentColor = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        // Records the rect's four corners under GUI.matrix.
        public static void DrawTexture(Rect position, Texture image) => Host.Drawn.Add(new[]
        {
            new Vector2(position.x, position.y), new Vector2(position.x + position.width, position.y),
            new Vector2(position.x + position.width, position.y + position.height), new Vector2(position.x, position.y + position.height),
        }.Select(p => (Vector2)matrix.MultiplyPoint(p)).ToArray());
    }

    public static class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) =>
            AroundPivot(Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale.x, scale.y, 1f)), pivotPoint);

        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) =>
            AroundPivot(Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0f, 0f, angle), Vector3.one), pivotPoint);

        static void AroundPivot(Matrix4x4 m, Vector2 pivot) => GUI.matrix =
            Matrix4x4.TRS(pivot, Quaternion.identity, Vector3.one) * m * Matrix4x4.TRS(-(Vector3)pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    // A trigger enters the state of that name at once; the host's clips say what each state sends.
    public class Animator : Behaviour
    {
        internal class Clip
        {
            public float length = 1f;
            public string[] messages = new string[0];
            public StateMachineBehaviour behaviour;
        }

        static readonly List<string> Names = new List<string>();
        internal Dictionary<string, Clip> clips = new Dictionary<string, Clip>();
        internal string state = "Idle";
        float time, nextSend = float.MaxValue;

        public static int StringToHash(string name)
        {
            // Ids here are list positions in first-use order (0, 1, 2 and so on), not Unity's hash
            // of the name, so a name's id depends on the order in which names are first used.
            if (!Names.Contains(name))
                Names.Add(name);
            return Names.IndexOf(name);
        }

        Clip Current => clips.TryGetValue(state, out Clip c) ? c : new Clip();
        AnimatorStateInfo Info => new AnimatorStateInfo { normalizedTime = time / Current.length };

        public void SetTrigger(int id)
        {
            // A trigger for the current state is dropped here; in Unity a trigger stays set until
            // a transition consumes it.
            if (state == Names[id])
                return;
            Current.behaviour?.OnStateExit(this, Info, 0);
            state = Names[id];
            time = 0f;
            nextSend = 0f;
            Send();
        }

        /// <summary>
        /// Does nothing here, since no trigger is ever held; in Unity this clears a trigger that is
        /// still set.
        /// </summary>
        public void ResetTrigger(int id)
        {
        }

        internal void Advance(float deltaTime)
        {
            time += deltaTime;
            Clip clip = Current;
            while (time >= nextSend)
                Send();
            clip.behaviour?.OnStateUpdate(this, Info, 0);
        }

        void Send()
        {
            Clip clip = Current;
            nextSend += clip.length;
            foreach (string[] message in clip.messages.Select(m => m.Split(' ')))
                gameObject.SendMessage(message[0], message.Length > 1 ? int.Parse(message[1]) : null);
        }
    }
}
