/*
 * Drives an options menu. In Awake it loads saved settings and keybinds through SavingScript and
 * pushes them into the video, game, audio, language and medal controls. UI callbacks then write
 * changes back into SavingScript.playerSett and apply them to Screen, Application,
 * QualitySettings, the AudioMixer and CameraMovement. Keybind buttons start an Input System
 * interactive rebind, and when it completes it relabels the button and saves the bindings. A
 * static CSV-backed dictionary serves localized strings by id, reading the column picked by the
 * static index. Most setters change playerSett only in memory; writing to disk happens in
 * SaveSettings, ChangeLanguage or a completed rebind.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;
using UnityEngine.Audio;
using UnityEngine.InputSystem;

public class OptionsScript : MonoBehaviour
{
    [Header("Video")]
    [SerializeField] Dropdown resolutionDropdown;
    [Header("Video")]
    [SerializeField] Dropdown screenModeDropdown;
    /// <summary>
    /// Its maxValue doubles as the "unlimited" marker: at max, the target frame rate becomes -1 and
    /// the number input is emptied and locked.
    /// </summary>
    [SerializeField] Slider maxFPSSlider;
    [SerializeField] GameObject unlimitedText;
    [SerializeField] InputField fpsLimiterPlayerInput;
    [SerializeField] Toggle vsyncToggle;

    /// <summary>
    /// Filled by GetResolution from the dropdown text and read straight afterwards by
    /// Screen.SetResolution.
    /// </summary>
    private int width;
    private int height;

    //Keybinds
    [Header("Keybindings")]
    [SerializeField] GameObject keybindingsPopup;
    [SerializeField] Button[] keybindButtons;

    //Keybinds
    InputActionRebindingExtensions.RebindingOperation changeBind;
    /// <summary>
    /// Name of the UI object selected when a keybind button was pressed; it chooses which action to
    /// rebind.
    /// </summary>
    private string clickedButton;
    /// <summary>
    /// Label of the button that started the rebind; the completion callback writes the new key name
    /// into it.
    /// </summary>
    Text pressedBtnText;

    //Languages
    static public int index = 1;
    [Header("Language")]
    [SerializeField] Dropdown languageDropdown;

    [SerializeField] Text optionsHeader;

    /// <summary>
    /// Maps the first CSV column (the id) to the column numbered by the static index;
    /// ChangeLanguage sets index to dropdown value + 1, so dropdown 0 (English) reads column 1.
    /// </summary>
    static private Dictionary<string, string> csvFile;

    //Game options

    //Game
    [Header("Game")]
    [SerializeField] InputField sensitivityInputField;
    [Header("Game")]
    [SerializeField] InputField fowInputField;
    [SerializeField] Slider fowSlider;
    [SerializeField] Slider sensitivitySlider;

    [SerializeField] Slider musicSlider;
    [SerializeField] Slider sfxSlider;

    //Medals
    [SerializeField] Toggle medalsListToggle;

    [SerializeField] Text musicText;
    [SerializeField] Text sfxText;

    [SerializeField] AudioMixer audioMix;

    [SerializeField] Canvas optionsCanvas;

    private string activeScene;

    //Languages slovník
    static void CSVFileFill()
    {
        // Rebuilt from scratch on each call, so a language switch replaces every entry. Add throws
        // on a duplicate id, and a line with fewer than index + 1 segments throws
        // IndexOutOfRangeException.
        csvFile = new Dictionary<string, string>();

        // "\n"[0] is the newline char, so the split is on '\n' only; a line ending in "\r\n" keeps
        // the '\r' on its last segment.
        string[] lineArr = Resources.Load<TextAsset>("LanguagesCSV").text.Split("\n"[0]);

        foreach (var item in lineArr)
        {
            // Skips empty lines, such as the one after a final newline.
            if (item != "")
            {
                // Example: with index 2, the line "key;A;B" stores key → "B".
                string[] segments = item.Split(';');
                csvFile.Add(segments[0], segments[index]);
            }
        }
    }

    //Vráti Value Keye Keye je ID value
    static public string GetLocalization(string id)
    {
        // Loads lazily on the first lookup using whatever index is current; an unknown id throws
        // KeyNotFoundException.
        if (csvFile == null)
        {
            CSVFileFill();
        }

        return csvFile[id];
    }

    void Awake()
    {
        // The scene name is cached because DefaultKeybinds also refreshes button labels only in
        // the MainMenu scene.
        activeScene = SceneManager.GetActiveScene().name;
        if (activeScene == "MainMenu")
        {
            SavingScript.LoadKeybinds();
            LoadKeybindsUI();
        }
        // Must run before the reads below, because every control is seeded from playerSett.
        SavingScript.LoadSettings();

        //GameSet
        sensitivitySlider.value = SavingScript.playerSett.camSensitivity;

        //Fow SET
        fpsLimiterPlayerInput.text = SavingScript.playerSett.maxFps.ToString();
        // The slider and the input field get the same saved value so they show the same number.
        fowSlider.value = SavingScript.playerSett.fow;
        fowInputField.text = SavingScript.playerSett.fow.ToString();

        //Medals
        medalsListToggle.isOn = SavingScript.playerSett.medalsToggle;

        //MaxFPS
        if (SavingScript.playerSett.maxFps == maxFPSSlider.maxValue)
        {
            // A saved maxFps equal to the slider maximum means unlimited: the label is shown and
            // the number input is blanked and locked.
            unlimitedText.SetActive(true);
            fpsLimiterPlayerInput.text = "";
            fpsLimiterPlayerInput.interactable = false;
            maxFPSSlider.value = maxFPSSlider.maxValue;
        }
        else
        {
            maxFPSSlider.value = SavingScript.playerSett.maxFps;
        }


        //Vsync
        vsyncToggle.isOn = Convert.ToBoolean(SavingScript.playerSett.vsync);
        // Runs after the max-FPS block on purpose: with VSync on, it locks the slider and relabels
        // the unlimited text as "VSync", overriding what was set above.
        ChangeVsync();

        //Language set
        if (SavingScript.playerSett.language == "English")
        {
            // Dropdown 0 is English; any other saved language string maps to option 1.
            languageDropdown.value = 0;
        }
        else
        {
            languageDropdown.value = 1;
        }

        //Resolutions
        List<string> res = Screen.resolutions.ToList().ConvertAll(x => $"{x.width} x {x.height}").Distinct().ToList();
        // Distinct removes entries that differ only in refresh rate. Reverse lists them in the
        // opposite order to Screen.resolutions.
        res.Reverse();
        resolutionDropdown.options.Clear();
        resolutionDropdown.AddOptions(res);

        // FindIndex returns -1 when the current resolution's "W x H" text is not among the
        // options.
        resolutionDropdown.value = resolutionDropdown.options.FindIndex(i => i.text.Equals(string.Format("{0} x {1}", Screen.currentResolution.width, Screen.currentResolution.height)));

        // Uses the FullScreenMode enum value as the dropdown index, while GetScreenMode maps back
        // by option text.
        screenModeDropdown.value = (int)SavingScript.playerSett.fsMode;


    }

    private void Start()
    {
        //Audio

        musicSlider.value = SavingScript.playerSett.musicVolume;
        musicText.text = SavingScript.playerSett.musicVolume.ToString();
        // The slider value minus 80 is sent as the mixer value, e.g. 80 → 0 and 0 → -80.
        audioMix.SetFloat("MusicVol", SavingScript.playerSett.musicVolume - 80);

        sfxSlider.value = SavingScript.playerSett.sfxVolume;
        sfxText.text = SavingScript.playerSett.sfxVolume.ToString();
        audioMix.SetFloat("SFXVol", SavingScript.playerSett.sfxVolume - 80);
    }

    //Set Resolution
    public void ChangeResolution()
    {
        // Both dropdowns are re-read so that changing the resolution keeps the chosen screen mode,
        // and the other way round in ChangeScreenMode.
        GetResolution();
        GetScreenMode();
        Screen.SetResolution(width, height, SavingScript.playerSett.fsMode);
    }

    void GetResolution()
    {
        // Option text has the form "1920 x 1080" built in Awake; Convert.ToInt32 accepts the
        // surrounding spaces, so "1920 " → 1920 and " 1080" → 1080.
        string item = resolutionDropdown.options[resolutionDropdown.value].text;

        int x = item.IndexOf('x');

        width = Convert.ToInt32(item.Substring(0, x));

        height = Convert.ToInt32(item.Substring(x + 1));
    }

    //Set ScreenMode

    public void ChangeScreenMode()
    {
        GetScreenMode();
        GetResolution();
        Screen.SetResolution(width, height, SavingScript.playerSett.fsMode);
    }

    void GetScreenMode()
    {
        string item = screenModeDropdown.options[screenModeDropdown.value].text;
        // The default used when the option text matches none of the cases.
        SavingScript.playerSett.fsMode = FullScreenMode.ExclusiveFullScreen;
        switch (item)
        {
            case "Fullscreen":
                SavingScript.playerSett.fsMode = FullScreenMode.ExclusiveFullScreen;
                break;
            case "Borderless":
                SavingScript.playerSett.fsMode = FullScreenMode.FullScreenWindow;
                break;
            case "Windowed":
                SavingScript.playerSett.fsMode = FullScreenMode.Windowed;
                break;
        }

    }

    //Maxfps Slider
    public void ChangeMaxFPSTextValue()
    {
        // Keeps the text side in step with the slider; reaching max switches to the unlimited
        // display.
        if (maxFPSSlider.value == maxFPSSlider.maxValue)
        {
            unlimitedText.SetActive(true);
            fpsLimiterPlayerInput.text = "";
            fpsLimiterPlayerInput.interactable = false;
        }
        else
        {
            unlimitedText.SetActive(false);
            fpsLimiterPlayerInput.text = maxFPSSlider.value.ToString();
            fpsLimiterPlayerInput.interactable = true;
        }
    }

    public void ChangeSliderValue()
    {
        // Convert.ToInt32 throws FormatException on empty or non-numeric text. Out-of-range input
        // is clamped, so a number above maxValue becomes maxValue and then counts as unlimited.
        float value = Convert.ToInt32(fpsLimiterPlayerInput.text);
        value = Mathf.Clamp(value, maxFPSSlider.minValue, maxFPSSlider.maxValue);

        fpsLimiterPlayerInput.text = value.ToString();
        maxFPSSlider.value = value;
    }

    public void ChangeMaxFPS()
    {
        // -1 removes the app's own frame cap. Both branches store the slider value, so maxFps ==
        // maxValue is how Awake later recognises "unlimited".
        if (maxFPSSlider.value == maxFPSSlider.maxValue)
        {
            Application.targetFrameRate = -1;
            SavingScript.playerSett.maxFps = Convert.ToInt32(maxFPSSlider.value);
        }
        else
        {
            SavingScript.playerSett.maxFps = Convert.ToInt32(maxFPSSlider.value);
            Application.targetFrameRate = SavingScript.playerSett.maxFps;
        }
    }

    public void ChangeVsync()
    {
        if (vsyncToggle.isOn)
        {
            // The chained assignment sets Unity's vSyncCount and the saved setting together; with
            // vSyncCount 1 Unity ignores targetFrameRate, which is why the FPS controls are
            // locked.
            QualitySettings.vSyncCount = SavingScript.playerSett.vsync = 1;
            maxFPSSlider.interactable = false;
            unlimitedText.SetActive(true);
            fpsLimiterPlayerInput.text = "";
            fpsLimiterPlayerInput.interactable = false;
            unlimitedText.GetComponent<Text>().text = "VSync";
        }
        else
        {
            QualitySettings.vSyncCount = SavingScript.playerSett.vsync = 0;
            maxFPSSlider.interactable = true;
            unlimitedText.SetActive(false);
            fpsLimiterPlayerInput.interactable = true;
            // Restores the input with the slider's current value when VSync turns off.
            fpsLimiterPlayerInput.text = maxFPSSlider.value.ToString();
            unlimitedText.GetComponent<Text>().text = "Unlimited";
        }
    }

    public void DefaultVideoValues()
    {
        // The language is captured before DeleteSettings so the dropdown can keep the current
        // language after the reset.
        string MyLanguage = SavingScript.playerSett.language;

        // After deletion, Awake is called directly to reseed every control from whatever
        // LoadSettings now yields. Its language choice is then replaced by the captured one.
        SavingScript.DeleteSettings();

        //Vizuálně resetuje nastavení

        Awake();
        if (MyLanguage == "English")
        {
            languageDropdown.value = 0;
        }
        else
        {
            languageDropdown.value = 1;
        }
    }

    //Keybinds

    public void ChangeKeybinds()
    {
        keybindingsPopup.SetActive(true);

        // Relies on the clicked button still being the EventSystem's selected object; its name
        // picks the action below.
        clickedButton = EventSystem.current.currentSelectedGameObject.name;
        pressedBtnText = EventSystem.current.currentSelectedGameObject.GetComponent<Button>().GetComponentInChildren<Text>();

        // Every active button is disabled during a rebind and re-enabled by the OnComplete and
        // OnCancel callbacks.
        FindObjectsOfType<Button>().ToList().ForEach(button => button.interactable = false);
        switch (clickedButton)
        {
            case "MoveForward":
                // Movement keys are rebound on helper actions. The number is the binding index in
                // Move that receives the new path on completion.
                ChangeBindingsMethod(SavingScript.input.Movement.MoveBindingHelperW,true,1);
                break;

            case "MoveBackwards":
                ChangeBindingsMethod(SavingScript.input.Movement.MoveBindingHelperS,true,2);
                break;

            case "MoveLeft":
                ChangeBindingsMethod(SavingScript.input.Movement.MoveBindingHelperA,true,3);
                break;

            case "MoveRight":
                ChangeBindingsMethod(SavingScript.input.Movement.MoveBindingHelperD,true,4);
                break;

            case "Jump":
                ChangeBindingsMethod(SavingScript.input.Movement.Jump);
                break;

            case "Crouch":
                ChangeBindingsMethod(SavingScript.input.Movement.Crouch);
                break;

            case "Respawn":
                ChangeBindingsMethod(SavingScript.input.PlayerInteractions.RespawnLastCheck);
                break;

            case "Restart":
                ChangeBindingsMethod(SavingScript.input.PlayerInteractions.ReloadScene);
                break;
            case "HideMedals":
                ChangeBindingsMethod(SavingScript.input.PlayerInteractions.ShowHideMedalTimers);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// This index parameter hides the static language index inside the method.
    /// </summary>
    void ChangeBindingsMethod(InputAction action, bool isComposite = false, int index = 1)
    {
        if (isComposite == false)
        {
             // Rebinds binding 0, ignores mouse controls, cancels on Escape, and after a match
             // waits 0.1 s for a better candidate before completing.
             changeBind = action.PerformInteractiveRebinding()
            .WithControlsExcluding("Mouse")
            .WithCancelingThrough("<Keyboard>/escape")
            .OnMatchWaitForAnother(0.1f)
            .OnComplete(e =>
            {
                FindObjectsOfType<Button>().ToList().ForEach(button => button.interactable = true);

            pressedBtnText.text = InputControlPath.ToHumanReadableString(action.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.UseShortNames);

                keybindingsPopup.SetActive(false);

                SavingScript.SaveKeybinds();
                // The callbacks reach the running operation through the changeBind field to
                // dispose it once it ends.
                changeBind.Dispose();
            })
            .OnCancel(e =>
            {
                FindObjectsOfType<Button>().ToList().ForEach(button => button.interactable = true);

                keybindingsPopup.SetActive(false);

                changeBind.Dispose();
            })
            .WithTargetBinding(0)
            .Start(); 
            // Returns early so the composite path below does not start a second operation.
            return;
        }

        changeBind = action.PerformInteractiveRebinding()
            .WithControlsExcluding("Mouse")
            .WithCancelingThrough("<Keyboard>/escape")
            .OnMatchWaitForAnother(0.1f)
            .OnComplete(e =>
            {
                FindObjectsOfType<Button>().ToList().ForEach(button => button.interactable = true);


            pressedBtnText.text = InputControlPath.ToHumanReadableString(action.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.UseShortNames);

                // Copies the helper's new path onto Move's binding at index (1–4 as passed by
                // ChangeKeybinds), so the Move action follows the rebound helper key.
                SavingScript.input.Movement.Move.ApplyBindingOverride(index, action.bindings[0].effectivePath);

                keybindingsPopup.SetActive(false);

                SavingScript.SaveKeybinds();
                changeBind.Dispose();
            })
            .OnCancel(e =>
            {
                FindObjectsOfType<Button>().ToList().ForEach(button => button.interactable = true);

                keybindingsPopup.SetActive(false);

                changeBind.Dispose();
            })
            .WithTargetBinding(0)
            .Start();
    }

    public void LoadKeybindsUI()
    {
        // Each button's name picks the action whose first binding it shows; a name matching no
        // case shows "Error".
        foreach (var item in keybindButtons)
        {



            string result;
            switch (item.name)
            {
                
                case "MoveForward":
                    result = InputControlPath.ToHumanReadableString(SavingScript.input.Movement.MoveBindingHelperW.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.UseShortNames);
                    break;
                case "MoveBackwards":
                    result = InputControlPath.ToHumanReadableString(SavingScript.input.Movement.MoveBindingHelperS.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.UseShortNames);
                    break;
                case "MoveLeft":
                    result = InputControlPath.ToHumanReadableString(SavingScript.input.Movement.MoveBindingHelperA.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.UseShortNames);
                    break;
                case "MoveRight":
                    result = InputControlPath.ToHumanReadableString(SavingScript.input.Movement.MoveBindingHelperD.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.UseShortNames);
                    break;
                case "Jump":
                    result = InputControlPath.ToHumanReadableString(SavingScript.input.Movement.Jump.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.UseShortNames);
                    break;
                case "Crouch":
                    result = InputControlPath.ToHumanReadableString(SavingScript.input.Movement.Crouch.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.UseShortNames);
                    break;
                case "Respawn":
                    result = InputControlPath.ToHumanReadableString(SavingScript.input.PlayerInteractions.RespawnLastCheck.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.UseShortNames);
                    break;
                case "Restart":
                    result = InputControlPath.ToHumanReadableString(SavingScript.input.PlayerInteractions.ReloadScene.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.UseShortNames);
                    break;
                case "HideMedals":
                    result = InputControlPath.ToHumanReadableString(SavingScript.input.PlayerInteractions.ShowHideMedalTimers.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.UseShortNames);
                    break;
                default:
                    result = "Error";
                    break;
            }

            // Writes to the first Text found on the button or its children.
            item.GetComponentInChildren<Text>().text = result;
        }
    }

    public void DefaultKeybinds()
    {
        // Deletes the saved overrides and loads again to return to the default bindings; labels
        // refresh only in MainMenu, as in Awake.
        SavingScript.DeleteKeybinds();
        SavingScript.LoadKeybinds();
        if (activeScene == "MainMenu")
        {
            LoadKeybindsUI();
        }

    }

    public void SaveKeybinds()
    {
        SavingScript.SaveKeybinds();
    }

    public void ChangeLanguage(int languageIndex)
    {
        index = languageIndex + 1;

        // The dictionary is reloaded from the new column before the LanguageScript components
        // refresh, so any GetLocalization lookup made after this returns the new language.
        CSVFileFill();

        // FindObjectsOfType returns only active objects, so inactive LanguageScript components are
        // not refreshed here.
        foreach (var item in FindObjectsOfType<LanguageScript>())
        {
            item.ChangeLanguage();
        }

        //Options Header Change
        if (optionsCanvas.isActiveAndEnabled)
        {
            // The header is set directly, and only while the options canvas is active.
            if (languageIndex + 1 == 1)
            {
                optionsHeader.text = "Options";
            }
            else
            {
                optionsHeader.text = "Nastavení";
            }
        }

        if (languageIndex + 1 == 1)
        {
            SavingScript.playerSett.language = "English";
        }
        else
        {
            SavingScript.playerSett.language = "Čeština";
        }

        // Unlike most other setters, a language change is saved at once.
        SavingScript.SaveSettings();
    }

    //GameSettings

    public void ChangeSensitivity() //tohle zavolat z funkce slideru
    {
        // CameraMovement is notified before and after the stored sensitivity changes.
        CameraMovement.DeleteSensitivity();

        // Convert.ToInt32 on a float rounds to the nearest integer, with halves going to the even
        // one (2.5 → 2).
        SavingScript.playerSett.camSensitivity = Convert.ToInt32(sensitivitySlider.value);

        sensitivityInputField.text = sensitivitySlider.value.ToString();

        CameraMovement.ChangeSensitivity();
    }

    public void ChangeSensitivitySlider() //Volá se při dokončení zadávání do inputfieldu 
    {
        CameraMovement.DeleteSensitivity();

        // Non-numeric text throws FormatException. The typed value is stored unclamped, while the
        // slider clamps to its own range, so the two can differ.
        SavingScript.playerSett.camSensitivity = Convert.ToInt32(sensitivityInputField.text);

        sensitivitySlider.value = Convert.ToInt32(sensitivityInputField.text);

        CameraMovement.ChangeSensitivity();

    }

    public void ChangeFow()
    {
        SavingScript.playerSett.fow = Convert.ToInt32(fowSlider.value);

        fowInputField.text = fowSlider.value.ToString();
    }

    public void ChangeFowSlider()
    {
        // Same parsing rules as the sensitivity field: the stored fow keeps the typed number even
        // when the slider clamps it.
        SavingScript.playerSett.fow = Convert.ToInt32(fowInputField.text);

        fowSlider.value = Convert.ToInt32(fowInputField.text);
    }

    //Audio

    public void ChangeMusicVol(float musicVol)
    {

        // Receives the slider's dynamic float, so the value is stored and shown without rounding.
        SavingScript.playerSett.musicVolume = musicVol;

        musicText.text = SavingScript.playerSett.musicVolume.ToString();
        audioMix.SetFloat("MusicVol", SavingScript.playerSett.musicVolume - 80);
    }

    public void ChangeSFXVol(float sfxVol)
    {
        // Same slider-minus-80 mapping as music, on the mixer's "SFXVol" parameter.
        SavingScript.playerSett.sfxVolume = sfxVol;

        sfxText.text = SavingScript.playerSett.sfxVolume.ToString();
        audioMix.SetFloat("SFXVol", SavingScript.playerSett.sfxVolume - 80);
    }

    //Medals

    public void ChangeMedalsToggle()
    {
        // Changed only in memory; saved when SaveSettings runs.
        SavingScript.playerSett.medalsToggle = medalsListToggle.isOn;
    }

    /// <summary>
    /// Writes all in-memory playerSett changes to storage.
    /// </summary>
    public void SaveSettings()
    {
        SavingScript.SaveSettings();
    }

    public void ShowOptions()
    {
        // Disables every active button while options are shown; HideOptions re-enables them.
        FindObjectsOfType<Button>().ToList().ForEach(button => button.interactable = false);
    }

    public static void HideOptions()
    {
        // Static so it can be called without an OptionsScript instance; it re-enables every active
        // button, including ones that were disabled before.
        FindObjectsOfType<Button>().ToList().ForEach(button => button.interactable = true);
    }
}
