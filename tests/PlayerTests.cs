/*
 * Builds a player with a camera, an animator and footstep clips, then steps it through walking,
 * sprinting, crouching, looking around, the phone pose and loss of control. At each stage it
 * checks speed, animator state, footstep sounds and camera values. Speed returns the average
 * distance covered per second over a run.
 */
using UnityEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// Measures straight-line distance, so it reads as speed only while the player keeps moving in
    /// one direction.
    /// </summary>
    static float Speed(HorrorPlayerController player, float seconds)
    {
        Vector3 start = player.transform.position;
        Engine.Run(seconds);
        return Vector3.Distance(start, player.transform.position) / seconds;
    }

    [Fact]
    public void PlayerWalksSprintsCrouchesLooksWithinLimitsStepsAndStopsWithoutControl()
    {
        Make.Scene();
        Animator body = new GameObject("Body").AddComponent<Animator>();
        HorrorPlayerController player = Make.Obj<HorrorPlayerController>(p =>
        {
            p.playerCamera = Make.Under<Camera>(p, "Camera");
            p.playerAnimator = body;
            p.walkFootsteps = new[] { Make.Clip("step") };
            p.sprintFootsteps = new[] { Make.Clip("run") };
            p.crouchFootsteps = new[] { Make.Clip("sneak") };
        });
        Camera camera = player.playerCamera;

        Input.SetAxis("Vertical", 1f);
        // One second lets speed and field of view settle before the checks for about 3 units per
        // second and a 60-degree view.
        Engine.Run(1f);
        Assert.InRange(Speed(player, 0.5f), 2.9f, 3.1f);
        Assert.True(body.GetCurrentAnimatorStateInfo(0).IsName("Walk"));
        Assert.True(Make.Played("step"));
        Assert.Equal(60f, camera.fieldOfView, 1);

        Input.SetKey(KeyCode.LeftShift, true);
        Engine.Run(1f);
        // Sprinting doubles the speed to about 6 and widens the view toward 70 degrees.
        Assert.InRange(Speed(player, 0.5f), 5.9f, 6.1f);
        Assert.True(body.GetCurrentAnimatorStateInfo(0).IsName("Sprint"));
        Assert.True(Make.Played("run"));
        Assert.InRange(camera.fieldOfView, 68f, 70f);

        Input.SetKey(KeyCode.LeftShift, false);
        Make.Press(KeyCode.C);
        Engine.Run(1f);
        // Crouch walking runs at about 1.5 units per second, with the camera lowered to about 0.8.
        Assert.InRange(Speed(player, 0.5f), 1.4f, 1.6f);
        Assert.True(body.GetCurrentAnimatorStateInfo(0).IsName("CrouchWalk"));
        Assert.True(Make.Played("sneak"));
        Assert.InRange(camera.transform.localPosition.y, 0.7f, 0.9f);
        Assert.True(player.transform.position.z > 5f);

        Input.SetAxis("Vertical", 0f);
        Input.SetAxis("Mouse Y", -20f);
        Input.SetAxis("Mouse X", 0.5f);
        Engine.Run(1f);
        // A large downward mouse input leaves the pitch held at 80 degrees.
        Assert.Equal(80f, camera.transform.localEulerAngles.x, 1);
        Assert.True(Make.Yaw(player.transform) > 30f);
        Assert.True(body.GetCurrentAnimatorStateInfo(0).IsName("CrouchIdle"));
        player.ShowPhone(true);
        Engine.Run(0.5f);
        Assert.True(body.GetCurrentAnimatorStateInfo(0).IsName("phone_idle"));

        Input.SetAxis("Mouse Y", 0f);
        Input.SetAxis("Mouse X", 0f);
        Input.SetAxis("Vertical", 1f);
        player.SetControlState(false);
        // With control off, forward input moves the player nowhere.
        Assert.Equal(0f, Speed(player, 1f));

        Input.SetAxis("Vertical", 0f);
        player.SetControlState(true);
        Engine.Run(0.5f);
        // Crouch lasts through the control toggle, so standing still returns to CrouchIdle.
        Assert.True(body.GetCurrentAnimatorStateInfo(0).IsName("CrouchIdle"));
    }
}
