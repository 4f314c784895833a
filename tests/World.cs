using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Puts the stand-in world back to nothing before a test: temporary PlayerPrefs, the Unity project folder as working directory.</summary>
static class World
{
    public static readonly string Src = FindSrc();

    static string FindSrc()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Assembly-CSharp.csproj"))) dir = Path.GetDirectoryName(dir);
        return Path.Combine(dir, "src");
    }

    public static void Reset(string workingDirectory = null)
    {
        Host.Reset();
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "bathyscaph-prefs-" + Guid.NewGuid() + ".txt");
        Directory.SetCurrentDirectory(workingDirectory ?? Src);
    }

    public static T Add<T>(string name, GameObject parent = null) where T : Component
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent.transform, false);
        return g.AddComponent<T>();
    }
}
