// A stand-in for the Unity engine: the Input System's actions asset, its maps and actions, and the keyboard,
// fed by the host through InputSystem.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : Object
    {
        internal static readonly List<InputActionAsset> loaded = new();
        readonly List<InputActionMap> maps = new();

        /// <summary>Reads the JSON form of an actions asset; its actions start disabled.</summary>
        public static InputActionAsset FromJson(string json)
        {
            var root = JsonDocument.Parse(json).RootElement;
            var asset = new InputActionAsset { name = root.GetProperty("name").GetString() };
            foreach (var m in root.GetProperty("maps").EnumerateArray())
            {
                var map = new InputActionMap { name = m.GetProperty("name").GetString() };
                foreach (var a in m.GetProperty("actions").EnumerateArray())
                    map.actions.Add(new InputAction { name = a.GetProperty("name").GetString() });
                foreach (var b in m.GetProperty("bindings").EnumerateArray())
                    map.FindAction(b.GetProperty("action").GetString()).paths.Add(b.GetProperty("path").GetString());
                asset.maps.Add(map);
            }
            loaded.Add(asset);
            return asset;
        }

        public InputActionMap FindActionMap(string nameOrId) => maps.FirstOrDefault(m => m.name == nameOrId);

        internal static IEnumerable<InputAction> Bound(string control) =>
            loaded.SelectMany(a => a.maps).SelectMany(m => m.actions)
                  .Where(a => a.enabled && a.paths.Any(p => p.Substring(p.IndexOf('/') + 1) == control));
    }

    public class InputActionMap
    {
        internal string name;
        internal readonly List<InputAction> actions = new();

        public InputAction FindAction(string actionNameOrId) => actions.FirstOrDefault(a => a.name == actionNameOrId);
    }

    public class InputAction
    {
        internal string name;
        internal bool enabled;
        internal readonly List<string> paths = new();

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable() => enabled = true;

        public void Disable() => enabled = false;

        internal void Perform(object value) => performed?.Invoke(new CallbackContext { value = value });

        internal void Cancel(object value) => canceled?.Invoke(new CallbackContext { value = value });

        public struct CallbackContext
        {
            internal object value;

            public T ReadValue<T>() where T : struct => (T)value;
        }
    }

    public class ButtonControl
    {
        internal int pressedFrame = -1;

        public bool wasPressedThisFrame => pressedFrame == PlayerLoop.frameCount;
    }

    public class Keyboard
    {
        public static Keyboard current { get; } = new();

        public ButtonControl anyKey { get; } = new();
    }

    /// <summary>
    /// Where the host's input enters: a press performs, and a release cancels, each enabled action
    /// with a binding that names the control; a pointer move performs the ones bound to position.
    /// </summary>
    public static class InputSystem
    {
        static bool IsKey(string control) => !control.EndsWith("Button");

        public static void Press(string control)
        {
            // A key pressed between frames is seen as pressed during the next frame.
            if (IsKey(control)) Keyboard.current.anyKey.pressedFrame = PlayerLoop.frameCount + 1;
            foreach (var action in InputActionAsset.Bound(control).ToList()) action.Perform(1f);
        }

        public static void Release(string control)
        {
            foreach (var action in InputActionAsset.Bound(control).ToList()) action.Cancel(0f);
        }

        public static void MovePointer(Vector2 position)
        {
            foreach (var action in InputActionAsset.Bound("position").ToList()) action.Perform(position);
        }
    }
}
