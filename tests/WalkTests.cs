/*
 * Checks player walking and selection in the opening room through Host taps, presses and drags.
 * The items that receive taps, a sign with an ItemTargetTag_AddTarget and a wrong-direction item,
 * are set up with OpeningRoom helpers. The last test checks the entry walk at story point 10.
 * Assertions read the player's position, AnimNmbr on its SPRITE child, CharacterWalk's look side,
 * Gesture_system flags and Story.SelectedObject.
 */
using UnityEngine;
using Xunit;
using static World;

/// J6 player walking and selecting, J18 scene entry walk, on the example's opening room.
public class WalkTests
{

    [Fact]
    public void J6_ATapOnTheFloorWalksThePlayerThereAndATapOnTheNpcSelectsIt()
    {
        World.Room();
        Vector3 start = Player.transform.position;
        // Within 0.2 s of a tap 3 towards -z the player has AnimNmbr 10 and looks Right; after 4 s
        // it stands at the tapped z with AnimNmbr 0.
        World.TapAt(new Vector3(0, 0, start.z - 3));
        Host.Run(0.2f);
        Assert.Equal(10, AnimNmbr(Player));
        Assert.Equal("Right", Player.GetComponent<CharacterWalk>().CharacterLookSide);
        Host.Run(4);
        Assert.Equal(start.z - 3, Player.transform.position.z, 1);
        Assert.Equal(0, AnimNmbr(Player));

        GameObject npc = GameObject.Find("SE010_RmFr_Mel");
        World.TapAt(npc.transform.position + new Vector3(0, 1, 0));
        Host.Run(10);
        Assert.Equal(npc, Object.FindObjectOfType<Story>().SelectedObject);
        // The player stops within 1.5 of the object rather than on it.
        Assert.True(Vector3.Distance(npc.transform.position, Player.transform.position) < 1.5f);
    }

    [Fact]
    public void ADoubleTapRunsAndADragGivesNoDestination()
    {
        World.Room();
        Vector2 point = OpeningRoom.ScreenPoint(new Vector3(0, 0, -4));
        // A press moved 60 pixels over two frames and then released is a drag, which sets no new
        // destination.
        Host.Press(point);
        Host.Step();
        Host.Move(point + new Vector2(60, 0));
        Host.Step();
        Host.Release();
        Host.Run(0.2f);
        Assert.False(Object.FindObjectOfType<Gesture_system>().fur_is_new_destination);

        // Two taps in a row are a double tap: AnimNmbr becomes 16 and the player then reaches
        // Gesture_system's destination.
        Host.Tap(point);
        Host.Tap(point);
        Host.Run(0.2f);
        Assert.Equal(16, AnimNmbr(Player));
        Host.Run(3.5f);
        Assert.Equal(Object.FindObjectOfType<Gesture_system>().fur_destination.z, Player.transform.position.z, 1);

        World.TapAt(new Vector3(0, 0, -1));
        Host.Run(4);
        Vector2 down = OpeningRoom.ScreenPoint(new Vector3(-4, 0, -1)); // a run down the x axis after a walk: the running speed
        Host.Tap(down);
        Host.Tap(down);
        Host.Run(0.2f);
        // Running along x after a walk gives AnimNmbr 12 and a NavMeshAgent speed of 2.
        Assert.Equal(12, AnimNmbr(Player));
        Assert.Equal(2, Player.GetComponent<UnityEngine.AI.NavMeshAgent>().speed);
    }

    [Fact]
    public void AnItemTargetWalksToItsTargetAndLooksToItsSide()
    {
        GameObject sign = null;
        World.Room(register: () => OpeningRoom.Event("SE020_RmFr_Sign_0", 1), build: () =>
        {
            sign = OpeningRoom.Tappable("SE020_RmFr_Sign", 0, -8, "Item_Target");
            ItemTargetTag_AddTarget target = sign.AddComponent<ItemTargetTag_AddTarget>();
            target.Target = OpeningRoom.Obj("SignTarget", null, 0, 0, -3);
            // Tapping the sign at z -8 sends the player to SignTarget at -3 instead, turns them
            // Left and selects the sign.
            target.LookAtSide = ItemTargetTag_AddTarget.Side.Left;
        });
        World.TapAt(sign.transform.position + new Vector3(0, 1, 0));
        Host.Run(4);
        Assert.Equal(-3, Player.transform.position.z, 1);
        Assert.Equal("Left", Player.GetComponent<CharacterWalk>().CharacterLookSide);
        Assert.Equal(sign, Object.FindObjectOfType<Story>().SelectedObject);
    }

    [Fact]
    public void J18_ThePlayerEntersAtStartTargetAndWalksToEndTargetWithGesturesStopped()
    {
        // At story point 10 the player starts at z 8. By 8 s they are below 5.5, and AutoPath and
        // StopGesture are both cleared.
        World.Room(storyPoint: 10);
        Assert.Equal(8, Player.transform.position.z, 2);
        Host.Run(4);
        Assert.True(Object.FindObjectOfType<Gesture_system>().AutoPath);
        Host.Run(1);
        Assert.True(Object.FindObjectOfType<Gesture_system>().StopGesture);
        Host.Run(3);
        Assert.True(Player.transform.position.z < 5.5f);
        Assert.False(Object.FindObjectOfType<Gesture_system>().StopGesture);
        Assert.False(Object.FindObjectOfType<Gesture_system>().AutoPath);

        // At story point 0 there is no entry walk, and the player stands exactly at
        // StartWhenPreviousSceneIsNull.
        World.Room(storyPoint: 0);
        Assert.Equal(GameObject.Find("StartWhenPreviousSceneIsNull").transform.position, Player.transform.position);
    }

    [Fact]
    public void AWrongDirectionItemStopsTheWalkAndIsSelected()
    {
        GameObject wrong = null;
        World.Room(register: () => OpeningRoom.Event("SE070_RmFr_WrongDirection_0", 1),
            build: () => wrong = OpeningRoom.Tappable("SE070_RmFr_WrongDirection", 0, -8, "Item"));
        World.TapAt(wrong.transform.position + new Vector3(0, 1, 0));
        Host.Run(9);
        // The walk towards the item at z -8 ends at about z -6, and the item is selected.
        Assert.InRange(Player.transform.position.z, -6.1f, -5.9f);
        Assert.Equal(wrong, Object.FindObjectOfType<Story>().SelectedObject);
    }
}
