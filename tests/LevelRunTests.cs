/*
 * Plays level "1" through the host using only keys, clicks and frames. The first test finishes
 * runs with different pauses and checks the review text, the medal and the saved best time. The
 * second test checks when the timer starts, what the checkpoints show, and the respawn, reload and
 * save-deletion keys. The third test checks the HUD's medal and record times, the key that hides
 * them, and pausing. Each test begins with Game.Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelRunTests
{
    /// <summary>
    /// The forward key of Move's default binding.
    /// </summary>
    const string W = "<Keyboard>/w";

    static RespawnScript Respawn => RespawnScript.Instance;
    static Transform Player => Game.Player;
    /// <summary>
    /// Wrapping the walk in Assert.True means a walk that never reaches its goal fails the test.
    /// </summary>
    static void WalkUntil(System.Func<bool> done) => Assert.True(Game.WalkUntil(W, done));

    // Level "1" from the menu: to Checkpoint1, a wait, then to the finish; what the finish canvas shows.
    static (string time, string review, string medal) Run(int waitFrames)
    {
        // Each host frame is 1/60 s, so the pause at Checkpoint1 makes the run later by waitFrames
        // / 60 seconds; Run(600), for example, is 10 s slower than Run(0).
        Game.Play("1");
        WalkUntil(() => Respawn.index == 1);
        Host.Run(waitFrames);
        WalkUntil(() => GameObject.Find("Finish") != null);
        // The result is read before leaving the level, because loading the menu destroys the
        // finish canvas.
        var result = (Scenes.Text("FinalTime"), Scenes.Text("Review"), Game.Find<Image>("FinalMedal").sprite?.name);
        Host.Click("MainMenu");
        // A scene load happens at the end of a frame, so the menu is loaded and started only after
        // these frames.
        Host.Run(2);
        return result;
    }

    [Fact]
    public void Finish_ReviewsTheRecordAwardsTheMedalAndSavesTheBestTime()
    {
        Game.Start();
        var slow = Run(600);
        Assert.Equal(("You have set a new personal record", "Silver"), (slow.review, slow.medal));
        // The list is replaced with an empty one, so the value asserted after Game.Menu must come
        // from what was saved, not from what stayed in memory.
        SavingScript.timesList = new Dictionary<string, decimal>();
        Game.Menu();
        Assert.InRange(SavingScript.timesList["1"], 16.5m, 25.5m);

        var fast = Run(0);
        // time[^9..] keeps the last nine characters, the "mm:ss.fff" part of the final time, which
        // the review quotes.
        Assert.Equal(($"You have beaten your old record ({slow.time[^9..]})", "Gold"), (fast.review, fast.medal));
        // Each call to Run plays a whole new level, so the review and the medal come from two
        // separate runs, and both must tie the record.
        Assert.Equal(("You have tied your old record", "Gold"), (Run(0).review, Run(0).medal));
        // Run(2000) is about 33 s slower than the best run, so it earns no medal: the finish image
        // has a null sprite.
        Assert.Equal(($"You were too slow to beat your record ({fast.time[^9..]})", null), (Run(2000).review, Run(2000).medal));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Run_TimesFromTheStart_MovesThroughCheckpoints_RespawnsAndRestarts()
    {
        Game.Start();
        Game.Play("1");
        var ui = UIScript.Instance;
        var checks = Game.Field<Transform[]>(Respawn, "respawnPoints");
        // Twenty frames of walking leave the timer unstarted, but it has started by the time
        // Checkpoint1 is reached.
        Game.Hold(W, 20);
        Assert.False(ui.timerStart);
        WalkUntil(() => Respawn.index == 1);
        Assert.True(ui.timerStart);
        // Reaching checkpoint 1 hides checkpoint 0's object while checkpoint 2's stays active.
        Assert.Equal((false, true), (checks[0].gameObject.activeSelf, checks[2].gameObject.activeSelf));
        // The timer's minute, second and millisecond texts, joined, must equal TimerConverter's
        // "mm:ss.fff" for the same count.
        Assert.Equal(ui.TimerConverter((decimal)ui.timeCount), $"{ui.timerTextMins.text}:{ui.timerTextSec.text}.{ui.timerTextMillisec.text}");
        Assert.Matches(@"^\d\d:\d\d\.\d\d\d$", ui.TimerConverter((decimal)ui.timeCount));

        Game.Hold(W, 30);
        Game.Tap("<Keyboard>/r");
        // R returns the player to checkpoint 1 at (0, 2, 40).
        Game.Near(new Vector3(0, 2, 40), Player.position);
        Host.Run(60);
        Host.Press("<Keyboard>/d");
        // Holding D carries the player past x = 14 and then back below x = 1, after which Near
        // checks that they stand at checkpoint 1 again.
        Assert.True(Game.RunUntil(() => Player.position.x > 14) && Game.RunUntil(() => Player.position.x < 1));
        Host.Release("<Keyboard>/d");
        Game.Near(new Vector3(0, 2, 40), Player.position);

        Game.Tap("<Keyboard>/t");
        // T reloads the level, so a new UIScript instance appears with its time back at zero.
        Assert.Equal((0f, false), (UIScript.Instance.timeCount, ui == UIScript.Instance));
        WalkUntil(() => UIScript.Instance.timerStart);
        Game.Tap("<Keyboard>/r");
        Game.Near(Vector3.zero, Player.position);

        SavingScript.timesList["1"] = 10m;
        SavingScript.SaveTimes();
        // The Delete key clears the saved times, so reloading them from storage gives an empty
        // list.
        Game.Tap("<Keyboard>/delete");
        SavingScript.LoadTimes();
        Assert.Empty(SavingScript.timesList);
    }

    [Fact]
    public void Hud_ShowsMedalTimesAndTheRecord_HidesThemByKey_AndPausesAndResumes()
    {
        Game.Start();
        SavingScript.timesList["1"] = 20m;
        Game.Play("1");
        Assert.Equal(("00:40.500", "00:16.500", "00:20.000"), (Scenes.Text("Medal0"), Scenes.Text("Medal2"), Scenes.Text("RecordTime")));
        Game.Tap("<Keyboard>/m");
        Host.Run();
        Assert.Equal((false, null), (SavingScript.playerSett.medalsToggle, GameObject.Find("MedalTimes")));
        Game.Tap("<Keyboard>/m");
        Host.Run();
        Assert.NotNull(GameObject.Find("MedalTimes"));

        var (music, camera) = (Game.Find<AudioSource>("Music"), Player.GetComponent<CameraMovement>());
        Game.Tap("<Keyboard>/escape");
        Assert.Equal((true, 0f, false, CursorLockMode.None, false), (UIScript.Instance.isPaused, Time.timeScale, music.isPlaying, Cursor.lockState, camera.enabled));
        Assert.NotNull(GameObject.Find("Pause"));
        Game.Tap("<Keyboard>/escape");
        Assert.Equal((false, 1f, true, CursorLockMode.Locked, true), (UIScript.Instance.isPaused, Time.timeScale, music.isPlaying, Cursor.lockState, camera.enabled));
        Game.Tap("<Keyboard>/escape");
        Host.Click("Resume");
        Assert.Equal((false, 1f, null), (UIScript.Instance.isPaused, Time.timeScale, GameObject.Find("Pause")));
    }
}
