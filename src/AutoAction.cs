/*
 * Describes one scripted step that runs after a delay: switch to a numbered character, send the
 * active player along a path to a waypoint, advance the camera, or rotate a door piece. The ShowIf
 * attributes show only the target field that the chosen action uses. The two private colour
 * methods are bound by name to the delay's progress bar, so each kind of action is colour-coded,
 * with the background a half-darkened copy of the fill colour. AutoActions counts waitBeforeAction
 * down in place, calls PerformAction when it reaches zero, and switches active to mark the step
 * being timed.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[System.Serializable]
public class AutoAction
{
    public enum AvailableActions { SwitchCharacter, SetWaypoint, NextCameraPosition, ClickDoorPiece };

    /// <summary>
    /// AutoActions sets this rather than the inspector; it is true only for the step currently
    /// counting down.
    /// </summary>
    [ShowIf("active", true)]
    [ReadOnly]
    public bool active = false;

    /// <summary>
    /// The 0–12 bar empties as AutoActions subtracts frame time from this value, so the delay is
    /// used up on the instance itself.
    /// </summary>
    [ProgressBar(0, 12, R = 0.15f, G = 0.47f, B = 0.74f, ColorMember = "GetActionColor", BackgroundColorMember = "GetBGActionColor")]
    public float waitBeforeAction;

    [Indent(1)]
    public AvailableActions autoAction;

    /// <summary>
    /// Passed to SwitchPlayer as given; the colour methods map 1, 2 and 3 to green, cyan and
    /// yellow.
    /// </summary>
    [RangeAttribute(1, 3)]
    [ShowIf("autoAction", AvailableActions.SwitchCharacter, true)]
    [Indent(1)]
    public int targetCharacter = 1;

    [ShowIf("autoAction", AvailableActions.SetWaypoint, true)]
    [Indent(1)]
    public Waypoint targetWaypoint;

    [ShowIf("autoAction", AvailableActions.ClickDoorPiece, true)]
    [Indent(1)]
    public DoorPiece doorPiece;

    /// <summary>
    /// A SwitchCharacter target outside 1–3, which only code can set past the Range limit, falls
    /// through to the final grey branch.
    /// </summary>
    Color GetActionColor()
    {
        if (autoAction == AvailableActions.SwitchCharacter && targetCharacter == 1)
        {
            return Color.green;
        }
        else if (autoAction == AvailableActions.SwitchCharacter && targetCharacter == 2)
        {
            return Color.cyan;
        }
        else if (autoAction == AvailableActions.SwitchCharacter && targetCharacter == 3)
        {
            return Color.yellow;
        }
        else if (autoAction == AvailableActions.SetWaypoint)
        {
            return Color.magenta;
        }
        else if (autoAction == AvailableActions.NextCameraPosition)
        {
            return Color.grey;
        }
        else if (autoAction == AvailableActions.ClickDoorPiece)
        {
            return Color.blue;
        }
        else
        {
            return Color.grey;
        }
    }

    /// <summary>
    /// Each colour is the fill colour lerped halfway to black, e.g. green (0, 1, 0) becomes (0,
    /// 0.5, 0); alpha stays 1 because both ends have alpha 1.
    /// </summary>
    Color GetBGActionColor()
    {
        if (autoAction == AvailableActions.SwitchCharacter && targetCharacter == 1)
        {
            return Color.Lerp(Color.green, Color.black, 0.5f);
        }
        else if (autoAction == AvailableActions.SwitchCharacter && targetCharacter == 2)
        {
            return Color.Lerp(Color.cyan, Color.black, 0.5f);
        }
        else if (autoAction == AvailableActions.SwitchCharacter && targetCharacter == 3)
        {
            return Color.Lerp(Color.yellow, Color.black, 0.5f);
        }
        else if (autoAction == AvailableActions.SetWaypoint)
        {
            return Color.Lerp(Color.magenta, Color.black, 0.5f);
        }
        else if (autoAction == AvailableActions.NextCameraPosition)
        {
            return Color.Lerp(Color.grey, Color.black, 0.5f);
        }
        else if (autoAction == AvailableActions.ClickDoorPiece)
        {
            return Color.Lerp(Color.blue, Color.black, 0.5f);
        }
        else
        {
            return Color.black;
        }

    }

    /// <summary>
    /// SetWaypoint looks up whichever player is active when the step fires, so an earlier
    /// SwitchCharacter step decides who walks. NextCameraPosition reads no target field.
    /// </summary>
    public void PerformAction()
    {
        if (autoAction == AvailableActions.SwitchCharacter)
        {
            PlayerManager.Instance.SwitchPlayer(targetCharacter, true, true);
        }
        else if (autoAction == AvailableActions.SetWaypoint)
        {
            PlayerManager.Instance.player[PlayerManager.Instance.activePlayer].PathRequest(targetWaypoint, true);
        }
        else if (autoAction == AvailableActions.NextCameraPosition)
        {
            CameraMaster.Instance.NextPosition();
        }
        else if (autoAction == AvailableActions.ClickDoorPiece)
        {
            doorPiece.RotatePiece(true);
        }
    }

}
