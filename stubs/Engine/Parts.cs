// Stand-in for the engine's parts: renderers, physics parts, audio, sprites, textures, UI, scenes,
// analytics and WWW. They hold their values and simulate nothing; AudioSource keeps what it played.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using EngineStub;

namespace UnityEngine
{
    public sealed class Material
    {
        public Color color;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();

        internal override Component CopyTo(GameObject target)
        {
            Renderer r = (Renderer)base.CopyTo(target);
            r.material = new Material { color = material.color };
            return r;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;

        /// <summary>The sprite's size times the scale.</summary>
        public Bounds bounds
        {
            // Only the size is filled in: the center stays zero and rotation is ignored, where
            // Unity gives the world box around the sprite. A 2x1 sprite at scale (3, 2) gives size
            // (6, 2, 0).
            get { return new Bounds { size = new Vector3(sprite.size.x * transform.localScale.x, sprite.size.y * transform.localScale.y, 0) }; }
        }
    }

    public sealed class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[0];
        public float widthMultiplier;

        public void SetPositions(Vector3[] points)
        {
            // Keeps the caller's array itself, where Unity copies the points, so later edits to
            // that array show here but not in Unity.
            positions = points;
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    public sealed class ParticleSystem : Component
    {
        internal int plays;

        public void Play()
        {
            plays++;
        }
    }

    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyType2D bodyType;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;
    }

    public sealed class CircleCollider2D : Collider2D
    {
    }

    public sealed class Collision2D
    {
        internal Collision2D(GameObject other)
        {
            gameObject = other;
        }

        public GameObject gameObject { get; private set; }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip(string name)
        {
            this.name = name;
        }
    }

    public sealed class AudioSource : Component
    {
        internal readonly List<AudioClip> played = new List<AudioClip>();
        public AudioClip clip;

        public void Play()
        {
            played.Add(clip);
        }

        public void PlayOneShot(AudioClip clip)
        {
            played.Add(clip);
        }
    }

    public sealed class Sprite : Object
    {
        internal readonly Vector2 size;
        internal readonly Texture2D texture;

        internal Sprite(string name, Vector2 size, Texture2D texture)
        {
            this.name = name;
            this.size = size;
            this.texture = texture;
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // The pivot, the rect's position and the pixels are ignored; only the size in world
            // units is kept, e.g. a 64x32 rect at 100 pixels per unit gives (0.64, 0.32).
            return new Sprite("sprite", new Vector2(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit), texture);
        }
    }

    public enum TextureFormat
    {
        RGB24,
        DXT1
    }

    public sealed class Texture2D : Object
    {
        private byte[] png;

        /// <summary>The engine's small placeholder for data that is no image: here a blank 8x8 PNG.</summary>
        internal static readonly byte[] placeholder = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAAAAADhZOFXAAAADElEQVR42mNgoA4AAABIAAEQRe/SAAAAAElFTkSuQmCC");

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }

        /// <summary>The PNG it holds; width and height are read from its header.</summary>
        internal static Texture2D FromPng(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
            {
                return null;
            }
            Texture2D t = new Texture2D(0, 0, TextureFormat.RGB24, false);
            t.Load(data);
            return t;
        }

        internal void Load(byte[] data)
        {
            png = data;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
        }

        public byte[] EncodeToPNG()
        {
            return png;
        }
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }
    }

    /// <summary>
    /// A real HTTP request, done before the constructor returns, but only to the game's server on
    /// this machine that GAME_SERVER names (e.g. http://127.0.0.1:8080): the URL's path is kept and
    /// its host replaced. With no setting it fails at once, as a device with no network.
    /// </summary>
    public sealed class WWW : IDisposable
    {
        private readonly byte[] bytes;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            string server = Environment.GetEnvironmentVariable("GAME_SERVER");
            if (string.IsNullOrEmpty(server) || !new Uri(server).IsLoopback)
            {
                error = "Cannot resolve destination host";
                return;
            }
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {
                    string target = server.TrimEnd('/') + new Uri(url).PathAndQuery;
                    HttpResponseMessage response = form == null ? client.GetAsync(target).Result
                        : client.PostAsync(target, new FormUrlEncodedContent(form.fields)).Result;
                    bytes = response.Content.ReadAsByteArrayAsync().Result;
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }

        public string error { get; private set; }

        public string text
        {
            get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); }
        }

        /// <summary>As in the engine, a download that failed or is no image gives the placeholder.</summary>
        public Texture2D texture
        {
            get { return Texture2D.FromPng(Image()); }
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            tex.Load(Image());
        }

        private byte[] Image()
        {
            return error == null && Texture2D.FromPng(bytes) != null ? bytes : Texture2D.placeholder;
        }

        /// <summary>
        /// Empty: the request has already finished in the constructor, so there is nothing to abort
        /// or free.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace UnityEngine.UI
{
    public sealed class Text : Component
    {
        public string text = "";
        public int fontSize;
    }

    public sealed class Image : Component
    {
        public Color color;
        public Sprite overrideSprite;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Scenes are not written: the load is recorded and printed, and at the end of the frame
    /// the old scene's objects end, but for those kept.</summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            Host.scene = sceneBuildIndex;
            Host.sceneLoad = true;
            Host.print?.Invoke("LoadScene " + sceneBuildIndex);
        }
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>Events are recorded and printed.</summary>
    public static class Analytics
    {
        public static void CustomEvent(string customEventName)
        {
            CustomEvent(customEventName, null);
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            // The event data is dropped; only the name is kept.
            Host.events.Add(customEventName);
            Host.print?.Invoke("Analytics " + customEventName);
        }
    }
}
