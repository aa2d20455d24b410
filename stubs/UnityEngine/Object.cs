// Stand-in for the Unity engine (not the engine's own code): objects, game objects and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        // A destroyed object compares equal to null, as the engine's objects do.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static Object Instantiate(Object original) => Copy(original, null, Quaternion.identity);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Copy(original, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Copy(original, null, Quaternion.identity);
        public static void Destroy(Object obj, float delay = 0f) => Host.Destroy(obj, delay);

        // Copies the whole hierarchy; references into it point at the copy's counterparts.
        static Object Copy(Object original, Vector3? position, Quaternion rotation)
        {
            GameObject root = original is Component c ? c.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            foreach (GameObject go in root.Hierarchy())
            {
                map[go] = (Object)go.MemberwiseClone();
                foreach (Component comp in go.components)
                    map[comp] = (Object)comp.MemberwiseClone();
            }
            foreach (Object copy in map.Values)
                Remap(copy, map);
            var newRoot = (GameObject)map[root];
            newRoot.name = root.name + "(Clone)";
            // The clone is always made active here, even from an inactive original; in Unity the
            // clone keeps the original's active state.
            newRoot.active = true;
            newRoot.transform.parentT = null;
            if (position.HasValue)
            {
                newRoot.transform.localPosition = position.Value;
                newRoot.transform.localRotation = rotation;
            }
            foreach (GameObject go in newRoot.Hierarchy())
            {
                Host.objects.Add(go);
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>())
                    b.started = false;
            }
            return map[original];
        }

        static void Remap(Object copy, Dictionary<Object, Object> map)
        {
            for (Type t = copy.GetType(); t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(copy);
                    if (value is Object o && map.TryGetValue(o, out Object mapped))
                        f.SetValue(copy, mapped);
                    else if (value is Array || value is IList && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        IList list = value is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(value.GetType(), value);
                        for (int i = 0; i < list.Count; i++)
                            if (list[i] is Object e && map.TryGetValue(e, out Object m))
                                list[i] = m;
                        f.SetValue(copy, list);
                    }
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        public Transform transform { get; private set; }

        // A RectTransform among the types replaces the Transform, as for UI objects.
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            foreach (Type t in types.Where(t => t != typeof(RectTransform)))
                AddComponent(t);
            Host.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes here; Unity would also call OnEnable or OnDisable on the
        /// components.
        /// </summary>
        public void SetActive(bool value) => active = value;

        /// <summary>
        /// The whole string must equal one object's name here; Unity's GameObject.Find reads a name
        /// containing '/' as a path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Host.objects.Find(go => go.name == name && go.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Attach((Component)Activator.CreateInstance(type, true));

        Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);
        public Component GetComponent(string type) => components.Find(c => c.GetType().Name == type);
        /// <summary>
        /// Both overloads here include components on inactive objects, unlike Unity's default
        /// GetComponentsInChildren, which skips them.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => Hierarchy().SelectMany(go => go.components.OfType<T>()).ToArray();
        public Component[] GetComponentsInChildren(Type type) => Hierarchy().SelectMany(go => go.components.Where(type.IsInstanceOfType)).ToArray();

        internal IEnumerable<GameObject> Hierarchy() => new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Hierarchy()));

        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
            {
                MethodInfo m = Host.FindMethod(c.GetType(), methodName);
                // When no component has the method, nothing happens here; Unity by default logs an
                // error that the message had no receiver.
                if (m != null)
                    Host.Invoke(m, c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public Component GetComponent(string type) => gameObject.GetComponent(type);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public Component[] GetComponentsInChildren(Type type) => gameObject.GetComponentsInChildren(type);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
    }

    public class ScriptableObject : Object
    {
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float wake;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }
}
