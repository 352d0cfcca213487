/*
 * Writes times, settings and a keybinding override to disk, empties the statics, reloads them and
 * checks that each value came back. It then deletes the files and checks that the loads fall back
 * to an empty times list, default settings and the default jump key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class SavingTests
{
    [Fact]
    public void TimesSettingsAndKeybindsSurviveASaveAndALoad_AndDeletingBringsBackTheDefaults()
    {
        Game.Start();
        SavingScript.timesList = new Dictionary<string, decimal> { ["1"] = 12.345m };
        SavingScript.SaveTimes();
        SavingScript.playerSett = new PlayerSettings(language: "Čeština", fsMode: FullScreenMode.Windowed, camSensitivity: 25);
        SavingScript.SaveSettings();
        // Loading first gives SavingScript.input an action set to apply the override to.
        SavingScript.LoadKeybinds();
        SavingScript.input.Movement.Jump.ApplyBindingOverride(0, "<Keyboard>/j");
        SavingScript.SaveKeybinds();

        // The statics are emptied or set to null, so the loads that follow can succeed only from
        // the files.
        SavingScript.timesList = new Dictionary<string, decimal>();
        (SavingScript.playerSett, SavingScript.input) = (null, null);
        SavingScript.LoadTimes();
        SavingScript.LoadSettings();
        SavingScript.LoadKeybinds();
        Assert.Equal(12.345m, SavingScript.timesList["1"]);
        Assert.Equal(("Čeština", FullScreenMode.Windowed, 25), (SavingScript.playerSett.language, SavingScript.playerSett.fsMode, SavingScript.playerSett.camSensitivity));
        Assert.Equal("<Keyboard>/j", SavingScript.input.Movement.Jump.bindings[0].effectivePath);

        SavingScript.DeleteTimes();
        SavingScript.DeleteSettings();
        SavingScript.DeleteKeybinds();
        SavingScript.LoadTimes();
        SavingScript.LoadSettings();
        SavingScript.LoadKeybinds();
        Assert.Empty(SavingScript.timesList);
        var defaults = new PlayerSettings();
        // Deleted settings load as a fresh PlayerSettings, compared field by field.
        Assert.Equal((defaults.language, defaults.fsMode, defaults.camSensitivity, defaults.fow, defaults.musicVolume), (SavingScript.playerSett.language, SavingScript.playerSett.fsMode, SavingScript.playerSett.camSensitivity, SavingScript.playerSett.fow, SavingScript.playerSett.musicVolume));
        Assert.Equal("<Keyboard>/space", SavingScript.input.Movement.Jump.bindings[0].effectivePath);
    }
}
