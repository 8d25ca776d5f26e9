// Stand-in for the Unity engine (UnityEngine), the host program that loads the app's scripts. It holds
// only the members that the scripts call, and Engine, the frame loop that the engine runs for them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeFieldAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditModeAttribute : Attribute
    {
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
    }

    public static class Mathf
    {
        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }

        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.s_keysDown.Contains(key);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static int sleepTimeout { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            Engine.HasQuit = true;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public class Sprite
    {
        public string name;
    }

    public class GameObject
    {
        public string name;

        private readonly List<Component> m_components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public bool activeSelf { get; private set; } = true;

        public GameObject gameObject
        {
            get { return this; }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            m_components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.s_behaviours.Add(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in m_components)
            {
                if (component is T found)
                    return found;
            }
            return null;
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta { get; set; }
    }

    /// <summary>
    /// Plays from Play until Stop, or until length seconds of game time have passed; a length of 0
    /// (music) plays until stopped.
    /// </summary>
    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Told of each sound that starts, as the speaker would play it; set by the host.
        /// </summary>
        public static Action<AudioSource> started;

        /// <summary>
        /// The length of the sound's clip in seconds, set by the scene.
        /// </summary>
        public float length;

        private double m_startTime = double.NaN;

        public bool isPlaying
        {
            get { return !double.IsNaN(m_startTime) && (length == 0 || Engine.s_time - m_startTime < length); }
        }

        public void Play()
        {
            m_startTime = Engine.s_time;
            started?.Invoke(this);
        }

        public void Stop()
        {
            m_startTime = double.NaN;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private bool m_awoken;
        private bool m_started;

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(routine);
        }

        /// <summary>
        /// Calls the message's method by name, private ones and those of base classes included.
        /// </summary>
        internal void Send(string message, params object[] args)
        {
            for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance
                    | BindingFlags.Public | BindingFlags.NonPublic);
                if (method != null)
                {
                    method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
                    return;
                }
            }
        }

        /// <summary>
        /// Sends Awake the first time, and Start the first time that start is asked for.
        /// </summary>
        internal void Begin(bool start)
        {
            if (!m_awoken)
            {
                m_awoken = true;
                Send("Awake");
            }
            if (start && !m_started)
            {
                m_started = true;
                Send("Start");
            }
        }
    }

    /// <summary>
    /// The host's side of the stand-in: the frame loop that the engine runs over every behaviour of
    /// the loaded scene, with its time, key presses and coroutines.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        internal static double s_time;

        private static readonly List<KeyValuePair<IEnumerator, double>> s_coroutines = new List<KeyValuePair<IEnumerator, double>>();
        private static HashSet<KeyCode> s_keysPressed = new HashSet<KeyCode>();
        private static readonly Stopwatch s_clock = Stopwatch.StartNew();
        private static double s_lastFrame;

        /// <summary>
        /// True once Application.Quit has been called; the host then ends the loop.
        /// </summary>
        public static bool HasQuit { get; internal set; }

        /// <summary>
        /// Unloads the scene, before another is loaded.
        /// </summary>
        public static void Reset()
        {
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_keysPressed.Clear();
            HasQuit = false;
            s_lastFrame = s_clock.Elapsed.TotalSeconds;
        }

        /// <summary>
        /// The key reads as down for the next frame only.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            s_keysPressed.Add(key);
        }

        public static void SendApplicationPause(bool pause)
        {
            foreach (MonoBehaviour behaviour in s_behaviours.ToArray())
                behaviour.Send("OnApplicationPause", pause);
        }

        /// <summary>
        /// Waits for the frame's turn, at Application.targetFrameRate while vSyncCount is 0, else 60
        /// a second, then runs one frame: Awake, Start and Update for the active behaviours, then
        /// the coroutines that are due.
        /// </summary>
        public static void Step()
        {
            int frameRate = QualitySettings.vSyncCount == 0 && Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            double wait = s_lastFrame + 1.0 / frameRate - s_clock.Elapsed.TotalSeconds;
            if (wait > 0)
                Thread.Sleep(TimeSpan.FromSeconds(wait));
            double now = s_clock.Elapsed.TotalSeconds;
            Time.deltaTime = Time.unscaledDeltaTime = (float)(now - s_lastFrame);
            s_time += now - s_lastFrame;
            s_lastFrame = now;
            s_keysDown = s_keysPressed;
            s_keysPressed = new HashSet<KeyCode>();

            MonoBehaviour[] behaviours = s_behaviours.ToArray();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.gameObject.activeSelf)
                    behaviour.Begin(false);
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.gameObject.activeSelf)
                    behaviour.Begin(true);
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                // One shown during this frame starts and updates in it too.
                if (behaviour.gameObject.activeSelf)
                {
                    behaviour.Begin(true);
                    if (behaviour.enabled)
                        behaviour.Send("Update");
                }
            }
            foreach (KeyValuePair<IEnumerator, double> coroutine in s_coroutines.ToArray())
            {
                if (coroutine.Value <= s_time)
                {
                    s_coroutines.Remove(coroutine);
                    Resume(coroutine.Key);
                }
            }
        }

        /// <summary>
        /// Runs the coroutine to its next yield, then keeps it until the yield's time has passed.
        /// </summary>
        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                WaitForSeconds wait = routine.Current as WaitForSeconds;
                s_coroutines.Add(new KeyValuePair<IEnumerator, double>(routine, s_time + (wait == null ? 0 : wait.m_seconds)));
            }
        }
    }
}
