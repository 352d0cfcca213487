using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
    const string W = "<Keyboard>/w";

    static Transform Player => Game.Player;
    /// <summary>
    /// GameObject.Find returns only active objects, so this doubles as an is-active check.
    /// </summary>
    static bool Active(string name) => GameObject.Find(name) != null;
    static bool WalkUntil(string key, System.Func<bool> done) => Game.WalkUntil(key, done);

    [Fact]
    public void Tutorial_TeachesWithThePlayersKeys_DissolvesWallsAtCheckpoints_RespawnsPausesAndFinishes()
    {
        Game.Start();
        Host.Click("Options");
        // Index 1 selects the language whose hint texts are asserted below.
        Game.Find<Dropdown>("Language").value = 1;
        Host.Click("MoveForward");
        Game.Tap("<Keyboard>/i");
        Host.Click("OptionsBack");
        Game.Play("Tutorial");
        var text = Game.Find<Text>("TutorialText");
        Assert.Equal("Pohybuj se pomocí |I| |A| |S| |D|", text.text);

        var wall = GameObject.Find("TutorialWall0");
        Game.Tap("<Keyboard>/i");
        Host.Run(30);
        var block = new MaterialPropertyBlock();
        wall.GetComponent<Renderer>().GetPropertyBlock(block);
        // Half a second after the first step, the wall's dissolve value is part way between 0 and
        // 1, and within 120 more frames the wall is gone.
        Assert.InRange(block.GetFloat("timeFloat"), 0.1f, 0.9f);
        Assert.True(Game.RunUntil(() => !wall.activeSelf, 120));
        Assert.StartsWith("Skákej pomocí |Space|", text.text);

        Assert.True(WalkUntil("<Keyboard>/i", () => text.text.StartsWith("Skrč se zmáčknutím |Left Ctrl|")));
        Assert.True(WalkUntil("<Keyboard>/i", () => text.text.StartsWith("Skoč na zeď")));
        // By the wall-jump hint, the second tutorial wall has been switched off.
        Assert.False(Active("TutorialWall1"));
        Game.Tap("<Keyboard>/escape");
        Assert.Equal((true, 0f), (Active("Pause"), Time.timeScale));
        Game.Tap("<Keyboard>/escape");
        Assert.Equal((false, 1f), (Active("Pause"), Time.timeScale));
        Assert.True(WalkUntil("<Keyboard>/i", () => Player.position.z > 40));
        Game.Tap("<Keyboard>/r");
        // R returns the player to the last checkpoint, at (0, 2, 30).
        Game.Near(new Vector3(0, 2, 30), Player.position);
        bool reachedLava = false;
        // reachedLava stays true once x has passed 14, so the walk ends only when the player is
        // later back below x = 1, sent back from the far side.
        Assert.True(WalkUntil("<Keyboard>/d", () => (reachedLava |= Player.position.x > 14) && Player.position.x < 1));
        Game.Near(new Vector3(0, 2, 30), Player.position);

        Assert.True(WalkUntil("<Keyboard>/i", () => text.text.StartsWith("Namiř kurzorem")));
        Assert.True(WalkUntil("<Keyboard>/i", () => text.text.StartsWith("Teď zkombinuj vše") && text.text.EndsWith("|R|")));
        Assert.True(WalkUntil("<Keyboard>/i", () => Active("Finish")));
        // At the finish, movement, camera control and the hint text are all disabled.
        Assert.Equal((false, false, false), (Player.GetComponent<PlayerMovement>().enabled, Player.GetComponent<CameraMovement>().enabled, text.enabled));

        Host.Click("Restart");
        Host.Run(2);
        // Restart reloads the tutorial, and the finish screen is gone.
        Assert.Equal(("Tutorial", false), (SceneManager.GetActiveScene().name, Active("Finish")));
        Game.Tap("<Keyboard>/escape");
        Host.Click("PauseMainMenu");
        Host.Run();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void LevelTwo_OpensTheSideTaken_TheMiddleSetsCheckpoint3AndSwapsSections_ThenTheFinish()
    {
        Game.Start();
        Game.Play("2");
        // Walking left past x = -5 takes the left side, so LeftSide opens and RightSide stays
        // closed.
        Assert.True(WalkUntil("<Keyboard>/a", () => Player.position.x < -5));
        Host.Press(W);
        Assert.True(Game.RunUntil(() => Active("LeftSide")));
        Assert.False(Active("RightSide"));
        Assert.True(Game.RunUntil(() => Active("Middle")));
        // Reaching the middle sets checkpoint 3, hides Start and shows LastPart.
        Assert.Equal((3, false, true), (RespawnScript.Instance.index, Active("Start"), Active("LastPart")));
        Assert.True(Game.RunUntil(() => RespawnScript.Instance.index == 4));
        // Checkpoint 4 hides BetweenStartAndMid and LeftPartA and shows LeftPartB.
        Assert.Equal((false, false, true), (Active("BetweenStartAndMid"), Active("LeftPartA"), Active("LeftPartB")));
        Assert.True(Game.RunUntil(() => Active("FinishPart")));
        Assert.False(Active("Middle"));
        Assert.True(Game.RunUntil(() => Active("Finish")));
        Host.Release(W);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void LevelThree_WallsSwitchGravity_ThePortalTeleportsAndTurns_RespawnsSetGravity()
    {
        Game.Start();
        Game.Play("3");
        Assert.Equal(-10, Physics.gravity.y);
        Game.Menu();
        // Level 3 starts with gravity at -10, and going back to the menu leaves it at -20.
        Assert.Equal(-20, Physics.gravity.y);

        Game.Play("3");
        var filter = GameObject.Find("Music").GetComponent<AudioLowPassFilter>();
        Host.Press(W);
        Assert.True(Game.RunUntil(() => Physics.gravity.y == -20));
        Assert.False(filter.enabled);
        Assert.True(Game.RunUntil(() => Physics.gravity.y == -10));
        // The first gravity wall switches gravity to -20 and the music filter off; the next
        // switches back to -10 and the filter on.
        Assert.True(filter.enabled);
        Assert.True(Game.RunUntil(() => RespawnScript.Instance.index == 3));
        Game.Tap("<Keyboard>/r");
        Game.Near(new Vector3(0, 2, 85), Player.position);
        // Respawning at checkpoint 3, at (0, 2, 85), puts gravity back to -10.
        Assert.Equal(-10, Physics.gravity.y);

        Host.Press(W);
        Assert.True(Game.RunUntil(() => Player.position.z > 140));
        Game.Near(new Vector3(3, 2, 150), Player.position);
        var frontWall = GameObject.Find("FrontWall");
        // The portal moves the player to (3, 2, 150), turns the camera to 270 degrees, tags both
        // walls for respawning and hides Portal2.
        Assert.Equal((270f, "RespawnTag", "RespawnTag", false), (CameraMovement.mouseAxis.x, frontWall.tag, GameObject.Find("BackWall").tag, Active("Portal2")));
        Assert.Equal(Color.red, frontWall.GetComponent<Renderer>().material.GetVector("_EmissionColor"));
        Assert.True(Game.RunUntil(() => RespawnScript.Instance.index == 4));
        Host.Release(W);
        Game.Tap("<Keyboard>/r");
        Game.Near(new Vector3(-10, 2, 150), Player.position);
        // Checkpoint 4 sits at (-10, 2, 150), and respawning there sets gravity to -20.
        Assert.Equal(-20, Physics.gravity.y);
        Assert.Empty(Host.errors);
    }
}
