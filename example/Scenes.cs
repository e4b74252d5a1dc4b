// The host's part: what Unity would load from the scene files, built with the stand-in engine. Art, clips
// and video are blank placeholders; serialized fields are set as Unity's serializer would set them.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.U2D;
using UnityEngine.UI;

/// <summary>
/// Each scene is built in code and registered by name. The order of creation matters: it fixes the
/// child indices and the order in which components start.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        PlayerLoop.Scenes["Intro"] = Intro;
        PlayerLoop.Scenes["Menu"] = Menu;
        PlayerLoop.Scenes["GameOverlay"] = GameOverlay;
        PlayerLoop.Scenes["Samples"] = Samples;
    }

    static void Intro()
    {
        Make("Main Camera").AddComponent<Camera>();
        Make("Intro").AddComponent<IntroInitializeController>();
        Make("SceneController").AddComponent<SceneController>();
        // Set fills the private serialized array. Each clip is 44100 samples at 44100 Hz, so it
        // lasts one second.
        Make("SoundsController").AddComponent<SoundsController>().Set("allSounds", new[] { Clip("Chalk", 1), Clip("Summon", 1), Clip("Rage", 1) });
        // This relies on an AudioSource being on the MusicController's object as soon as
        // MusicController is added. The music clip is 60 × 44100 samples, which is 60 seconds.
        var music = Make("MusicController").AddComponent<MusicController>().GetComponent<AudioSource>();
        music.clip = Clip("Music", 60);
        music.Play();
        // The actions file is read from beside the executable. If it is missing, File.ReadAllText
        // throws while the scene is being loaded.
        var controls = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayerControls.inputactions"));
        // FromJson adds the asset to the list that InputSystem.Press searches, so its actions
        // respond to the host's commands once the game enables them.
        Make("InputHandler").AddComponent<InputHandler>().Set("_playerControls", InputActionAsset.FromJson(controls));
    }

    static void Menu()
    {
        Make("Main Camera").AddComponent<Camera>();
        var canvas = Make("Canvas");
        var mainPanel = Make("MainPanel", canvas);
        var createPanel = Make("CreatePanel", canvas);
        var selectPanel = Make("SelectPanel", canvas);
        // The slots and the demon come before MenuController, so that their Start looks up their
        // eyes before MenuController's Start hides them; the demon shows with the create panel.
        var slots = Enumerable.Range(0, 3).Select(i => Demon($"Slot{i}", false)).ToArray();
        // The slots are spaced 4 units apart: i = 0, 1, 2 gives x = -4, 0, 4.
        for (int i = 0; i < slots.Length; i++) slots[i].transform.localPosition = new Vector2(i * 4 - 4, 0);
        Demon("Demon", true, createPanel);
        var desktopButton = Make("DesktopButton", canvas);
        var fade = Make("Fade", canvas).AddComponent<Image>();

        // Pentagram starts inactive, so it and its children stay out of "show" until something
        // activates it.
        var pentagram = Make("Pentagram", null, false);
        var background = Make("Background", pentagram).AddComponent<Animator>();
        var slider = Make("ChalkSlider", pentagram).AddComponent<Slider>();
        // Prefab templates are kept under an inactive root. This keeps them out of "show" and out
        // of the active scene content.
        var prefabs = Make("Prefabs", null, false);
        var brush = Make("Brush", prefabs);
        // The brush template has two positions. Copies made by cloning get their own list of
        // positions.
        brush.AddComponent<LineRenderer>().positionCount = 2;
        // Names must match the declared fields exactly, spelling included, because Set finds them
        // by reflection. The range is passed as 4f: a boxed double would not fit a float field,
        // and SetValue would throw.
        Make("Drawer", pentagram).AddComponent<PentagramDrawer>().Set(
            "_createParticlesPrefab", Make("CreateParticles", prefabs),
            "_linesParent", Make("Lines", pentagram).transform,
            "_demonDrawButton", Make("CompleteButton", pentagram),
            "_newDemonButton", Make("RedrawButton", pentagram),
            "_brushPrefab", brush,
            "_perntagramBackgroundAnim", background,
            "_chalkSlider", slider,
            "_drawingRange", 4f);

        // _demonSlots receives a DemonHeadCreator array, so the field's type must accept
        // DemonHeadCreator[].
        Make("MenuController").AddComponent<MenuController>().Set(
            "_desktopButton", desktopButton,
            "_mainPanel", mainPanel,
            "_demonCreatePanel", createPanel,
            "_demonSelectPanel", selectPanel,
            "_pentagramParent", pentagram,
            "_fade", fade,
            "_demonSlots", slots);
    }

    static void GameOverlay()
    {
        Make("Main Camera").AddComponent<Camera>();
        var demon = Demon("Demon", true);
        // Eye's index is valid here only because a whole demon creates one child for every
        // VisiblePart, in enum order. Under each eye, child 1 is EyeColor, because Eyebrow is made
        // first.
        var eyes = demon.transform.GetChild((int)VisiblePart.Eye);
        Make("DesktopController").AddComponent<DesktopController>().Set(
            "_rageParticlePrefab", Make("RageParticles", Make("Prefabs", null, false)),
            "_demon", demon.gameObject,
            "_leftEye", eyes.GetChild(0).GetChild(1).GetComponent<SpriteRenderer>(),
            "_rightEye", eyes.GetChild(1).GetChild(1).GetComponent<SpriteRenderer>());
    }

    static void Samples()
    {
        Make("Main Camera").AddComponent<Camera>();
        var canvas = Make("Canvas");
        Make("DragDrop").AddComponent<DragDrop>().Set("image", Make("RawImage", canvas).AddComponent<RawImage>());
        Make("InputListener").AddComponent<InputListener>().Set("display", Make("Text", canvas).AddComponent<Text>());
        // The sphere template stays under an inactive root, and SphereSpawner receives the
        // template itself.
        var sphere = Make("Sphere", Make("Prefabs", null, false));
        sphere.AddComponent<SpriteRenderer>();
        Make("SphereSpawner").AddComponent<SphereSpawner>().Set("sphere", sphere);
    }

    /// <summary>
    /// The demon of the Menu and GameOverlay scenes (whole: its parts in VisiblePart's order, hidden
    /// until it is made) or a menu slot's head; either way with its 57 points and gradients.
    /// </summary>
    static DemonHeadCreator Demon(string name, bool whole, GameObject parent = null)
    {
        var root = Make(name, parent);
        // A whole demon gets one child for every VisiblePart in enum order, the order in which
        // DemonCreator's Awake reads them back by index. These children start inactive until a
        // demon is made. A slot gets only the head, horns and eyes, and they start active.
        var parts = Enum.GetValues<VisiblePart>()
            .Where(p => whole || p is VisiblePart.Head or VisiblePart.LeftHorn or VisiblePart.RightHorn or VisiblePart.Eye)
            .ToDictionary(p => p, p => Make(p.ToString(), root, !whole));
        // Only the parts that come before Eye in the enum receive a SpriteShapeController and a
        // SpriteShapeRenderer.
        foreach (var part in parts.Where(p => p.Key < VisiblePart.Eye).Select(p => p.Value))
        {
            part.AddComponent<SpriteShapeController>();
            part.AddComponent<SpriteShapeRenderer>();
        }
        // Each eye sits 0.25 to one side of the centre at height 1.3. Eyebrow is made first so
        // that EyeColor is child 1.
        Transform Eye(string side, float x)
        {
            var eye = Make(side + "Eye", parts[VisiblePart.Eye]);
            eye.transform.localPosition = new Vector2(x, 1.3f);
            Make("Eyebrow", eye);
            Make("EyeColor", eye).AddComponent<SpriteRenderer>();
            return eye.transform;
        }
        var leftEye = Eye("Left", -0.25f);
        var rightEye = Eye("Right", 0.25f);

        if (whole)
        {
            // Only the whole demon gets an Animator, a mouth sprite placed at height 0.9, and a
            // DemonCreator with the body gradients.
            root.AddComponent<Animator>();
            parts[VisiblePart.Mouth].transform.localPosition = new Vector2(0, 0.9f);
            parts[VisiblePart.Mouth].AddComponent<SpriteRenderer>();
            root.AddComponent<DemonCreator>().Set(
                "_bodyGradient", Gradient(new Color(0.35f, 0.05f, 0.05f), new Color(0.8f, 0.1f, 0.1f)),
                "_legGradient", Gradient(new Color(0.3f, 0.05f, 0.05f), new Color(0.7f, 0.2f, 0.1f)),
                "_armGradient", Gradient(new Color(0.3f, 0.05f, 0.05f), new Color(0.7f, 0.2f, 0.1f)),
                "_tailGradient", Gradient(new Color(0.2f, 0.02f, 0.02f), new Color(0.6f, 0.1f, 0.2f)),
                "_wingGradient", Gradient(new Color(0.1f, 0.1f, 0.1f), new Color(0.4f, 0.1f, 0.3f)),
                "_mouthGradient", Gradient(new Color(0.1f, 0, 0), new Color(1, 0.3f, 0.2f)));
        }
        // DemonCreator requires a DemonHeadCreator, so one may already be present on the object.
        // Otherwise it is added here, as it is for a slot.
        var head = root.GetComponent<DemonHeadCreator>() ?? root.AddComponent<DemonHeadCreator>();
        // Each part's points lie on a ring around its centre: small at size 0, large at size 1.
        (float x, float y, int count, float min, float max)[] rings =
        {
            (0, -0.5f, 4, 0.8f, 1.4f), (0, 1.2f, 5, 0.5f, 0.9f),
            (-0.5f, -2, 6, 0.25f, 0.45f), (0.5f, -2, 6, 0.25f, 0.45f),
            (-1.4f, -0.3f, 6, 0.2f, 0.4f), (1.4f, -0.3f, 6, 0.2f, 0.4f),
            (0.9f, -1.6f, 6, 0.2f, 0.5f),
            (-1.8f, 0.8f, 6, 0.4f, 0.9f), (1.8f, 0.8f, 6, 0.4f, 0.9f),
            (-0.1f, 0.2f, 3, 0.1f, 0.3f), (0.1f, 0.2f, 3, 0.1f, 0.3f)
        };
        // Each ring gets count points, evenly spaced and starting at the top. The first ring, with
        // 4 points at radius 0.8 around (0, -0.5), gives (0, 0.3), (-0.8, -0.5), (0, -1.3) and
        // (0.8, -0.5). The rings hold 4+5+6+6+6+6+6+6+6+3+3 = 57 points. This matches
        // DemonCreator's ranges: body 0–4, legs 9–21, arms 21–33, tail 33–39 and wings 39–51.
        Vector2[] Points(Func<(float x, float y, int count, float min, float max), float> radius) => rings
            .SelectMany(r => Enumerable.Range(0, r.count).Select(k => 2 * MathF.PI * k / r.count + MathF.PI / 2)
                .Select(a => new Vector2(r.x + radius(r) * MathF.Cos(a), r.y + radius(r) * MathF.Sin(a)))).ToArray();
        // The minimum and maximum arrays list the points in the same order, so a lerp by size
        // moves each point along its own radius.
        return head.Set(
            "_head", parts[VisiblePart.Head].GetComponent<SpriteShapeController>(),
            "_headGradient", Gradient(new Color(0.4f, 0.05f, 0.05f), new Color(0.9f, 0.2f, 0.1f)),
            "_leftHorn", parts[VisiblePart.LeftHorn].GetComponent<SpriteShapeController>(),
            "_rightHorn", parts[VisiblePart.RightHorn].GetComponent<SpriteShapeController>(),
            "_hornGradient", Gradient(new Color(0.15f, 0.15f, 0.15f), new Color(0.9f, 0.85f, 0.7f)),
            "_leftEye", leftEye,
            "_rightEye", rightEye,
            "_eyeGradient", Gradient(new Color(1, 0.9f, 0.2f), new Color(0.9f, 0.1f, 0)),
            "_minSizePositions", Points(r => r.min),
            "_maxSizePositions", Points(r => r.max));
    }

    /// <summary>
    /// A null parent leaves the object at the root. The object is created active and then set to
    /// the requested state.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var made = new GameObject(name);
        made.transform.SetParent(parent?.transform);
        made.SetActive(active);
        return made;
    }

    /// <summary>
    /// Clips are mono at 44100 Hz, so their length in seconds equals the seconds argument.
    /// </summary>
    static AudioClip Clip(string name, int seconds) => AudioClip.Create(name, seconds * 44100, 1, 44100, false);

    /// <summary>
    /// The gradient has two colour keys, so Evaluate(0) gives from, Evaluate(1) gives to, and
    /// values in between blend the two.
    /// </summary>
    static Gradient Gradient(Color from, Color to) =>
        new() { colorKeys = new[] { new GradientColorKey(from, 0), new GradientColorKey(to, 1) } };

    /// <summary>Sets serialized fields by name, private ones too, as Unity's serializer does.</summary>
    static T Set<T>(this T component, params object[] namesAndValues) where T : Component
    {
        // Arguments come in name–value pairs. An odd count fails on the missing value.
        for (int i = 0; i < namesAndValues.Length; i += 2)
        {
            FieldInfo field = null;
            // The search walks up the base classes so it can find private fields declared in a
            // parent. If the name is found nowhere, type becomes null and the loop throws.
            for (var type = component.GetType(); field == null; type = type.BaseType)
                field = type.GetField((string)namesAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // SetValue throws if the value is not assignable to the field's type.
            field.SetValue(component, namesAndValues[i + 1]);
        }
        return component;
    }
}
