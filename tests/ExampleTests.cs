using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

/// J30 the start: the example program plays the opening from its input and prints the state StatQuo saved.
public class ExampleTests
{
    [Fact]
    public void J30_TheExamplePlaysTheOpeningFromItsInputAndPrintsTheSavedState()
    {
        World.Reset();
        TextReader input = Console.In;
        TextWriter output = Console.Out;
        CultureInfo culture = CultureInfo.CurrentCulture;
        var printed = new StringWriter();
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a decimal comma: taps are still read with a point
            // Fractional tap coordinates make the decimal-comma culture matter for parsing.
            Console.SetIn(new StringReader(File.ReadAllText(Path.Combine(World.Src, "..", "example", "opening.txt")).Replace("1608 346", "1608.5 346.5")));
            Console.SetOut(printed);
            // Runs the top-level program through its entry point with no arguments.
            typeof(OpeningRoom).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
        }
        finally
        {
            // Restored in finally so a failing run leaves the console and the culture as they were
            // for other tests.
            Console.SetIn(input);
            Console.SetOut(output);
            // The program turned Echo on, so it is switched off again here.
            Host.Echo = false;
            CultureInfo.CurrentCulture = culture;
        }
        Assert.Contains("item selected: SE010_RmFr_Mel", printed.ToString());
        Assert.Contains("Saved state: {\"StoryPoint\":10,", printed.ToString());
        SaveGame saved = JsonUtility.FromJson<SaveGame>(PlayerPrefs.GetString("MySettings"));
        Assert.Equal(110, saved.Batteries);
        Assert.Contains(saved.CharacterList, c => c.CharacterCode == "Chr020_Mel");
    }
}
