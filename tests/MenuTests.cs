/*
 * Drives the main menu and level select as a player would, and checks what they see: saved times
 * reloaded when the menu opens, the default options, level info and medal times, replays, moving
 * on to the next level, and level buttons coloured by medal. Each test begins with Game.Start,
 * which wipes the save folder and resets the statics. Game.Menu reloads scene 0 without wiping
 * anything, so a test uses it to prove that data reached the disk.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    static readonly Color gold = new(0.94f, 0.77f, 0.25f), silver = new(0.73f, 0.73f, 0.73f), bronze = new(0.72f, 0.45f, 0.35f);

    /// <summary>
    /// Reloads the menu so it rereads the saved times, opens level select, and returns the button
    /// colours for levels 1 to 3 in that order.
    /// </summary>
    static Color[] LevelColours()
    {
        Game.Menu();
        Host.Click("Play");
        return new[] { "1", "2", "3" }.Select(l => Game.Find<Image>(l).color).ToArray();
    }

    [Fact]
    public void Start_LoadsSavedTimesPicksABackgroundAndFillsTheOptionsWithTheDefaults()
    {
        Game.Start();
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "playerKeybindings.dat")));
        SavingScript.timesList["1"] = 20m;
        SavingScript.SaveTimes();
        // The dictionary is emptied here, so the 20 seen after Game.Menu can only come from the
        // file that SaveTimes wrote.
        SavingScript.timesList = new Dictionary<string, decimal>();

        Game.Menu();
        Assert.Equal(20m, SavingScript.timesList["1"]);
        var titleColours = new Dictionary<string, Color> { ["Orange"] = new Color(1f, 0.5f, 0f), ["Red"] = Color.red, ["Blue"] = Color.blue };
        // The title colour must match whichever background sprite was picked, so this assertion
        // holds for any of the three.
        Assert.Equal(titleColours[Game.Find<Image>("Background").sprite.name], Game.Find<Text>("Title").color);
        Assert.Null(GameObject.Find("OptionsCanvas"));
        Host.Click("Options");
        Assert.Equal((10f, "10", 60f, true), (Game.Find<Slider>("Sensitivity").value, Game.Find<InputField>("SensitivityField").text, Game.Find<Slider>("FOV").value, Game.Find<Toggle>("VSync").isOn));
        Assert.Equal(("W [Keyboard]", "Left Ctrl [Keyboard]"), (Scenes.Text("MoveForward"), Scenes.Text("Crouch")));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void LevelSelect_ShowsEachLevelsInfo_LoadsReplaysAndMovesOnThroughLevels()
    {
        Game.Start();
        Host.Click("Play");
        Assert.Equal("Select Level", Scenes.Text("Title"));
        Host.Click("1");
        Assert.Equal((Strings.levelInfoListEN["1"], "Your Time: 00:00.000", "1", new Color(1f, 0.5f, 0f)),
            (Scenes.Text("LevelInfo"), Scenes.Text("YourTime"), Game.Find<Image>("LevelBackground").sprite.name, Game.Find<Text>("Title").color));
        // These are level 1's gold, silver and bronze times, read from the labels MedalTime0 to
        // MedalTime2.
        Assert.Equal(new[] { "00:40.500", "00:25.500", "00:16.500" }, new[] { 0, 1, 2 }.Select(i => Scenes.Text("MedalTime" + i)));
        Host.Click("Tutorial");
        Assert.Equal(("Tutorial", "1"), (Scenes.Text("YourTime"), Game.Find<Image>("LevelBackground").sprite.name));
        Host.Click("Playground");
        Assert.Equal((Strings.levelInfoListEN["Playground"], "Playground", "Playground"), (Scenes.Text("LevelInfo"), Scenes.Text("YourTime"), Game.Find<Image>("LevelBackground").sprite.name));
        Host.Click("Start");
        Host.Run();
        Assert.Equal("Playground", SceneManager.GetActiveScene().name);

        Game.Menu();
        Game.Play("1");
        Host.Press("<Keyboard>/w");
        Assert.True(Game.RunUntil(() => GameObject.Find("Finish") != null));
        Host.Click("Replay");
        Host.Run(2);
        // Replay reloads the same level with the finish panel gone and the timer at zero. W stays
        // held, so the second run also reaches the finish.
        Assert.Equal(("1", null, 0f), (SceneManager.GetActiveScene().name, GameObject.Find("Finish"), UIScript.Instance.timeCount));
        Assert.True(Game.RunUntil(() => GameObject.Find("Finish") != null));
        Host.Release("<Keyboard>/w");
        Host.Click("NextLevel");
        Host.Run();
        Assert.Equal("2", SceneManager.GetActiveScene().name);

        Game.Tap("<Keyboard>/escape");
        SavingScript.timesList = new Dictionary<string, decimal>();
        Host.Click("PauseMainMenu");
        Host.Run(2);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Empty(SavingScript.timesList);
        Host.Click("Options");
        Assert.Equal("Options", Scenes.Text("Title"));
        // Host.Click reports false here because Exit cannot be clicked while the options panel is
        // open. It works only after OptionsBack.
        Assert.False(Host.Click("Exit"));
        Host.Click("OptionsBack");
        Host.Click("Exit");
        Assert.True(Host.quit);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void LevelButtons_TakeTheColourOfTheMedalThatTheBestTimeEarns()
    {
        Game.Start();
        SavingScript.timesList = new Dictionary<string, decimal> { ["1"] = 16m, ["2"] = 25m, ["3"] = 84m };
        SavingScript.SaveTimes();
        // Level 1's time of 16 is under its 00:16.500 gold time, so its button is gold. The times
        // of 25 and 84 must give silver and bronze on levels 2 and 3.
        Assert.Equal(new[] { gold, silver, bronze }, LevelColours());

        SavingScript.timesList = new Dictionary<string, decimal> { ["1"] = 0m, ["2"] = 40m };
        SavingScript.SaveTimes();
        // A zero time, 40 on level 2, and no entry for level 3 all leave the buttons white.
        Assert.Equal(new[] { Color.white, Color.white, Color.white }, LevelColours());
    }
}
