/*
 * Checks how StatQuo keeps its state through Host's scene lifecycle. Ship adds a StatQuo to a
 * registered scene and lets a test preset its fields. Quitting, pausing, the reset flags and the
 * story point panel are then driven through Host or UI events. Results are read back from
 * World.StatQuo, the "MySettings" PlayerPrefs entry, or defaultSettings.txt under
 * Assets/Resources. Every test starts from World.Reset, so prefs and scenes left by earlier tests
 * are gone.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SaveTests
{
    /// <summary>
    /// The set callback runs right after AddComponent, inside the scene builder; a null callback
    /// leaves the component's fields as they are.
    /// </summary>
    static StatQuo Ship(System.Action<StatQuo> set = null)
    {
        StatQuo statQuo = World.Add<StatQuo>("StatQuo");
        set?.Invoke(statQuo);
        return statQuo;
    }

    [Fact]
    public void J1_QuitSavesTheStateAndTheNextRunReadsItBack()
    {
        World.Reset();
        Host.RegisterScene("RmFur", () => Ship(s =>
        {
            s.StoryPoint = 7; s.Batteries = 3; s.Ship = "St010_Whal";
            s.Inventory = new List<Item> { new Item("It010_RmFr_Floppy", "Floppy", "", 5, 2) };
            s.CharacterList = new List<Character> { new Character("Chr020_Mel", "Mel", "Room_Location_1", Vector3.zero) };
            s.RoomList = new[] { new RoomVariables { RoomCode = "Rm010_Cock" }, new RoomVariables { RoomCode = "Rm050_Carg" },
                                 new RoomVariables { RoomCode = "Rm060_Engn" }, new RoomVariables { RoomCode = "Rm900_Lckd" } };
            s.DroidItemCarrying.Add(new DroidCarringData("It030_JkYd_030_Gear"));
            s.CraneStory = new CraneStatData(true, false, true);
            // The mission times are only round-tripped: the test checks that they come back
            // unchanged after quitting and reloading.
            s.CurMission = new Mission { EndTime = 638712345678901234, PlanetEndTime = 638712351678901234 };
        }));
        Host.RegisterScene("StrtStart", () => Ship());
        Host.LoadScene("RmFur");
        Host.Step();
        Assert.Equal(750, World.StatQuo.RoomCurPrice);
        // Quit saves the state; the StrtStart scene then builds a StatQuo with no presets, so
        // every value asserted below must come from the save.
        Host.Quit();

        Host.LoadScene("StrtStart");
        StatQuo loaded = World.StatQuo;
        Assert.Equal(7, loaded.StoryPoint);
        Assert.Equal(3, loaded.Batteries);
        Assert.Equal(2, loaded.Inventory[0].Amount);
        Assert.Equal("Mel", loaded.CharacterList[0].CharacterName);
        Assert.Equal("Rm900_Lckd", loaded.RoomList[3].RoomCode);
        Assert.Equal("It030_JkYd_030_Gear", loaded.DroidItemCarrying[0].ItemCode);
        Assert.True(loaded.CraneStory.ItemIntake && !loaded.CraneStory.ItemFilter && loaded.CraneStory.ItemGear);
        Assert.Equal(638712345678901234, loaded.CurMission.EndTime);
        Assert.Equal(638712351678901234, loaded.CurMission.PlanetEndTime);
    }

    [Fact]
    public void PauseSavesAndResumeReloads()
    {
        World.Reset();
        Host.RegisterScene("RmFur", () => Ship(s => s.StoryPoint = 4));
        Host.LoadScene("RmFur");
        StatQuo statQuo = World.StatQuo;
        // Pause(true) saves story point 4, so the change to 9 made while paused is replaced by the
        // saved 4 when Pause(false) reloads.
        Host.Pause(true);
        statQuo.StoryPoint = 9;
        Host.Pause(false);
        Assert.Equal(4, statQuo.StoryPoint);
    }

    [Fact]
    public void ResetAllAndResetPlayerPrefsClearThePrefsAndWriteTheDefaults()
    {
        // Runs in a new project folder, because both resets write
        // Assets/Resources/defaultSettings.txt relative to the working directory that
        // World.Reset(dir) sets.
        World.InNewProject(dir =>
        {
            World.Reset(dir);
            string file = Path.Combine(dir, "Assets", "Resources", "defaultSettings.txt");
            PlayerPrefs.SetString("MySettings", "{\"StoryPoint\":9}");
            // DoResetAll clears MySettings and writes the scene's own story point of 2 to the
            // defaults file.
            Host.RegisterScene("Reset", () => Ship(s => { s.DoResetAll = true; s.StoryPoint = 2; }));
            Host.LoadScene("Reset");
            Assert.Equal("", PlayerPrefs.GetString("MySettings"));
            Assert.Equal(2, JsonUtility.FromJson<SaveGame>(File.ReadAllText(file)).StoryPoint);

            PlayerPrefs.SetString("MySettings", "{\"StoryPoint\":9}");
            // ResetPlayerPrefs also clears MySettings. After one Step the defaults file holds 9,
            // the story point that was in the prefs, and not the scene's 3.
            Host.RegisterScene("Prefs", () => { Ship(s => s.StoryPoint = 3); World.Add<ResetPlayerPrefs>("Reset"); });
            Host.LoadScene("Prefs");
            Host.Step();
            Assert.Equal("", PlayerPrefs.GetString("MySettings"));
            Assert.Equal(9, JsonUtility.FromJson<SaveGame>(File.ReadAllText(file)).StoryPoint);
        });
    }

    [Fact]
    public void InventoryAddItemAddsANewItemOrCountsUp()
    {
        World.Reset();
        Host.RegisterScene("RmFur", () => Ship());
        Host.LoadScene("RmFur");
        StatQuo statQuo = World.StatQuo;
        ItemVariables floppy = World.Add<ItemVariables>("It010_RmFr_Floppy");
        floppy.item = new Item("It010_RmFr_Floppy", "Floppy", "", 5, 1);
        // Adding 2 and then 3 of the same item gives one entry with Amount 5; the amount of 1 in
        // floppy.item is not counted.
        statQuo.InventoryAddItem(floppy, 2);
        statQuo.InventoryAddItem(floppy, 3);
        Assert.Single(statQuo.Inventory);
        Assert.Equal(5, statQuo.Inventory[0].Amount);
    }

    [Fact]
    public void J2_StoryPointPanelSetsTheStoryPointAndResetsToTheShippedDefaults()
    {
        World.Reset();
        Host.RegisterScene("RmFur", () =>
        {
            Ship(s => s.StoryPoint = 40);
            StoryPointPanel panel = World.Add<StoryPointPanel>("StoryPointPanel");
            panel.Header = World.Add<Text>("Header", panel.gameObject);
            panel.StoryPointInput = World.Add<InputField>("Input", panel.gameObject);
            panel.OKBTN = World.Add<Button>("OK", panel.gameObject);
            panel.ResetBTN = World.Add<Button>("Reset", panel.gameObject);
        });
        Host.LoadScene("RmFur");
        Host.Step();
        StoryPointPanel storyPointPanel = Object.FindObjectOfType<StoryPointPanel>();
        // After one Step the header shows the story point of 40 that the scene preset.
        Assert.Equal("Current Story Point = 40", storyPointPanel.Header.text);

        storyPointPanel.StoryPointInput.text = "12";
        // Clicking OK twice with the same input still leaves the story point at 12.
        storyPointPanel.OKBTN.onClick.Invoke();
        storyPointPanel.OKBTN.onClick.Invoke();
        Assert.Equal(12, World.StatQuo.StoryPoint);

        // Reset reloads the scene: two Steps later the panel is a new instance. The new StatQuo
        // carries values this scene never set (story point 0, ship St010_Whal, a room list with
        // Rm050_Carg), which come from the defaults in the src project folder.
        storyPointPanel.ResetBTN.onClick.Invoke();
        Host.Step();
        Host.Step();
        Assert.NotSame(storyPointPanel, Object.FindObjectOfType<StoryPointPanel>());
        StatQuo reloaded = World.StatQuo;
        Assert.Equal(0, reloaded.StoryPoint);
        Assert.Equal("St010_Whal", reloaded.Ship);
        Assert.Contains(reloaded.RoomList, r => r.RoomCode == "Rm050_Carg");
    }
}
