// A plain stand-in for the Unity engine, not the engine itself: only what the project's files call,
// and the engine's part of running scripts (Awake, Start, FixedUpdate and Update every 0.02 s,
// coroutines, keys, scene loads). Text takes the renderer's place: Debug.Log, "NAME shown" and
// "OBJECT: SPRITE" lines.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class GameObject
    {
        public string name;
        public Transform transform;
        bool active = true;
        List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public void SetActive(bool value)
        {
            if (value && !active)
                Console.WriteLine(name + " shown");
            active = value;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components)
                if (c is T)
                    return (T)c;
            return null;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour)
                Engine.Add(c as MonoBehaviour);
            return c;
        }

        /// <summary>
        /// Components of type T on this object and, depth first, on all its children.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> found = new List<T>();
            found.AddRange(components.FindAll(c => c is T).ConvertAll(c => (T)c));
            foreach (Transform child in transform.children)
                found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }
    }

    public class Component
    {
        public GameObject gameObject;
    }

    public class Transform : Component
    {
        public List<Transform> children = new List<Transform>();

        public void SetParent(Transform parent)
        {
            parent.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Advance(routine);
        }
    }

    public class SpriteRenderer : Component
    {
        Sprite shown;
        public Color color = new Color(1, 1, 1, 1);

        public Sprite sprite
        {
            get { return shown; }
            set
            {
                if (value != shown)
                    Console.WriteLine(gameObject.name + ": " + value.name);
                shown = value;
            }
        }
    }

    /// <summary>
    /// The art is blank placeholders: a sprite is its name alone.
    /// </summary>
    public class Sprite
    {
        public string name;

        public Sprite(string name)
        {
            this.name = name;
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

        public static Color Lerp(Color from, Color to, float t)
        {
            t = Math.Max(0, Math.Min(1, t));
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }
    }

    /// <summary>
    /// Each key is the letter typed for it.
    /// </summary>
    public enum KeyCode
    {
        O = 'o',
        U = 'u'
    }

    public static class Input
    {
        internal static char down;

        public static bool GetKeyDown(KeyCode key)
        {
            return down == (char)key;
        }
    }

    public class WaitForSecondsRealtime
    {
        public float seconds;

        public WaitForSecondsRealtime(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        internal static string level;

        /// <summary>
        /// Takes effect at the end of the step that asked for it.
        /// </summary>
        public static void LoadLevel(string name)
        {
            level = name;
        }
    }

    /// <summary>
    /// The engine's loop: one Step every 0.02 s of real time. Scenes holds what builds each scene;
    /// Keys holds the key presses not yet seen, one character a key.
    /// </summary>
    public static class Engine
    {
        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static ConcurrentQueue<char> Keys = new ConcurrentQueue<char>();
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static Dictionary<IEnumerator, double> routines = new Dictionary<IEnumerator, double>();
        static Stopwatch clock = Stopwatch.StartNew();

        internal static void Add(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            Call(behaviour, "Awake");
        }

        /// <summary>
        /// Runs the coroutine to its next yield and, unless it has ended, keeps it until the time that
        /// yield asks for.
        /// </summary>
        internal static void Advance(IEnumerator routine)
        {
            routines.Remove(routine);
            try
            {
                if (!routine.MoveNext())
                    return;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return;
            }
            WaitForSecondsRealtime wait = routine.Current as WaitForSecondsRealtime;
            routines[routine] = clock.Elapsed.TotalSeconds + (wait == null ? 0 : wait.seconds);
        }

        static void Call(MonoBehaviour behaviour, string name)
        {
            MethodInfo method = behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                if (method != null)
                    method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }

        public static void Step()
        {
            if (!Keys.TryDequeue(out Input.down))
                Input.down = '\0';
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (started.Add(behaviour))
                    Call(behaviour, "Start");
                Call(behaviour, "FixedUpdate");
                Call(behaviour, "Update");
            }
            double now = clock.Elapsed.TotalSeconds;
            foreach (KeyValuePair<IEnumerator, double> routine in new List<KeyValuePair<IEnumerator, double>>(routines))
                if (routine.Value <= now)
                    Advance(routine.Key);
            Input.down = '\0';
            if (Application.level != null)
            {
                behaviours.Clear();
                started.Clear();
                routines.Clear();
                string name = Application.level;
                Application.level = null;
                Scenes[name]();
            }
        }

        /// <summary>
        /// Reads keys from standard input in the background and steps forever.
        /// </summary>
        public static void Run()
        {
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    foreach (char key in line)
                        Keys.Enqueue(key);
            });
            reader.IsBackground = true;
            reader.Start();
            double next = clock.Elapsed.TotalSeconds;
            while (true)
            {
                Step();
                next += 0.02;
                double wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
        }
    }
}

namespace UnityEngine.UI
{
}
