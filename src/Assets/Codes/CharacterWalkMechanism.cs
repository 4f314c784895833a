/*
 * Moves a NavMesh-agent character and keeps its sprite animation in step with that movement. Each
 * frame, one behaviour flag chosen by SetStateLogic becomes an Animator integer, an agent speed
 * and a sprite yaw, and the sprite is mirrored to match the walking direction. NavmeshToTarget
 * sends the agent toward a point published by the camera's Gesture_system; while the agent crosses
 * an off-mesh link, that link is held at a high cost and deactivated, then restored afterwards. A
 * room tour takes rooms from a static list of unlocked rooms, nearest first: Update_Room fills the
 * list, and each instance clones it through UpdateCharacterRoom, so Update_Room has to run first.
 * Two characters whose sprites face opposite ways and touch pause to talk.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class CharacterWalkMechanism : MonoBehaviour
{
    /// <summary>
    /// Matched against each CharacterInRoom.CharacterCode in getCharacterInRoom to choose this
    /// character's waypoint set.
    /// </summary>
    public string CharacterCode;
    public float SpeedWalking;
    public float SpeedLadder;
    /// <summary>
    /// Not serialized, so it must be assigned from code before Start runs, because Start reads
    /// RoomName from it.
    /// </summary>
    [System.NonSerialized] public Character character;

    GameObject walkingTargetRoom;
    /// <summary>
    /// Shared by every instance; Update_Room rebuilds it with unlocked rooms only.
    /// </summary>
    static GameObject[] allUnlockedRooms;
    /// <summary>
    /// This character's own working list, which shrinks as rooms are picked and is refilled from
    /// the static list once it is empty.
    /// </summary>
    GameObject[] characterUnlockedRooms;
    /// <summary>
    /// Length in seconds of the pause when two characters meet in OnTriggerEnter.
    /// </summary>
    float TimeSpentTalk = 3;
    NavMeshAgent agent;
    OffMeshLink offmeshlink;
    /// <summary>
    /// Holds the link's cost from before AcquireOffmeshLink raised it, so that ReleaseOffmeshLink
    /// can put it back.
    /// </summary>
    float oldLinkCost;
    private Camera GetCamera;
    private Renderer SPRITE;
    private Sprite_Behavior_State Set_Behavior;
    /// <summary>
    /// The sprite's x scale at Start; Check_Direction_Sprite keeps this size and changes only the
    /// sign to mirror the sprite.
    /// </summary>
    private float Get_Scale_For_Direction;

    private bool stayInThisRoom;
    private bool doingAnimation;
    private bool doingTalk;
    private bool isStopForTalking;
    /// <summary>
    /// SetStateLogic clears every flag before it sets the one that matches its argument, so
    /// Set_Animation normally sees a single true flag.
    /// </summary>
    public class Sprite_Behavior_State
    {
        public bool Idle1,Idle2, Walking, Typing, Ladder, Sitting,Talking;
    }
    private int AnimNmbr;
    private Animator animator;
    /// <summary>
    /// Progress through the current room's waypoints: -1 means the room's waypoints have not
    /// started; later it counts the waypoints reached.
    /// </summary>
    int inRoomTargetCount = -1;
    /// <summary>
    /// Finds the camera and the "SPRITE" child, then warps the agent to the saved room using the
    /// same (1,0,-5) offset that UpdateAgentDestination uses; Warp keeps the agent's internal
    /// position in step with the moved transform. If the name is not in the list, the first
    /// unlocked room is used instead, and an empty RoomName skips placement.
    /// </summary>
    void Start() {
        GetCamera = GameObject.Find("MainSet_camera").gameObject.GetComponent<Camera>();
        SPRITE = transform.Find("SPRITE").gameObject.GetComponent<Renderer>();
        animator = transform.Find("SPRITE").gameObject.GetComponent<Animator>();
        agent = GetComponent<NavMeshAgent>();

        if (!character.RoomName.Equals("")) {
            GameObject findRoom = FindRoom(character.RoomName);
            if (findRoom != null){
                agent.transform.position = findRoom.transform.position + new Vector3(1,0,-5);
                agent.Warp(agent.transform.position);
            }
            else
            {
                agent.transform.position = characterUnlockedRooms[0].transform.position + new Vector3(1, 0, -5);
                agent.Warp(agent.transform.position);
            }
        }
        Set_Behavior = new Sprite_Behavior_State();
        Set_Behavior.Idle1 = true;
        Get_Scale_For_Direction = SPRITE.gameObject.transform.localScale.x;
        offmeshlink = null;
    }
    /// <summary>
    /// The null guard means only the first call takes effect while on a link. A cost of 1000 and a
    /// deactivated link make other agents' paths avoid this link while it is occupied.
    /// </summary>
    void AcquireOffmeshLink()
    {
        if (offmeshlink == null)
        {
            offmeshlink = agent.currentOffMeshLinkData.offMeshLink;
            oldLinkCost = offmeshlink.costOverride;
            offmeshlink.costOverride = 1000;
            offmeshlink.activated = false;
        }
    }

    /// <summary>
    /// Puts back the saved cost and reactivates the link. The null guard makes repeated calls
    /// harmless, which allows both NavmeshToTarget and OnDestroy to call it freely.
    /// </summary>
    void ReleaseOffmeshLink()
    {
        if (offmeshlink != null)
        {
            offmeshlink.costOverride = oldLinkCost;
            offmeshlink.activated = true;
            offmeshlink = null;
        }
    }

    void OnDestroy()
    {
        // Stops a destroyed character from leaving its link disabled with the raised cost.
        ReleaseOffmeshLink();
    }

    public void UpdateCharacterRoom()
    {
        // Clones the array so that removing rooms from this character's list leaves the shared
        // static array unchanged.
        characterUnlockedRooms = (GameObject[])allUnlockedRooms.Clone();
    }

    public void setAgentDestination(Vector3 new_destination)
    {
        if (agent.isOnNavMesh)
        {
            Debug.Log("yeah");
            agent.destination = new_destination;
        }
    }

    void UpdateAgentDestination(GameObject newDestination)
    {
        if (agent.isOnNavMesh)
        {
            agent.destination = newDestination.transform.position + new Vector3(1, 0, -5);
        }
    }

    /// <summary>
    /// Refills the list once it is empty, then scans for the nearest room by straight-line distance
    /// and removes it. Repeated calls therefore visit every room before a refill. For example, with
    /// distances 4, 2 and 7, the second room is returned and the list keeps the first and third.
    /// </summary>
    GameObject FindAndDeleteClosestRoomFromArray()
    {
        if (characterUnlockedRooms.Length == 0)
        {
            UpdateCharacterRoom();
        }
        GameObject closestRoom = null;
        float closestRoomDistance = Mathf.Infinity;
        Vector3 characterPos = agent.transform.position;
        int closestRoomIndex = 0;

        for (int i = 0; i < characterUnlockedRooms.Length; i++)
        {
            float roomDistance = Vector3.Distance(characterPos, characterUnlockedRooms[i].transform.position);
            if (roomDistance < closestRoomDistance)
            {
                closestRoomDistance = roomDistance;
                closestRoom = characterUnlockedRooms[i];
                closestRoomIndex = i;
            }
        }
        RemoveAt(ref characterUnlockedRooms, closestRoomIndex);
        
        return closestRoom;
    }

    /// <summary>
    /// Matches by name and removes only the first matching entry.
    /// </summary>
    void FindAndDeleteRoom(GameObject deletingRoom)
    {
        for (int i = 0; i < characterUnlockedRooms.Length; i++)
        {
            if (deletingRoom.name == characterUnlockedRooms[i].name)
            {
                RemoveAt(ref characterUnlockedRooms,i);
                return;
            }
        }
    }

    /// <summary>
    /// Compares by GameObject name and returns null when no entry matches.
    /// </summary>
    GameObject FindRoom(string RoomName)
    {
        for (int i = 0; i < characterUnlockedRooms.Length; i++)
        {
            if (RoomName == characterUnlockedRooms[i].name)
            {
                return characterUnlockedRooms[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Shifts the later elements down one place, then shrinks the array; Array.Resize creates a new
    /// array, which is why the parameter is passed by ref. For example, [a,b,c] with index 0
    /// becomes [b,c,c] and then [b,c].
    /// </summary>
    public static void RemoveAt<T>(ref T[] arr, int index)
    {
        for (int i = index; i < arr.Length - 1; i++)
        {
            // moving elements downwards, to fill the gap at [index]
            arr[i] = arr[i + 1];
        }
        // finally, let's decrement Array's size by one
        System.Array.Resize(ref arr, arr.Length - 1);
    }

    /// <summary>
    /// Treats each child of "Room_Locations" as a room and reads its lock state from the first Room
    /// component under that child's first child. The array starts at childCount entries and is
    /// trimmed to the unlocked count, so 5 children with 2 locked leave 3 entries.
    /// </summary>
    public static void Update_Room()
    {
        GameObject rooms = GameObject.Find("Room_Locations");
        allUnlockedRooms = new GameObject[rooms.transform.childCount];
        int counter = 0;
        for (int i = 0; i < rooms.transform.childCount; i++)
        {
            if (!rooms.transform.GetChild(i).gameObject.transform.GetChild(0).GetComponentsInChildren<Room>()[0].isLocked)
            {
                allUnlockedRooms[counter] = rooms.transform.GetChild(i).gameObject;
                counter++;
            }
        }
        System.Array.Resize(ref allUnlockedRooms,counter);
    }

    // Update is called once per frame
    void Update()
    {
        // Runs first so that state changes made by navigation in this frame show in the next
        // frame's animation.
        Set_Animation();
        if (Set_Behavior.Walking)
        {
            Check_Direction_Sprite();
        }
        NavmeshToTarget();
    }
    /// <summary>
    /// Starts an open-ended talk: the loop keeps the agent stopped until PauseForTalking_Stop
    /// clears isStopForTalking.
    /// </summary>
    public void PauseForTalking_Start() {
        isStopForTalking = true;
        doingTalk = true;
        StartCoroutine(AnimationTalkLoop(CharacterAnimation.AnimationType.Talking));
    }
    public void PauseForTalking_Stop() {
        isStopForTalking = false;
        
    }
    /// <summary>
    /// The timed variant, used when characters meet. After timespent the agent resumes moving, but
    /// the Talking flag stays set until some later SetStateLogic call changes it.
    /// </summary>
    IEnumerator AnimationTalkLoop(CharacterAnimation.AnimationType behaviorType , float timespent)
    {
        isStopForTalking = true;
        doingTalk = true;
        agent.isStopped = true;
        SetStateLogic(behaviorType);
        yield return new WaitForSeconds(timespent);
        isStopForTalking = false;
        agent.isStopped = false;
        doingTalk = false;
    }
    /// <summary>
    /// Sets isStopped again on every frame, because other coroutines may clear it while the talk is
    /// still going on.
    /// </summary>
    IEnumerator AnimationTalkLoop(CharacterAnimation.AnimationType behaviorType)
    {
        agent.isStopped = true;
        SetStateLogic(behaviorType);
        while (isStopForTalking)
        {
            agent.isStopped = true;
            yield return null;
        }
        agent.isStopped = false;
        doingTalk = false;
    }

    /// <summary>
    /// Skipped while the agent is on an off-mesh link. A talk starts only when the product of the
    /// two sprites' x scales is negative, meaning they face opposite ways; for example, 1 × -1 =
    /// -1.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (agent != null && !agent.isOnOffMeshLink)
        {
            CharacterWalkMechanism opp = other.gameObject.GetComponent<CharacterWalkMechanism>();
            if (opp != null && (SPRITE.gameObject.transform.localScale.x * opp.SPRITE.gameObject.transform.localScale.x) < 0)
            {
                StartCoroutine(AnimationTalkLoop(CharacterAnimation.AnimationType.Talking, TimeSpentTalk));
            }
        }
    }

    void NavmeshToTarget() {
        // Looks up Gesture_system on each frame and does work only while fur_is_new_destination is
        // set; on arrival it clears that flag, so later frames do nothing until a new destination
        // arrives.
        Gesture_system GS = GameObject.Find("MainSet_camera").gameObject.GetComponent<Gesture_system>();
        if (GS.fur_is_new_destination)
        {
            Vector3 fur_destination = GS.fur_destination;
            setAgentDestination(fur_destination);

            if (agent.isOnOffMeshLink)
            {
                SetStateLogic(CharacterAnimation.AnimationType.Ladder);
                AcquireOffmeshLink();
            }
            else
            {
                ReleaseOffmeshLink();
                SetStateLogic(CharacterAnimation.AnimationType.Walking);
            }
            // The pathPending check keeps a path that is not yet computed, whose remainingDistance
            // can read 0, from counting as an arrival.
            if ((agent.remainingDistance <= agent.stoppingDistance) && (!agent.pathPending))
            {
                GS.fur_is_new_destination = false;
                SetStateLogic(CharacterAnimation.AnimationType.Idle1);
            }
        }
        
    }

    /// <summary>
    /// Drives the room tour and needs walkingTargetRoom to be set before it runs. On each arrival
    /// it either walks the room's waypoints or moves on to the next nearest room.
    /// </summary>
    void NavmeshToTargetLogic() {
        if (agent.isOnOffMeshLink)
        {
            SetStateLogic(CharacterAnimation.AnimationType.Ladder);
            AcquireOffmeshLink();
        }
        else
        {
            ReleaseOffmeshLink();
            SetStateLogic(CharacterAnimation.AnimationType.Walking);
        }
        if ((agent.remainingDistance <= agent.stoppingDistance) && (!agent.pathPending))
        {
          
            character.RoomName = walkingTargetRoom.name;
            CharacterInRoom charInRoom = getCharacterInRoom(walkingTargetRoom.transform.GetChild(0).GetComponentsInChildren<Room>()[0].Character_In_Room);
            // When the room has no CharacterInRoom entry for this character, it moves straight on
            // to the next room.
            if (charInRoom == null)
            {
                walkingTargetRoom = FindAndDeleteClosestRoomFromArray();
                UpdateAgentDestination(walkingTargetRoom);
                return;
            }
                
            if (walkingTargetRoom.transform.childCount > 0 && charInRoom.wayPoints.Length != 0)
            {
                // Example with 2 waypoints: at arrival in the room the count goes from -1 to 0 and
                // the agent heads to waypoint 0; arriving there raises the count to 1 and animates
                // waypoint 0, which then leads to waypoint 1. Once the count reaches 2, the check
                // fails, the count resets to -1 and the tour leaves the room.
                if (inRoomTargetCount < charInRoom.wayPoints.Length)
                {
                    stayInThisRoom = true;
                    if (inRoomTargetCount > -1)
                    {
                        inRoomTargetCount++;
                        doingAnimation = true;
                        StartCoroutine(AnimationLoop(charInRoom));
                    }else
                    {
                        inRoomTargetCount = 0;
                        agent.destination = charInRoom.wayPoints[inRoomTargetCount].wayPoint.transform.position;
                    }
                    
                }else
                {
                    stayInThisRoom = false;
                    inRoomTargetCount = -1;
                }
            }
            if (!stayInThisRoom)
            {
                walkingTargetRoom = FindAndDeleteClosestRoomFromArray();
                UpdateAgentDestination(walkingTargetRoom);
            }
        }
    }

    /// <summary>
    /// Falls back to the first entry when no CharacterCode matches.
    /// </summary>
    private CharacterInRoom getCharacterInRoom(CharacterInRoom[] chars)
    {
        for (int i = 0; i < chars.Length; i++)
        {
            if (chars[i].CharacterCode.Equals(CharacterCode))
            {
                return chars[i];
            }
        }
        return chars[0];
    }

    /// <summary>
    /// Uses index inRoomTargetCount-1 because the caller raised the count before starting this
    /// coroutine. Random.Range with int arguments excludes its upper bound, so any animation in the
    /// list can be picked. For example, with count 1 and 3 waypoints, it animates waypoint 0 and
    /// then heads to waypoint 1.
    /// </summary>
    IEnumerator AnimationLoop(CharacterInRoom charInRoom)
    {
        agent.isStopped = true;
        CharacterAnimation[] charAnimations = charInRoom.wayPoints[inRoomTargetCount - 1].animationList;
        int animIndex = Random.Range(0, charAnimations.Length);
        SetStateLogic(charAnimations[animIndex].selectedAnimationType);
        yield return new WaitForSeconds(charAnimations[animIndex].timespent);
        int nextWaypointCounter = (inRoomTargetCount + 1);
        if (nextWaypointCounter <= charInRoom.wayPoints.Length)
        {
            agent.destination = charInRoom.wayPoints[nextWaypointCounter-1].wayPoint.transform.position;
        }
        agent.isStopped = false;
        doingAnimation = false;
    }

    /// <summary>
    /// Later checks overwrite earlier ones, so if several flags were true the last one wins. Only
    /// Walking and Ladder change the agent's speed. The Animator is written only when its value
    /// differs.
    /// </summary>
    void Set_Animation() {
        if (Set_Behavior.Idle1)
        {
            AnimNmbr = 0;
            SetCharactorCamera(60);
        }
        if (Set_Behavior.Idle2)
        {
            AnimNmbr = 1;
            SetCharactorCamera(60);
        }
        if (Set_Behavior.Walking) {
            AnimNmbr = 10;
            agent.speed = SpeedWalking;
            SetCharactorCamera(60);
        }
        if (Set_Behavior.Typing)
        {
            AnimNmbr = 40;
            SetCharactorCamera(60);
        }
        if (Set_Behavior.Ladder)
        {
            AnimNmbr = 20;
            agent.speed = SpeedLadder;
            SetCharactorCamera(90);
        }
        if (Set_Behavior.Sitting)
        {
            AnimNmbr = 30;
            SetCharactorCamera(60);
        }
        if (Set_Behavior.Talking)
        {
            AnimNmbr = 50;
            SetCharactorCamera(60);
        }
        if (animator.GetInteger("AnimNmbr") != AnimNmbr)
        {
            animator.SetInteger("AnimNmbr", AnimNmbr);
        }
    }
    /// <summary>
    /// Positive desired z velocity gives a negative x scale; zero or negative velocity gives the
    /// positive stored scale.
    /// </summary>
    void Check_Direction_Sprite() {
        if (Set_Behavior.Walking) {
            if (agent.desiredVelocity.z > 0)
            {
                SPRITE.gameObject.transform.localScale = new Vector3(-Get_Scale_For_Direction, SPRITE.gameObject.transform.localScale.y, SPRITE.gameObject.transform.localScale.z);
            }
            else
            {
                SPRITE.gameObject.transform.localScale = new Vector3(Get_Scale_For_Direction, SPRITE.gameObject.transform.localScale.y, SPRITE.gameObject.transform.localScale.z);
            }
        }
    }
    private void SetStateLogic(CharacterAnimation.AnimationType animType)
    {
        Set_Behavior.Idle1 = false;
        Set_Behavior.Idle2 = false;
        Set_Behavior.Walking = false;
        Set_Behavior.Typing = false;
        Set_Behavior.Ladder = false;
        Set_Behavior.Sitting = false;
        Set_Behavior.Talking = false;
        if (animType == CharacterAnimation.AnimationType.Idle1)
        {
            Set_Behavior.Idle1 = true;
        }
        if (animType == CharacterAnimation.AnimationType.Idle2)
        {
            Set_Behavior.Idle2 = true;
        }
        if (animType == CharacterAnimation.AnimationType.Walking)
        {
            Set_Behavior.Walking = true;
        }
        if (animType == CharacterAnimation.AnimationType.Typing)
        {
            Set_Behavior.Typing = true;
        }
        if (animType == CharacterAnimation.AnimationType.Ladder)
        {
            Set_Behavior.Ladder = true;
        }
        if (animType == CharacterAnimation.AnimationType.Sitting)
        {
            Set_Behavior.Sitting = true;
        }
        if (animType == CharacterAnimation.AnimationType.Talking)
        {
            Set_Behavior.Talking = true;
        }
    }

    /// <summary>
    /// Sets the sprite's yaw to the camera's rotation.y minus the given value; callers pass 90 for
    /// Ladder and 60 for every other state.
    /// </summary>
    private void SetCharactorCamera(float Rotation)
    {
        SPRITE.transform.eulerAngles = new Vector3(0, GetCamera.transform.rotation.y - Rotation, 0);
    }
}
