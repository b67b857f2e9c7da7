using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

// Runs the example's scenes in this process, as the engine would, and reads the event lines.
// The settings file goes to a temporary home folder.
public abstract class Game
{
    static readonly string home = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
    protected static readonly string iniPath = Path.Combine(home, "Documents", "evmera", "sotd.ini");
    readonly StringWriter output = new StringWriter();

    static Game()
    {
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        Environment.SetEnvironmentVariable("HOME", home);
        Scenes.Register();
    }

    protected Game() => Console.SetOut(output);

    protected string Log => output.ToString();

    protected static void Load(string scene)
    {
        Host.quit = false;
        Time.timeScale = 1f;
        SceneManager.LoadScene(scene);
        Host.Run(1);
    }

    protected static void Run(float seconds, params string[] input) => Host.Run((int)MathF.Round(seconds / 0.02f), input);

    // Holds the input for one frame, then lets go for one.
    protected static void Press(string input)
    {
        Host.Run(1, input);
        Host.Run(1);
    }

    // Runs a step on a system whose culture writes a comma for the decimal point.
    protected static void InCommaCulture(Action step)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { step(); }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    protected static SoundManager Sound => Find<SoundManager>("SoundManagerInstance");

    protected static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
}
