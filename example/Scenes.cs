/*
 * Builds every scene of the game in code, one build callback per scene, registered with Host in
 * build order. Each builder makes GameObjects through the small helpers below, attaches the game's
 * scripts, fills their private fields with Set, and wires UI events to their methods. Host runs a
 * callback only while it is loading that scene, and it wakes the new behaviours after the whole
 * callback returns. So each script's Awake sees every field and sibling object already in place.
 * Names given here are the ones that GameObject.Find, Host.Click and the example's prints look up,
 * so renaming an object breaks those lookups.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The host's part: the game's scenes, built in code in build order with the objects and [SerializeField] values
// that their scripts use, and UI events wired to the scripts as the scene files would. Art is a blank placeholder.
public static class Scenes
{
    /// <summary>
    /// The order of AddScene calls fixes the build indices: MainMenu is 0, which Program loads
    /// first, and level "1" is 2; other loads go by name. The flag makes a repeated call a no-op
    /// instead of appending the scenes a second time.
    /// </summary>
    public static void Register()
    {
        if (registered)
            return;
        registered = true;
        Host.AddScene("MainMenu", MainMenu);
        Host.AddScene("Tutorial", Tutorial);
        // Level "1" has four checkpoints at z 5, 40, 70 and 100, which the params overload below
        // names StartCheckpoint, Checkpoint1, Checkpoint2 and FinishCheckpoint, with only the
        // first active.
        Host.AddScene("1", () => Level(5, 40, 70, 100));
        Host.AddScene("2", LevelTwo);
        Host.AddScene("3", LevelThree);
        Host.AddScene("Playground", Playground);
    }

    static bool registered;

    // The text of the active object of that name, or of its label.
    public static string Text(string name) => GameObject.Find(name).GetComponentInChildren<Text>().text;

    /// <summary>
    /// Without a parent the object is a scene root. The active flag is set after parenting, and
    /// during a build it only decides visibility, since nothing wakes until the build ends.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.parent = parent?.transform;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Each component gets its own object with that name, which is what Find and Click match
    /// against.
    /// </summary>
    static T Add<T>(string name, GameObject parent) where T : Component, new() => Obj(name, parent).AddComponent<T>();

    static Text Label(string name, GameObject parent, string id = null)
    {
        var text = Add<Text>(name, parent);
        // Only labels given an id get a LanguageScript; the others keep whatever text the game's
        // scripts write into them.
        if (id != null)
            text.gameObject.AddComponent<LanguageScript>().id = id;
        return text;
    }

    /// <summary>
    /// Three labels named name0 to name2, such as MedalTime0 to MedalTime2, which Program reads
    /// back.
    /// </summary>
    static Text[] Labels(string name, GameObject parent) => new[] { Label(name + 0, parent), Label(name + 1, parent), Label(name + 2, parent) };
    /// <summary>
    /// Placeholder sprites that carry only a name, so Program can print which medal sprite the
    /// finish screen shows.
    /// </summary>
    static Sprite[] Sprites(params string[] names) => names.Select(n => new Sprite { name = n }).ToArray();

    static Button Button(string name, GameObject parent, string id, params UnityAction[] onClick)
    {
        // The Image sits on the button's own object, where Program's Medal reads its colour. The
        // child label is named "Text", so Scenes.Text finds it through GetComponentInChildren.
        // Listeners are added in argument order, which is the order a click runs them.
        var button = Add<Image>(name, parent).gameObject.AddComponent<Button>();
        Label("Text", button.gameObject, id);
        foreach (var call in onClick)
            button.onClick.AddListener(call);
        return button;
    }

    static Slider Slider(string name, GameObject parent, float min, float max, UnityAction<float> onValueChanged)
    {
        var slider = Add<Slider>(name, parent);
        (slider.minValue, slider.maxValue, slider.wholeNumbers) = (min, max, true);
        slider.onValueChanged.AddListener(onValueChanged);
        return slider;
    }

    static Dropdown Dropdown(string name, GameObject parent, UnityAction<int> onValueChanged, params string[] options)
    {
        var dropdown = Add<Dropdown>(name, parent);
        dropdown.AddOptions(options.ToList());
        dropdown.onValueChanged.AddListener(onValueChanged);
        return dropdown;
    }

    static Toggle Toggle(string name, GameObject parent, UnityAction onValueChanged)
    {
        var toggle = Add<Toggle>(name, parent);
        // The new value is dropped; the callback is called with no argument.
        toggle.onValueChanged.AddListener(_ => onValueChanged());
        return toggle;
    }

    static InputField Field(string name, GameObject parent, UnityAction onEndEdit)
    {
        var field = Add<InputField>(name, parent);
        field.onEndEdit.AddListener(_ => onEndEdit());
        return field;
    }

    /// <summary>
    /// By default this makes a solid box on layer 6. Its position is the box's centre and its scale
    /// is its full size.
    /// </summary>
    static GameObject Box(string name, Vector3 at, Vector3 size, GameObject parent = null, int layer = 6, bool trigger = false, bool active = true)
    {
        var go = Obj(name, parent, active);
        go.layer = layer;
        go.transform.position = at;
        go.transform.localScale = size;
        go.AddComponent<BoxCollider>().isTrigger = trigger;
        go.AddComponent<Renderer>();
        return go;
    }

    /// <summary>
    /// A checkpoint is a trigger gate on layer 0, 40 wide, 4 high and 1 deep, across the course at
    /// z. For example, z 25 spans z 24.5 to 25.5. It is inactive unless asked.
    /// </summary>
    static Transform Check(string name, float z, GameObject parent = null, bool active = false) => Box(name, new Vector3(0, 2, z), new Vector3(40, 4, 1), parent, 0, true, active).transform;

    // OptionsScript on an active object, so that it wakes with the scene; its canvas is hidden until shown.
    static (OptionsScript, GameObject, Button) Options(GameObject parent)
    {
        // The manager's own object is active, so the script wakes with the scene even while its
        // canvas is hidden.
        var o = Add<OptionsScript>("OptionsManager", parent);
        var canvas = Obj("OptionsCanvas", parent, false);
        var screenMode = Dropdown("ScreenMode", canvas, _ => o.ChangeScreenMode(), "Fullscreen", "Borderless", "Windowed");
        var language = Dropdown("Language", canvas, o.ChangeLanguage, "English", "Čeština");
        var unlimited = Label("Unlimited", canvas);
        var popup = Obj("KeybindingsPopup", canvas, false);
        Label("Text", popup, "pressKey");
        // Nine keybind buttons, each calling ChangeKeybinds, put into keybindButtons in this
        // order.
        string[] keybinds = { "MoveForward", "MoveBackwards", "MoveLeft", "MoveRight", "Jump", "Crouch", "Respawn", "Restart", "HideMedals" };
        // Every name must match a field of OptionsScript or one of its base types, or Set throws
        // MissingFieldException. The MaxFPS slider updates its text before applying the limit.
        o.Set("resolutionDropdown", Dropdown("Resolution", canvas, _ => o.ChangeResolution())).Set("screenModeDropdown", screenMode)
            .Set("maxFPSSlider", Slider("MaxFPS", canvas, 30, 300, _ => { o.ChangeMaxFPSTextValue(); o.ChangeMaxFPS(); }))
            .Set("unlimitedText", unlimited.gameObject).Set("fpsLimiterPlayerInput", Field("MaxFPSField", canvas, o.ChangeSliderValue))
            .Set("vsyncToggle", Toggle("VSync", canvas, o.ChangeVsync)).Set("keybindingsPopup", popup)
            .Set("keybindButtons", keybinds.Select(k => Button(k, canvas, null, o.ChangeKeybinds)).ToArray())
            .Set("languageDropdown", language).Set("optionsHeader", Label("Header", canvas))
            .Set("sensitivityInputField", Field("SensitivityField", canvas, o.ChangeSensitivitySlider))
            .Set("fowInputField", Field("FOVField", canvas, o.ChangeFowSlider))
            .Set("fowSlider", Slider("FOV", canvas, 50, 110, _ => o.ChangeFow()))
            .Set("sensitivitySlider", Slider("Sensitivity", canvas, 1, 100, _ => o.ChangeSensitivity()))
            .Set("musicSlider", Slider("Music", canvas, 0, 100, o.ChangeMusicVol))
            .Set("sfxSlider", Slider("SFX", canvas, 0, 100, o.ChangeSFXVol))
            .Set("medalsListToggle", Toggle("Medals", canvas, o.ChangeMedalsToggle))
            .Set("musicText", Label("MusicValue", canvas)).Set("sfxText", Label("SFXValue", canvas))
            .Set("audioMix", new AudioMixer()).Set("optionsCanvas", canvas.AddComponent<Canvas>());
        // Section titles, translated through their ids.
        foreach (var (name, id) in new[] { ("Video", "video"), ("LanguageTitle", "language"), ("Keybindings", "keybindings"), ("Game", "game"), ("Audio", "audio") })
            Label(name, canvas, id);
        Button("DefaultVideo", canvas, "default", o.DefaultVideoValues);
        Button("DefaultKeybinds", canvas, "default", o.DefaultKeybinds);
        // The back button saves, then hides this canvas, then calls the static HideOptions, in
        // that order.
        return (o, canvas, Button("OptionsBack", canvas, "back", o.SaveSettings, () => canvas.SetActive(false), OptionsScript.HideOptions));
    }

    static void MainMenu()
    {
        // Host.Click stores the clicked button in EventSystem.current, so every scene with
        // clickable buttons makes one.
        Add<EventSystem>("EventSystem", null);
        var menu = Obj("Menu");
        var title = Label("Title", menu);
        var main = Obj("Main", menu);
        // The level select stays hidden until Play swaps it in for the main buttons.
        var levels = Obj("LevelSelect", menu, false);
        var (options, optionsCanvas, optionsBack) = Options(menu);
        // The menu's options canvas is built active and hidden on the first frame; a level's
        // options canvas instead simply starts inactive.
        optionsCanvas.SetActive(true);
        optionsCanvas.AddComponent<HiddenAtStart>();
        var b = menu.AddComponent<ButtonScript>();
        Button("Play", main, "play", b.ColoringLevelButtons, () => main.SetActive(false), () => levels.SetActive(true));
        Button("Options", main, "options", b.OptionsMethod, options.ShowOptions, () => optionsCanvas.SetActive(true));
        Button("Exit", main, "exit", b.ExitGameMethod);
        // Tutorial and Playground share LoadInfo with the numbered levels but are left out of
        // buttonLevels.
        foreach (var level in new[] { "Tutorial", "Playground" })
            Button(level, levels, null, b.LoadInfo);
        // buttonLevels holds the buttons "1", "2" and "3" that Program clicks and whose colours it
        // reads.
        b.Set("background", Add<Image>("LevelBackground", levels)).Set("backgroundsArr", Sprites("1", "2", "3", "4", "5", "6", "7", "8", "Playground"))
            .Set("yourTime", Label("YourTime", levels)).Set("title", title).Set("levelInfo", Label("LevelInfo", levels))
            .Set("medalsText", Labels("MedalTime", levels)).Set("buttonLevels", new[] { "1", "2", "3" }.Select(l => Button(l, levels, null, b.LoadInfo)).ToArray());
        Button("Start", levels, "start", b.LevelLoadMethod);
        // MainMenuScript is given the two back buttons: the level select's, and the one that
        // Options returned.
        menu.AddComponent<MainMenuScript>().Set("background", Add<Image>("Background", menu)).Set("images", Sprites("Orange", "Red", "Blue")).Set("title", title)
            .Set("playReturnButton", Button("Back", levels, "back", () => levels.SetActive(false), () => main.SetActive(true)))
            .Set("optionsReturnButton", optionsBack);
    }

    // Floor, player, and the moves' obstacles: a tall wall beside the course, a ledge to the left, a low roof
    // behind, a grapple target to the right and a deadly strip.
    static GameObject Course(Transform firstCheck)
    {
        // Floor covers x -30 to 30 and z -30 to 230. The wall stands at x -2.4 to -1.4 for z 40 to
        // 80, up to height 5. The ledge top is at 1.7. The tunnel roof spans height 2 to 2.5, so
        // only a collider shorter than 2 passes under it. The lava trigger strip at x 16 to 24
        // carries the RespawnTag tag.
        Add<EventSystem>("EventSystem", null);
        Box("Floor", new Vector3(0, -0.5f, 100), new Vector3(60, 1, 260));
        Box("Wall", new Vector3(-1.9f, 2.5f, 60), new Vector3(1, 5, 40));
        Box("Ledge", new Vector3(-20, 0.85f, 0), new Vector3(4, 1.7f, 4));
        Box("Tunnel", new Vector3(0, 2.25f, -20), new Vector3(4, 0.5f, 4));
        Box("GrappleTarget", new Vector3(6, 2.4f, 10), Vector3.one, layer: 8);
        Box("Lava", new Vector3(20, 0.5f, 100), new Vector3(8, 1, 260), layer: 0, trigger: true).tag = "RespawnTag";

        var player = Obj("Player");
        (player.layer, player.tag) = (7, "Player");
        player.AddComponent<Rigidbody>();
        player.AddComponent<LineRenderer>().enabled = false;
        // Each capsule is centred at half its height so that it rests on the player's feet. For
        // example, height 1.5 gives centre 0.75 and spans 0 to 1.5. The wall capsule is wider and
        // enabled like the normal one, while the sliding and crouching ones start disabled.
        CapsuleCollider Capsule(float height, float radius = 0.5f, bool on = true)
        {
            var c = player.AddComponent<CapsuleCollider>();
            (c.height, c.radius, c.center, c.enabled) = (height, radius, Vector3.up * height / 2, on);
            return c;
        }
        var cam = Add<Camera>("Camera", player).gameObject;
        cam.transform.localPosition = Vector3.up * 2.4f;
        // The walk source is added first, which is why player.GetComponent<AudioSource>() in Level
        // and Playground returns it.
        player.AddComponent<PlayerMovement>().Set("player", player).Set("walkSource", player.AddComponent<AudioSource>()).Set("jumpSource", player.AddComponent<AudioSource>())
            .Set("normSpeed", 9.75f).Set("jumpForce", 8f).Set("fpCam", cam).Set("normalCollider", Capsule(2.5f)).Set("slidingCollider", Capsule(1, on: false))
            .Set("crouchingCollider", Capsule(1.5f, on: false)).Set("normalWallCollider", Capsule(2.5f, 0.8f));
        player.AddComponent<CameraMovement>().Set("player", player).Set("fpCam", cam).Set("firstCheck", firstCheck.gameObject);
        return player;
    }

    // A timed level: the course, checkpoints from StartCheckpoint to FinishCheckpoint, the HUD, pause,
    // options and finish canvases, and RespawnScript and UIScript on the player.
    static GameObject Level(params float[] z) => Level(z.Select((at, i) => Check(i == 0 ? "StartCheckpoint" : i == z.Length - 1 ? "FinishCheckpoint" : "Checkpoint" + i, at, active: i == 0)).ToArray());

    static GameObject Level(Transform[] checkpoints)
    {
        // The course's camera script gets the start checkpoint as its first check.
        var player = Course(checkpoints[0]);
        var ui = Obj("UI");
        var hud = Obj("HUD", ui);
        var medals = Obj("MedalTimes", hud);
        var record = Obj("RecordTime", medals, false);
        var pause = Obj("Pause", ui);
        pause.AddComponent<HiddenAtStart>();
        var recordPause = Obj("RecordTimePause", pause, false);
        // Finish starts inactive; Program runs frames until Find("Finish") sees it, which happens
        // once it is shown.
        var finish = Obj("Finish", ui, false);
        var info = Obj("OptionsInfo", ui, false);
        // A level ignores the returned back button; the canvas is hidden by OptionsScript's own
        // wiring.
        var (options, optionsCanvas, _) = Options(ui);
        var music = Add<AudioSource>("Music", null);
        music.Play();
        Label("Time", record);
        Label("Time", recordPause);
        // The names Medal0 to Medal2 repeat under three parents, so Find returns the first active
        // one.
        var u = player.AddComponent<UIScript>().Set("medalTimerCanvas", medals).Set("optionsCanvas", optionsCanvas).Set("optionsInfoCanvas", info)
            .Set("medalsText", Labels("Medal", medals)).Set("pauseMedalsText", Labels("Medal", pause)).Set("recordTime", record).Set("recordTimePause", recordPause)
            .Set("pauseCanvas", pause).Set("levelName", Label("LevelName", hud)).Set("medalTimesBackground", medals.AddComponent<RectTransform>()).Set("musicSource", music);
        (u.timerTextMins, u.timerTextSec, u.timerTextMillisec) = (Label("Mins", hud), Label("Sec", hud), Label("Millisec", hud));
        player.AddComponent<RespawnScript>().Set("respawnPoints", checkpoints).Set("finishCanvas", finish).Set("activeCanvas", hud)
            .Set("walk", player.GetComponent<AudioSource>()).Set("medalsText", Labels("Medal", finish)).Set("finalTimeText", Label("FinalTime", finish))
            .Set("timeReview", Label("Review", finish)).Set("finalMedalImage", Add<Image>("FinalMedal", finish)).Set("medalSprites", Sprites("Bronze", "Silver", "Gold"));
        // The finish and pause buttons share this ButtonScript, which is separate from the menu's.
        var b = finish.AddComponent<ButtonScript>();
        Button("NextLevel", finish, "nextLevel", b.NextLevel);
        Button("Replay", finish, "replay", b.ReplayLevel);
        Button("MainMenu", finish, "mainMenu", b.MainMenu);
        Button("Resume", pause, "resume", u.ResumeGame);
        Button("PauseOptions", pause, "options", options.ShowOptions, () => optionsCanvas.SetActive(true));
        Button("PauseMainMenu", pause, "mainMenu", b.MainMenu);
        return player;
    }

    static void LevelTwo()
    {
        // Seven sections, with only Start and BetweenStartAndMid active at first.
        var s = new[] { "Start", "Middle", "LeftSide", "RightSide", "BetweenStartAndMid", "LastPart", "FinishPart" }.Select(n => Obj(n, null, n is "Start" or "BetweenStartAndMid")).ToArray();
        // i / 2 puts parts 0 and 1 under LeftSide and parts 2 and 3 under RightSide; each A part
        // starts active and each B part inactive.
        var parts = new[] { "LeftPartA", "LeftPartB", "RightPartA", "RightPartB" }.Select((n, i) => Obj(n, s[2 + i / 2], i % 2 == 0)).ToArray();
        Box("LeftTrigger", new Vector3(-11, 2, 15), new Vector3(20, 4, 1), s[0], 0, true);
        Box("RightTrigger", new Vector3(11, 2, 15), new Vector3(20, 4, 1), s[0], 0, true);
        Box("MiddleTrigger", new Vector3(0, 2, 55), new Vector3(40, 4, 1), s[4], 0, true);
        // Later checkpoints are children of their sections, so they only appear once a section is
        // active.
        var checks = new[] { Check("StartCheckpoint", 5, active: true), Check("Checkpoint1", 25), Check("Checkpoint2", 45), Check("Checkpoint3", 60, s[1]),
            Check("Checkpoint4", 80, s[1]), Check("Checkpoint5", 100, s[5]), Check("FinishCheckpoint", 120, s[6]) };
        Level(checks).AddComponent<LevelTwoScript>().Set("start", s[0]).Set("middle", s[1]).Set("leftSide", s[2]).Set("rightSide", s[3])
            .Set("betweenStartAndMid", s[4]).Set("lastPartBeforeFinish", s[5]).Set("finish", s[6]).Set("parts", parts);
    }

    static void LevelThree()
    {
        // Four trigger gates across the course, at z 30, 45, 65 and 75.
        var walls = new[] { ("FrontWall", 30), ("BackWall", 45), ("RightWall", 65), ("LeftWall", 75) }.Select(w => Box(w.Item1, new Vector3(0, 2, w.Item2), new Vector3(40, 4, 1), null, 0, true)).ToArray();
        var portals = new[] { Box("Portal1", new Vector3(0, 2, 95), new Vector3(4, 4, 1), null, 0, true), Box("Portal2", new Vector3(0, 2, 150), new Vector3(4, 4, 1), null, 0, true) };
        var checks = new[] { Check("StartCheckpoint", 5, active: true), Check("Checkpoint1", 20), Check("Checkpoint2", 55), Check("Checkpoint3", 85), Check("Checkpoint4", 0), Check("FinishCheckpoint", 0) };
        // The last two checkpoints become strips 20 long along z at z 150. i = 4 gives x -10
        // (Checkpoint4) and i = 5 gives x -25 (FinishCheckpoint).
        for (int i = 4; i < 6; i++)
            (checks[i].position, checks[i].localScale) = (new Vector3(50 - i * 15, 2, 150), new Vector3(1, 4, 20));
        var player = Level(checks);
        // The filter goes on the Music object that Level has just made, so this has to come after
        // Level(checks).
        player.AddComponent<LevelThreeScript>().Set("frontWall", walls[0]).Set("backWall", walls[1]).Set("rightWall", walls[2]).Set("leftWall", walls[3])
            .Set("portals", portals).Set("lowPassFilter", GameObject.Find("Music").AddComponent<AudioLowPassFilter>());
    }

    static void Tutorial()
    {
        // All five gates start active. The tutorial's first check is Checkpoint1, not the gate at
        // z 20.
        var checks = new[] { ("CrouchCollinder", 20), ("Checkpoint1", 30), ("Checkpoint2", 50), ("Checkpoint3", 70), ("FinishCheckpoint", 90) }.Select(c => Check(c.Item1, c.Item2, active: true)).ToArray();
        var player = Course(checks[1]);
        var ui = Obj("UI");
        var text = Label("TutorialText", ui);
        var finish = Obj("Finish", ui, false);
        var pause = Obj("Pause", ui, false);
        var music = Add<AudioSource>("Music", null);
        // Spawn is at the origin and heads respawnPoints, followed by three checkpoints.
        var spawn = Obj("Spawn");
        var t = player.AddComponent<TutorialScript>().Set("player", player).Set("respawnPoint", spawn).Set("finishCanvas", finish).Set("pauseMenu", pause)
            .Set("walls", new[] { 10, 35, 55, 75 }.Select((z, i) => Box("TutorialWall" + i, new Vector3(0, 2, z), new Vector3(40, 4, 1))).ToArray())
            .Set("respawnPoints", new[] { spawn.transform, checks[1], checks[2], checks[3] }).Set("tutorialText", text).Set("musicSource", music);
        // Two buttons are named "Restart". Click only sees active ones, so whichever of the pause
        // or finish canvas is shown decides which one runs.
        Button("Resume", pause, "resume", t.Unpause);
        Button("Restart", pause, "replay", t.RestartTutorial);
        Button("PauseMainMenu", pause, "mainMenu", t.MainMenu);
        Button("Restart", finish, "replay", t.RestartTutorial);
        Button("MainMenu", finish, "mainMenu", t.MainMenu);
    }

    static void Playground()
    {
        var start = Check("StartCheckpoint", 5, active: true);
        var player = Course(start);
        // Playground has no UI; RespawnScript gets only its points and the walk source, and its
        // other fields keep their defaults.
        player.AddComponent<RespawnScript>().Set("respawnPoints", new[] { start }).Set("walk", player.GetComponent<AudioSource>());
    }
}

// The menu's options canvas and a level's pause canvas are active while the scene loads, so that the scripts'
// Awake finds their labels (OptionsScript.LoadKeybindsUI, UIScript's record), and hidden at start.
class HiddenAtStart : MonoBehaviour
{
    void Start() => gameObject.SetActive(false);
}
