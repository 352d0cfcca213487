/*
 * Runs the in-level HUD on the player object: the run timer, the medal target times and record for
 * the current scene, and the pause screen. Awake fills the medal and record texts using the active
 * scene's name as the key. Update advances the timer once a StartCheckpoint trigger has been
 * entered, and keeps the medal panel in step with playerSett.medalsToggle. Pause and medal-toggle
 * input come from SavingScript.input, whose PlayerInteractions map is enabled and disabled along
 * with this component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.Audio;

public class UIScript : MonoBehaviour
{
    private static UIScript instance;
    public static UIScript Instance
    {
        get
        {
            // Searches the scene on first access and caches the result. It stays null if no
            // UIScript exists.
            if (instance == null)
            {
                instance = FindObjectOfType<UIScript>();
            }

            return instance;
        }
    }

    [HideInInspector]
    public float timeCount;
    [HideInInspector]
    public bool timerStart;
    [HideInInspector]
    public bool isPaused;
    [HideInInspector]
    public bool endingScreenBool;

    [SerializeField] private GameObject medalTimerCanvas, optionsCanvas, optionsInfoCanvas;
    [SerializeField] private Text[] medalsText;
    [SerializeField] private Text[] pauseMedalsText;
    [SerializeField] private GameObject recordTime, recordTimePause;
    [SerializeField] private GameObject pauseCanvas;
    [SerializeField] private Text levelName;
    [SerializeField] private RectTransform medalTimesBackground;
    [SerializeField] private AudioSource musicSource;
    public Text timerTextSec, timerTextMillisec, timerTextMins;

    private string activeScene;

    private void OnEnable()
    {
        SavingScript.input.PlayerInteractions.Enable();
        SavingScript.input.PlayerInteractions.Pause.performed += Pause;
        SavingScript.input.PlayerInteractions.ShowHideMedalTimers.performed += ShowHideMedals;
    }

    private void OnDisable()
    {
        SavingScript.input.PlayerInteractions.Pause.performed -= Pause;
        SavingScript.input.PlayerInteractions.ShowHideMedalTimers.performed -= ShowHideMedals;
        SavingScript.input.PlayerInteractions.Disable();
    }

    void Awake()
    {
        activeScene = SceneManager.GetActiveScene().name;

        for(int i = 0; i < medalsText.Length; i++)
        {
            // The HUD and the pause menu show the same medal times.
            medalsText[i].text = TimerConverter(Strings.medalTimesList[activeScene][i]);
            pauseMedalsText[i].text = TimerConverter(Strings.medalTimesList[activeScene][i]);
        }

        // A stored record adds a row, so the panel grows from 230 to 325 high and is raised by
        // 47.5, which is half the extra 95.
        if (SavingScript.timesList.TryGetValue(activeScene, out decimal time))
        {
            medalTimesBackground.sizeDelta = new Vector2(270, 325);
            medalTimesBackground.anchoredPosition = new Vector2(0, 47.5f);
            recordTime.SetActive(true);
            recordTime.GetComponentInChildren<Text>().text = TimerConverter(time);
            recordTimePause.SetActive(true);
            recordTimePause.GetComponentInChildren<Text>().text = TimerConverter(time);
        }
        else
        {
            medalTimesBackground.sizeDelta = new Vector2(270, 230);
            medalTimesBackground.anchoredPosition = Vector2.zero;
        }

        endingScreenBool = false;
    }

    void Update()
    {
        if (timerStart && !isPaused)
            Timer();
        // Applied every frame, so the setting decides whether the panel shows.
        medalTimerCanvas.SetActive(SavingScript.playerSett.medalsToggle);
    }

    private void Pause(InputAction.CallbackContext context)
    {
        // Opens the pause screen only when unpaused and not on the ending screen, and resumes when
        // paused. On the ending screen while unpaused, the key does nothing.
        if (!isPaused && !endingScreenBool)
            Pause();
        else
        {
            if (isPaused)
            {
                ResumeGame();
            }
        }
    }

    private void ShowHideMedals(InputAction.CallbackContext context)
    {       
        // Flips the setting based on the panel's current state, and Update then shows or hides the
        // panel.
        SavingScript.playerSett.medalsToggle = !medalTimerCanvas.activeInHierarchy;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.name == "StartCheckpoint")
            timerStart = true;
    }

    private void Timer()
    {
        // deltaTime is scaled, so it adds nothing while timeScale is 0.
        timeCount += Time.deltaTime;
        // For 125.5 s the text "02:05.500" gives "02", then "05", then "500".
        timerTextMins.text = TimerConverter((decimal)timeCount).Remove(2);
        timerTextSec.text = TimerConverter((decimal)timeCount).Remove(5).Remove(0, 3);
        timerTextMillisec.text = TimerConverter((decimal)timeCount).Remove(0, 6);
    }

    public void Pause()
    {
        musicSource.Pause();
        isPaused = true;
        Time.timeScale = 0;
        GetComponent<CameraMovement>().enabled = false;
        medalTimerCanvas.SetActive(false);
        pauseCanvas.SetActive(true);
        Cursor.lockState = CursorLockMode.None;
    }

    public void ResumeGame()
    {
        musicSource.Play();
        optionsCanvas.SetActive(false);
        optionsInfoCanvas.SetActive(false);
        // Closes any open option panels so that resuming returns straight to play.
        OptionsScript.HideOptions();
        GetComponent<CameraMovement>().enabled = true;
        isPaused = false;
        medalTimerCanvas.SetActive(true);
        pauseCanvas.SetActive(false);
        Cursor.lockState = CursorLockMode.Locked;
        Time.timeScale = 1;
    }

    public string TimerConverter(decimal time)
    {
        // For 125.5: 125.5/60 gives 2 minutes, 125.5 % 60 gives 5 seconds, and the fraction 0.5 ×
        // 1000 gives 500, so the result is "02:05.500".
        return string.Format("{0:00}:{1:00}.{2:000}", (int)(time / 60), (int)(time % 60), (time - (int)time) * 1000);
    }
}
