// The host's part: starts a scene and turns each typed command into input, frames or a look at the scene.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Desktopia;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

/// <summary>
/// Commands reach the game by the same routes real input would take: the Input System's bound
/// actions, Desktopia's cursor, keys and drops, and public methods of scene components. Frames
/// advance only on "wait", so any other command takes effect in whatever frames the next "wait"
/// runs.
/// </summary>
public static class Host
{
    /// <summary>
    /// Mouse coordinates and Click arguments are parsed with the invariant culture, so "0.5" means
    /// one half whatever the machine's locale is.
    /// </summary>
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    /// <summary>A new start: everything of an earlier run is gone, then the scene is built.</summary>
    public static void Start(string scene)
    {
        // Register has to run before LoadScene, because LoadScene finds the scene's builder by
        // name in PlayerLoop.Scenes, and Register is what fills that table.
        PlayerLoop.Reset();
        Scenes.Register();
        PlayerLoop.LoadScene(scene);
    }

    /// <summary>Runs the commands, one a line, until the input ends or the game quits.</summary>
    public static void Run(TextReader input, TextWriter output)
    {
        // Quit is tested before each read. If a command makes the game quit, the loop ends without
        // reading another line.
        for (string line; !PlayerLoop.Quit && (line = input.ReadLine()) != null;)
        {
            try
            {
                // Empty entries are dropped, so "wait  3" gives ["wait", "3"]. A blank line gives
                // an empty array, which Execute meets as case null.
                Execute(line.Split(' ', StringSplitOptions.RemoveEmptyEntries), output);
            }
            catch (Exception e)
            {
                // A failing command does not end the run. A missing word gives an index error and
                // a bad number gives a format error. An exception thrown inside a method called
                // through reflection arrives wrapped, so its inner message is printed instead.
                output.WriteLine($"error: {(e.InnerException ?? e).Message}");
            }
        }
        if (PlayerLoop.Quit) output.WriteLine("quit");
    }

    static void Execute(string[] words, TextWriter output)
    {
        switch (words.FirstOrDefault())
        {
            case null:
                break;
            case "wait":
                // The count is parsed again on every pass, and the loop stops early if the game
                // quits. "wait 0" runs no frame.
                for (int i = 0; i < int.Parse(words[1]) && !PlayerLoop.Quit; i++) PlayerLoop.Frame();
                break;
            case "mouse":
                // The command's coordinates are the Input System's screen pixels, with the origin
                // at the bottom left. Desktopia's cursor has its origin at the top left, so y is
                // flipped: on a screen 600 high, "mouse 100 50" gives the cursor (100, 550).
                var position = new Vector2(float.Parse(words[1], Invariant), float.Parse(words[2], Invariant));
                InputSystem.MovePointer(position);
                Desktopia.Cursor.Position = new Vector2(position.x, Screen.height - position.y);
                break;
            case "press":
                InputSystem.Press(words[1]);
                // The control name always goes to the Input System. Desktopia's keys only see it
                // when it also names a KeyCode; the match ignores case, so "escape" gives Escape.
                if (Enum.TryParse(words[1], true, out KeyCode pressed)) Inputs.Press(pressed);
                break;
            case "release":
                InputSystem.Release(words[1]);
                if (Enum.TryParse(words[1], true, out KeyCode released)) Inputs.Release(released);
                break;
            case "click":
                // With only three words, args is empty, and Click falls back on the parameters'
                // default values.
                Click(words[1], words[2], words[3..], output);
                break;
            case "drop":
                // The drop happens at the current Desktopia cursor position, so a "mouse" command
                // run first chooses the point.
                Files.DragDrop.Drop(words[1..], Desktopia.Cursor.Position);
                break;
            case "show":
                Show(output);
                break;
            default:
                output.WriteLine($"unknown command: {words[0]}");
                break;
        }
    }

    /// <summary>What a UI button or slider does: a method of the scene's component of that type.</summary>
    static void Click(string typeName, string methodName, string[] args, TextWriter output)
    {
        // The type is found by its full name in the assembly that holds MenuController. An unknown
        // name gives null and reports the same "no active" message as a type with no live object.
        var type = typeof(MenuController).Assembly.GetType(typeName);
        var target = type == null ? null : UnityEngine.Object.FindFirstObjectByType(type);
        if (target == null)
        {
            output.WriteLine($"no active {typeName}");
            return;
        }
        var method = type.GetMethod(methodName);
        // Each word is converted to the matching parameter's type, so "0.5" becomes 0.5f for a
        // float. Extra words are ignored, and parameters with no word get their declared default
        // values.
        method.Invoke(target, method.GetParameters()
            .Select((p, i) => i < args.Length ? Convert.ChangeType(args[i], p.ParameterType, Invariant) : p.DefaultValue).ToArray());
    }

    static void Show(TextWriter output)
    {
        output.WriteLine($"scene {SceneManager.GetActiveScene().name}");
        // Only root objects are started here. Children are reached through their transforms, so
        // each object is printed once, under a path such as Canvas/MainPanel.
        foreach (var root in PlayerLoop.Objects.Where(o => o.transform.parent == null)) Show(root, root.name, output);
        output.WriteLine($"cursor {Desktopia.Cursor.Position} window {Screen.width}x{Screen.height}");
    }

    /// <summary>An active object with its place and what its components show, then its children.</summary>
    static void Show(GameObject o, string path, TextWriter output)
    {
        // An inactive object is skipped together with its whole subtree.
        if (!o.activeInHierarchy) return;
        var t = o.transform;
        // Scale and rotation are compared by their printed form. Anything that prints as a unit
        // scale or as 0° is left out of the line.
        var place = $"{t.position}" + (t.localScale.ToString() == "(1.00, 1.00)" ? "" : $" scale {t.localScale}")
                    + (t.localRotation.ToString() == "0°" ? "" : $" rotation {t.localRotation}");
        // Skip(1) leaves out the first component, the transform, whose position is already
        // printed. A component that keeps object's own ToString is shown by its type name; any
        // other is shown by its ToString.
        var components = o.GetComponents<Component>().Skip(1).Select(c =>
            (c.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType == typeof(object) ? c.GetType().Name : c.ToString())
            + (c is Behaviour { enabled: false } ? " (disabled)" : ""));
        output.WriteLine($"{path} {place}: {string.Join(" | ", components)}");
        for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i).gameObject, path + "/" + t.GetChild(i).gameObject.name, output);
    }
}
