// Stand-in for the Unity engine (not the engine's own code): application, scenes, input, screen,
// camera, physics and navigation.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static bool isMobilePlatform => false;

        public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadSceneAsync(index);
    }

    public class AsyncOperation
    {
        internal int sceneIndex;
        internal bool isDone;

        public float progress => isDone ? 1f : 0f;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> Values = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
    }

    public enum KeyCode
    {
        C,
        X,
        Z,
    }

    public enum TouchPhase
    {
        Began,
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    // A key press or a click lasts one frame.
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Host.keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && Host.clicked;
        public static Vector3 mousePosition => Host.mouse;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => touches[index];
    }

    public enum ScreenOrientation
    {
        Portrait,
        LandscapeLeft,
    }

    public static class Screen
    {
        public static int width => 800;
        public static int height => 600;
        public static ScreenOrientation orientation => ScreenOrientation.LandscapeLeft;
    }

    // A pinhole at the camera's transform; screen points in pixels, y up.
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float farClipPlane = 1000f;

        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main => Host.objects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Camera>())
            .FirstOrDefault(c => c != null && c.enabled);

        float TanHalf => Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 local = new Vector3((p.x / Screen.width * 2f - 1f) * TanHalf * aspect, (p.y / Screen.height * 2f - 1f) * TanHalf, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((local.x / (local.z * TanHalf * aspect) + 1f) / 2f * Screen.width,
                (local.y / (local.z * TanHalf) + 1f) / 2f * Screen.height, local.z);
        }
    }

    public class Collider : Component
    {
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    // The world box of the object's position and scale; rotation is ignored.
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.position + Vector3.Scale(center, transform.lossyScale),
                    new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public static class Physics
    {
        // The nearest box of an active object along the ray.
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            foreach (BoxCollider box in Host.objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<BoxCollider>()))
            {
                Bounds b = box.bounds;
                float near = 0f, far = maxDistance;
                int axis = -1;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    float o = ray.origin[i], d = ray.direction[i];
                    if (Mathf.Abs(d) < 1e-9f)
                    {
                        if (o < b.min[i] || o > b.max[i])
                            far = -1f;
                        continue;
                    }
                    float t0 = (b.min[i] - o) / d, t1 = (b.max[i] - o) / d;
                    if (t0 > t1)
                        (t0, t1) = (t1, t0);
                    if (t0 > near)
                    {
                        near = t0;
                        axis = i;
                    }
                    far = Mathf.Min(far, t1);
                }
                if (axis >= 0 && near <= far && near < hit.distance)
                {
                    float s = -Mathf.Sign(ray.direction[axis]);
                    hit = new RaycastHit
                    {
                        point = ray.origin + ray.direction * near,
                        normal = new Vector3(axis == 0 ? s : 0f, axis == 1 ? s : 0f, axis == 2 ? s : 0f),
                        distance = near,
                        transform = box.transform,
                    };
                }
            }
            return hit.transform != null;
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    // The walkable surface is the plane y = 0.
    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = new Vector3(sourcePosition.x, 0f, sourcePosition.z) };
            return Mathf.Abs(sourcePosition.y) <= maxDistance;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The load runs at the end of the frame.
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            Host.loading = new AsyncOperation { sceneIndex = sceneBuildIndex };
            return Host.loading;
        }
    }
}
