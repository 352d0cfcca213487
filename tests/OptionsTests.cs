/*
 * Changes the options screen's controls as a player would. It checks that each change reaches the
 * engine settings, the saved PlayerSettings, the input bindings and the labels. It also checks
 * that changes survive Game.Restart, which resets OptionsScript.index, the loaded language table
 * and the input actions to their launch values. Setting a Slider, Dropdown or Toggle value in code
 * raises its change event, and Game.Type fires onEndEdit, so the handlers run as they would for a
 * real edit. Waiting tells whether the rebinding popup is open.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

public class OptionsTests
{
    static void OpenOptions()
    {
        Game.Start();
        Host.Click("Options");
    }

    static bool Waiting => GameObject.Find("KeybindingsPopup") != null;

    [Fact]
    public void Video_SetsResolutionScreenModeMaxFpsAndVSync_AndDefaultsRestoreThem()
    {
        OpenOptions();
        var resolution = Game.Find<Dropdown>("Resolution");
        Assert.Equal(new[] { "1920 x 1080", "1600 x 900", "1280 x 720" }, resolution.options.Select(o => o.text));
        // Option 1 is 1600 x 900 and screen mode 2 is windowed. Both reach Screen at once, and the
        // mode is also stored in the saved settings.
        resolution.value = 1;
        Game.Find<Dropdown>("ScreenMode").value = 2;
        Assert.Equal((1600, 900, FullScreenMode.Windowed, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode, SavingScript.playerSett.fsMode));

        var (vsync, fps, field) = (Game.Find<Toggle>("VSync"), Game.Find<Slider>("MaxFPS"), Game.Find<InputField>("MaxFPSField"));
        // With VSync on, the FPS slider is locked and the Unlimited label reads VSync.
        Assert.Equal((1, false, "VSync"), (QualitySettings.vSyncCount, fps.interactable, Scenes.Text("Unlimited")));
        vsync.isOn = false;
        // Turning VSync off unlocks the slider, shows 60 in its field and hides the label.
        Assert.Equal((0, true, "60", null), (QualitySettings.vSyncCount, fps.interactable, field.text, GameObject.Find("Unlimited")));
        fps.value = 120;
        Assert.Equal(("120", 120, 120), (field.text, Application.targetFrameRate, SavingScript.playerSett.maxFps));
        fps.value = fps.maxValue;
        // The slider's maximum means no limit: the frame rate target becomes -1, and the field is
        // emptied and locked.
        Assert.Equal((-1, "", false, "Unlimited"), (Application.targetFrameRate, field.text, field.interactable, Scenes.Text("Unlimited")));

        Host.Click("DefaultVideo");
        // Defaults bring back 60 fps and VSync. The resolution list still has three entries, not a
        // duplicated list.
        Assert.Equal((60, 1, true, 60f, 3), (SavingScript.playerSett.maxFps, SavingScript.playerSett.vsync, vsync.isOn, fps.value, resolution.options.Count));
    }

    [Fact]
    public void TypedMaxFps_IsClampedToTheSlidersRange()
    {
        OpenOptions();
        Game.Find<Toggle>("VSync").isOn = false;
        Game.Type("MaxFPSField", "10");
        // A typed 10 is raised to the slider's minimum of 30, which the field and the frame rate
        // then show.
        Assert.Equal(("30", 30), (Game.Find<InputField>("MaxFPSField").text, Application.targetFrameRate));
        Game.Type("MaxFPSField", "1000");
        // A typed 1000 is lowered to the maximum of 300, which means unlimited, so the target
        // becomes -1.
        Assert.Equal((300f, -1), (Game.Find<Slider>("MaxFPS").value, Application.targetFrameRate));
    }

    [Fact]
    public void Czech_RetextsTheLabelsAndHeader_AndIsSaved()
    {
        OpenOptions();
        Game.Find<Dropdown>("Language").value = 1;
        // Dropdown value 1 sets OptionsScript.index to 2, one above the dropdown value, and
        // changes the labels' text.
        Assert.Equal((2, "Nastavení", "Obraz", "Zpět"), (OptionsScript.index, Scenes.Text("Header"), Scenes.Text("Video"), Scenes.Text("OptionsBack")));
        // Reloading from disk shows that the language was saved as soon as it changed.
        SavingScript.LoadSettings();
        Assert.Equal("Čeština", SavingScript.playerSett.language);
    }

    [Fact]
    public void SavedLanguage_IsAppliedAtStart_ToTheLabelsTheLevelSelectAndTheLevels()
    {
        OpenOptions();
        Game.Find<Dropdown>("Language").value = 1;
        // Restart drops the loaded language table and sets index back to 1. Czech text after this
        // can only come from the saved settings.
        Game.Restart();
        Assert.Equal((2, "Hrát"), (OptionsScript.index, Scenes.Text("Play")));
        Host.Click("Play");
        Host.Click("1");
        Assert.Equal(("Vyber si úroveň", Strings.levelInfoListCZ["1"], "Tvůj čas: 00:00.000"), (Scenes.Text("Title"), Scenes.Text("LevelInfo"), Scenes.Text("YourTime")));
        Host.Click("Start");
        Host.Run(2);
        Host.Press("<Keyboard>/w");
        Assert.True(Game.RunUntil(() => GameObject.Find("Finish") != null));
        Host.Release("<Keyboard>/w");
        // The level's finish panel uses the Czech text too.
        Assert.StartsWith("Tvůj konečný čas: ", Scenes.Text("FinalTime"));
    }

    [Fact]
    public void Keybinding_TakesTheNextKeyButNotTheMouse_IsSavedLoadedAtStartAndReset()
    {
        OpenOptions();
        Host.Click("MoveForward");
        Assert.True(Waiting);
        // While the game waits for a key, the other binding buttons cannot be clicked.
        Assert.False(Host.Click("Jump"));
        Game.Tap("<Mouse>/rightButton");
        // A mouse button is ignored, and the popup stays open.
        Assert.True(Waiting);
        Game.Tap("<Keyboard>/i");
        Assert.False(Waiting);
        Assert.Equal(("I [Keyboard]", true), (Scenes.Text("MoveForward"), Game.Find<Button>("Jump").interactable));

        Game.Restart();
        Host.Click("Options");
        Assert.Equal("I [Keyboard]", Scenes.Text("MoveForward"));
        Host.Click("DefaultKeybinds");
        // Binding 1 of the Move action is the forward key, and reset brings it back to W.
        Assert.Equal(("W [Keyboard]", "<Keyboard>/w"), (Scenes.Text("MoveForward"), SavingScript.input.Movement.Move.bindings[1].effectivePath));
    }

    [Fact]
    public void DefaultKeybinds_InALevelsPause_KeepTheLevelsControls_AndNoneAfterLeaving()
    {
        Game.Start();
        Game.Play("1");
        Game.Tap("<Keyboard>/escape");
        Host.Click("PauseOptions");
        Host.Click("DefaultKeybinds");
        Host.Click("OptionsBack");
        Host.Click("Resume");
        // After keybinds are reset from the pause menu, Space still jumps once the level resumes.
        Game.Tap("<Keyboard>/space");
        Host.Run(5);
        Assert.True(Game.Player.position.y > 0.5f);
        Game.Tap("<Keyboard>/escape");
        Host.Click("PauseMainMenu");
        Host.Run(2);
        Game.Tap("<Keyboard>/t");
        Host.Run(2);
        // A key tapped after leaving the level must not change the active scene.
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Rebinding_IsCanceledByEscape()
    {
        OpenOptions();
        Host.Click("Jump");
        Game.Tap("<Keyboard>/escape");
        Assert.False(Waiting);
        // Escape ends the wait without changing the binding and unlocks the button.
        Assert.Equal(("Space [Keyboard]", true), (Scenes.Text("Jump"), Game.Find<Button>("Jump").interactable));
    }

    [Fact]
    public void RebindingAMoveDirection_OverridesItsPartOfMove_SoWalkingFollowsTheNewKey()
    {
        OpenOptions();
        Host.Click("MoveBackwards");
        Game.Tap("<Keyboard>/k");
        Host.Click("OptionsBack");
        Game.Play("1");
        var player = GameObject.Find("Player").transform;
        Game.Hold("<Keyboard>/s", 30);
        // Once MoveBackwards is rebound, S no longer moves the player, while K moves it backward.
        Assert.Equal(0, player.position.z, 3);
        Game.Hold("<Keyboard>/k", 30);
        Assert.True(player.position.z < -3);
    }

    [Fact]
    public void GameAndAudio_SettingsFollowTheControls_AreSavedAndUsedInALevel()
    {
        OpenOptions();
        // The Play button is locked while the options panel is open.
        Assert.False(Game.Find<Button>("Play").interactable);
        Game.Find<Slider>("Sensitivity").value = 25;
        Assert.Equal((25, "25"), (SavingScript.playerSett.camSensitivity, Game.Find<InputField>("SensitivityField").text));
        Game.Type("SensitivityField", "5");
        // The typed 5 also moves the slider.
        Assert.Equal(5f, Game.Find<Slider>("Sensitivity").value);
        Game.Find<Slider>("FOV").value = 90;
        Assert.Equal((90f, "90"), (SavingScript.playerSett.fow, Game.Find<InputField>("FOVField").text));
        Game.Type("FOVField", "70");
        Game.Find<Slider>("Music").value = 50;
        Game.Find<Slider>("SFX").value = 20;
        Game.Find<Toggle>("Medals").isOn = false;
        var mixer = Game.Field<AudioMixer>(Game.Find<OptionsScript>("OptionsManager"), "audioMix");
        Assert.True(mixer.GetFloat("MusicVol", out float music) & mixer.GetFloat("SFXVol", out float sfx));
        // Music at 50 and SFX at 20 set the mixer to -30 and -60, and the MusicValue label shows
        // 50.
        Assert.Equal((-30f, -60f, "50"), (music, sfx, Scenes.Text("MusicValue")));
        Host.Click("OptionsBack");
        Assert.True(Game.Find<Button>("Play").interactable);

        SavingScript.LoadSettings();
        var s = SavingScript.playerSett;
        // In the saved settings, the typed FOV of 70 replaced the slider's 90.
        Assert.Equal((5, 70f, 50f, 20f, false), (s.camSensitivity, s.fow, s.musicVolume, s.sfxVolume, s.medalsToggle));
        Game.Play("1");
        float yaw = CameraMovement.mouseAxis.x;
        Host.MoveMouse(Vector2.right);
        Host.Run();
        // In the level, one unit of mouse movement turns the player by the sensitivity of 5. The
        // camera uses an FOV of 70, and the medal times are hidden.
        Assert.Equal((5f, 70f, null), (CameraMovement.mouseAxis.x - yaw, Game.Find<Camera>("Camera").fieldOfView, GameObject.Find("MedalTimes")));
    }
}
