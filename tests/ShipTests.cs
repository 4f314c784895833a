/*
 * Checks SetAll, which builds the ship hull, background, rooms and crew from StatQuo out of the
 * prefabs that Prefabs registers under resource paths. Ship resets the world and registers those
 * prefabs and a St010_Ship scene made from BuildStory plus a floor. It then loads the scene and
 * steps one frame so SetAll can build. Tests change StatQuo lists or flags and step frames to see
 * SetAll rebuild or switch parts. Location finds a room slot inside the built hull by its path.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static OpeningRoom;

/// J3 ship set and J7 crew walk: SetAll builds the ship from StatQuo with placeholder prefabs.
public class ShipTests
{
    static SetAll SetAll => Object.FindObjectOfType<SetAll>();

    static void Prefabs()
    {
        GameObject set = Obj("St010_Whal");
        GameObject ship = Obj("St010_Whal", set);
        ship.AddComponent<Animator>();
        Obj("EXHAUST", ship);
        GameObject mesh = Obj("MESH", ship);
        Obj("ShipExtPlanet", mesh); Obj("ShipExtSpace", mesh);
        GameObject locations = Obj("Room_Locations", ship);
        // Four room slots 10 apart along z, with Room_Location_0 at the origin.
        for (int i = 0; i < 4; i++) Obj("Room_Location_" + i, locations, 0, 0, i * 10);
        // The clone appears under SetAll's ST child, as the path in Location shows.
        Host.RegisterPrefab("00_set/St010_Whal", set);

        GameObject bg = Obj("Bg010_Spce_01");
        Obj("Bg010_Spce_01", bg).AddComponent<Animator>();
        Host.RegisterPrefab("20_bg/Bg010_Spce/Bg010_Spce_01", bg);

        foreach (string code in new[] { "Rm010_Cock", "Rm060_Engn", "Rm050_Carg", "Rm900_Lckd" })
        {
            GameObject room = Obj(code);
            // Only Rm900_Lckd is locked, and only locked rooms get a Canvas with the Text that J3
            // reads the room price from.
            room.AddComponent<Room>().isLocked = code.Contains("Lckd");
            if (code == "Rm050_Carg")
            {
                GameObject places = Obj("ItemsLocations", Obj("Rm050_Carg", room));
                // Thirteen item spots in the cargo room; J3 finds Item_0 holding 4 children once
                // the ship is built.
                for (int i = 0; i < 13; i++) Obj("Item_" + i, places);
            }
            if (room.GetComponent<Room>().isLocked) Obj("Text", Obj("Canvas", room)).AddComponent<Text>();
            Host.RegisterPrefab("05_room/" + code, room);
        }

        foreach (string code in new[] { "Chr010_Fer", "Chr020_Mel" })
        {
            // Crew prefabs carry the Character tag, which J3 counts after the refresh.
            GameObject crew = Obj(code + "_AI_WalkPath", null, 0, 0, 0, "Character");
            crew.AddComponent<UnityEngine.AI.NavMeshAgent>();
            // At walking speed 2, J7's walk of a few units fits in the 2.2 s it allows.
            crew.AddComponent<CharacterWalkMechanism>().SpeedWalking = 2;
            Sprite(crew, 1);
            Host.RegisterPrefab("95_Sprites/10_Characters/" + code + "_AI_WalkPath", crew);
        }
        ItemPrefab("It030_JkYd_010_Intake", "Intake");
    }

    static void Ship(string workingDirectory = null)
    {
        World.Reset(workingDirectory);
        Prefabs();
        Host.RegisterScene("St010_Ship", () =>
        {
            Story story = BuildStory();
            StatQuo statQuo = story.StatQuo.GetComponent<StatQuo>();
            statQuo.Inventory.Add(new Item("It030_JkYd_010_Intake", "Intake", "", 10, 6));
            GameObject floor = Obj("Floor", null, 0, -0.5f, 0);
            // The floor is on layer 9 and 60 long on z, covering the room slots from z 0 to 30.
            floor.layer = 9;
            floor.AddComponent<BoxCollider>().size = new Vector3(10, 1, 60);
            SetAll setAll = Obj("SetAll").AddComponent<SetAll>();
            setAll.StatQuo = story.StatQuo;
            setAll.Story = story.gameObject;
            setAll.WalkPathZoneSetting = Obj("WalkPathZoneSetting");
            Obj("Characters", setAll.WalkPathZoneSetting);
            // SetAll puts the hull under ST and the background under BG, as the lookups in the
            // tests show.
            Obj("ST", setAll.gameObject); Obj("BG", setAll.gameObject);
            Obj("DroidsScavengeAnim", setAll.gameObject).AddComponent<Animator>();
        });
        Host.LoadScene("St010_Ship");
        // One Step lets SetAll build the ship before any test looks at it.
        Host.Step();
    }

    static Transform Location(int i) => SetAll.transform.Find("ST/St010_Whal(Clone)/St010_Whal/Room_Locations/Room_Location_" + i);

    [Fact]
    public void J3_SetAllBuildsTheShipFromStatQuoAndRebuildsItOnRefresh()
    {
        Ship();
        Assert.NotNull(SetAll.transform.Find("BG/Bg010_Spce_01(Clone)/Bg010_Spce_01"));
        // As loaded, slots 2 and 3 both hold the locked room, and the label in slot 2 shows a
        // price of 500.
        Assert.Equal(new[] { "Rm010_Cock(Clone)", "Rm050_Carg(Clone)", "Rm900_Lckd(Clone)", "Rm900_Lckd(Clone)" },
            Enumerable.Range(0, 4).Select(i => Location(i).GetChild(0).name));
        Assert.Equal(4, Location(1).Find("Rm050_Carg(Clone)/Rm050_Carg/ItemsLocations/Item_0").childCount);
        Assert.Equal("<b>500</b>", Location(2).GetComponentInChildren<Text>().text);
        Assert.Single(SetAll.CharacterObjects);

        // Unlocking slot 2 with Rm060_Engn moves the price label to slot 3 and raises it from 500
        // to 750.
        World.StatQuo.RoomList[2].RoomCode = "Rm060_Engn";
        World.StatQuo.CharacterList.Add(new Character("Chr020_Mel", "Mel", "Room_Location_2", Vector3.zero));
        // The refresh shows after two Steps, with the added crew member spawned and SetRefresh
        // cleared again.
        World.StatQuo.SetRefresh = true;
        Host.Step();
        Host.Step();
        Assert.Equal("Rm060_Engn(Clone)", Location(2).GetChild(0).name);
        Assert.Equal("<b>750</b>", Location(3).GetComponentInChildren<Text>().text);
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Character").Length);
        Assert.False(World.StatQuo.SetRefresh);
    }

    [Fact]
    public void TravellingAndAPlanetMissionSwitchTheHullExhaustAndDroids()
    {
        Ship();
        Transform ship = SetAll.transform.Find("ST/St010_Whal(Clone)/St010_Whal");
        Assert.False(ship.Find("EXHAUST").gameObject.activeSelf);
        World.StatQuo.Travelling = true;
        Host.Step();
        Assert.True(ship.Find("EXHAUST").gameObject.activeSelf);
        Assert.True(ship.GetComponent<Animator>().GetBool("IsMoving"));

        World.StatQuo.Travelling = false;
        World.StatQuo.OnPlanet = true;
        // With OnPlanet set and an EndTime already in the past in DateTime ticks, the planet hull
        // shows, the space hull hides and the droids get the LeaveShip trigger.
        World.StatQuo.CurMission.EndTime = System.DateTime.Now.Ticks - 1;
        Host.Step();
        Assert.True(ship.Find("MESH/ShipExtPlanet").gameObject.activeSelf);
        Assert.False(ship.Find("MESH/ShipExtSpace").gameObject.activeSelf);
        Assert.Contains("LeaveShip", SetAll.transform.Find("DroidsScavengeAnim").GetComponent<Animator>().triggers);
    }

    [Fact]
    public void GenerateDefaultSettingsWritesTheDefaultsFile()
    {
        World.InNewProject(dir =>
        {
            Ship(dir);
            World.StatQuo.StoryPoint = 33;
            // One Step writes the defaults file with story point 33 and clears the flag;
            // InNewProject keeps the file out of the src folder.
            World.StatQuo.GenerateDefaultSettings = true;
            Host.Step();
            Assert.False(World.StatQuo.GenerateDefaultSettings);
            Assert.Contains("\"StoryPoint\":33", File.ReadAllText(Path.Combine(dir, "Assets", "Resources", "defaultSettings.txt")));
        });
    }

    [Fact]
    public void J7_ACrewMemberStartsInItsRoomAndWalksToATappedDestination()
    {
        Ship();
        GameObject crew = SetAll.CharacterObjects[0];
        // The crew member starts at its room slot offset by (1, 0, -5).
        Assert.Equal(Location(0).position + new Vector3(1, 0, -5), crew.transform.position);
        Host.Tap(ScreenPoint(new Vector3(0, 0, -2)));
        Host.Run(0.2f);
        // AnimNmbr is 10 while walking and 0 after arriving.
        Assert.Equal(10, World.AnimNmbr(crew));
        Host.Run(2);
        Assert.Equal(-2, crew.transform.position.z, 1);
        Assert.Equal(0, World.AnimNmbr(crew));
    }
}
