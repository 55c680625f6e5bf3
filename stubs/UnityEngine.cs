// Stand-in for the Unity engine, not Unity itself: only the members that the game's scripts and the
// example call. Nothing is drawn. Engine.RunFrame() runs one frame; Input.PressKey / ReleaseKey set
// the keys of the next frame. Both are the stand-in's own, for the example and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static List<GameObject> live = new List<GameObject>();

        public string name;

        public static GameObject Instantiate(GameObject original)
        {
            // The copy is always active here, while Unity gives a clone the original's active
            // state, so in this stub clones of the inactive prefabs get frames.
            var copy = new GameObject(original.name + "(Clone)");
            copy.components.Clear();
            foreach (var component in original.components)
            {
                var clone = (Component)component.MemberwiseClone();
                for (var t = clone.GetType(); t != null; t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && f.GetValue(clone) != null)
                        {
                            f.SetValue(clone, Activator.CreateInstance(f.FieldType, f.GetValue(clone)));
                        }
                    }
                }
                if (clone is Transform transform)
                {
                    copy.transform = transform;
                }
                copy.Attach(clone);
            }
            return copy;
        }

        /// <summary>
        /// Here the object is deactivated and unlisted at once and a component passed in is
        /// ignored; Unity destroys at the end of the frame and removes a destroyed component.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                gameObject.SetActive(false);
                live.Remove(gameObject);
            }
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            return live.Where(g => includeInactive || g.activeSelf).SelectMany(g => g.components.Cast<Object>().Prepend(g)).OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        private bool active = true;

        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            live.Add(this);
        }

        public bool activeSelf => active;

        public void SetActive(bool value)
        {
            active = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            Attach(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            // Awake runs at once even on an inactive object, unlike Unity, which waits until the
            // object is first active.
            Engine.Send(component, "Awake");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool started;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion localRotation;
    }

    public class Camera : Behaviour
    {
    }

    public class Material
    {
        public Color color;
    }

    public class Sprite : Object
    {
    }

    public class LineRenderer : Component
    {
        public bool enabled = true;
        public int positionCount;
        public Material material = new Material();

        /// <summary>
        /// Keeps no positions, unlike Unity's LineRenderer.
        /// </summary>
        public void SetPositions(Vector3[] positions)
        {
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color;
        public Sprite sprite;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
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

        public static Vector3 zero => new Vector3(0, 0, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Floor(float f) => MathF.Floor(f);
        public static float Ceil(float f) => MathF.Ceiling(f);
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);

        public static float DeltaAngle(float current, float target)
        {
            float delta = (target - current) % 360;
            if (delta < 0) delta += 360;
            return delta > 180 ? delta - 360 : delta;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60 here; Unity measures each frame's time.
        /// </summary>
        public static float deltaTime => 1f / 60;
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public enum KeyCode
    {
        UpArrow,
        DownArrow,
        LeftArrow,
        RightArrow,
        Space
    }

    public static class Input
    {
        private static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        private static HashSet<KeyCode> nextDown = new HashSet<KeyCode>(), nextUp = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static void PressKey(KeyCode key) => nextDown.Add(key);
        public static void ReleaseKey(KeyCode key) => nextUp.Add(key);

        internal static void NextFrame()
        {
            (down, nextDown) = (nextDown, new HashSet<KeyCode>());
            (up, nextUp) = (nextUp, new HashSet<KeyCode>());
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, int> ints = new Dictionary<string, int>();

        /// <summary>
        /// Held in memory only, so values last just for the process; Unity keeps them between runs.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out int value) ? value : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
    }

    public static class Engine
    {
        // Start once before a component's first Update, then Update, then LateUpdate, on every enabled
        // behaviour of every active object that is there when the frame begins.
        public static void RunFrame()
        {
            Input.NextFrame();
            var behaviours = Object.live.ToList().SelectMany(g => g.components).OfType<Behaviour>().ToList();
            foreach (var message in new[] { "Start", "Update", "LateUpdate" })
            {
                foreach (var behaviour in behaviours)
                {
                    if (behaviour.enabled && behaviour.gameObject.activeSelf && behaviour.started == (message != "Start"))
                    {
                        behaviour.started = true;
                        Send(behaviour, message);
                    }
                }
            }
        }

        // the message is found by name, private ones too, on the most derived class that declares it
        internal static void Send(Component component, string message)
        {
            for (var t = component.GetType(); t != typeof(Behaviour) && t != null; t = t.BaseType)
            {
                var method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(component, null);
                    return;
                }
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}
