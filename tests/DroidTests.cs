/*
 * Exercises the droid companion through the World and Host harness: each test builds a room with
 * World.Room, optionally seeding the saved state or registering extra prefabs, events and scenes,
 * then advances simulated time with Host.Run and Host.Step and asserts positions, animation
 * numbers and cargo. The Droid and Carried helpers query afresh on each use, so they always
 * reflect the current scene and state. TalkToMel plays the standard YES conversation. Crane
 * registers a separate street scene that the two crane tests load.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static OpeningRoom;
using static World;

/// J8 droid companion, J9 droid with an NPC, J14 crane puzzle.
public class DroidTests
{
    /// <summary>
    /// Looked up anew on each access, so it finds the droid in whichever scene is loaded at that
    /// moment.
    /// </summary>
    static DroidInvWalk Droid => Object.FindObjectOfType<DroidInvWalk>();
    /// <summary>
    /// Item codes of the droid's cargo in list order, so assertions can check both contents and
    /// order.
    /// </summary>
    static string[] Carried => World.StatQuo.DroidItemCarrying.Select(d => d.ItemCode).ToArray();

    /// <summary>
    /// Opens Mel's event with a tap, waits for it to appear, advances the text, presses YES
    /// (failing if that button is not showing) and taps once more to close the event.
    /// </summary>
    static void TalkToMel()
    {
        GameObject npc = GameObject.Find("SE010_RmFr_Mel");
        World.TapAt(npc.transform.position + new Vector3(0, 1, 0));
        Host.Run(10);
        TapAnywhere();
        Assert.True(Answer("YES"));
        TapAnywhere();
    }

    [Fact]
    public void J8_TheDroidFollowsCarriesAndFetchesWhatAnEventGives()
    {
        // Seeds the cargo before the room is built, so the droid spawns already carrying the
        // floppy.
        World.Room(set: s => s.DroidItemCarrying.Add(new DroidCarringData("It010_RmFr_Floppy")));
        Host.Run(2);
        // Precision 1 compares the two values rounded to one decimal place; with the player facing
        // its default side, the droid trails 1.2 units ahead in z.
        Assert.Equal(Player.transform.position.z + 1.2f, Droid.transform.position.z, 1);
        // The carried item appears as a prefab clone under the collect point, and the droid's
        // touch panel is named after that item.
        Assert.Equal("It010_RmFr_Floppy(Clone)", Droid.ItemCollectPoint.GetChild(0).name);
        Assert.Equal("SE095_Droi_It010_RmFr_Floppy", Droid.DetailTouchSet.name);

        TalkToMel();
        Assert.True(Droid.GrabItem);
        // Bounded at 120 steps but stops as soon as the grab finishes, so the next assert checks
        // that the grab ended rather than timing out.
        for (int i = 0; i < 4 * 30 && Droid.GrabItem; i++) Host.Step();
        Assert.False(Droid.GrabItem);
        Assert.Equal(100, AnimNmbr(Droid.gameObject));
        // The item given by Mel's event is appended after the existing cargo, not put before it.
        Assert.Equal(new[] { "It010_RmFr_Floppy", "It030_JkYd_010_Intake" }, Carried);
        Assert.Equal(2, Droid.ItemCollectPoint.childCount);
        // Every item object in the scene must now sit under the droid's collect point, including
        // the newly fetched one.
        Assert.All(Object.FindObjectsOfType<ItemVariables>(), i => Assert.Equal(Droid.ItemCollectPoint, i.transform.parent));
        Assert.Equal("SE095_Droi_Talk", Droid.DetailTouchSet.name);

        // Adding a story-point entry switches the touch panel to one named with that entry's
        // suffix on the next step.
        Droid.StoryPointShowStory.Add(new DroidItemWithStoryPointData(10, "Talk_10_Mel"));
        Host.Step();
        Assert.Equal("SE095_Droi_Talk_10_Mel", Droid.DetailTouchSet.name);
    }

    [Fact]
    public void AMinusItemMakesTheDroidWalkToTheNpcAndHandItOverAndStackTheRestFromTheBottom()
    {
        string[] cargo = { "It010_RmFr_Floppy", "It040_RmFr_Torch", "It050_RmFr_Wrench" };
        // Three cargo items; the override of Mel's event gives a YES result whose leading minus
        // takes the floppy away.
        World.Room(set: s => s.DroidItemCarrying.AddRange(cargo.Select(c => new DroidCarringData(c))), register: () =>
        {
            ItemPrefab(cargo[1], "Torch");
            ItemPrefab(cargo[2], "Wrench");
            Event("SE010_RmFr_Mel_5", 2, e => { e.QuestionPanel = 1; e.ResultOfYES.AddItem = "-It010_RmFr_Floppy"; });
        });
        // Facing left puts the droid on the other side: z minus 1.2 instead of plus 1.2.
        Player.GetComponent<CharacterWalk>().CharacterLookSide = "Left";
        Host.Run(2);
        Assert.Equal(Player.transform.position.z - 1.2f, Droid.transform.position.z, 1);

        TalkToMel();
        // Half a second after the answer the floppy is still carried, because the droid first
        // walks to the NPC; the hand-over completes within the following four seconds.
        Host.Run(0.5f);
        Assert.Equal(3, Carried.Length);
        Host.Run(4);
        Assert.Equal(cargo.Skip(1), Carried);
        Transform point = Droid.ItemCollectPoint;
        // The two remaining items are restacked from the bottom: offsets 0 and 0.5 above the
        // collect point, rounded to two decimals.
        Assert.Equal(new[] { 0f, 0.5f }, point.Cast<Transform>().Select(t => (float)System.Math.Round(t.position.y - point.position.y, 2)));
        // The handed-over item leaves the cargo without landing in the player's inventory.
        Assert.DoesNotContain(World.StatQuo.Inventory, i => i.ItemCode == cargo[0]);
        Assert.Equal("SE095_Droi_Talk", Droid.DetailTouchSet.name);
    }

    [Fact]
    public void J9_ADroidFollowsItsNpcOnTheSideTheNpcFaces()
    {
        // Captured inside the build callback, because the scene's objects exist only once
        // World.Room builds it.
        GameObject npc = null, droid = null;
        World.Room(build: () =>
        {
            npc = GameObject.Find("SE010_RmFr_Mel");
            droid = Walker("Chr031_Drd_AI_WalkPath", 1);
            droid.transform.position = new Vector3(0, 0, -3);
            // Binds this droid to Mel instead of to the player.
            droid.AddComponent<DroidForNPC>().Character = npc;
        });
        // Animation 10 is expected while the droid walks toward the NPC and 0 once it stands
        // beside it.
        Assert.Equal(10, AnimNmbr(droid));
        Host.Run(8);
        Assert.Equal(npc.transform.position.z - 1.2f, droid.transform.position.z, 1);
        Assert.Equal(0, AnimNmbr(droid));

        // A z scale of -1 makes the NPC face the other way, and the droid moves to the opposite
        // side, ending at plus 1.2.
        npc.transform.localScale = new Vector3(1, 1, -1);
        Host.Run(4);
        Assert.Equal(npc.transform.position.z + 1.2f, droid.transform.position.z, 1);
    }

    const string Street = "StrtStart_Crane";
    /// <summary>
    /// Order matters: index 0 is the intake, 1 the filter and 2 the gear, matching the flags set on
    /// each part below.
    /// </summary>
    static readonly string[] Parts = { "It030_JkYd_010_Intake", "It030_JkYd_020_Filter", "It030_JkYd_030_Gear" };

    /// <summary>
    /// Registers the filter and gear prefabs, the whale's event and the street scene builder. The
    /// street has a whale target, the droid's crane point, the crane story with intake, filter and
    /// gear renderers, a talk panel with the same three renderers, and the three parts placed at z
    /// 14, 15 and 16.
    /// </summary>
    static void Crane()
    {
        ItemPrefab(Parts[1], "Filter");
        ItemPrefab(Parts[2], "Gear");
        Event("SE030_JkYd_Whale_0", 1);
        Host.RegisterScene(Street, () =>
        {
            Build();
            GameObject whale = Tappable("SE030_JkYd_Whale", 0, -12, "Item_Target", 2);
            whale.AddComponent<ItemTargetTag_AddTarget>().Target = Obj("WhaleTarget", null, 0, 0, -9);
            Obj("DroidToCranePoint", null, 0, 0, -14);
            CraneStreetStory crane = Obj("CraneStreetStory").AddComponent<CraneStreetStory>();
            crane.ItemIntake = Obj("Intake", crane.gameObject).AddComponent<SpriteRenderer>();
            crane.ItemFilter = Obj("Filter", crane.gameObject).AddComponent<SpriteRenderer>();
            crane.ItemGear = Obj("Gear", crane.gameObject).AddComponent<SpriteRenderer>();
            SE095_Droi_Talk_70_Crane_Item panel = Obj("SE095_Droi_Talk_70_Crane").AddComponent<SE095_Droi_Talk_70_Crane_Item>();
            panel.ItemIntake = Obj("Intake", panel.gameObject).AddComponent<SpriteRenderer>();
            panel.ItemFilter = Obj("Filter", panel.gameObject).AddComponent<SpriteRenderer>();
            panel.ItemGear = Obj("Gear", panel.gameObject).AddComponent<SpriteRenderer>();
            for (int i = 0; i < 3; i++)
            {
                DisableItemOnScene_Crane part = Tappable(Parts[i], 0, 14 + i, "Item", 0.5f).AddComponent<DisableItemOnScene_Crane>();
                part.ThisIsIntake = i == 0; part.ThisIsAirFilter = i == 1; part.ThisIsGear = i == 2;
            }
        });
    }

    [Fact]
    public void J14_TheDroidDeliversTheCranePartsItCarriesAndComesBack()
    {
        // The droid carries the intake and the gear but not the filter, so exactly one part stays
        // missing.
        World.Room(70, s => { s.DroidItemCarrying.Add(new DroidCarringData(Parts[0])); s.DroidItemCarrying.Add(new DroidCarringData(Parts[2])); },
            Street, Crane);
        Host.Run(8);
        // The scene's intake object is gone because the droid already holds it; the filter is
        // still lying in the street.
        Assert.Null(GameObject.Find(Parts[0]));
        Assert.NotNull(GameObject.Find(Parts[1]));
        // Before delivery the panel shows the carried gear in white, while the crane still shows
        // the intake in black.
        Assert.Equal(Color.white, Object.FindObjectOfType<SE095_Droi_Talk_70_Crane_Item>().ItemGear.color);
        CraneStreetStory crane = Object.FindObjectOfType<CraneStreetStory>();
        Assert.Equal(Color.black, crane.ItemIntake.color);

        GameObject whale = GameObject.Find("SE030_JkYd_Whale");
        World.TapAt(whale.transform.position + new Vector3(0, 1, 0));
        // Tapping the whale makes the droid deliver both carried parts and return: the cargo
        // empties, only the intake and gear flags are set, and the filter stays black, so the
        // crane is not complete.
        Host.Run(24);
        Assert.Empty(Carried);
        Assert.True(World.StatQuo.CraneStory.ItemIntake && !World.StatQuo.CraneStory.ItemFilter && World.StatQuo.CraneStory.ItemGear);
        Assert.Equal(Color.white, crane.ItemIntake.color);
        Assert.Equal(Color.black, crane.ItemFilter.color);
        Assert.False(crane.ItemCollectComplete());
        // Afterwards gestures are enabled again, the droid is back within 1.5 units of the player
        // and nothing is selected.
        Assert.False(Object.FindObjectOfType<Gesture_system>().StopGesture);
        Assert.True(Vector3.Distance(Droid.transform.position, Player.transform.position) < 1.5f);
        Assert.Null(Object.FindObjectOfType<Story>().SelectedObject);
    }

    [Fact]
    public void WithoutACranePartTheWhaleIsSimplySelected()
    {
        // Passing null leaves the cargo empty, so tapping the whale only selects it instead of
        // starting a delivery.
        World.Room(70, null, Street, Crane);
        Host.Run(8);
        GameObject whale = GameObject.Find("SE030_JkYd_Whale");
        World.TapAt(whale.transform.position + new Vector3(0, 1, 0));
        Host.Run(16);
        Assert.Equal(whale, Object.FindObjectOfType<Story>().SelectedObject);
    }
}
