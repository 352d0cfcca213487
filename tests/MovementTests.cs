/*
 * Plays levels from a fresh start with simulated keys and mouse, and checks the player's physics
 * and camera. The checks cover walking, air control, crouching and sliding, standing up, wall
 * running, ledge climbing, grappling and mouse look. The helper properties look up the player and
 * its components again on each access, because each level load creates a new player. Private
 * colliders and audio sources are read by reflection through Game.Field. The frame counts given to
 * Host.Run and RunUntil are the tests' clock, so each expected position or speed depends on how
 * far the game moves per frame.
 */
using System;
using UnityEngine;
using Xunit;

public class MovementTests
{
    const string W = "<Keyboard>/w", S = "<Keyboard>/s", Space = "<Keyboard>/space", Ctrl = "<Keyboard>/leftCtrl", Grapple = "<Mouse>/rightButton";

    static Transform Player => Game.Player;
    static Rigidbody Body => Player.GetComponent<Rigidbody>();
    static PlayerMovement Moves => Player.GetComponent<PlayerMovement>();
    /// <summary>
    /// Measures horizontal speed only; the vertical velocity is dropped so that jumps and falls do
    /// not count.
    /// </summary>
    static float Speed => new Vector3(Body.velocity.x, 0, Body.velocity.z).magnitude;
    static float CameraHeight => GameObject.Find("Camera").transform.localPosition.y;
    static bool Collider(string name) => Game.Field<CapsuleCollider>(Moves, name).enabled;
    /// <summary>
    /// A wall run is detected by gravity being switched off on the body.
    /// </summary>
    static bool WallRunning => !Body.useGravity;

    static void Play(string level = "1")
    {
        Game.Start();
        Game.Play(level);
    }

    /// <summary>
    /// Yaw grows by the mouse delta times the sensitivity, so dividing the remaining angle by the
    /// sensitivity turns the player to an absolute heading. With the default sensitivity of 10,
    /// turning from 0 to 180 sends a delta of 18. The two frames let the camera apply the turn.
    /// </summary>
    static void Turn(float yaw)
    {
        Host.MoveMouse(new Vector2((yaw - CameraMovement.mouseAxis.x) / SavingScript.playerSett.camSensitivity, 0));
        Host.Run(2);
    }

    [Fact]
    public void Walk_Jump_AirControl_Crouch_AndSlide()
    {
        Play();
        Game.Hold(W, 30);
        // Game.Hold releases the key and runs one more frame. A speed of zero here means the
        // player stops at once when the key is let go.
        Assert.Equal((0f, 0f), (Speed, Player.position.x));
        Assert.True(Player.position.z > 3);
        Host.Press(W);
        Host.Run(30);
        // After W is held for 30 frames, the walking speed has settled at 9.75.
        Assert.Equal(9.75f, Speed, 2);
        Assert.True(Game.Field<AudioSource>(Moves, "walkSource").isPlaying);
        Host.Release(W);
        Game.Tap(Space);
        Assert.True(Player.position.y > 0.1f && Game.Field<AudioSource>(Moves, "jumpSource").isPlaying);
        Host.Run(3);
        Host.Press(W);
        Host.Run(5);
        // Pressing W for five frames in the air, starting from almost no horizontal speed, may add
        // only a little speed.
        Assert.InRange(Speed, 0.1f, 2f);
        Host.Release(W);
        Assert.True(Game.RunUntil(() => Player.position.y < 0.001f, 120));

        Host.Press(Ctrl);
        Host.Run(2);
        // Crouching swaps in the crouching collider and lowers the camera from 2.4 to 1.4.
        Assert.Equal((true, false, 1.4f), (Collider("crouchingCollider"), Collider("normalCollider"), CameraHeight));
        Host.Release(Ctrl);
        Host.Run();
        Assert.Equal((true, false, 2.4f), (Collider("normalCollider"), Collider("crouchingCollider"), CameraHeight));

        Host.Press(W);
        Host.Run(30);
        Host.Press(Ctrl);
        Host.Run(2);
        float slideSpeed = Speed;
        Host.Run(30);
        Assert.Equal((true, false, 1.4f), (Collider("slidingCollider"), Collider("normalCollider"), CameraHeight));
        // The slide must lose more than 1 unit of speed over 30 frames.
        Assert.True(Speed < slideSpeed - 1);
        Host.Release(Ctrl);
        Host.Release(W);
        Host.Run(2);
        Assert.Equal((false, true, 2.4f), (Collider("slidingCollider"), Collider("normalCollider"), CameraHeight));
    }

    [Fact]
    public void StandingUp_WaitsUntilNothingIsAbove()
    {
        Play();
        Turn(180);
        Host.Press(Ctrl);
        Host.Run(2);
        Host.Press(W);
        // Facing 180 degrees, W walks the crouched player toward negative z.
        Assert.True(Game.RunUntil(() => Player.position.z < -20));
        Host.Release(W);
        Host.Release(Ctrl);
        Host.Run(5);
        // Five frames after crouch is released, the player must still be crouched at this spot.
        Assert.Equal((true, 1.4f), (Collider("crouchingCollider"), CameraHeight));
        Host.Press(S);
        Assert.True(Game.RunUntil(() => CameraHeight == 2.4f, 120));
        Host.Release(S);
        // S walks the player back toward positive z. The camera returns to 2.4 only after z has
        // passed -18.
        Assert.True(Player.position.z > -18);
    }

    [Fact]
    public void WallRun_OnlyAirborneBesideATallWallAbove8MetresASecond_AndTheJumpPushesOff()
    {
        Play();
        Host.Press(W);
        Assert.True(Game.RunUntil(() => Player.position.z > 20));
        Game.Tap(Space);
        // RunUntil returns false when 40 frames pass without a wall run, so this jump must not
        // start one.
        Assert.False(Game.RunUntil(() => WallRunning, 40));
        Assert.True(Game.RunUntil(() => Player.position.z > 45));
        Host.Release(W);
        Host.Run(2);
        Game.Tap(Space);
        Assert.False(Game.RunUntil(() => WallRunning, 40));

        Host.Release(W);
        Game.Menu();
        Game.Play("1");
        Host.Press(W);
        Assert.True(Game.RunUntil(() => Player.position.z > 36));
        Game.Tap(Space);
        // Jumping at a z above 36 while running starts a wall run within 60 frames. During the
        // wall run the Move action is disabled.
        Assert.True(Game.RunUntil(() => WallRunning, 60));
        Assert.False(SavingScript.input.Movement.Move.enabled);
        Game.Tap(Space);
        Host.Release(W);
        // The second jump pushes the player off the wall with velocity along positive x, while it
        // is still above 0.5.
        Assert.True(Body.velocity.x > 1 && Player.position.y > 0.5f);
    }

    [Fact]
    public void Climb_AirborneFacingALedge_TheJumpKeyClimbsOntoIt()
    {
        Play();
        Turn(270);
        Host.Press(W);
        Assert.True(Game.RunUntil(() => Player.position.x < -15));
        Game.Tap(Space);
        // Turned to 270 degrees, W walks toward negative x. The jump ends against the ledge with
        // zero speed and below the ledge's top at 1.7.
        Assert.True(Game.RunUntil(() => Player.position.x < -17 && Speed == 0, 30));
        Assert.True(Player.position.y < 1.7f);
        Game.Tap(Space);
        Assert.True(Game.RunUntil(() => Player.position.y > 1.69f && Body.velocity.y == 0, 120));
        Host.Release(W);
        // The second jump lifts the player onto the ledge, where its height settles at 1.7.
        Assert.Equal(1.7f, Player.position.y, 2);
    }

    [Fact]
    public void Grapple_ATargetWithin15MetresTurnsRed_TheButtonHangsARopeOnIt_ReleaseRemovesIt()
    {
        Play();
        var target = GameObject.Find("GrappleTarget");
        var material = target.GetComponent<Renderer>().material;
        // Atan2(6, 10) gives about 31 degrees, the heading of a point 6 along x for every 10 along
        // z. This points the camera at the grapple target.
        Turn(MathF.Atan2(6, 10) * 180 / MathF.PI);
        Assert.Equal(Color.red, material.color);
        Host.Press(Grapple);
        Host.Run(2);
        var (joint, rope) = (Player.GetComponent<SpringJoint>(), Player.GetComponent<LineRenderer>());
        Assert.Equal(9.5f, joint.connectedAnchor.z, 3);
        // The joint's maximum distance is 80 percent of the distance to the anchor when the rope
        // attaches.
        Assert.Equal(0.8f * Vector3.Distance(Player.position, joint.connectedAnchor), joint.maxDistance, 3);
        Assert.Equal((2, Player.position, joint.connectedAnchor, true), (rope.positionCount, rope.GetPosition(0), rope.GetPosition(1), rope.enabled));
        Host.Release(Grapple);
        Host.Run();
        Assert.Equal((null, 0), (Player.GetComponent<SpringJoint>(), rope.positionCount));

        Host.Press(S);
        // S backs away until the target stops being red. It then shows cyan, and the camera is
        // more than 15 away, out of grapple range.
        Assert.True(Game.RunUntil(() => material.color != Color.red));
        Host.Release(S);
        Assert.Equal(new Color(0, 1, 1), material.color);
        Assert.True(Vector3.Distance(GameObject.Find("Camera").transform.position, target.transform.position) > 15);
        Game.Tap(Grapple);
        Assert.Null(Player.GetComponent<SpringJoint>());
    }

    [Fact]
    public void Camera_LooksAtTheFirstCheckpoint_ThenTurnsByMouseTimesSensitivity_PitchClamped()
    {
        Game.Start();
        CameraMovement.mouseAxis = new Vector2(123, 0);
        Game.Play("1");
        // Starting a level overwrites the 123 that was set beforehand with zero.
        Assert.Equal(0, CameraMovement.mouseAxis.x, 3);
        var camera = GameObject.Find("Camera").transform;
        Host.MoveMouse(new Vector2(2, 3));
        Host.Run();
        // With the default sensitivity of 10, a mouse move of (2, 3) gives the player a yaw of 20
        // and the camera a pitch of 30.
        Assert.Equal((20f, 30f), (MathF.Round(Player.rotation.eulerAngles.y, 3), MathF.Round(camera.localEulerAngles.x, 3)));
        Host.MoveMouse(new Vector2(0, 20));
        Host.Run();
        Assert.Equal((90f, 90f), (CameraMovement.mouseAxis.y, MathF.Round(camera.localEulerAngles.x)));
        Host.MoveMouse(new Vector2(0, -30));
        Host.Run();
        // Pitch is clamped to the range -90 to 90. Unity reports a pitch of -90 as a local Euler
        // angle of 270.
        Assert.Equal((-90f, 270f), (CameraMovement.mouseAxis.y, MathF.Round(camera.localEulerAngles.x)));
    }

    [Fact]
    public void InSpaceGravityNoWalkSound_FrontWallSpeedsASlideUpAndBackWallSlowsIt()
    {
        Play("3");
        Host.Press(W);
        Assert.True(Game.RunUntil(() => Player.position.z > 27));
        Assert.False(Game.Field<AudioSource>(Moves, "walkSource").isPlaying);
        Host.Press(Ctrl);
        // In level 3, sliding toward the front wall must push the speed above 14, beyond the
        // walking speed of 9.75.
        Assert.True(Game.RunUntil(() => Speed > 14, 60));
        Assert.True(Game.RunUntil(() => Player.position.z > 46));
        // Past z 46, the back wall has slowed the slide to no more than walking speed.
        Assert.True(Speed <= 9.75f);
        Host.Release(Ctrl);
        Host.Release(W);
    }
}
