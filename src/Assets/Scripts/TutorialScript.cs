/*
 * Runs a scripted tutorial level on the player object. Walls in walls[] dissolve one at a time
 * through a shader property block, and after each dissolve the on-screen hint moves on to the next
 * skill. The first movement input opens wall 0, and the trigger checkpoints 1 to 3 open the
 * matching wall. index picks the wall, the hint and the respawn point used by falls and by the
 * respawn key. Hints show the player's current key bindings from SavingScript.input, in a language
 * set by SavingScript.playerSett. It also handles pause, restart, returning to the menu and the
 * finish screen.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialScript : MonoBehaviour
{
    [SerializeField] private GameObject player, respawnPoint, finishCanvas, pauseMenu;
    [SerializeField] private GameObject[] walls;
    [SerializeField] private Transform[] respawnPoints;
    [SerializeField] private Text tutorialText;
    [SerializeField] private AudioSource musicSource;
    /// <summary>
    /// One block is reused across frames for the wall being dissolved, then replaced with fresh
    /// values once that wall is gone.
    /// </summary>
    private MaterialPropertyBlock mb;
    private PlayerNewMovement input;
    /// <summary>
    /// 0 after the first move, 1 to 3 after the checkpoints. It indexes walls and respawnPoints,
    /// and the switch in Update also reads it.
    /// </summary>
    private int index;
    /// <summary>
    /// waitingForFirstMove lets only the first Move input start wall 0.
    /// </summary>
    private bool dissolvingWall, waitingForFirstMove = true;
    private Rigidbody playerRB;
    private string jump, crouch, w, a, s, d, respawn;

    private void OnEnable()
    {
        // SavingScript.input must already exist, as SavingScript.LoadKeybinds makes it, before
        // this component is enabled.
        input = SavingScript.input;
        input.PlayerInteractions.Enable();
    }

    private void OnDisable()
    {
        // Removes the handlers that Start adds.
        input.PlayerInteractions.RespawnLastCheck.performed -= ResetPosition;
        input.PlayerInteractions.Pause.performed -= Pause;
        input.PlayerInteractions.Disable();
    }

    void Start()
    {
        input = SavingScript.input;
        playerRB = GetComponent<Rigidbody>();
        index = 0;
        input.PlayerInteractions.RespawnLastCheck.performed += ResetPosition;
        input.PlayerInteractions.Pause.performed += Pause;

        mb = new MaterialPropertyBlock();
        // Both values start at 1, and Update counts timeFloat down to dissolve a wall.
        mb.SetFloat("keepingStillFloat", 1);
        mb.SetFloat("timeFloat", 1);

        //Strings
        w = InputControlPath.ToHumanReadableString(input.Movement.MoveBindingHelperW.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
        // Each key name comes from the action's first binding. effectivePath includes any override
        // loaded from the saved keybinds, and OmitDevice leaves only the control name.
        a = InputControlPath.ToHumanReadableString(input.Movement.MoveBindingHelperA.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
        s = InputControlPath.ToHumanReadableString(input.Movement.MoveBindingHelperS.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
        d = InputControlPath.ToHumanReadableString(input.Movement.MoveBindingHelperD.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
        jump = InputControlPath.ToHumanReadableString(input.Movement.Jump.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
        crouch = InputControlPath.ToHumanReadableString(input.Movement.Crouch.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);
        respawn = InputControlPath.ToHumanReadableString(input.PlayerInteractions.RespawnLastCheck.bindings[0].effectivePath, InputControlPath.HumanReadableStringOptions.OmitDevice);

        // Any language value other than "English" gets the Czech text. Pipes frame the key names.
        tutorialText.text = (SavingScript.playerSett.language == "English") ? 
            "Move using |" + w + "| |" + a + "| |" + s + "| |" + d + "|" : 
                "Pohybuj se pomocí |" + w + "| |" + a + "| |" + s + "| |" + d + "|";
    }

    void Update()
    {
        // WasPerformedThisFrame is true only on the frame the action fires, and the flag stops
        // later moves from restarting wall 0.
        if(input.Movement.Move.WasPerformedThisFrame() && waitingForFirstMove)
        {
            dissolvingWall = true;
            waitingForFirstMove= false;
            index = 0;
        }

        if (dissolvingWall)
        {
            // timeFloat falls by 0.5 per second, so going from 1 to below 0.1 takes about 1.8
            // seconds. SetPropertyBlock changes this renderer only, not the shared material.
            if(mb.GetFloat("timeFloat") > 0.1f)
            {
                mb.SetFloat("timeFloat", mb.GetFloat("timeFloat") - Time.deltaTime * 0.5f);
                walls[index].GetComponent<Renderer>().SetPropertyBlock(mb);
            }
            else
            {
                // The wall is hidden once the fade is done, and the block is rebuilt at 1 so the
                // next wall starts fully visible.
                walls[index].SetActive(false);
                mb = new MaterialPropertyBlock();
                mb.SetFloat("keepingStillFloat", 1);
                mb.SetFloat("timeFloat", 1);
                dissolvingWall = false;
                // The index of the wall just removed selects the next hint. Any index outside 0 to
                // 3 falls to the default text.
                switch (index)
                {
                    case 0:
                        tutorialText.text = (SavingScript.playerSett.language == "English") ? 
                            "Jump using |" + jump + "|, while facing a wall midair press |" + jump + "| again to climb it" : 
                                "Skákej pomocí |" + jump + "|, ve vzduchu vyšplhej na objekt zmáčknutím |" + jump + "| ";
                        break;
                    case 1:
                        tutorialText.text = (SavingScript.playerSett.language == "English") ? 
                            "Jump on and then off the wall using |" + jump + "|" : 
                                "Skoč na zeď a potom i z ní pomocí |" + jump + "|";
                        break;
                    case 2:
                        tutorialText.text = (SavingScript.playerSett.language == "English") ? 
                            "Point at a blue object, when it becomes red hold |Right Mouse Button| to grapple to it and swing off of it" : 
                                "Namiř kurzorem na modrý objekt, jakmile zčervená podrž |Right Mouse Button| a zhoupni se z něho";
                        break;
                    case 3:
                        tutorialText.text = (SavingScript.playerSett.language == "English") ? 
                            "Now combine all things you learned and finish the course. Respawn by pressing |" + respawn + "|" : 
                                "Teď zkombinuj vše, co jsi se naučil a dokonči úroveň. Respawni se tlačítkem |" + respawn + "|";
                        break;
                    default:
                        tutorialText.text = "Language Error";
                        break;
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Triggers are told apart by exact GameObject name, so the scene objects must keep these
        // names.
        if (other.gameObject.name.Equals("CrouchCollinder"))
            tutorialText.text = (SavingScript.playerSett.language == "English") ? "Crouch using |" + crouch + "|" : "Skrč se zmáčknutím |" + crouch + "|";
        // index changes at once while the wall is still fading, so the respawn point moves forward
        // on entry.
        if (other.gameObject.name.Equals("Checkpoint1"))
        {
            dissolvingWall = true;
            index = 1;
        }
        if (other.gameObject.name.Equals("Checkpoint2"))
        {
            dissolvingWall = true;
            index = 2;
        }
        if (other.gameObject.name.Equals("Checkpoint3"))
        {
            dissolvingWall = true;
            index = 3;
        }
        if (other.gameObject.name.Equals("FinishCheckpoint"))
        {
            // Turns off the movement and camera scripts and frees the cursor so the finish UI can
            // be clicked.
            finishCanvas.SetActive(true);
            GetComponent<PlayerMovement>().enabled = false;
            GetComponent<CameraMovement>().enabled = false;
            tutorialText.enabled = false;
            Cursor.lockState = CursorLockMode.None;
        }
        // RespawnTag volumes act as kill zones. Velocity is zeroed so the fall speed does not
        // carry over after the teleport.
        if (other.CompareTag("RespawnTag"))
        {
            playerRB.velocity = Vector3.zero;
            transform.position = respawnPoints[index].position;
        }
    }

    public void RestartTutorial()
    {
        // Reloading the active scene resets every field and wall to its starting state.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    private void ResetPosition(InputAction.CallbackContext context)
    {
        // Same reset as a RespawnTag hit, triggered by the respawn key.
        playerRB.velocity = Vector3.zero;
        transform.position = respawnPoints[index].position;
    }

    /// <summary>
    /// timeScale 0 freezes physics and scaled time, and the camera script is turned off so the
    /// mouse only moves the cursor.
    /// </summary>
    private void Pause()
    {
        musicSource.Pause();
        pauseMenu.SetActive(true);
        Time.timeScale = 0;
        GetComponent<CameraMovement>().enabled = false;
        Cursor.lockState = CursorLockMode.None;
    }

    /// <summary>
    /// Undoes each step of Pause and locks the cursor again for play.
    /// </summary>
    public void Unpause()
    {
        musicSource.Play();
        pauseMenu.SetActive(false);
        Time.timeScale = 1;
        GetComponent<CameraMovement>().enabled = true;
        Cursor.lockState = CursorLockMode.Locked;
    }

    public void MainMenu()
    {
        // Loads the scene at build index 0.
        SceneManager.LoadScene(0);
    }

    private void Pause(InputAction.CallbackContext context)
    {
        // The pause menu's visibility decides whether the key pauses or resumes.
        if (pauseMenu.activeInHierarchy)
            Unpause();
        else Pause();
    }
}
