/*
 * Shared setup and shortcuts for the tests. Reset clears Host, moves PlayerPrefs to a fresh temp
 * file and sets the working directory. Room builds on Reset: it registers the opening room, writes
 * a SaveGame into MySettings and loads the scene for one second. Add, TapAt, StatQuo, Player and
 * AnimNmbr let tests build objects and read state briefly. Parallel test runs are turned off for
 * the assembly, since all tests share Host, PlayerPrefs and the process working directory.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Puts the stand-in world back to nothing before a test: temporary PlayerPrefs, the Unity project folder as working directory.</summary>
static class World
{
    /// <summary>
    /// Computed once, when World is first used.
    /// </summary>
    public static readonly string Src = FindSrc();

    static string FindSrc()
    {
        // Walks up from the test binaries' folder until one holds Assembly-CSharp.csproj; src is
        // taken beside it.
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Assembly-CSharp.csproj"))) dir = Path.GetDirectoryName(dir);
        return Path.Combine(dir, "src");
    }

    public static void Reset(string workingDirectory = null)
    {
        Host.Reset();
        // Deletes the previous prefs file only when its name has this class's prefix; File.Delete
        // does nothing when the file is missing.
        if (Path.GetFileName(PlayerPrefs.FilePath).StartsWith("bathyscaph-prefs-")) File.Delete(PlayerPrefs.FilePath);
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "bathyscaph-prefs-" + Guid.NewGuid() + ".txt");
        // Null means the src folder, so relative paths such as Assets/Resources resolve there.
        Directory.SetCurrentDirectory(workingDirectory ?? Src);
    }

    public static T Add<T>(string name, GameObject parent = null) where T : Component
    {
        var g = new GameObject(name);
        // worldPositionStays false keeps the new object's local position at zero under the parent.
        if (parent != null) g.transform.SetParent(parent.transform, false);
        return g.AddComponent<T>();
    }

    /// The example's opening room, loaded at that story point.
    public static void Room(int storyPoint = 5, System.Action<SaveGame> set = null, string scene = OpeningRoom.Scene, System.Action register = null, System.Action build = null)
    {
        World.Reset();
        OpeningRoom.Register();
        register?.Invoke();
        // The test's build runs after OpeningRoom.Build in the same scene builder; without build
        // the scene stays as OpeningRoom.Register left it.
        if (build != null) Host.RegisterScene(scene, () => { OpeningRoom.Build(); build(); });
        var save = new SaveGame { StoryPoint = storyPoint, Batteries = 100, Ship = "St010_Whal",
            Location = "Bg010_Spce_01", CharacterList = { new Character("Chr010_Fer", "Fer", "Room_Location_0", Vector3.zero) },
            RoomList = new RoomVariables[0], CraneStory = new CraneStatData(false, false, false) };
        set?.Invoke(save);
        // The save is written before the scene loads so the room starts from it, with storyPoint
        // and the set callback applied first.
        PlayerPrefs.SetString("MySettings", JsonUtility.ToJson(save));
        Host.LoadScene(scene);
        // One second of run time lets the room's scripts start before the test acts.
        Host.Run(1);
    }

    public static void TapAt(Vector3 world) => Host.Tap(OpeningRoom.ScreenPoint(world));
    /// <summary>
    /// Taps the screen point (960, 540) and lets 0.3 s pass.
    /// </summary>
    public static void TapAnywhere() { Host.Tap(new Vector2(960, 540)); Host.Run(0.3f); }

    public static StatQuo StatQuo => UnityEngine.Object.FindObjectOfType<StatQuo>();
    public static GameObject Player => UnityEngine.Object.FindObjectOfType<CharacterWalk>().gameObject;
    public static int AnimNmbr(GameObject g) => g.transform.Find("SPRITE").GetComponent<Animator>().GetInteger("AnimNmbr");

    /// Runs a test in a new Unity project folder with Assets/Resources, removed when the test ends.
    public static void InNewProject(Action<string> test)
    {
        string dir = Path.Combine(Path.GetTempPath(), "bathyscaph-" + Guid.NewGuid());
        Directory.CreateDirectory(Path.Combine(dir, "Assets", "Resources"));
        // The working directory goes back to src before the folder is deleted, even when the test
        // throws.
        try { test(dir); }
        finally { Directory.SetCurrentDirectory(Src); Directory.Delete(dir, true); }
    }
}
