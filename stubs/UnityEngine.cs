// Plain stand-in for UnityEngine, which no registry serves: the types and members that the scripts
// call, written from their calls, plus the few that the example needs to build a level. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GameObject
    {
        public string name;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>
        /// Only the flag changes here; Unity also sends OnEnable or OnDisable to the object's
        /// scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(o => o.activeSelf && o.tag == tag).ToArray();

        // What Instantiate does: a copy of each component, placed in the scene
        internal GameObject Clone(Vector3 position, Quaternion rotation)
        {
            var copy = new GameObject(name + "(Clone)") { tag = tag, layer = layer };
            foreach (var component in components.Skip(1))
            {
                // MemberwiseClone is shallow, so a copied component shares its lists, sets and
                // dictionaries (such as an Animator's triggers) with the original and keeps
                // references to the original's components, and a script copied after its Start
                // keeps started set and gets no Start; Unity gives the copy its own data, points
                // such references at the copy's parts and starts the copy's scripts.
                var clone = (Component)component.Copy();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal object Copy() => MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        // The engine's own work on this component once a frame, after the scripts' Update
        internal virtual void Tick() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);

        public void Invoke(string methodName, float time) => StartCoroutine(Delay(methodName, time));

        IEnumerator Delay(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Engine.Call(this, methodName);
        }

        public static void Destroy(GameObject obj) => Engine.destroyed.Add(obj);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Transform : Component
    {
        Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation;
        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        // Rotations are not simulated: right is always the world's right
        public Vector3 right => new Vector3(1, 0, 0);

        public void SetParent(Transform parent)
        {
            var world = position;
            this.parent = parent;
            position = world;
        }
    }

    public class SpriteRenderer : Component
    {
        public bool flipX;
        public Color color = Color.white;
    }

    public class AudioSource : Behaviour
    {
        public string clip;
        public float length = 0.3f;
        float left;

        public bool isPlaying => left > 0;

        public void Play()
        {
            left = length;
            Console.WriteLine($"  sound: {clip}");
        }

        public void Stop() => left = 0;

        /// <summary>
        /// The sound runs down by scaled frame time, so while timeScale is 0 it stays playing here;
        /// Unity's playback goes on regardless of timeScale.
        /// </summary>
        internal override void Tick() => left -= Time.deltaTime;
    }

    public class Animator : Behaviour
    {
        // The controller: a trigger starts a clip, which may call a method at its end (an animation event)
        public Dictionary<string, (string state, float length, string endEvent)> controller =
            new Dictionary<string, (string, float, string)>();
        readonly HashSet<string> triggers = new HashSet<string>();
        string clip, endEvent, locomotion = "idle";
        float left;

        public string currentState => clip ?? locomotion;

        public void SetBool(string name, bool value)
        {
            // false is ignored and a true value becomes the looping state; Unity keeps each bool
            // parameter and lets the controller's transitions pick the state.
            if (value)
            {
                locomotion = name;
            }
        }

        public void SetTrigger(string name) => triggers.Add(name);

        public void ResetTrigger(string name) => triggers.Remove(name);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { name = currentState };

        internal override void Tick()
        {
            foreach (var trigger in triggers.Where(controller.ContainsKey).ToArray())
            {
                triggers.Remove(trigger);
                (clip, left, endEvent) = controller[trigger];
            }
            if (clip != null && (left -= Time.deltaTime) <= 0)
            {
                clip = null;
                if (endEvent != null)
                {
                    Engine.Send(gameObject, endEvent);
                }
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;

        public bool IsName(string name) => this.name == name;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 left => new Vector2(-1, 0);
        public static Vector2 down => new Vector2(0, -1);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public static float Distance(Vector2 a, Vector2 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            float distance = Distance(current, target);
            return distance <= maxDistanceDelta ? target : current + (target - current) * (maxDistanceDelta / distance);
        }

        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    // Rotations are not simulated: a Quaternion is only handed on
    public struct Quaternion { }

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

        public static Color white => new Color(1, 1, 1, 1);
        public static Color red => new Color(1, 0, 0, 1);
        public static Color cyan => new Color(0, 1, 1, 1);
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;

        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Time
    {
        public static float time, deltaTime, timeScale = 1;
    }

    public enum KeyCode { LeftControl, Escape }

    // The input manager: Unity's buttons and keys, bound to the words typed to the example
    public static class Input
    {
        static readonly Dictionary<string, string> bindings = new Dictionary<string, string>
        {
            ["Jump"] = "jump", ["Fire1"] = "fire1", ["Fire2"] = "fire2", ["LeftControl"] = "ctrl", ["Escape"] = "esc",
        };
        static string[] held = { }, before = { };

        internal static void Hold(string[] keys)
        {
            before = held;
            held = keys;
        }

        public static bool GetButtonDown(string buttonName) =>
            held.Contains(bindings[buttonName]) && !before.Contains(bindings[buttonName]);

        public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());

        /// <summary>
        /// axisName is ignored: every axis reads the left and right keys, where Unity reads the
        /// named axis.
        /// </summary>
        public static float GetAxisRaw(string axisName) => (held.Contains("right") ? 1 : 0) - (held.Contains("left") ? 1 : 0);
    }

    public static class Gizmos
    {
        public static Color color;

        // Nothing is drawn here
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        public float maxValue = 1;
        public float value;
    }
}
