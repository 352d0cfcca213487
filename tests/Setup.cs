using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game through the example's scenes and the host, as a player would.
static class Game
{
    // The saves go to a fresh folder of this run, set before SavingScript reads the path.
    [ModuleInitializer]
    internal static void PointSavesAtATemporaryFolder()
        => Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "parkour-tests-" + Guid.NewGuid()));

    // A first start: no saves, the statics as at launch, then the MainMenu. The last test's scene goes first,
    // so that its scripts let go of the input.
    public static void Start()
    {
        Scenes.Register();
        Menu();
        // Only the files are deleted; the folder stays, since the path was fixed at start.
        foreach (var file in Directory.GetFiles(Application.persistentDataPath))
            File.Delete(file);
        SavingScript.timesList.Clear();
        // Every key and button the tests press is released, so none stays held into the next test.
        foreach (var key in new[] { "w", "a", "s", "d", "space", "leftCtrl", "escape", "r", "t", "m", "i", "k" })
            Host.Release("<Keyboard>/" + key);
        Host.Release("<Mouse>/rightButton");
        (Physics.gravity, Time.timeScale, Host.quit, CameraMovement.mouseAxis) = (Vector3.up * -20, 1, false, Vector2.zero);
        Restart();
        Host.errors.Clear();
    }

    // The game started again: the statics that a new process starts with, then the MainMenu.
    public static void Restart()
    {
        OptionsScript.index = 1;
        SavingScript.input = null;
        // Nulls the private static csvFile so that, as in a new process, it is loaded again.
        typeof(OptionsScript).GetField("csvFile", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Menu();
    }

    public static void Menu()
    {
        SceneManager.LoadScene(0);
        // LoadScene only takes effect on a later frame; two frames let the new scene's scripts
        // start.
        Host.Run(2);
    }

    // From the menu's level select, as the player picks and starts a level.
    public static void Play(string level)
    {
        Host.Click("Play");
        Host.Click(level);
        Host.Click("Start");
        Host.Run(2);
        Assert.Equal(level, SceneManager.GetActiveScene().name);
    }

    public static bool RunUntil(Func<bool> done, int frames = 3600)
    {
        for (int i = 0; i < frames && !done(); i++)
            Host.Run();
        // The condition is checked again after the last frame, so a frame budget of zero still
        // reports the current state.
        return done();
    }

    public static Transform Player => GameObject.Find("Player").transform;

    // Holds the key until done, as a player walks somewhere.
    public static bool WalkUntil(string key, Func<bool> done)
    {
        Host.Press(key);
        bool reached = RunUntil(done);
        Host.Release(key);
        return reached;
    }

    public static void Hold(string control, int frames)
    {
        Host.Press(control);
        Host.Run(frames);
        Host.Release(control);
        // One more frame so the release is seen before the caller goes on.
        Host.Run();
    }

    public static void Tap(string control) => Hold(control, 1);

    // The player types into a field and ends the edit.
    public static void Type(string field, string text)
    {
        var input = Find<UnityEngine.UI.InputField>(field);
        input.text = text;
        // Setting text does not raise onEndEdit, so the edit's end is invoked by hand.
        input.onEndEdit.Invoke(text);
    }

    public static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.1f, $"{actual} is not {expected}");

    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    public static T Field<T>(object target, string name)
        => (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
}
