/*
 * Drives CameraMaster in a small built level frame by frame: the glide between viewpoints once the
 * first checkpoint is reached, wheel zoom toward the tile under the pointer and its release, when
 * the wheel is ignored, and the gamepad turning the orbit. The constructor builds a fresh level
 * for each test. Wheel feeds one frame of wheel input through Rewired's player 0.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

/// <summary>
/// The level's camera on tiles x 0..4, rows z 0 and 1, started at checkpoint 0 (a level's first
/// start), so CameraMaster glides from viewpoint 0 (x 1) to viewpoint 1 (x 3) after its wait.
/// </summary>
public class CameraTests : GameTest
{
    readonly TestLevel level;
    readonly Rewired.Player input;
    readonly CameraMaster cam;

    public CameraTests()
    {
        level = TestLevel.Build(TestLevel.Rows(2), (0, 1), (2, 1), (4, 1));
        // Build leaves the checkpoint at 1; setting 0 makes this a level's first start, so the
        // glide from viewpoint 0 takes place.
        GameManager.Instance.CurrentCheckpoint = 0;
        cam = CameraMaster.Instance;
        input = ReInput.players.GetPlayer(0);
    }

    void Wheel(float turn)
    {
        // The pointer sits over tile (2,0), which is the point the zoom is then asserted to centre
        // on.
        InputHelper.Instance.mouse.screenPosition = level.ScreenPoint(level.tiles[(2, 0)].transform.position);
        input.SetAxis("MouseWheel", turn, ControllerType.Mouse);
        Application.Step(1f / 60f);
        // Zeroing the axis after one step makes each call a single notch of the wheel.
        input.SetAxis("MouseWheel", 0f, ControllerType.Mouse);
    }

    [Fact]
    public void TheCameraGlidesToTheNextViewpointThenAWheelZoomsAndReleases()
    {
        Run(2.1f);
        Assert.Equal(1, GameManager.Instance.CurrentCheckpoint);
        Assert.True(cam.CamInTransition);

        // A quarter into its 4.5 s the glide stands where viewpoint 0's ease puts it
        Run(1.05f);
        float eased = CameraPositionsManager.Instance.cameraPositions[0].translationEase.Evaluate(0.25f);
        // Viewpoints stand at x 1 and 3, so the glide covers 2 units. The test ease is linear, so
        // eased is 0.25 and the expected x is 1.5, checked to one decimal.
        Assert.Equal(1f + 2f * eased, cam.camCenter.position.x, 1);
        Run(3.4f);
        Assert.False(cam.CamInTransition);
        // Viewpoint 1 at (3, 0, 1) plus its offset (0, 10, -7) puts the resting camera at (3, 10,
        // -6).
        Assert.True(Vector3.Distance(new Vector3(3f, 10f, -6f), level.camera.transform.position) < 0.001f);
        Assert.True(CameraUI.Instance.demoPopUp.GetBool("ShowTitle"));
        Assert.Equal(Checkpoint.CheckpointStates.active, CheckpointManager.Instance.checkpoints[1].checkpointState);
        DepthOfField dof;
        level.camera.GetComponent<PostProcessVolume>().sharedProfile.TryGetSettings(out dof);
        Assert.Equal(8f, dof.focusDistance.value);

        // The wheel zooms toward the tile under the pointer; at rest, a small zoom eases back
        Wheel(0.1f);
        Assert.True(cam.usingZoom);
        Assert.Equal(0.9f, cam.playerZoom.localScale.x, 3);
        Assert.True(Vector3.Distance(level.tiles[(2, 0)].transform.position, cam.playerZoom.position) < 0.001f);
        Assert.True(cam.Part<Animator>("zoomAnim").GetBool("Active"));
        Application.Step(1f / 60f);
        Assert.Equal(8f * 0.94f, dof.focusDistance.value, 3);
        Run(0.6f);
        Assert.False(cam.usingZoom);
        Assert.Equal(1f, cam.playerZoom.localScale.x);
    }

    [Fact]
    public void TheWheelDoesNotZoomAtCheckpointZeroNorDuringAGlide()
    {
        Run(1f);
        Wheel(0.3f);
        Assert.False(cam.usingZoom);
        Run(1.5f);
        Assert.True(cam.CamInTransition);
        Wheel(0.3f);
        Assert.False(cam.usingZoom);
        Assert.Equal(1f, cam.playerZoom.localScale.x);
    }

    [Fact]
    public void TheGamepadsMouseXTurnsTheCameraAroundItsOrbit()
    {
        input.SetAxis("MouseX", 1f, ControllerType.Joystick);
        Run(2f);

        Assert.Equal(GameManager.InputMethods.Gamepad, GameManager.Instance.InputMethod);
        Assert.Equal(15f, cam.playerOrbit.localEulerAngles.y, 1);
    }
}
