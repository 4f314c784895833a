/*
 * Covers story events, doors and the opening intro on the example's opening room. Each test builds
 * the room with World.Room, either tapping screen points or setting Story.SelectedObject directly
 * to start an event, advancing with TapAnywhere and OpeningRoom.Answer, and then checking StatQuo
 * for the results. The results of an answer are expected only after the event is closed by a final
 * tap. The door test follows the save, the loading trigger, the scene switch and the volume fade
 * in that order.
 */
using System.Collections.Generic;
using System.Linq;
using cakeslice;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;
using static World;

/// J4 story events, J5 doors and scene change, J15 the opening floppy disk, on the example's opening room.
public class EventTests
{
    /// <summary>
    /// Queried on each use so it always returns the Story of the currently loaded scene.
    /// </summary>
    static Story Story => Object.FindObjectOfType<Story>();


    [Fact]
    public void J4_TappingAnNpcRunsItsEventAndTheYesAnswerAppliesItsResultsAfterTheEvent()
    {
        Outline outline = null;
        // The mission set here produces the question text "Mel at the yard"; the Outline on Mel
        // tracks highlighting, with color 1 during the event and 0 afterwards.
        World.Room(set: s => s.CurMission = new Mission { Name = "Mel", Location = "the yard" },
            register: () => Host.RegisterPrefab("30_fg/Chr010_Fer/Chr010_Fer_Thinking_01", new GameObject("Chr010_Fer_Thinking_01")),
            build: () => outline = GameObject.Find("SE010_RmFr_Mel").AddComponent<Outline>());
        GameObject npc = outline.gameObject;
        World.TapAt(npc.transform.position + new Vector3(0, 1, 0));
        Host.Run(10);
        Assert.Equal("SE010_RmFr_Mel_0(Clone)", Story.CurStoryEvent.name);
        Assert.True(Story.EventIsActive);
        Assert.Equal(1, outline.color);

        TapAnywhere();
        Assert.True(Story.Buttons_YesNo.activeSelf);
        Assert.Equal("Mel at the yard", Story.Buttons_YesNo.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.True(OpeningRoom.Answer("YES"));
        Host.Run(0.5f);
        // Still 100 after YES: the answer's results wait until the event is closed, and the next
        // tap raises the value to 110.
        Assert.Equal(100, World.StatQuo.Batteries);
        TapAnywhere();

        Assert.True(Story.CurStoryEvent == null);
        Assert.False(Story.EventIsActive);
        Assert.Equal(0, outline.color);
        Assert.Equal(110, World.StatQuo.Batteries);
        Assert.Contains(World.StatQuo.CharacterList, c => c.CharacterCode == "Chr020_Mel" && c.CharacterName == "Mel");
        Assert.Contains(World.StatQuo.Inventory, i => i.ItemCode == "It030_JkYd_010_Intake" && i.Amount == 1);
        Assert.Equal(10, World.StatQuo.StoryPoint);
    }

    [Fact]
    public void StoryLoadsTheNewestEventAtOrBelowTheStoryPointOrARandomVariantAndTheNoAnswerAppliesItsResult()
    {
        GameObject tv = null;
        World.Room(register: () =>
        {
            // With StoryPoint 9, the variant Mel_7 is expected to be loaded, and its NO result
            // sets the story point to 12.
            OpeningRoom.Event("SE010_RmFr_Mel_7", 1, e => { e.QuestionPanel = 0; e.ResultOfNO.GotoStoryPoint = 12; });
            // Four TV variants are registered, so only the name prefix is asserted, because any
            // one of them may be chosen.
            for (int i = 0; i < 4; i++) OpeningRoom.Event("SE030_RmFr_Tvvar_" + i, 1);
        }, build: () => tv = OpeningRoom.Tappable("SE030_RmFr_Tvvar", 0, 3, "Item"));
        World.StatQuo.StoryPoint = 9;
        // Setting the selection directly starts the event without any tap or walk.
        Story.SelectedObject = GameObject.Find("SE010_RmFr_Mel");
        Host.Run(0.3f);
        Assert.Equal("SE010_RmFr_Mel_7(Clone)", Story.CurStoryEvent.name);
        Assert.True(OpeningRoom.Answer("NO"));
        TapAnywhere();
        Assert.Equal(12, World.StatQuo.StoryPoint);

        Story.SelectedObject = tv;
        Host.Step();
        Assert.StartsWith("SE030_RmFr_Tvvar_", Story.CurStoryEvent.name);
    }

    [Fact]
    public void EventResultsAddOrTakeItemsAndTheSellAnswerAppliesItsOwnResult()
    {
        GameObject box = null, trader = null;
        World.Room(register: () =>
        {
            // The minus prefix removes a lamp; run first with no lamp held, the inventory must
            // stay without a lamp entry.
            OpeningRoom.Event("It040_RmFr_Box_0", 1, e => e.ResultOfEvent.AddItem = "-It020_RmFr_Lamp");
            OpeningRoom.Event("SE050_RmFr_Trader_0", 1, e =>
            {
                e.QuestionPanel = 0;
                e.GiveSellRefuse = true;
                e.ResultOfSELL.AddBatteries = 25;
                e.ResultOfYES.AddBatteries = 1;
            });
        }, build: () =>
        {
            box = OpeningRoom.Tappable("It040_RmFr_Box", 0, 3, "Item");
            trader = OpeningRoom.Tappable("SE050_RmFr_Trader", 0, -3, "NPC");
        });
        Story.SelectedObject = box;
        Host.Step();
        TapAnywhere();
        Assert.DoesNotContain(World.StatQuo.Inventory, i => i.ItemCode == "It020_RmFr_Lamp");

        GameObject lamp = GameObject.Find("It020_RmFr_Lamp");
        var amounts = new List<int>();
        // Each round picks up the scene lamp with two taps; the count grows by one each time,
        // going 1, 2, 3, 4.
        for (int gift = 0; gift < 4; gift++)
        {
            Story.SelectedObject = lamp;
            Host.Step();
            TapAnywhere();
            TapAnywhere();
            amounts.Add(World.StatQuo.Inventory.Single(i => i.ItemCode == "It020_RmFr_Lamp").Amount);
        }
        Assert.Equal(new[] { 1, 2, 3, 4 }, amounts);
        // The prefab's own amount stays 1, so adding to the inventory does not change the shared
        // prefab.
        Assert.Equal(1, Resources.Load<GameObject>("40_item/It020_RmFr/It020_RmFr_Lamp").GetComponent<ItemVariables>().item.Amount);

        Story.SelectedObject = box;
        Host.Step();
        TapAnywhere();
        // The box now removes one lamp from the stack: 4 becomes 3.
        Assert.Equal(3, World.StatQuo.Inventory.Single(i => i.ItemCode == "It020_RmFr_Lamp").Amount);

        Story.SelectedObject = trader;
        Host.Run(0.3f);
        // GiveSellRefuse shows the second set of buttons; SELL applies only its own result, 100 +
        // 25 = 125, and not the YES result of 1.
        Assert.True(Story.Buttons_GiveSellRefuse.activeSelf);
        Assert.True(OpeningRoom.Answer("SELL"));
        TapAnywhere();
        Assert.Equal(125, World.StatQuo.Batteries);
    }

    [Fact]
    public void J5_ADoorChangesTheSceneAfterSavingAndFadingTheVolume()
    {
        World.Room();
        GameObject door = GameObject.Find("Door_StrtStart");
        World.TapAt(door.transform.position + new Vector3(0, 1, 0));
        // Twelve seconds cover the walk to the door and the save; the changer is set and
        // StoryPoint 5 is saved, but the active scene has not switched yet.
        Host.Run(12);
        SceneChanger changer = Object.FindObjectOfType<SceneChanger>();
        Assert.Equal("StrtStart", changer.SceneName);
        Assert.Contains("\"StoryPoint\":5", PlayerPrefs.GetString("MySettings"));
        FadeToBlackAndFadeOut fade = changer.GetComponent<FadeToBlackAndFadeOut>();
        Assert.Contains("Loading", fade.LoadingScreenAnim.GetComponent<Animator>().triggers);
        Assert.Equal(OpeningRoom.Scene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

        Host.Run(1);
        Assert.Equal("StrtStart", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        AudioMixer mixer = Object.FindObjectOfType<FadeToBlackAndFadeOut>().masterMixer;
        Host.Run(0.1f);
        // Volume is sampled 0.1 s and 2.1 s after the switch: it must rise and end above -5.
        mixer.GetFloat("MasterVolume", out float early);
        Host.Run(2);
        mixer.GetFloat("MasterVolume", out float later);
        Assert.True(early < later && later > -5);
    }

    [Fact]
    public void J15_TheDroidGetsTheFloppyOnceAndTheOpeningEventStartsWhenItReachesTheStartPoint()
    {
        // Story point 0 gives the droid the floppy and starts the intro only once the droid
        // reaches the intro's z, within 0.1.
        World.Room(storyPoint: 0);
        Assert.Equal(new[] { "It010_RmFr_Floppy" }, World.StatQuo.DroidItemCarrying.Select(d => d.ItemCode));
        Assert.Equal("SE000_RmFr_Intro_0(Clone)", Story.CurStoryEvent.name);
        Assert.True(GameObject.Find("Chr030_Drd_AI_WalkPath").transform.position.z >= GameObject.Find("SE000_RmFr_Intro").transform.position.z - 0.1f);

        // Quit and reload: the droid still has exactly one floppy, so it is not given twice; two
        // taps then close the intro, which sets story point 5.
        Host.Quit();
        Host.LoadScene(OpeningRoom.Scene);
        Host.Run(3);
        Assert.Single(World.StatQuo.DroidItemCarrying);
        TapAnywhere();
        TapAnywhere();
        Host.Run(0.5f);
        Assert.Equal(5, World.StatQuo.StoryPoint);
        Assert.True(Story.CurStoryEvent == null);
    }
}
