// The start: builds the opening room as Unity would load it and runs it on the stand-in engine.
// Standard input, a line at a time: "X Y" taps that screen point (1920x1080), "yes"/"no"/"give"/"sell"/"refuse"
// presses that answer button, "wait N" runs N seconds. Every line also runs half a second. End of input quits.
using System;
using System.Globalization;
using UnityEngine;

// Host.Echo is switched on before the room loads so that start-up is echoed along with every later
// line.
Host.Echo = true;
OpeningRoom.Register();
Host.LoadScene(OpeningRoom.Scene);
// Half a second runs before any input is read, the same as after every line.
Host.Run(0.5f);

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Blank lines and lines starting with # are skipped: they are neither echoed nor given the
    // half second.
    if (words.Length == 0 || words[0].StartsWith("#")) continue;
    Console.WriteLine("> " + line.Trim());
    // Every number is parsed with the invariant culture, so "1608.5" reads the same under a
    // decimal-comma culture.
    if (words[0] == "wait") Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
    else if (float.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) && words.Length > 1) Host.Tap(new Vector2(x, float.Parse(words[1], CultureInfo.InvariantCulture)));
    else if (!OpeningRoom.Answer(words[0].ToUpperInvariant())) Console.WriteLine("(no such button showing: " + words[0] + ")");
    Host.Run(0.5f);
}

Host.Quit();
// The saved state is read only after Quit.
Console.WriteLine("Saved state: " + PlayerPrefs.GetString("MySettings"));
