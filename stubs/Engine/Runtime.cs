// Stand-in for the engine's runtime services: Time, Debug, Application, Input, Camera, Resources,
// WaitForSeconds, JsonUtility (on Newtonsoft.Json), and the values (vectors, colours, rects).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using EngineStub;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Zero until Reset runs, whereas Unity starts with a scale of 1.
        /// </summary>
        public static float timeScale { get; set; }
        public static float deltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        internal static float time { get; private set; }

        internal static void Reset()
        {
            timeScale = 1;
            deltaTime = smoothDeltaTime = realtimeSinceStartup = time = 0;
        }

        internal static void Advance(float dt)
        {
            realtimeSinceStartup += dt;
            // Both take the host's step as given: smoothDeltaTime is not smoothed, and
            // realtimeSinceStartup counts the host's steps, not wall-clock time. A step of 0.02 at
            // timeScale 0.5 gives 0.01.
            deltaTime = smoothDeltaTime = dt * timeScale;
            time += deltaTime;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Host.Log(message == null ? "Null" : message.ToString());
        }
    }

    public enum RuntimePlatform
    {
        Android,
        IPhonePlayer,
        LinuxPlayer
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; }

        public static RuntimePlatform platform
        {
            // Fixed value, unlike Unity, which reports the platform actually running.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        /// <summary>Recorded and printed; nothing is opened.</summary>
        public static void OpenURL(string url)
        {
            Host.urls.Add(url);
            Host.print?.Invoke("OpenURL " + url);
        }
    }

    /// <summary>The pointer, as the host sets it for one frame.</summary>
    public static class Input
    {
        private static bool down, held, up;

        public static Vector3 mousePosition { get; private set; }

        internal static void Set(bool _down, bool _held, bool _up, Vector3 position)
        {
            down = _down;
            held = _held;
            up = _up;
            mousePosition = position;
        }

        public static bool GetMouseButtonDown(int button)
        {
            // The button number is ignored: every button reads the same pointer state.
            return down;
        }

        public static bool GetMouseButton(int button)
        {
            return held;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return up;
        }
    }

    public class Camera : Component
    {
        /// <summary>
        /// Never null and tied to no GameObject, whereas Unity gives null when no camera is tagged
        /// MainCamera.
        /// </summary>
        public static Camera main { get; } = new Camera();

        /// <summary>The host's screen is the world itself.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public static class Resources
    {
        /// <summary>Missing art: a blank placeholder sprite of that name.</summary>
        public static T Load<T>(string path) where T : Object
        {
            // Always makes a Sprite: any other T throws InvalidCastException, and a path with no
            // asset still gives an object, where Unity returns null.
            return (T)(Object)new Sprite(path, new Vector2(1, 1), null);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    /// <summary>Public fields only; objects are made without their constructor, as the engine does.</summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsResolver() };

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, settings);
        }

        public static T FromJson<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json, settings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        private class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return new List<MemberInfo>(objectType.GetFields(BindingFlags.Public | BindingFlags.Instance));
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                c.DefaultCreatorNonPublic = false;
                return c;
            }
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero
        {
            get { return new Vector2(0, 0); }
        }

        public static Vector2 down
        {
            get { return new Vector2(0, -1); }
        }

        public Vector2 normalized
        {
            get
            {
                float m = (float)Math.Sqrt(x * x + y * y);
                return m > 1e-5f ? new Vector2(x / m, y / m) : zero;
            }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static Vector2 operator *(Vector2 a, float d)
        {
            return new Vector2(a.x * d, a.y * d);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 down
        {
            get { return new Vector3(0, -1, 0); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            float m = (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
            return m <= maxDistanceDelta || m == 0 ? target : current + d * (maxDistanceDelta / m);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public static class Mathf
    {
        public static float Clamp01(float value)
        {
            return value < 0 ? 0 : value > 1 ? 1 : value;
        }
    }
}
