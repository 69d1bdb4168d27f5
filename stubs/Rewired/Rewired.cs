// Stand-in for Rewired (Rewired, Rewired.Components): input actions whose values a host sets for the next frame.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
    }

    public abstract class Controller
    {
        internal Controller(ControllerType type) { this.type = type; }

        public ControllerType type { get; }
    }

    internal sealed class InputDevice : Controller
    {
        internal InputDevice(ControllerType type) : base(type) { }
    }

    public static class ReInput
    {
        static readonly Dictionary<int, Player> playersById = new Dictionary<int, Player>();
        static Controller lastActive;
        static ControllerType? pendingDevice;

        public static PlayerHelper players { get; } = new PlayerHelper();

        public static ControllerHelper controllers { get; } = new ControllerHelper();

        public sealed class PlayerHelper
        {
            internal PlayerHelper() { }

            /// <summary>One Player per id, made on first request.</summary>
            public Player GetPlayer(int playerId)
            {
                if (!playersById.TryGetValue(playerId, out Player player))
                {
                    player = new Player();
                    playersById.Add(playerId, player);
                }
                return player;
            }
        }

        public sealed class ControllerHelper
        {
            internal ControllerHelper() { }

            /// <summary>The kind of device of the last non-zero value a host set (null before any).</summary>
            public Controller GetLastActiveController() { return lastActive; }
        }

        internal static void DeviceUsed(ControllerType device) { pendingDevice = device; }

        /// <summary>Called by the player loop at the start of every frame: values set since the last
        /// frame take effect.</summary>
        internal static void NextFrame()
        {
            foreach (Player player in playersById.Values)
                player.NextFrame();
            if (pendingDevice.HasValue)
            {
                lastActive = new InputDevice(pendingDevice.Value);
                pendingDevice = null;
            }
        }

        internal static void Reset()
        {
            playersById.Clear();
            lastActive = null;
            pendingDevice = null;
        }
    }

    public class Player
    {
        sealed class ButtonState
        {
            internal bool held, down, up;
        }

        readonly Dictionary<string, ButtonState> buttons = new Dictionary<string, ButtonState>();
        readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        readonly Dictionary<string, bool> pendingButtons = new Dictionary<string, bool>();
        readonly Dictionary<string, float> pendingAxes = new Dictionary<string, float>();

        internal Player() { }

        public bool GetButton(string actionName)
        {
            return buttons.TryGetValue(actionName, out ButtonState b) && b.held;
        }

        /// <summary>True only during the frame the button went down.</summary>
        public bool GetButtonDown(string actionName)
        {
            return buttons.TryGetValue(actionName, out ButtonState b) && b.down;
        }

        /// <summary>True only during the frame the button went up.</summary>
        public bool GetButtonUp(string actionName)
        {
            return buttons.TryGetValue(actionName, out ButtonState b) && b.up;
        }

        public bool GetAnyButton()
        {
            foreach (ButtonState b in buttons.Values)
            {
                if (b.held)
                    return true;
            }
            return false;
        }

        public float GetAxis(string actionName)
        {
            return axes.TryGetValue(actionName, out float value) ? value : 0f;
        }

        public float GetAxisRaw(string actionName) { return GetAxis(actionName); }

        /// <summary>Host-side: the button's state from the next frame on, until set again.</summary>
        public void SetButton(string actionName, bool value, ControllerType device = ControllerType.Keyboard)
        {
            pendingButtons[actionName] = value;
            if (value)
                ReInput.DeviceUsed(device);
        }

        /// <summary>Host-side: the axis value from the next frame on, until set again.</summary>
        public void SetAxis(string actionName, float value, ControllerType device = ControllerType.Joystick)
        {
            pendingAxes[actionName] = value;
            if (value != 0f)
                ReInput.DeviceUsed(device);
        }

        internal void NextFrame()
        {
            foreach (ButtonState b in buttons.Values)
                b.down = b.up = false;
            foreach (KeyValuePair<string, bool> set in pendingButtons)
            {
                if (!buttons.TryGetValue(set.Key, out ButtonState b))
                    buttons.Add(set.Key, b = new ButtonState());
                b.down = !b.held && set.Value;
                b.up = b.held && !set.Value;
                b.held = set.Value;
            }
            foreach (KeyValuePair<string, float> set in pendingAxes)
                axes[set.Key] = set.Value;
            pendingButtons.Clear();
            pendingAxes.Clear();
        }
    }
}

namespace Rewired.Components
{
    public class PlayerController : MonoBehaviour
    {
    }

    public class PlayerMouse : PlayerController
    {
        /// <summary>Set by a host (the pointer's position in screen pixels).</summary>
        public Vector2 screenPosition { get; set; }
    }
}
