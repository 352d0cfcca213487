/*
 * Tracks checkpoint progress and handles respawn, level reload, save deletion and the finish
 * screen. Entering a trigger listed in respawnPoints makes it the current index, hides the
 * previous one and reveals the next. Respawn input returns the player there, or reloads the level
 * at the start or after finishing. On the finish checkpoint EndingMethod stops play, compares the
 * run with the stored best time, picks a medal and saves times.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using System;

public class RespawnScript : MonoBehaviour
{
    [HideInInspector] public int index;
    [HideInInspector] public Rigidbody playerRB;
    [SerializeField] private Transform[] respawnPoints;
    [SerializeField] private GameObject finishCanvas;
    [SerializeField] private GameObject activeCanvas;
    [SerializeField] private AudioSource walk;

    [Header("Finish Variables")]
    [SerializeField] private UnityEngine.UI.Text[] medalsText;
    [SerializeField] private UnityEngine.UI.Text finalTimeText;
    [SerializeField] private UnityEngine.UI.Text timeReview;
    [SerializeField] private UnityEngine.UI.Image finalMedalImage;
    [SerializeField] private Sprite[] medalSprites;
    private bool finished;
    private Scene level;
    private static RespawnScript instance;
    public static RespawnScript Instance
    {
        get
        {
            if (instance == null)
            {
                // Found lazily on first access and cached; it stays null if no RespawnScript is in
                // the scene.
                instance = FindObjectOfType<RespawnScript>();
            }
            return instance;
        }
    }

    private void OnEnable()
    {
        SavingScript.input.PlayerInteractions.Enable();
        SavingScript.input.PlayerInteractions.DeleteSaves.performed += DeleteSaves;
        SavingScript.input.PlayerInteractions.ReloadScene.performed += ResetTimer;
        SavingScript.input.PlayerInteractions.RespawnLastCheck.performed += ResetPosition;
    }

    private void OnDisable()
    {
        SavingScript.input.PlayerInteractions.ReloadScene.performed -= ResetTimer;
        SavingScript.input.PlayerInteractions.RespawnLastCheck.performed -= ResetPosition;
        SavingScript.input.PlayerInteractions.DeleteSaves.performed -= DeleteSaves;
        SavingScript.input.PlayerInteractions.Disable();
    }

    private void Awake()
    {
        playerRB = GetComponent<Rigidbody>();
        level = SceneManager.GetActiveScene();
    }

    private void DeleteSaves(InputAction.CallbackContext context)
    {
        SavingScript.DeleteTimes();
    }

    private void ResetPosition(InputAction.CallbackContext context)
    {
        // At the first checkpoint or after finishing there is nothing to return to, so respawning
        // reloads the whole level.
        if (finished || respawnPoints[index].name == "StartCheckpoint")
        {
            ResetTimer();
            return;
        }
        // In level "3", respawning at checkpoints 3 and 4 sets gravity to -10 or -20;
        // PlayerMovement mutes footsteps and jump sounds while gravity is -10.
        if (level.name == "3" && index == 3)
        {
            Physics.gravity = Vector3.up * -10;
        }
        else
        if (level.name == "3" && index == 4)
        {
            Physics.gravity = Vector3.up * -20;
        }
        playerRB.velocity = Vector3.zero;
        transform.position = respawnPoints[index].position;
    }

    private void ResetTimer(InputAction.CallbackContext context)
    {
        SceneManager.LoadScene(level.buildIndex);
        print("reset");
    }

    /// <summary>
    /// Used for hazard triggers; unlike the input version it never reloads and leaves gravity
    /// unchanged.
    /// </summary>
    private void ResetPosition()
    {
        playerRB.velocity = Vector3.zero;
        transform.position = respawnPoints[index].position;
        print("respawn");
    }

    public void ResetTimer()
    {
        SceneManager.LoadScene(level.buildIndex);
    }

    private void OnTriggerEnter(Collider col)
    {
        if (respawnPoints.Contains(col.transform))
        {
            if (col.gameObject.name == "FinishCheckpoint")
            {
                EndingMethod(col);
            }
            else
            {
                index = Array.IndexOf(respawnPoints, col.transform);
                finished = false;
                // Progression is a chain: entering point 2 hides point 1 and shows point 3, so
                // only nearby checkpoints are live.
                if (index > 0 && respawnPoints[index - 1].gameObject.activeSelf)
                {
                    respawnPoints[index - 1].gameObject.SetActive(false);
                }
                if (index + 1 < respawnPoints.Length && !respawnPoints[index + 1].gameObject.activeSelf)
                {
                    respawnPoints[index + 1].gameObject.SetActive(true);
                }
            }
        }

        if (col.CompareTag("RespawnTag"))
        {
            ResetPosition();
        }
    }

    void EndingMethod(Collider col)
    {
        walk.Stop();
        // Disabling both scripts runs their OnDisable methods, which unsubscribe input and stop
        // movement and look.
        GetComponent<PlayerMovement>().enabled = false;
        GetComponent<CameraMovement>().enabled = false;
        UIScript.Instance.timerStart = false;
        UIScript.Instance.endingScreenBool = true;

        // OptionsScript.index 1 selects English text, any other value Czech.
        finalTimeText.text = OptionsScript.index == 1 ? "Your final time: " + TimerConverter((decimal)UIScript.Instance.timeCount) : "Tvůj konečný čas: " + TimerConverter((decimal)UIScript.Instance.timeCount);
        for (int i = 0; i < medalsText.Length; i++)
        {
            medalsText[i].text = TimerConverter(Strings.medalTimesList[level.name][i]);
        }

        if (SavingScript.timesList.ContainsKey(level.name))
        {
            // Lower is better. For a tie, both times are compared after formatting, so times
            // matching to the millisecond count as equal.
            if ((decimal)UIScript.Instance.timeCount < SavingScript.timesList[level.name])
            {
                timeReview.text = OptionsScript.index == 1 ? "You have beaten your old record (" + TimerConverter(SavingScript.timesList[level.name]) + ")" : "Podařilo se ti překonat dosavadní rekord (" + TimerConverter(SavingScript.timesList[level.name]) + ")";
                SavingScript.timesList.Remove(level.name);
                SavingScript.timesList[level.name] = (decimal)UIScript.Instance.timeCount;
            }
            else
            if (TimerConverter((decimal)UIScript.Instance.timeCount) == TimerConverter(SavingScript.timesList[level.name]))
            {
                timeReview.text = OptionsScript.index == 1 ? "You have tied your old record" : "Zaběhl jsi stejný čas jako tvůj rekord";
            }
            else
            {
                timeReview.text = OptionsScript.index == 1 ? "You were too slow to beat your record (" + TimerConverter(SavingScript.timesList[level.name]) + ")" : "Nepodařilo se ti překonat dosavadní rekord (" + TimerConverter(SavingScript.timesList[level.name]) + ")";
            }
        }
        else
        {
            SavingScript.timesList.Add(level.name, (decimal)UIScript.Instance.timeCount);
            timeReview.text = OptionsScript.index == 1 ? "You have set a new personal record" : "Zaběhl jste nový osobní rekord";
        }

        decimal finalTime = (decimal)UIScript.Instance.timeCount;
        // Medal lists run from slowest to fastest, so the fastest medal is checked first. For
        // level "1", 20 s misses 16.5 but beats 25.5 and gets medalSprites[1]; a time of 0 gets no
        // sprite.
        if (finalTime < Strings.medalTimesList[level.name][2] && finalTime != 0)
        {
            finalMedalImage.sprite = medalSprites[2];
        }
        else
        if (finalTime < Strings.medalTimesList[level.name][1] && finalTime != 0)
        {
            finalMedalImage.sprite = medalSprites[1];
        }
        else
        if (finalTime < Strings.medalTimesList[level.name][0] && finalTime != 0)
        {
            finalMedalImage.sprite = medalSprites[0];
        }

        finishCanvas.SetActive(true);
        activeCanvas.SetActive(false);
        index = 0;
        finished = true;
        // Hiding the finish trigger keeps it from firing again; with finished set, respawn input
        // now reloads.
        col.gameObject.SetActive(false);

        Cursor.lockState = CursorLockMode.None;

        SavingScript.SaveTimes();
    }

    public string TimerConverter(decimal time)
    {
        // Minutes, seconds, then truncated milliseconds: 75.1234 becomes "01:15.123".
        return string.Format("{0:00}:{1:00}.{2:000}", (int)(time / 60), (int)(time % 60), Math.Truncate((time - (int)time) * 1000));
    }
}
