// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform and
// MonoBehaviour with its coroutines. Plain: it holds objects and runs the scripts' messages through
// EngineStub.Host; it renders nothing.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using EngineStub;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            // Plain reference equality here, unlike Unity, where Equals compares as == does, so a
            // destroyed object equals null there but not here.
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!(obj is null))
            {
                Host.destroyQueue.Add(obj);
            }
        }

        /// <summary>The object, with its children, outlives the scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).kept = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be cloned here: passing a component throws
            // InvalidCastException, whereas Unity copies the component's GameObject and returns
            // the matching component.
            return (T)(Object)Host.Clone((GameObject)(Object)original);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool kept;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Host.objects.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf
        {
            get { return active; }
        }

        internal bool activeInHierarchy
        {
            get { return active && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy); }
        }

        /// <summary>A first activation wakes the scripts that have not woken yet.</summary>
        public void SetActive(bool value)
        {
            active = value;
            if (value)
            {
                Host.AwakeTree(this);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found && !c.destroyed)
                {
                    return found;
                }
            }
            return default(T);
        }

        internal T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            Host.components.Add(c);
            if (activeInHierarchy && !Host.loading)
            {
                Host.Awake(c);
            }
            return c;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Host.objects)
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>Calls the method on every script of the object.</summary>
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed)
                {
                    received |= Host.Call(c, methodName, value);
                }
            }
            if (!received)
            {
                Host.Log("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>Own copy for Instantiate; a renderer copies its material too.</summary>
        internal virtual Component CopyTo(GameObject target)
        {
            Component c = (Component)MemberwiseClone();
            c.gameObject = target;
            c.awoken = false;
            c.started = false;
            return c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs to the first yield at once; the rest runs in the frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            Host.Advance(c);
            if (!c.done)
            {
                Host.coroutines.Add(c);
            }
            return c;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A name with no such method leaves m null and makes this call throw, where Unity logs
            // an error and starts nothing.
            Coroutine c = StartCoroutine((IEnumerator)m.Invoke(this, null));
            c.name = methodName;
            return c;
        }

        /// <summary>Ends the coroutines this script started by that name.</summary>
        public void StopCoroutine(string methodName)
        {
            Host.coroutines.ForEach(c => c.done |= c.owner == this && c.name == methodName);
        }
    }

    public sealed class Coroutine
    {
        internal string name;
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float until;
        internal bool done;
    }

    public sealed class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        // World values: a parent's move does not carry its children, the game never relies on it.
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 localEulerAngles;

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        internal void SetParent(Transform parent)
        {
            // Unlike Unity, the transform is not taken out of its old parent's children, and a
            // null parent throws instead of moving it to the root.
            parentTransform = parent;
            parent.children.Add(this);
        }
    }
}
