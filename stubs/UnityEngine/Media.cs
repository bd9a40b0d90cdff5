// Stand-in for the Unity engine's transforms, math, assets, sound, animation, rendering and platform
// services. Sounds print the clip they play; the other members keep the state that the scripts read back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal List<Transform> _children = new List<Transform>();

        public Transform parent { get; private set; }
        /// <summary>
        /// Each transform keeps its own position in this stub, so moving a parent leaves its
        /// children where they were. In Unity, children follow their parent.
        /// </summary>
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; }

        public void SetParent(Transform newParent)
        {
            if (parent != null)
            {
                parent._children.Remove(this);
            }
            parent = newParent;
            if (newParent != null)
            {
                newParent._children.Add(this);
            }
        }

        /// <summary>
        /// The translation is added in world axes in this stub. Unity's Translate(Vector3) defaults
        /// to the object's local axes, so it turns with the rotation.
        /// </summary>
        public void Translate(Vector3 translation)
        {
            position += translation;
        }

        // Turns the transform by angle degrees about the axis through point (Rodrigues' rotation formula).
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            float length = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            var k = axis / length;
            var v = position - point;
            double radians = angle * Math.PI / 180;
            float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
            float dot = k.x * v.x + k.y * v.y + k.z * v.z;
            var cross = new Vector3(k.y * v.z - k.z * v.y, k.z * v.x - k.x * v.z, k.x * v.y - k.y * v.x);
            position = point + v * cos + cross * sin + k * (dot * (1 - cos));
            rotation = new Quaternion { eulerAngles = rotation.eulerAngles + axis * angle };
        }
    }

    public class RectTransform : Transform
    {
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
    }

    /// <summary>Stand-in: a rotation kept as its Euler angles.</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles { get; set; }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1, 1); } }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        public static int Range(int min, int max) { return _random.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public static class Application
    {
        /// <summary>Stand-in: a folder that the run or the test sets.</summary>
        public static string persistentDataPath { get; set; } = ".";
    }

    /// <summary>Stand-in: integers kept in the file PlayerPrefs.txt of the persistent data folder, so they last across runs.</summary>
    public static class PlayerPrefs
    {
        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, int> Read()
        {
            return !File.Exists(FilePath) ? new Dictionary<string, int>()
                : File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Read().TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            var values = Read();
            values[key] = value;
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    /// <summary>Stand-in: assets are the files under the Resources folder beside the running program, named by their path without extension.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();
        private static readonly string Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
        private static readonly string[] Files = Directory.GetFiles(Root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToArray();

        public static T Load<T>(string path) where T : Object
        {
            var file = Files.FirstOrDefault(f => AssetPath(f) == path);
            // In this stub, any file at the path yields an asset of the requested type, whatever
            // the file holds. Only a TextAsset receives content (the file's text), so sprites,
            // textures and clips carry only a name; Unity returns null when the asset is not of
            // that type.
            return file == null ? null : Get<T>(file);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Files.Where(f => AssetPath(f).StartsWith(path + "/")).Select(Get<T>).ToArray();
        }

        private static string AssetPath(string file)
        {
            var relative = file.Substring(Root.Length + 1).Replace('\\', '/');
            return relative.Substring(0, relative.Length - Path.GetExtension(relative).Length);
        }

        private static T Get<T>(string file) where T : Object
        {
            Object asset;
            if (!_loaded.TryGetValue(file + typeof(T).Name, out asset))
            {
                asset = (Object)Activator.CreateInstance(typeof(T));
                asset.name = Path.GetFileNameWithoutExtension(file);
                var textAsset = asset as TextAsset;
                if (textAsset != null)
                {
                    textAsset.text = File.ReadAllText(file);
                }
                _loaded[file + typeof(T).Name] = asset;
            }
            return (T)asset;
        }
    }

    public class Sprite : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>Stand-in: prints the clip that sounds, or nothing while sound is paused.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null && !AudioListener.pause)
            {
                Console.WriteLine("sound: " + clip.name);
            }
        }

        public void Play()
        {
            PlayOneShot(clip);
        }
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
    }

    public enum PlayMode
    {
        StopSameLayer,
        StopAll
    }

    public enum QueueMode
    {
        CompleteOthers,
        PlayNow
    }

    public class AnimationState
    {
        public string name { get; internal set; }
        public float speed { get; set; } = 1f;
        public int layer { get; set; }
        internal bool _playing;
    }

    /// <summary>Stand-in: clips are known by name and play until stopped; nothing is drawn.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        private Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!_states.TryGetValue(name, out state))
                {
                    state = _states[name] = new AnimationState { name = name };
                }
                return state;
            }
        }

        public bool isPlaying { get { return _states.Values.Any(s => s._playing); } }

        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            // The indexer creates a state for any name in this stub, so Play always succeeds.
            // Unity's Play returns false for a clip the component does not have.
            var state = this[animation];
            foreach (var other in _states.Values.Where(s => mode == PlayMode.StopAll || s.layer == state.layer))
            {
                other._playing = false;
            }
            state._playing = true;
            return true;
        }

        /// <summary>
        /// The animation starts playing at once in this stub and the queue mode is ignored. Unity
        /// starts it only after the others finish, or immediately if PlayNow.
        /// </summary>
        public void PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers)
        {
            this[animation]._playing = true;
        }

        public void Blend(string animation)
        {
            this[animation]._playing = true;
        }

        public void Stop(string name)
        {
            this[name]._playing = false;
        }

        public bool IsPlaying(string name)
        {
            return this[name]._playing;
        }

        public IEnumerator GetEnumerator()
        {
            return _states.Values.ToList().GetEnumerator();
        }

        internal override Component CopyTo(GameObject owner)
        {
            var copy = (Animation)base.CopyTo(owner);
            copy._states = _states.ToDictionary(p => p.Key, p => new AnimationState { name = p.Key, speed = p.Value.speed, layer = p.Value.layer });
            return copy;
        }
    }

    public class Animator : Behaviour
    {
        public static int StringToHash(string name)
        {
            return name.Aggregate(17, (hash, c) => hash * 31 + c);
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public string sortingLayerName { get; set; } = "Default";
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The first live camera is returned in this stub. Unity returns the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main { get { return (Camera)Object.FindObjectOfType(typeof(Camera)); } }

        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public float orthographicSize { get; set; } = 5f;
    }

    /// <summary>Stand-in: a phone screen held upright.</summary>
    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static bool fullScreen { get; set; }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public enum TextAnchor
    {
        UpperLeft
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();
    }

    /// <summary>Stand-in: the labels of a frame are kept for the host to show.</summary>
    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style)
        {
            // Only the text is kept in this stub; position and style are ignored.
            EngineLoop.GuiLabels.Add(text);
        }
    }
}
