// A stand-in for the Unity engine, written for this project: the objects, maths, input, sound and
// settings that src/ calls, and the least a host needs to build a scene in code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>Removes a component from its GameObject; anything else, null included, is left.</summary>
        public static void Destroy(Object obj)
        {
            // Unity also destroys a GameObject passed here and removes objects only at the end of
            // the frame; this stub ignores GameObjects and removes a component at once.
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal bool started;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
    }

    public class GameObject : Object
    {
        /// <summary>The live GameObjects, in the order they were made.</summary>
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            all.Add(this);
        }

        /// <summary>A Transform, RectTransform included, takes the place of the one there is.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this, name = name };
            if (component is Transform added)
            {
                components.Remove(transform);
                transform = added;
            }
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value) => activeSelf = value;
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Vector3 eulerAngles;
        Transform parent;
        readonly List<Transform> children = new List<Transform>();

        /// <summary>The world position: the parent's position plus the local one.</summary>
        public Vector3 position
        {
            get => parent == null ? localPosition : Offset(parent.position, localPosition, 1);
            // Only the parent's position is added; unlike Unity, the parent's rotation and scale
            // are ignored.
            set => localPosition = parent == null ? value : Offset(value, parent.position, -1);
        }

        static Vector3 Offset(Vector3 a, Vector3 b, float sign) => new Vector3(a.x + sign * b.x, a.y + sign * b.y, a.z + sign * b.z);

        public void Rotate(Vector3 eulers) => eulerAngles = Offset(eulerAngles, eulers, 1);

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            // The local position is kept as it was, unlike Unity's SetParent, which by default
            // keeps the world position.
            parent = newParent;
            newParent.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
    }

    public struct Vector2
    {
        public float x, y;
        public static Vector2 zero => new Vector2(0f, 0f);

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static float Distance(Vector2 a, Vector2 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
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
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static float Floor(float f) => (float)Math.Floor(f);
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) => random = new System.Random(seed);

        /// <summary>Leaves out max.</summary>
        public static int Range(int min, int max) => min < max ? random.Next(min, max) : min;

        /// <summary>Takes both ends.</summary>
        public static float Range(float min, float max) => min + (max - min) * random.Next(0x1000001) / 0x1000000;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        static Vector3? pressed;
        static bool down;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        /// <summary>For the host: a press at this point in the next step only.</summary>
        public static void Press(Vector2 point) => pressed = point;

        internal static void NextStep()
        {
            down = pressed.HasValue;
            mousePosition = pressed ?? mousePosition;
            pressed = null;
        }
    }

    /// <summary>Maps screen to world one to one.</summary>
    public class Camera
    {
        public static Camera main { get; } = new Camera();

        /// <summary>
        /// Unlike Unity, which converts through the camera's projection and position, this returns
        /// the screen point unchanged.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Rigidbody2D : Component
    {
        public float mass = 1f;
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public Sprite sprite;
    }

    public class TrailRenderer : Component
    {
        public Color startColor;
        public int sortingOrder;
    }

    public class AudioClip : Object
    {
    }

    /// <summary>There is no audio device: what it is asked to play is kept in played.</summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool mute;
        public List<AudioClip> played = new List<AudioClip>();

        public void Play() => played.Add(clip);

        public void PlayOneShot(AudioClip clip) => played.Add(clip);
    }

    /// <summary>Kept in memory for the life of the process.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out int value) ? value : defaultValue;

        public static void SetInt(string key, int value) => values[key] = value;

        public static void DeleteAll() => values.Clear();
    }
}
