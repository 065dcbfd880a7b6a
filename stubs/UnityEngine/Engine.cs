// A stand-in for the Unity engine, written for this project: the frame loop, the part of 2D physics
// that src/ rests on (box contacts and a point raycast), scene loading and the UI components.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Collider2D : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    public class Collision2D
    {
        public GameObject gameObject { get; }

        internal Collision2D(GameObject other) => gameObject = other;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        /// <summary>With a zero direction: the first collider whose box holds the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) =>
            new RaycastHit2D { collider = Boxes().FirstOrDefault(box => Overlap(Corners(box), new[] { origin, origin })) };

        static List<BoxCollider2D> Boxes() => Engine.Live().OfType<BoxCollider2D>().ToList();

        /// <summary>Sends the enter messages for the pairs of boxes that overlap now and did not at the step before.</summary>
        internal static void Contacts()
        {
            List<BoxCollider2D> boxes = Boxes();
            List<Vector2[]> corners = boxes.Select(Corners).ToList();
            HashSet<(BoxCollider2D, BoxCollider2D)> now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    if (Overlap(corners[i], corners[j]))
                    {
                        now.Add((boxes[i], boxes[j]));
                    }
                }
            }
            List<(BoxCollider2D, BoxCollider2D)> entered = now.Where(pair => !touching.Contains(pair)).ToList();
            touching = now;
            foreach ((BoxCollider2D a, BoxCollider2D b) in entered)
            {
                if (!a.isTrigger && !b.isTrigger)
                {
                    Engine.Send(a.gameObject, "OnCollisionEnter2D", new Collision2D(b.gameObject));
                    Engine.Send(b.gameObject, "OnCollisionEnter2D", new Collision2D(a.gameObject));
                }
                else if (a.isTrigger != b.isTrigger)
                {
                    Engine.Send(a.gameObject, "OnTriggerEnter2D", b);
                    Engine.Send(b.gameObject, "OnTriggerEnter2D", a);
                }
            }
        }

        /// <summary>The box's corners in the world: size times localScale, centred on the position, turned by the z angle.</summary>
        static Vector2[] Corners(BoxCollider2D box)
        {
            Transform transform = box.transform;
            float halfX = box.size.x * transform.localScale.x / 2, halfY = box.size.y * transform.localScale.y / 2;
            double angle = transform.eulerAngles.z * Math.PI / 180;
            float cos = (float)Math.Cos(angle), sin = (float)Math.Sin(angle);
            Vector3 centre = transform.position;
            return new[] { (-1, -1), (1, -1), (1, 1), (-1, 1) }
                .Select(c => new Vector2(centre.x + c.Item1 * halfX * cos - c.Item2 * halfY * sin, centre.y + c.Item1 * halfX * sin + c.Item2 * halfY * cos))
                .ToArray();
        }

        /// <summary>Separating axes: the shapes overlap unless their shadows part on the normal of an edge of either.</summary>
        static bool Overlap(Vector2[] a, Vector2[] b)
        {
            foreach (Vector2[] shape in new[] { a, b })
            {
                // A box's first two edges give its two axes; a point, two equal corners, gives none.
                for (int i = 0; i + 1 < shape.Length && i < 2; i++)
                {
                    Vector2 normal = new Vector2(shape[i].y - shape[i + 1].y, shape[i + 1].x - shape[i].x);
                    IEnumerable<float> shadowA = a.Select(p => p.x * normal.x + p.y * normal.y);
                    IEnumerable<float> shadowB = b.Select(p => p.x * normal.x + p.y * normal.y);
                    if (shadowA.Max() < shadowB.Min() || shadowB.Max() < shadowA.Min())
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    /// <summary>What Unity's player loop does, one call a frame.</summary>
    public static class Engine
    {
        internal static List<Component> Live() => GameObject.all.Where(g => g.activeSelf).SelectMany(g => g.components).ToList();

        /// <summary>One frame: Start where due, the contacts, Update, then a scene load asked for.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Input.NextStep();
            foreach (Component component in Live().Where(c => !c.started))
            {
                component.started = true;
                Call(component, "Start");
            }
            Physics2D.Contacts();
            foreach (Component component in Live())
            {
                Call(component, "Update");
            }
            if (SceneManager.pending is int index)
            {
                Load(index);
            }
        }

        /// <summary>Drops every GameObject and has the host's builder make the scene.</summary>
        public static void Load(int sceneBuildIndex)
        {
            SceneManager.pending = null;
            GameObject.all.Clear();
            SceneManager.sceneBuilder(sceneBuildIndex);
        }

        internal static void Send(GameObject target, string message, object argument)
        {
            foreach (Component component in target.components.ToList())
            {
                Call(component, message, argument);
            }
        }

        /// <summary>Finds the message by name, private ones included; like Unity, logs what it throws and goes on.</summary>
        static void Call(Component component, string message, params object[] arguments)
        {
            MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(component, method.GetParameters().Length == 0 ? null : arguments);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>For the host: makes the scene of the given index.</summary>
        public static Action<int> sceneBuilder;
        internal static int? pending;

        /// <summary>Carried out at the end of the step.</summary>
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        public Color color;
        public int fontSize;
    }

    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Button : Component
    {
    }
}
