/*
 * Drives the opening room through the Host and World helpers to check scripted movement. Trigger
 * boxes made by Area start AutoPathSystem, JunkyardAutoPath and AutoTalk walks, and the last test
 * checks how FollowCharacterCamera follows the player. Each test rebuilds the room with
 * World.Room, whose build callback adds the components before the scene loads. It then taps world
 * points and advances time with Host.Run. Finally it asserts on Gesture_system flags, the player's
 * position or scale, Story.SelectedObject or the camera's position.
 */
using UnityEngine;
using Xunit;
using static OpeningRoom;
using static World;

/// J16 auto path, J17 junkyard in and out, J19 auto talk, J20 camera follow, on the opening room.
public class PathTests
{
    /// <summary>
    /// Looked up afresh on every use, so it always finds the Gesture_system of the room the current
    /// test has just loaded.
    /// </summary>
    static Gesture_system Gesture => Object.FindObjectOfType<Gesture_system>();

    /// <summary>
    /// Makes a trigger box at (0, 0, z) that is size wide on x and z and 4 high, so a player
    /// walking along z passes through it; Area("T0", -2) spans z -2.5 to -1.5.
    /// </summary>
    static GameObject Area(string name, float z, float size = 1)
    {
        GameObject area = Obj(name, null, 0, 0, z);
        BoxCollider collider = area.AddComponent<BoxCollider>();
        collider.size = new Vector3(size, 4, size);
        collider.isTrigger = true;
        return area;
    }

    [Fact]
    public void J16_EnteringTheFirstTargetWalksThePlayerThroughTheTargetsWithGesturesStopped()
    {
        // The three targets lie 3 apart down the z axis, so a walk through all of them ends at
        // T2's z of -8.
        World.Room(build: () => Obj("AutoPath").AddComponent<AutoPathSystem>().TargetOrder = new[] { Area("T0", -2), Area("T1", -5), Area("T2", -8) });
        World.TapAt(new Vector3(0, 0, -2));
        Host.Run(2.5f);
        Assert.True(Gesture.StopGesture);
        Assert.True(Gesture.AutoPath);
        // A tap the other way, made while the path runs, must not turn the player: the walk still
        // ends at T2's z of -8 and only then are both flags cleared.
        World.TapAt(new Vector3(0, 0, 4));
        Host.Run(6.5f);
        Assert.Equal(-8, Player.transform.position.z, 1);
        Assert.False(Gesture.StopGesture);
        Assert.False(Gesture.AutoPath);
    }

    [Fact]
    public void WithTouchOnDoorTheAutoPathWaitsForADoorTap()
    {
        World.Room(build: () =>
        {
            GameObject.Find("SceneChanger").GetComponent<SceneChanger>().MinimumSecs = 60;
            AutoPathSystem path = Obj("AutoPath").AddComponent<AutoPathSystem>();
            path.TouchOnDoor = true;
            // T0 is 4 wide around z 10, so a player standing at z 10 is inside it, yet the first
            // asserts show the path has not started before the door is tapped.
            path.TargetOrder = new[] { Area("T0", 10, 4), Area("T1", 6), Area("T2", 3) };
        });
        World.TapAt(new Vector3(0, 0, 10));
        Host.Run(12);
        Assert.Equal(10, Player.transform.position.z, 1);
        Assert.False(Gesture.AutoPath);
        // The tap lands one unit above the door object's origin; AutoPath turns on only after it.
        World.TapAt(GameObject.Find("Door_StrtStart").transform.position + new Vector3(0, 1, 0));
        Host.Run(3);
        Assert.True(Gesture.AutoPath);
        Host.Run(10);
        Assert.Equal(3, Player.transform.position.z, 1);
        Assert.False(Gesture.AutoPath);
    }

    [Fact]
    public void J17_TheJunkyardWalksThePlayerInAndShrinksThemThenOutAndGrowsThem()
    {
        World.Room(build: () =>
        {
            // The five boxes step from z -1 down to -10. Entering DoorArea at -3 walks the player
            // in to InYardPoint at -10, and entering InYardArea at -7 walks them back out to
            // DoorPoint at -1.
            JunkyardAutoPath yard = Obj("Junkyard").AddComponent<JunkyardAutoPath>();
            yard.DoorPoint = Area("DoorPoint", -1);
            yard.DoorArea = Area("DoorArea", -3);
            yard.CenterPoint = Area("CenterPoint", -5);
            yard.InYardArea = Area("InYardArea", -7);
            yard.InYardPoint = Area("InYardPoint", -10);
        });
        World.TapAt(new Vector3(0, 0, -3));
        Host.Run(3);
        Assert.True(Gesture.StopGesture);
        Host.Run(8);
        Assert.Equal(-10, Player.transform.position.z, 1);
        Assert.False(Gesture.StopGesture);
        // Scale x lies between 7.9 and 8.5 inside the yard and between 9.5 and 10.1 after leaving
        // it.
        Assert.InRange(Player.transform.localScale.x, 7.9f, 8.5f);

        World.TapAt(new Vector3(0, 0, -7));
        Host.Run(12);
        Assert.Equal(-1, Player.transform.position.z, 1);
        Assert.False(Gesture.AutoPath);
        Assert.InRange(Player.transform.localScale.x, 9.5f, 10.1f);
    }

    /// <summary>
    /// A 2-wide trigger at z -3, spanning -4 to -2, which at story point 5 (World.Room's default)
    /// names the SE010_RmFr_Mel object.
    /// </summary>
    static AutoTalk TalkToMel()
    {
        AutoTalk talk = Area("AutoTalk", -3, 2).AddComponent<AutoTalk>();
        talk.StoryPoint = 5;
        talk.NameOfStory = "SE010_RmFr_Mel";
        return talk;
    }

    [Fact]
    public void J19_AtItsStoryPointThePlayerInsideTheAutoTalkAreaSelectsTheNamedObject()
    {
        World.Room(build: () => TalkToMel());
        // The walk towards -6 crosses the box, and 4.5 s later the player stands near z -2, the
        // box's near edge, rather than at the tapped point.
        World.TapAt(new Vector3(0, 0, -6));
        Host.Run(2.5f);
        Assert.Equal(GameObject.Find("SE010_RmFr_Mel"), Object.FindObjectOfType<Story>().SelectedObject);
        Host.Run(2);
        Assert.InRange(Player.transform.position.z, -2.2f, -1.9f);
    }

    [Fact]
    public void WithATargetPointAutoTalkFirstWalksThePlayerThereInCinemaMode()
    {
        World.Room(build: () =>
        {
            AutoTalk talk = TalkToMel();
            talk.GoToTargetPoint = true;
            talk.ActiveCinemaModeWhileWalkToTarget = true;
            // With GoToTargetPoint set, nothing is selected during the walk to TalkTarget at z -8;
            // the selection and the end of AutoPath come only once the player is there.
            talk.TargetPoint = Obj("TalkTarget", null, 0, 0, -8);
        });
        World.TapAt(new Vector3(0, 0, -3));
        Host.Run(3);
        Assert.True(Gesture.AutoPath);
        Assert.Null(Object.FindObjectOfType<Story>().SelectedObject);
        Host.Run(5);
        Assert.Equal(GameObject.Find("SE010_RmFr_Mel"), Object.FindObjectOfType<Story>().SelectedObject);
        Assert.False(Gesture.AutoPath);
        Assert.InRange(Player.transform.position.z, -8, -6.9f);
    }

    [Fact]
    public void J20_TheCameraFollowsThePlayerAheadOfItsWalkWithinItsLimits()
    {
        World.Room();
        FollowCharacterCamera follow = Object.FindObjectOfType<FollowCharacterCamera>();
        World.TapAt(new Vector3(0, 0, -8));
        Host.Run(60);
        Assert.Equal("Right", follow.CharacterMoveStatus);
        // -8 - 1.3 * 1920 / 1080 = -8 - 2.31 ≈ -10.31, so the camera's z must lie between -10.81
        // and -9.81 after the walk to -8.
        float ahead = -8 - 1.3f * 1920 / 1080f;
        Assert.InRange(follow.RootCamera.transform.position.z, ahead - 0.5f, ahead + 0.5f);
        Assert.InRange(follow.RootCamera.transform.position.x, 2.5f, 3.5f);

        // With the limits set to -5 and 5, the camera's z is held near the lower limit of -5 while
        // the player stays near -8.
        follow.LimitCameraZMove = true;
        follow.LimitZFrom = -5;
        follow.LimitZTo = 5;
        Host.Run(30);
        Assert.InRange(follow.RootCamera.transform.position.z, -5.5f, -4.5f);

        World.TapAt(new Vector3(-3, 0, -4)); // the player at x = -DepthFromCharacter
        Host.Run(30);
        // With the player moved to x -3, the camera's x ends near 0, against 2.5 to 3.5 while the
        // player stood at x 0.
        Assert.InRange(follow.RootCamera.transform.position.x, -0.5f, 0.5f);
    }
}
