// Plain stand-in for Unity's player loop and scene manager: it runs the scripts' messages frame by
// frame, as the engine does, for the example that plays the host. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        const float Step = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float wake)> routines =
            new List<(MonoBehaviour, IEnumerator, float)>();

        // Starts the game with its build settings: the scenes' names and what each scene holds
        public static void Start(params (string name, Action build)[] scenes)
        {
            (Time.time, Time.timeScale) = (0, 1);
            Input.Hold(new string[0]);
            Physics2D.ignored.Clear();
            SceneManager.buildSettings = scenes;
            Load(0);
        }

        // Runs frames with the given keys held
        public static void Run(int frames, params string[] keys)
        {
            for (int frame = 0; frame < frames; frame++)
            {
                Input.Hold(keys);
                Time.deltaTime = Step * Time.timeScale;
                Time.time += Time.deltaTime;
                foreach (var behaviour in Behaviours().Where(b => b.enabled && !b.started))
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
                // Physics takes one step each frame, as long as the frame's scaled time, so it
                // still steps by zero while timeScale is 0; Unity steps at a fixed interval, zero
                // or more times a frame, and not at all while timeScale is 0.
                Physics2D.Simulate(Time.deltaTime);
                foreach (var behaviour in Behaviours().Where(b => b.enabled))
                {
                    Call(behaviour, "Update");
                }
                foreach (var waiting in routines.Where(r => r.wake <= Time.time).ToArray())
                {
                    routines.Remove(waiting);
                    // A coroutine goes on as long as its object exists, even if it is set
                    // inactive; Unity stops an object's coroutines when it is deactivated.
                    if (objects.Contains(waiting.owner.gameObject))
                    {
                        Resume(waiting.owner, waiting.routine);
                    }
                }
                foreach (var behaviour in objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<Behaviour>()).ToArray())
                {
                    behaviour.Tick();
                }
                objects.RemoveAll(destroyed.Contains);
                destroyed.Clear();
                if (SceneManager.next is int next)
                {
                    Load(next);
                }
            }
        }

        static void Load(int index)
        {
            objects.Clear();
            routines.Clear();
            Physics2D.contacts.Clear();
            SceneManager.next = null;
            SceneManager.active = new Scene { name = SceneManager.buildSettings[index].name, buildIndex = index };
            Console.WriteLine($"  loaded {SceneManager.active.name}");
            SceneManager.buildSettings[index].build();
        }

        static MonoBehaviour[] Behaviours() =>
            objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();

        // Runs a coroutine up to its next yield
        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                routines.Add((owner, routine, Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
            }
        }

        // Sends a message to every script on the object, as SendMessage does
        internal static void Send(GameObject target, string message, params object[] args)
        {
            foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToArray())
            {
                Call(behaviour, message, args);
            }
        }

        // Calls a script's message by name, private or not; an exception is logged and the frame goes on
        internal static void Call(MonoBehaviour target, string message, params object[] args)
        {
            var method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(target, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine($"{target.GetType().Name}.{message}: {e.InnerException}");
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        internal static (string name, Action build)[] buildSettings;
        internal static Scene active;
        internal static int? next;

        public static Scene GetActiveScene() => active;

        /// <summary>
        /// An unknown name gives index -1, so the error below cites build index -1; Unity's error
        /// names the scene.
        /// </summary>
        public static void LoadScene(string sceneName) => LoadScene(Array.FindIndex(buildSettings, s => s.name == sceneName));

        // The scene is loaded after this frame
        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= buildSettings.Length)
            {
                Console.WriteLine($"  error: scene with build index {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings");
                return;
            }
            next = sceneBuildIndex;
        }
    }
}
