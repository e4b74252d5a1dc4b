/*
 * Runs the game's scenes end to end and checks what they do. Start begins a named scene through
 * Host.Start, and Run feeds Host.Run a script of typed commands such as press, release, mouse,
 * wait, click, drop and show, then returns what it wrote. Run can be called again to continue in
 * the same world, so a test can alternate commands with asserts on the active scene, saved
 * PlayerPrefs and objects looked up in PlayerLoop. Menu reaches the main menu from the intro,
 * SaveDemon writes a demon's prefs before a scene reads them, and Stroke builds a mouse drag for
 * the drawing tests.
 */
using System;
using System.IO;
using System.Linq;
using Gray.Functions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in has one world at a time, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>What the game does, as a user runs it: the example's scenes, driven by its typed commands.</summary>
public class GameTests
{
    // Each test starts from no saved prefs, whatever ran before it.
    public GameTests() => PlayerPrefs.DeleteAll();

    static string Start(string scene, string commands = "")
    {
        Host.Start(scene);
        return Run(commands);
    }

    /// <summary>
    /// Each call gets a fresh writer, so the result holds only this batch's output, such as the
    /// listing printed by a trailing show.
    /// </summary>
    static string Run(string commands)
    {
        var output = new StringWriter();
        Host.Run(new StringReader(commands), output);
        return output.ToString();
    }

    /// <summary>
    /// Space ends the intro, and the waits let the scene change happen, since
    /// SceneManager.LoadScene only takes effect at the end of a frame.
    /// </summary>
    static string Menu() => Start("Intro", "press space\nrelease space\nwait 3");

    /// <summary>
    /// First throws when no listed object has the name; destroyed objects are no longer listed.
    /// </summary>
    static GameObject Named(string name) => PlayerLoop.Objects.First(o => o.name == name);

    static T Find<T>() where T : Component => UnityEngine.Object.FindFirstObjectByType<T>();

    /// <summary>A demon as the game saves it: every value of the slot the same.</summary>
    static void SaveDemon(int slot, float value)
    {
        foreach (var part in new[] { "Body", "Head", "Leg", "Arm", "Tail", "Wing", "Horn", "Eye", "Mouth" })
            for (int i = 0; i < 3; i++) PlayerPrefs.SetFloat($"{slot}{part}{i}", value);
    }

    /// <summary>
    /// Presses at (x, y), then moves +3 on x and +2 on y per step with two frames each; Stroke(660,
    /// 380, 20) ends at (720, 420) before the release.
    /// </summary>
    static string Stroke(int x, int y, int moves) => $"mouse {x} {y}\npress leftButton\nwait 2\n"
        + string.Concat(Enumerable.Range(1, moves).Select(i => $"mouse {x + i * 3} {y + i * 2}\nwait 2\n")) + "release leftButton\n";

    [Fact]
    public void IntroLoadsTheMenuAfterItsDurationOrAnyKey()
    {
        // Sixty frames leave the intro running, and 65 more take it past its duration to Menu.
        Start("Intro", "wait 60");
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
        Run("wait 65");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);

        // A mouse press does not count as the key that skips the intro; space does.
        Start("Intro", "wait 5\npress leftButton\nwait 3");
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
        Run("press space\nrelease space\nwait 3");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MainMenuFadesInAndBackReturnsFromEitherSubMenu()
    {
        Menu();
        Assert.Contains("Canvas/Fade", Run("show"));
        var shown = Run("wait 40\nshow");
        Assert.Contains("Canvas/MainPanel", shown);
        Assert.DoesNotContain("Canvas/Fade", shown);
        Assert.DoesNotContain("DesktopButton", shown);

        Assert.Contains("Canvas/SelectPanel", Run("click MenuController SelectDemonMenu\nshow"));
        // Back returns to the main panel from the select panel and from the create panel alike.
        shown = Run("click MenuController Back\nclick MenuController CreateDemonMenu\nshow");
        Assert.Contains("Canvas/CreatePanel", shown);
        Assert.DoesNotContain("Canvas/MainPanel", shown);
        shown = Run("click MenuController Back\nshow");
        Assert.Contains("Canvas/MainPanel", shown);
        Assert.DoesNotContain("Pentagram", shown);
    }

    [Fact]
    public void CreateMenuShowsThePentagramAndTheSavedDemon()
    {
        Menu();
        var shown = Run("click MenuController CreateDemonMenu\nshow");
        Assert.Contains("Pentagram/Drawer", shown);
        Assert.DoesNotContain("Demon/Body", shown);

        SaveDemon(0, 0.5f);
        Menu();
        shown = Run("click MenuController CreateDemonMenu\nshow");
        Assert.Contains("Pentagram/Drawer", shown);
        Assert.Contains("Demon/Body (0.00, 0.00): spline 4 points", shown);
        Assert.Contains("Demon/Mouth", shown);
        Assert.Contains("Canvas/DesktopButton", shown);
    }

    [Fact]
    public void DrawingSpendsChalkInsideTheCircleAndSavesTheDemon()
    {
        Menu();
        var shown = Run("click MenuController CreateDemonMenu\nwait 1\n" + Stroke(660, 380, 20) + "show");
        // A stroke inside the circle becomes a brush line and spends chalk, so the slider reads
        // 0.92.
        Assert.Contains("Pentagram/Lines/Brush(Clone) (0.00, 0.00): line 22 points", shown);
        Assert.Contains("slider 0.92", shown);

        // A stroke far outside the circle, at (100, 100), adds no line and spends no chalk.
        shown = Run("wait 40\n" + Stroke(100, 100, 5) + "show");
        Assert.Single(shown.Split('\n'), l => l.Contains(": line "));
        Assert.Contains("slider 0.92", shown);
        Assert.Contains("line 22 points RGBA(0.5", shown);

        // Completing turns the lines into a demon and saves it, here to slot 0.
        shown = Run("click PentagramDrawer CompleteDrawing\nwait 1\nshow");
        Assert.DoesNotContain(": line ", shown);
        Assert.Contains("Demon/Body", shown);
        Assert.Contains("Canvas/DesktopButton", shown);
        Assert.Equal(-0.125f, PlayerPrefs.GetFloat("0Body1"));

        // Redraw removes the demon and refills the chalk slider to 1.
        shown = Run("click PentagramDrawer Redraw\nwait 1\nshow");
        Assert.DoesNotContain("Demon/Body", shown);
        Assert.Contains("slider 1", shown);
        // Drawing again works, and a stroke that leaves the circle stops at its edge.
        Assert.Contains("line 11 points", Run(Stroke(900, 360, 20) + "show"));
    }

    [Fact]
    public void EachPointAddsItsAngleToItsRadiusBandsCoefficients()
    {
        // One point at (0, 2) in the world: band 3, angle 90, which is the sixth array, the wing's.
        const string point = "mouse 640 500\npress leftButton\nwait 2\nmouse 640 504\nwait 2\nrelease leftButton\nclick PentagramDrawer CompleteDrawing";
        Menu();
        Run("click MenuController CreateDemonMenu\nwait 1\n" + point);
        Assert.Equal(0.0225f, PlayerPrefs.GetFloat("0Wing0"), 5);
        Assert.Equal(1f, PlayerPrefs.GetFloat("0Wing1"), 5);
        Assert.Equal(0.55f, PlayerPrefs.GetFloat("0Wing2"), 5);
        Assert.Equal(-0.125f, PlayerPrefs.GetFloat("0Arm1"));

        // After Redraw the demon comes from the new drawing alone.
        Run("click PentagramDrawer Redraw\nwait 1\n" + point);
        Assert.Equal(0.0225f, PlayerPrefs.GetFloat("0Wing0"), 5);
    }

    [Fact]
    public void RunningOutOfChalkCompletesTheDrawing()
    {
        Menu();
        // Makes 260 points on a radius of 100 around (640, 360), 0.1 radians apart: 26 radians,
        // just over four turns, starting at (740, 360) for i = 0, with the button never released.
        var circle = string.Concat(Enumerable.Range(0, 260).Select(i =>
            $"mouse {640 + 100 * Math.Cos(i * 0.1):0} {360 + 100 * Math.Sin(i * 0.1):0}\nwait 2\n"));
        var shown = Run("click MenuController CreateDemonMenu\nwait 1\nmouse 740 360\npress leftButton\nwait 2\n" + circle + "show");
        // The chalk ran out mid-stroke, so the drawing completed on its own and the lines are
        // gone.
        Assert.Contains("Demon/Body", shown);
        Assert.DoesNotContain(": line ", shown);
        Assert.NotEqual(0f, PlayerPrefs.GetFloat("0Body1"));
    }

    [Fact]
    public void SelectMenuShowsSavedHeadsAndKeepsTheChosenSlot()
    {
        SaveDemon(1, 0.6f);
        Menu();
        var shown = Run("click MenuController SelectDemonMenu\nshow");
        // Only saved slots show a head: slot 1 was saved and slot 0 was not.
        Assert.Contains("Slot1/Head", shown);
        Assert.DoesNotContain("Slot0", shown);
        Assert.DoesNotContain("DesktopButton", shown);

        Assert.Contains("Canvas/DesktopButton", Run("click MenuController SelectSlot 1\nshow"));
        Menu();
        Assert.Equal(1, MenuController.Instance.TargetSlot);
    }

    [Fact]
    public void OverlayShowsTheChosenDemonAtInGameVolumeChasingTheCursorAndRaging()
    {
        SaveDemon(0, 0.2f);
        SaveDemon(1, 0.6f);
        Menu();
        Run("click MenuController SelectSlot 1\nclick MenuController Desktop\nwait 2");
        Assert.Equal("GameOverlay", SceneManager.GetActiveScene().name);
        // The overlay shows slot 1's demon, whose saved values are 0.6, not slot 0's 0.2.
        Assert.Equal(0.6f, Find<DemonHeadCreator>().HeadSize);
        Assert.Equal(1920, Screen.width);
        Assert.Equal(0.5f * 0.1f, Named("MusicController").GetComponent<AudioSource>().volume, 5);

        var demon = Named("Demon").transform;
        Run("mouse 1500 800");
        var cursor = new Vector2(5, 2.5f);
        var before = Vector2.Distance(demon.position, cursor);
        Run("wait 30");
        Assert.True(Vector2.Distance(demon.position, cursor) < before);

        // The loop below puts the cursor at pixel (960 + 108x, 540 + 108y) for a demon at (x, y),
        // the same mapping that places (100, 100) at (-7.96, -4.07) in the sphere test; it stops
        // at burlywood or after 900 frames.
        var eye = Named("EyeColor").GetComponent<SpriteRenderer>();
        var calm = eye.color;
        // Anger rises while the cursor sits on the demon: it is moved onto the demon each frame.
        for (int i = 0; i < 900 && !eye.color.Equals(Color.burlywood); i++)
            Run($"mouse {960 + demon.position.x * 108:0} {540 + demon.position.y * 108:0}\nwait 1");
        Assert.Equal(Color.burlywood, eye.color);
        var shown = Run("show");
        Assert.Contains("RageParticles(Clone)", shown);
        Assert.Contains("audio Rage", shown);
        // After 60 more frames the cursor has been moved from where it was and the eye is back to
        // its calm colour.
        var pushed = Desktopia.Cursor.Position;
        Run("wait 60");
        Assert.NotEqual(pushed, Desktopia.Cursor.Position);
        Assert.Equal(calm, eye.color);
    }

    [Fact]
    public void ShiftAltQQuitsTheOverlayButQAloneDoesNot()
    {
        SaveDemon(0, 0.5f);
        Menu();
        // Q alone and then shift with q do not quit; shift is never released, so it stays held
        // into the next Run.
        Assert.DoesNotContain("quit", Run("click MenuController Desktop\nwait 2\npress q\nrelease q\nwait 1\npress shift\nwait 1\npress q\nrelease q\nwait 1"));
        // Adding alt to the shift that is still held makes q quit.
        Assert.Contains("quit", Run("press alt\nwait 1\npress q"));
    }

    [Fact]
    public void MusicVolumeAppliesOnTheNextFrameAndPersists()
    {
        Menu();
        var music = Named("MusicController").GetComponent<AudioSource>();
        Run("click MusicController SetNewMusicVolume 0.2");
        // The new volume is not applied in the same frame; one wait applies it.
        Assert.Equal(0.5f, music.volume);
        Run("wait 1");
        Assert.Equal(0.2f, music.volume);
        Run("click MusicController SetNewVolumeMultiplier 0.5\nwait 1");
        // 0.2 times the multiplier 0.5 gives 0.1.
        Assert.Equal(0.1f, music.volume, 5);

        Menu();
        music = Named("MusicController").GetComponent<AudioSource>();
        Assert.Equal(0.2f, music.volume);
        Run("click MusicController ChangeToIngameVolume\nwait 1");
        // The 0.2 volume and the 0.5 multiplier set before the reload give 0.1 again.
        Assert.Equal(0.1f, music.volume, 5);
    }

    [Fact]
    public void SoundEffectsPlayAtTheStoredVolumeAndGoAfterTheClip()
    {
        Menu();
        // With no saved prefs a sound plays at volume 0.5 and pitch 1.
        Assert.Contains("Sound (0.00, 0.00): audio Chalk volume 0.5 pitch 1 playing", Run("click SoundsController SpawnNewSound 0\nshow"));
        // This call plays the Rage clip, and the extra True gives it a pitch within 5% of 1.
        Run("click SoundsController SpawnNewSound 2 True");
        var pitch = PlayerLoop.Objects.Select(o => o.GetComponent<AudioSource>()).Single(s => s?.clip.name == "Rage").pitch;
        Assert.InRange(pitch, 0.95f, 1.05f);
        Assert.NotEqual(1f, pitch);
        Assert.DoesNotContain("Sound ", Run("wait 91\nshow"));

        // Writing the pref alone changes nothing until SetNewSoundsVolume reads it; after that
        // call, a new sound is not listed.
        PlayerPrefs.SetFloat("SoundsVolume", 0);
        Assert.Contains("Sound ", Run("click SoundsController SpawnNewSound 0\nshow"));
        Assert.DoesNotContain("Sound ", Run("wait 91\nclick SoundsController SetNewSoundsVolume\nclick SoundsController SpawnNewSound 0\nshow"));
    }

    [Fact]
    public void DroppedPngShowsOnTheRawImage()
    {
        var path = Path.Combine(Path.GetTempPath(), "dropped.png");
        byte[] header = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 1, 0x2C, 0, 0, 0, 200 };
        File.WriteAllBytes(path, header);
        Assert.Contains("raw image 300x200", Start("Samples", $"wait 1\ndrop {path}\nshow"));
    }

    [Fact]
    public void HoldingSpaceCountsFramesAndEscapeQuits()
    {
        var shown = Start("Samples", "wait 1\npress space\nwait 5\nrelease space\nwait 5\nshow");
        // Space held through five single-frame waits shows the count 5.
        Assert.Contains("text \"5\"", shown);
        Assert.Contains("quit", Run("press escape"));
    }

    [Fact]
    public void SpaceSpawnsASphereWhereTheCursorIs()
    {
        Start("Samples", "wait 1");
        Assert.Equal(1920, Screen.width);
        // At 108 pixels per unit from (960, 540), (100 - 960) / 108 ≈ -7.96 and (100 - 540) / 108
        // ≈ -4.07.
        Assert.Contains("Sphere(Clone) (-7.96, -4.07)", Run("mouse 100 100\npress space\nrelease space\nshow"));
    }

    [Fact]
    public void FunctionsLerpArraysAndCompareVectorsBySum()
    {
        // Arrays of different lengths give an empty result.
        Assert.Empty(Functions.Vector2ArrayLerp(new Vector2[2], new Vector2[3], 0.5f));
        Assert.Equal(new[] { new Vector2(1, 2) }, Functions.Vector2ArrayLerp(new[] { new Vector2(0, 0) }, new[] { new Vector2(2, 4) }, 0.5f));
        Assert.Equal(new Vector2(1, 2), Functions.Vector2Abs(new Vector2(-1, 2)));
        // Vectors are compared by component sum: 3 + -1 = 2 beats 0 + 1 = 1, so MaxVector2 keeps
        // (3, -1) and MinVector2 keeps (0, 1).
        Assert.Equal(new Vector2(3, -1), Functions.MaxVector2(new Vector2(3, -1), new Vector2(0, 1)));
        Assert.Equal(new Vector2(0, 1), Functions.MinVector2(new Vector2(3, -1), new Vector2(0, 1)));
    }
}
