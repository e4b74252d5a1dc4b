// A small working replacement for the Desktopia asset, which drives the desktop: the window, the OS cursor,
// files dropped on the window, keys pressed anywhere and screen-to-world mapping. Written from its callers;
// the host feeds the cursor, the drops and the keys.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Desktopia
{
    public class Windows
    {
        public static Windows Main { get; } = new();

        // The game's window is its screen, so the window's size is Screen's.
        public void SetSize(int width, int height) => Screen.SetResolution(width, height, false);

        public void Maximize()
        {
            var largest = Screen.resolutions.OrderBy(r => r.width * r.height).Last();
            SetSize(largest.width, largest.height);
        }
    }

    /// <summary>The OS cursor, in screen pixels with the origin top left.</summary>
    public static class Cursor
    {
        public static Vector2 Position { get; set; }

        public static void Move(Vector2 delta) => Position += delta;
    }

    public static class Files
    {
        public static class DragDrop
        {
            static readonly List<Action<string[], Vector2>> callbacks = new();

            public static void AddCallback(Action<string[], Vector2> callback) => callbacks.Add(callback);

            /// <summary>Files dropped on the window at a point: every callback gets them.</summary>
            public static void Drop(string[] paths, Vector2 point)
            {
                foreach (var callback in callbacks.Where(Inputs.Alive).ToList()) callback(paths, point);
            }
        }
    }

    public static class Inputs
    {
        static readonly HashSet<KeyCode> held = new();
        static readonly List<(KeyCode key, Action action)> onKeyDown = new();

        // A callback whose object has been destroyed with its scene is not called any more.
        internal static bool Alive(Delegate callback) => callback.Target is not UnityEngine.Object o || o != null;

        public static void AddOnKeyDown(KeyCode key, Action action) => onKeyDown.Add((key, action));

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static void Press(KeyCode key)
        {
            if (!held.Add(key)) return;
            foreach (var (k, action) in onKeyDown.ToList())
                if (k == key && Alive(action)) action();
        }

        public static void Release(KeyCode key) => held.Remove(key);
    }

    public static class Colliders
    {
        static Camera camera;

        public static void RecalculateScreenToWorld() => camera = Camera.main;

        /// <summary>A cursor position, origin top left, to world units through the main camera.</summary>
        public static Vector3 ScreenToWorldPosition(Vector2 position) =>
            camera.ScreenToWorldPoint(new Vector2(position.x, Screen.height - position.y));
    }
}
