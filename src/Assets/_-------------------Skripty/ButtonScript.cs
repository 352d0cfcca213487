/*
 * Drives the level-select and in-level menu buttons: it tints level buttons by medal earned, shows
 * the details of the button the player picks, and loads scenes. LoadInfo stores the selected
 * button's name in pressedButton, and LevelLoadMethod later loads the scene with that name, so
 * LoadInfo must run first. Saved best times from SavingScript are compared with the per-level
 * medal thresholds in Strings.
 */
using UnityEngine.EventSystems;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using UnityEngine;
using UnityEngine.UI;

public class ButtonScript : MonoBehaviour {

    [SerializeField] private Image background;
    [SerializeField] private Sprite[] backgroundsArr;
    [SerializeField] private Text yourTime, title, levelInfo;
    [SerializeField] private Text[] medalsText;
    [SerializeField] private Button[] buttonLevels;

    private string pressedButton;
    /// <summary>
    /// Orange, red, blue: the same title colors MainMenuScript pairs with background indices 0 to
    /// 2, picked here by level number minus one.
    /// </summary>
    private readonly Color[] barvy = new Color[] { new Color(1f, 0.5f, 0f), Color.red, Color.blue };
    
    /// <summary>
    /// Button i-1 belongs to level key i. A saved time of 0 counts as not played. Buttons with no
    /// qualifying time keep their current color.
    /// </summary>
    public void ColoringLevelButtons() {
        title.text = (OptionsScript.index == 1 ? "Select Level" : "Vyber si úroveň");
        for (int i = 1; i < buttonLevels.Length + 1; i++) {
            // Thresholds run bronze [0], silver [1], gold [2]. Gold is tested first, so a time
            // under every threshold becomes gold, not silver or bronze.
            if (SavingScript.timesList.TryGetValue(i.ToString(), out decimal time) && time < Strings.medalTimesList[i.ToString()][2] && time != 0)
                buttonLevels[i - 1].image.color = new Color(0.94f, 0.77f, 0.25f); // gold
            else if (SavingScript.timesList.TryGetValue(i.ToString(), out time) && time < Strings.medalTimesList[i.ToString()][1] && time != 0)
                buttonLevels[i - 1].image.color = new Color(0.73f, 0.73f, 0.73f); // silver
            else if (SavingScript.timesList.TryGetValue(i.ToString(), out time) && time < Strings.medalTimesList[i.ToString()][0] && time != 0)
                buttonLevels[i - 1].image.color = new Color(0.72f, 0.45f, 0.35f); // bronze
        }
    }

    public void ExitGameMethod() => Application.Quit();

    public void LoadInfo() {
        // The clicked object's name is the lookup key for text, times, medals and the scene to
        // load.
        pressedButton = EventSystem.current.currentSelectedGameObject.name;
        levelInfo.text = OptionsScript.index == 1 ? Strings.levelInfoListEN[pressedButton] : Strings.levelInfoListCZ[pressedButton];
        switch (pressedButton) {
            case "Tutorial":
                background.sprite = backgroundsArr[0];
                // Language is read from playerSett.language here, but from OptionsScript.index
                // elsewhere in this class.
                yourTime.text = (SavingScript.playerSett.language == "English" ? "Tutorial" : "Výuka");
                break;
            case "Playground":
                background.sprite = backgroundsArr[8];
                yourTime.text = (SavingScript.playerSett.language == "English" ? "Playground" : "Hřiště");
                break;
            default:
                // Any other name is parsed as a level number. Level 2 uses sprite and color index
                // 1.
                background.sprite = backgroundsArr[System.Convert.ToInt32(pressedButton) - 1];
                title.color = barvy[System.Convert.ToInt32(pressedButton) - 1];
                // A level with no saved time shows "00:00.000".
                yourTime.text = (OptionsScript.index == 1 ? "Your Time: " + (SavingScript.timesList.TryGetValue(pressedButton, out decimal time1) ? TimerConvert(time1) : "00:00.000") 
                                   : ("Tvůj čas: " + (SavingScript.timesList.TryGetValue(pressedButton, out decimal time2) ? TimerConvert(time2) : "00:00.000")));
                for (int i = 0; i < medalsText.Length; i++) 
                    medalsText[i].text = TimerConvert(Strings.medalTimesList[pressedButton][i]);
                break;
        }
    }

    public void LevelLoadMethod() => SceneManager.LoadScene(pressedButton);

    public void ReplayLevel() => RespawnScript.Instance.ResetTimer();

    /// <summary>
    /// Times are saved before leaving, so results from this session are kept.
    /// </summary>
    public void MainMenu() {
        SavingScript.SaveTimes();
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Relies on the next level being the next scene in the build order.
    /// </summary>
    public void NextLevel() => SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);

    public void OptionsMethod() => title.text = (OptionsScript.index == 1 ? "Options" : "Nastavení");

    /// <summary>
    /// Minutes, whole seconds, then the fraction in milliseconds. 125.5 gives 2, 5 and 500, so
    /// "02:05.500".
    /// </summary>
    public string TimerConvert(decimal time) 
        => string.Format("{0:00}:{1:00}.{2:000}", (int)(time / 60), (int)(time % 60), (time - (int)time) * 1000);
}
