/*
 * Tests NPC behaviour in the opening room: random wandering between waypoints, turning to face the
 * player during an event, a scripted walk tied to a story point, and Gabe's talk animation.
 * Objects are added in World.Room's build callback, and the tests step simulated time while
 * reading animation numbers, positions and scale. The z sign of localScale serves as the facing
 * direction throughout.
 */
using UnityEngine;
using Xunit;
using static OpeningRoom;
using static World;

/// J10 NPC wandering, J11 NPC looks at the player, J12 scripted NPC walk, J13 Gabe talking, on the opening room.
public class NpcTests
{

    /// <summary>
    /// Tappable NPC with a NavMeshAgent; the wandering test later reads its isStopped flag.
    /// </summary>
    static GameObject Npc(string name, float z)
    {
        GameObject npc = Tappable(name, 0, z, "NPC");
        npc.AddComponent<UnityEngine.AI.NavMeshAgent>();
        return npc;
    }

    [Fact]
    public void J10_AnNpcIdlesThenWalksToAnotherWaypointAndStopsToFaceThePlayerWhenTapped()
    {
        GameObject npc = null;
        World.Room(register: () => Event("SE040_RmFr_Bob_0", 1), build: () =>
        {
            // Bob starts at z -10, between waypoints A at -14 and B at -8.
            npc = Npc("SE040_RmFr_Bob", -10);
            NPCRandomWalk walk = npc.AddComponent<NPCRandomWalk>();
            walk.WayPoints = Obj("BobWayPoints");
            Obj("A", walk.WayPoints, 0, 0, -14);
            Obj("B", walk.WayPoints, 0, 0, -8);
        });
        float walkedAt = -1;
        // Steps at most 17 × 30 times, recording the time of the first step with walking animation
        // 10; the idle period must end between 10 and 16.2 seconds.
        for (int i = 0; i < 17 * 30 && walkedAt < 0; i++)
        {
            Host.Step();
            if (AnimNmbr(npc) == 10) walkedAt = Time.time;
        }
        Assert.InRange(walkedAt, 10, 16.2f);
        Host.Run(5);
        Assert.Equal(0, AnimNmbr(npc));
        // Five seconds later Bob idles on one of the two waypoints; the loop below then waits for
        // him to reach the other one, within 0.05.
        float first = npc.transform.position.z;
        Assert.True(first == -14 || first == -8);
        float other = first == -14 ? -8 : -14;
        bool reached = false;
        for (int i = 0; i < 21 * 30 && !reached; i++)
        {
            Host.Step();
            reached = Mathf.Abs(npc.transform.position.z - other) < 0.05f;
        }
        Assert.True(reached);

        // Scale is set to face one way first, so the tap must both stop the agent and turn Bob to
        // z scale -1.
        npc.transform.localScale = new Vector3(1, 1, 1);
        World.TapAt(npc.transform.position + new Vector3(0, 1, 0));
        Host.Step();
        Assert.True(npc.GetComponent<UnityEngine.AI.NavMeshAgent>().isStopped);
        Assert.Equal(-1, npc.transform.localScale.z);
    }

    [Fact]
    public void J11_DuringAnEventNearThePlayerTheNpcTurnsToThePlayerAndBackAfterwards()
    {
        GameObject npc = null;
        World.Room(build: () =>
        {
            npc = GameObject.Find("SE010_RmFr_Mel");
            NPCLookAt lookAt = npc.AddComponent<NPCLookAt>();
            // Starting side Left with the Z axis gives scale z 1 before the event and -1 while it
            // runs, and scale z returns to 1 after it closes.
            lookAt.StartSide = NPCLookAt.Type.Left;
            lookAt.SetAxisToSetLookAt = NPCLookAt.AxisScale.Z;
        });
        World.TapAt(npc.transform.position + new Vector3(0, 1, 0));
        Host.Run(3);
        Assert.Equal(1, npc.transform.localScale.z);
        Host.Run(7);
        Assert.True(Object.FindObjectOfType<Story>().EventIsActive);
        Assert.Equal(-1, npc.transform.localScale.z);
        TapAnywhere();
        Answer("NO");
        TapAnywhere();
        Assert.Equal(1, npc.transform.localScale.z);
    }

    [Fact]
    public void J12_AtItsStoryPointTheNpcWalksItsWaypointsInOrderThenIdlesAndShrinksInTheYard()
    {
        GameObject npc = null;
        PlaStory story = null;
        World.Room(build: () =>
        {
            // Pla walks W0 at (0,0,-12) and then W1 at (1,0,-15) once the story point reaches 6.
            npc = Npc("SE060_RmFr_Pla", -10);
            npc.AddComponent<NPCLookAt>().SetAxisToSetLookAt = NPCLookAt.AxisScale.Z;
            story = npc.AddComponent<PlaStory>();
            GameObject wayPoints = Obj("PlaWayPoints");
            Obj("W0", wayPoints, 0, 0, -12);
            Obj("W1", wayPoints, 1, 0, -15);
            story.storyScripts.Add(new StoryScript { StoryPoint = 6, WayPoints = wayPoints });
        });
        // Before story point 6 the script is not active.
        Assert.False(story.isCharacterOnStory());

        World.StatQuo.StoryPoint = 6;
        Host.Run(1);
        Assert.True(story.isCharacterOnStory());
        Assert.Equal(10, AnimNmbr(npc));
        Host.Run(1);
        // About two seconds in, Pla is near W0; by 5.5 seconds it stands exactly on W1, idles, and
        // the script reports the story finished.
        Assert.InRange(npc.transform.position.z, -12.2f, -11.8f);
        Assert.Equal(0, npc.transform.position.x, 1);
        Host.Run(3.5f);
        Assert.Equal(new Vector3(1, 0, -15), npc.transform.position);
        Assert.Equal(0, AnimNmbr(npc));
        Assert.False(story.isCharacterOnStory());
        Host.Run(7.5f);
        // After a further 7.5 seconds the NPC is scaled to 0.8, and NPCLookAt reports that same
        // value for its direction scale.
        Assert.Equal(new Vector3(0.8f, 0.8f, 0.8f), npc.transform.localScale);
        Assert.Equal(0.8f, npc.GetComponent<NPCLookAt>().Get_Scale_For_Direction, 3);
    }

    [Fact]
    public void J13_GabeTalksUntilHeIsSelected()
    {
        GameObject gabe = null;
        World.Room(register: () => Event("SE020_SrSt_GabeTalk_0", 1), build: () =>
        {
            gabe = Tappable("SE020_SrSt_GabeTalk", 0, -4, "NPC");
            gabe.AddComponent<GabeStory>();
        });
        // Gabe starts with talk animation 50; once tapped and selected, he switches to 0.
        Assert.Equal(50, AnimNmbr(gabe));
        World.TapAt(gabe.transform.position + new Vector3(0, 1, 0));
        Host.Run(4);
        Assert.Equal(gabe, Object.FindObjectOfType<Story>().SelectedObject);
        Assert.Equal(0, AnimNmbr(gabe));
    }
}
