// Stand-in for the engine (not rebuilt): the frame loop, time, input, scene loads and quitting.
// Standing in for screen and speakers, it writes a line per event: "<game time> <event> <detail>".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    // The host side, for the example and the tests: scene builders, input and frames.
    public static class Host
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<(GameObject obj, float at)> destroys = new List<(GameObject, float)>();
        internal static string pendingScene;
        public static bool quit;

        public static void Register(string scene, Action build) => scenes[scene] = build;

        // Holds the buttons ("Fire1") and axes ("Horizontal=-1") of input for the given frames of 0.02 s.
        public static void Run(int frames, params string[] input)
        {
            Input.Hold(input);
            for (int i = 0; i < frames && !quit; i++) Frame();
        }

        static void Frame()
        {
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                Log("LoadScene " + scene);
                foreach (GameObject g in GameObject.all.ToArray())
                    if (g.transform.parent == null && !g.kept) g.Remove();
                EventSystem.current = new EventSystem();
                scenes[scene]();
            }
            Time.deltaTime = 0.02f * Time.timeScale;
            Time.time += Time.deltaTime;
            Each("Start");
            if (Time.timeScale > 0)
            {
                Each("FixedUpdate");
                Physics.Step();
            }
            EventSystem.current.Process();
            Each("Update");
            foreach (var d in destroys.ToArray())
                if (d.at <= Time.time)
                {
                    destroys.Remove(d);
                    d.obj.Remove();
                }
            Input.EndFrame();
        }

        // Start goes to behaviours not yet started, the other messages to started ones.
        static void Each(string message)
        {
            foreach (GameObject g in GameObject.all.ToArray())
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour && c.started != (message == "Start") && g.activeInHierarchy && !g.destroyed)
                    {
                        c.started = true;
                        Send(c, message);
                    }
        }

        internal static void Message(GameObject g, string message, object arg)
        {
            foreach (Component c in g.components.ToArray()) Send(c, message, arg);
        }

        // Calls the message method by name, public or private, on a component of a live, active object.
        internal static void Send(Component c, string message, object arg = null)
        {
            if (!methods.TryGetValue((c.GetType(), message), out MethodInfo m))
                methods[(c.GetType(), message)] = m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null && c.gameObject.activeInHierarchy && !c.gameObject.destroyed)
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
        }

        internal static void Log(string line) => Console.WriteLine(F(Time.time) + " " + line);
        internal static string F(float value) => value.ToString("F2", CultureInfo.InvariantCulture);
    }

    public static class Time
    {
        public static float deltaTime, time;
        public static float timeScale = 1f;
    }

    public static class Input
    {
        static HashSet<string> held = new HashSet<string>(), heldBefore = new HashSet<string>();
        static Dictionary<string, float> axes = new Dictionary<string, float>(), axesBefore = new Dictionary<string, float>();

        internal static void Hold(string[] input)
        {
            held = new HashSet<string>();
            axes = new Dictionary<string, float>();
            foreach (string word in input)
            {
                string[] axis = word.Split('=');
                if (axis.Length == 2) axes[axis[0]] = float.Parse(axis[1], CultureInfo.InvariantCulture);
                else held.Add(word);
            }
        }

        internal static void EndFrame()
        {
            heldBefore = held;
            axesBefore = axes;
        }

        public static bool GetButton(string buttonName) => held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => held.Contains(buttonName) && !heldBefore.Contains(buttonName);
        public static float GetAxisRaw(string axisName) => axes.GetValueOrDefault(axisName);

        // -1 or 1 on the frame an axis is newly pressed that way, else 0.
        internal static int AxisPressed(string axisName)
        {
            int now = Math.Sign(GetAxisRaw(axisName));
            return now != Math.Sign(axesBefore.GetValueOrDefault(axisName)) ? now : 0;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Application
    {
        // Ends the run: the host stops at the end of this frame.
        public static void Quit()
        {
            Host.Log("Quit");
            Host.quit = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // The load takes effect at the next frame.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.pendingScene = sceneName;
    }
}
