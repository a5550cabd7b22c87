// Stand-in for the engine's player loop: scene loading, Awake/Start/Update/OnGUI, coroutines, the
// end-of-frame Destroy and the records (URLs, events, scene); the log is printed.
// Only the host (example/, tests/) calls it.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EngineStub
{
    internal static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<string> urls = new List<string>();
        internal static readonly List<string> events = new List<string>();
        internal static int? scene;
        internal static bool loading;
        internal static bool sceneLoad;
        internal static Action<string> print = Console.WriteLine;

        /// <summary>Ends every object, records and time, and starts loading a new scene.</summary>
        internal static void Reset(string dataPath)
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
            }
            foreach (Component c in components)
            {
                c.destroyed = true;
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            urls.Clear();
            events.Clear();
            scene = null;
            sceneLoad = false;
            Time.Reset();
            Input.Set(false, false, false, Vector3.zero);
            AdNetwork.Ads.Reset();
            UnityEngine.Purchasing.UnityPurchasing.pays = false;
            // The save folder is assigned here from the argument, whereas Unity's
            // Application.persistentDataPath is fixed per platform and app and cannot be set.
            Application.persistentDataPath = dataPath;
            loading = true;
        }

        /// <summary>The scene is loaded: every active script gets Awake, in the order added.</summary>
        internal static void EndLoad()
        {
            loading = false;
            for (int i = 0; i < components.Count; i++)
            {
                if (!components[i].awoken && components[i].gameObject.activeInHierarchy)
                {
                    Awake(components[i]);
                }
            }
        }

        /// <summary>One frame of dt seconds (unscaled).</summary>
        internal static void Step(float dt)
        {
            // Step runs no physics. No body moves by its velocity, and no collision or trigger
            // message is raised as Unity's loop would. Game sends those contacts itself.
            Time.Advance(dt);
            foreach (Component c in components.ToArray())
            {
                if (Live(c) && !c.started)
                {
                    c.started = true;
                    Call(c, "Start", null);
                }
            }
            foreach (Component c in components.ToArray())
            {
                if (Live(c) && c.started)
                {
                    Call(c, "Update", null);
                }
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.owner == null || !c.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(c);
                }
                else if (c.routine.Current == null || !(c.routine.Current is WaitForSeconds) || Time.time >= c.until)
                {
                    Advance(c);
                }
            }
            foreach (Component c in components.ToArray())
            {
                if (Live(c) && c.started)
                {
                    Call(c, "OnGUI", null);
                }
            }
            if (sceneLoad)
            {
                // The scene loaded brings no objects of its own: the old one's end, but for those kept.
                sceneLoad = false;
                destroyQueue.AddRange(objects.FindAll(go => !go.kept && go.transform.parentTransform == null));
            }
            foreach (Object o in destroyQueue.ToArray())
            {
                End(o);
            }
            destroyQueue.Clear();
        }

        private static bool Live(Component c)
        {
            return c is MonoBehaviour m && !c.destroyed && m.enabled && c.gameObject.activeInHierarchy;
        }

        private static void End(Object o)
        {
            o.destroyed = true;
            if (o is GameObject go)
            {
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                    components.Remove(c);
                }
                foreach (Transform child in go.transform.children.ToArray())
                {
                    End(child.gameObject);
                }
                objects.Remove(go);
                go.transform.parentTransform?.children.Remove(go.transform);
            }
            else if (o is Component comp)
            {
                comp.gameObject.components.Remove(comp);
                components.Remove(comp);
            }
        }

        internal static void Awake(Component c)
        {
            c.awoken = true;
            if (c is MonoBehaviour)
            {
                Call(c, "Awake", null);
            }
        }

        internal static void AwakeTree(GameObject go)
        {
            if (loading || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (!c.awoken)
                {
                    Awake(c);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                AwakeTree(child.gameObject);
            }
        }

        /// <summary>Calls a script's message; an exception is logged and ends only that call.</summary>
        internal static bool Call(Component c, string method, object arg)
        {
            foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                int count = m.GetParameters().Length;
                if (m.Name != method || count > 1 || (count == 0 && arg != null))
                {
                    continue;
                }
                try
                {
                    m.Invoke(c, count == 0 ? null : new[] { arg });
                }
                catch (TargetInvocationException e)
                {
                    Log("Exception: " + e.InnerException);
                }
                return true;
            }
            return false;
        }

        internal static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                }
                else if (c.routine.Current is WaitForSeconds wait)
                {
                    c.until = Time.time + wait.seconds;
                }
            }
            catch (Exception e)
            {
                Log("Exception: " + e);
                c.done = true;
            }
        }

        internal static void Log(string line)
        {
            print?.Invoke(line);
        }

        /// <summary>Copies the object with its children and components, each its own copy; references
        /// inside the copied tree point at the copies, as Instantiate does.</summary>
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (Object o in map.Values)
            {
                for (Type t = o.GetType(); t != typeof(Component) && o is Component; t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(o) is Object value && map.TryGetValue(value, out Object mapped))
                        {
                            f.SetValue(o, mapped);
                        }
                    }
                }
            }
            AwakeTree(copy);
            return copy;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(original.name) { tag = original.tag, active = original.active };
            go.transform.position = original.transform.position;
            go.transform.localScale = original.transform.localScale;
            go.transform.localEulerAngles = original.transform.localEulerAngles;
            if (parent != null)
            {
                go.transform.SetParent(parent);
            }
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (Component c in original.components)
            {
                if (!(c is Transform))
                {
                    Component copy = c.CopyTo(go);
                    go.components.Add(copy);
                    components.Add(copy);
                    map[c] = copy;
                }
            }
            foreach (Transform child in original.transform.children)
            {
                CloneTree(child.gameObject, go.transform, map);
            }
            return go;
        }
    }
}
