// Stand-in for the rest of UnityEngine that the scripts call: math values, physics and rendering
// components (plain data, no simulation), audio (logged), preferences, time, input, resources and
// the application. Only the members the game's scripts, the host and the tests use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using StandIn;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        /// <summary>Rotation by z, then x, then y degrees, as Unity composes euler angles.</summary>
        public static Quaternion Euler(Vector3 e)
        {
            double h = Math.PI / 360, cx = Math.Cos(e.x * h), sx = Math.Sin(e.x * h), cy = Math.Cos(e.y * h),
                sy = Math.Sin(e.y * h), cz = Math.Cos(e.z * h), sz = Math.Sin(e.z * h);
            return new Quaternion
            {
                x = (float)(sx * cy * cz + cx * sy * sz), y = (float)(cx * sy * cz - sx * cy * sz),
                z = (float)(cx * cy * sz - sx * sy * cz), w = (float)(cx * cy * cz + sx * sy * sz)
            };
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
        public static Color black => new Color(0, 0, 0, 1);
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        public static implicit operator Color32(Color c) =>
            new Color32((byte)Math.Round(c.r * 255), (byte)Math.Round(c.g * 255), (byte)Math.Round(c.b * 255), (byte)Math.Round(c.a * 255));
    }

    public enum TextureFormat { RGBA32 }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        readonly int width;
        readonly Color[] pixels;
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; pixels = new Color[width * height]; }
        public void SetPixel(int x, int y, Color c) => pixels[y * width + x] = c;
        public Color GetPixel(int x, int y) => pixels[y * width + x];
        /// <summary>
        /// Apply does nothing in this stub; in Unity it uploads the set pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public Color color = Color.white;
        public Material(string name) { this.name = name; }
        public Material(Material source) { name = source.name; mainTexture = source.mainTexture; color = source.color; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        [NonSerialized] Material[] own;
        /// <summary>This renderer's own copies of its materials, made on first use.</summary>
        public Material[] materials => own ??= sharedMaterials.Select(m => new Material(m)).ToArray();
    }

    public class MeshRenderer : Renderer { }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider { }
    public class MeshCollider : Collider { }

    public class ConfigurableJoint : Component
    {
        public Rigidbody connectedBody;
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
    }

    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }

    public class AudioClip : Object { }

    /// <summary>Plays nothing: what it would play is logged.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying;
        public void PlayOneShot(AudioClip c) => Debug.Log("Sound: " + c?.name);
        public void Play() { isPlaying = true; Debug.Log("Sound: " + clip?.name + " playing"); }
        public void Stop() => isPlaying = false;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A real HTTP GET; a coroutine that yields it resumes when the answer or the failure came.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        volatile bool done;
        public bool isDone => done;

        /// <summary>
        /// The request's answer, text and error are dropped and only isDone is kept, unlike Unity's
        /// WWW, which exposes the response text and error.
        /// </summary>
        public WWW(string url) { client.GetAsync(url).ContinueWith(t => done = true); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float PingPong(float t, float length)
        {
            float r = t - (float)Math.Floor(t / (length * 2)) * length * 2;
            return length - Math.Abs(r - length);
        }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static int Range(int min, int max) => rng.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    /// <summary>Kept in memory for the run; every value is held as text.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this process and Engine.Reset clears them, unlike Unity, which saves
        /// them to disk. Here GetInt also reads a string that parses as an integer, where Unity
        /// returns the default for a key set with SetString.
        /// </summary>
        internal static Dictionary<string, string> values = new Dictionary<string, string>();
        public static int GetInt(string key, int defaultValue = 0) =>
            values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value.ToString();
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
    }

    public enum KeyCode { None, F }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
    }

    public static class LayerMask
    {
        public static int NameToLayer(string name) => Engine.Layers.TryGetValue(name, out var l) ? l : -1;
    }

    public static class Resources
    {
        public static Object Load(string path, Type type) =>
            Engine.prefabs.TryGetValue(path, out var p) && type.IsInstanceOfType(p) ? p : null;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier =>
            Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }

    public static class Application
    {
        /// <summary>
        /// Unlike Unity, which ignores Quit in the editor, this always sets QuitRequested, which
        /// ends Host.Wait and Program's input loop.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DisallowMultipleComponent : Attribute { }
    public class HideInInspector : Attribute { }
    public class Tooltip : Attribute { public Tooltip(string tooltip) { } }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame, with the host's builder for that build index.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
        public float fillAmount = 1;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}
