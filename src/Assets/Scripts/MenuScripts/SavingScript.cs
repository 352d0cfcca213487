/*
 * Saves and loads three kinds of player data as files under Application.persistentDataPath: best
 * times as a binary-serialized dictionary, input binding overrides as JSON text, and a
 * PlayerSettings object in binary form. The data sits in public static fields that other scripts
 * read and write directly. Each Save overwrites its file from the field, each Load fills the field
 * from the file or falls back when there is no file, and each Delete removes the file.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.InputSystem;

public class SavingScript
{
    public static PlayerNewMovement input;
    public static PlayerSettings playerSett;
    /// <summary>
    /// UIScript looks times up by the active scene's name and formats each value as seconds.
    /// </summary>
    public static Dictionary<string, decimal> timesList = new Dictionary<string, decimal>();
    private static readonly string keybindPath = Application.persistentDataPath + "/playerKeybindings.dat";
    private static readonly string path = Application.persistentDataPath + "/playerTimes.dat";
    private static readonly string settingsPath = Application.persistentDataPath + "/settings.dat";
    private static readonly BinaryFormatter formatter = new BinaryFormatter();
    private static string keybindsJson;

    public static void SaveTimes()
    {
        // FileMode.Create truncates an existing file, so each save replaces the whole table.
        FileStream fileStream = new FileStream(path, FileMode.Create);

        formatter.Serialize(fileStream, timesList);
        fileStream.Close();
    }

    public static void LoadTimes()
    {
        if (File.Exists(path))
        {
            FileStream fileStream = new FileStream(path, FileMode.Open);

            // Replaces the dictionary outright. With no file, the current contents stay as they
            // are.
            timesList = formatter.Deserialize(fileStream) as Dictionary<string, decimal>;
            fileStream.Close();
        }
        else Debug.Log("Unlucky");
    }

    public static void DeleteTimes()
    {
        File.Delete(path);
        timesList.Clear();
    }

    public static void SaveKeybinds()
    {
        // Only overrides are written, not the default bindings.
        keybindsJson = input.SaveBindingOverridesAsJson();
        File.WriteAllText(keybindPath, keybindsJson);
    }

    public static void LoadKeybinds()
    {
        // Creates the shared input object on first use, so this must run before SaveKeybinds,
        // DeleteKeybinds or any script that reads input.
        input ??= new PlayerNewMovement();
        if (File.Exists(keybindPath))
        {
            keybindsJson = File.ReadAllText(keybindPath);
            input.LoadBindingOverridesFromJson(keybindsJson);
        }
        else SaveKeybinds();
    }

    public static void DeleteKeybinds()
    {
        File.Delete(keybindPath);
        input.RemoveAllBindingOverrides();
    }

    public static void SaveSettings()
    {
        FileStream fileStream = new FileStream(settingsPath, FileMode.Create);

        formatter.Serialize(fileStream, playerSett);
        fileStream.Close();
    }

    public static void LoadSettings()
    {
        if (File.Exists(settingsPath))
        {
            FileStream fileStream = new FileStream(settingsPath, FileMode.Open);

            playerSett = formatter.Deserialize(fileStream) as PlayerSettings;
            fileStream.Close();
        }
        else
        {
            playerSett = new PlayerSettings();
            Debug.Log("Created a new PlayerSetting instance");
        }
    }

    public static void DeleteSettings()
    {
        // Leaves playerSett in memory unchanged until the next LoadSettings.
        File.Delete(settingsPath);
    }
}
