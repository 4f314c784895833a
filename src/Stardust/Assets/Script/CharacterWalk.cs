/*
 * Moves a sprite character with a NavMeshAgent in response to taps that a Gesture_system publishes
 * each frame. It picks a destination from the tapped object's tag, chooses a walk, ladder or idle
 * animation while travelling, and on arrival hands the tapped object to Story as SelectedObject
 * and clears the gesture fields. Animation is kept as one-flag-at-a-time state in
 * Sprite_Behavior_State, written through SetStateLogic and turned each frame by Set_Animation into
 * the Animator's "AnimNmbr" integer and the agent speed. Facing is done by flipping the sign of
 * the sprite's x scale. A room-roaming path uses a static list of unlocked rooms built by
 * Update_Room, which must run before UpdateCharacterRoom copies it, and visits rooms nearest-first
 * with timed waypoint animations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class CharacterWalk : MonoBehaviour
{
    /// <summary>
    /// Matched against CharacterInRoom.CharacterCode in getCharacterInRoom to pick this character's
    /// waypoint set in a room.
    /// </summary>
    public string CharacterCode;
    /// <summary>
    /// Set every Update from SpeedWalking or SpeedRunning according to CharacterRun, then copied
    /// into agent.speed by Set_Animation for the walking and running states.
    /// </summary>
    private float SpeedCharacter;
    public float SpeedWalking = 1.0f;
    public float SpeedRunning = 2.0f;
    /// <summary>
    /// Agent speed applied by Set_Animation while the Ladder state is active.
    /// </summary>
    public float SpeedLadder;

    [HideInInspector]
    public bool CharacterRun;

    /// <summary>
    /// One flag per animation. SetStateLogic clears them all before setting one, so at most one is
    /// true after any call.
    /// </summary>
    public class Sprite_Behavior_State
    {
        public bool Idle1;
        public bool Idle2;
        public bool Walking;
        public bool Typing;
        public bool Ladder;
        public bool Sitting;
        public bool Talking;
        public bool WalkDown;
        public bool WalkUp;
        public bool Running;
    }
    [System.NonSerialized]
    public Character character;

    GameObject walkingTargetRoom;
    /// <summary>
    /// Shared by every CharacterWalk instance and rebuilt only by Update_Room.
    /// </summary>
    static GameObject[] allUnlockedRooms;
    /// <summary>
    /// This character's working copy: rooms are removed as they are chosen, and the copy is
    /// refilled from allUnlockedRooms once it is empty.
    /// </summary>
    GameObject[] characterUnlockedRooms;
    NavMeshAgent agent;
    /// <summary>
    /// The link currently being crossed, held disabled until ReleaseOffmeshLink, together with its
    /// original cost in oldLinkCost.
    /// </summary>
    private OffMeshLink offmeshlink;
    private float oldLinkCost;
    public static bool AutoPathProcess;
    private bool AutoPathToItemTarget;
    Camera GetCamera;
    Renderer SPRITE;
    Sprite_Behavior_State Set_Behavior;
    /// <summary>
    /// Starting x scale of the sprite. The facing methods write either this value, labelled "Left",
    /// or its negation, labelled "Right".
    /// </summary>
    float Get_Scale_For_Direction;
    /// <summary>
    /// Seconds the timed talk pause lasts when two characters meet face to face.
    /// </summary>
    private float TimeSpentTalk = 3f;
    private bool stayInThisRoom;
    private bool doingAnimation;
    private bool doingTalk;
    private bool isStopForTalking;
    [HideInInspector]
    public string CharacterLookSide;
    public float DistanceFromItem = 1f;

    /// <summary>
    /// -1 means the waypoints of the current room have not been started. Otherwise it counts the
    /// waypoints reached.
    /// </summary>
    private int inRoomTargetCount = -1;

    /// <summary>
    /// Value written to the Animator integer parameter "AnimNmbr", only when it differs from the
    /// current one.
    /// </summary>
    private int AnimNmbr;
    Animator animator;
    public DroidInvWalk droidInvWalk;
    private Gesture_system gesture_System;
    private UnityEngine.SceneManagement.Scene CurrentScene;
    /// <summary>
    /// True while travelling to a gesture destination. It gates the per-frame animation,
    /// WrongDirection and arrival checks in NavmeshToTarget.
    /// </summary>
    private bool isWalking;

    /// <summary>
    /// Objects are found by scene name here. SPRITE must be cached before its scale is read, and
    /// SpecialCase must run after Get_Scale_For_Direction is set because it writes a flipped scale.
    /// </summary>
    void Start() {
        gesture_System = FindObjectOfType<Gesture_system>();

        GetCamera = GameObject.Find("MainSet_camera").gameObject.GetComponent<Camera>();
        SPRITE = transform.Find("SPRITE").gameObject.GetComponent<Renderer>();
        animator = transform.Find("SPRITE").gameObject.GetComponent<Animator>();
        agent = GetComponent<NavMeshAgent>();
        Set_Behavior = new Sprite_Behavior_State();
        Set_Behavior.Idle1 = true;
        Get_Scale_For_Direction = SPRITE.gameObject.transform.localScale.x;
        offmeshlink = null;
        AutoPathProcess = false;
        CharacterRun = false;
        AutoPathToItemTarget = false;
        // A negative starting scale is recorded as facing Left, otherwise Right.
        if(Get_Scale_For_Direction < 0) { CharacterLookSide = "Left"; } 
        else { CharacterLookSide = "Right"; }
        // Falls back to a scene lookup by object name when no DroidInvWalk was assigned in the
        // inspector.
        if (droidInvWalk == null) { droidInvWalk = GameObject.Find("Chr030_Drd_AI_WalkPath").GetComponent<DroidInvWalk>(); }
        SpecialCase();
        CurrentScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
    }

    /// <summary>
    /// The null guard makes repeated calls on each frame of a crossing grab the link only once.
    /// Raising the cost to 1000 and deactivating the link keeps path planning away from it until
    /// ReleaseOffmeshLink restores both.
    /// </summary>
    void AcquireOffmeshLink()
    {
        if(offmeshlink == null)
        {
            offmeshlink = agent.currentOffMeshLinkData.offMeshLink;
            oldLinkCost = offmeshlink.costOverride;
            offmeshlink.costOverride = 1000;
            offmeshlink.activated = false;
        }
    }

    /// <summary>
    /// Restores the saved cost and reactivates the link, then forgets it so the next crossing can
    /// acquire a new one.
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
        // Releases any held link so that a destroyed character does not leave a link permanently
        // disabled.
        ReleaseOffmeshLink();
    }

    public void UpdateCharacterRoom() {
        // Clone gives this instance its own array, so removing rooms never shrinks the shared
        // static list.
        characterUnlockedRooms = (GameObject[])allUnlockedRooms.Clone();
    }

    public void setAgentDestination(Vector3 new_destination) {
        if (agent.isOnNavMesh) {
            agent.destination = new_destination;
        }
    }

    void UpdateAgentDestination(GameObject newDestination)
    {
        if (agent.isOnNavMesh)
        {
            // Aims at a fixed offset of (1, 0, -5) from the room object's position, not at the
            // position itself.
            agent.destination = newDestination.transform.position + new Vector3(1, 0, -5);
        }
    }

    /// <summary>
    /// Refills the list when it is empty, scans it for the room nearest the agent, removes it and
    /// returns it. Example: rooms at distances 4, 2 and 7 give index 1, so the middle room is
    /// returned and the list becomes the other two.
    /// </summary>
    GameObject FindAndDeleteClosestRoomFromArray() 
    {
        if(characterUnlockedRooms.Length == 0) {
            UpdateCharacterRoom();
        }

        GameObject MinObj = null;
        float minDist = Mathf.Infinity;
        Vector3 currentPos = this.agent.transform.position;
        int deletingIndex = 0;
        for (int a = 0; a < characterUnlockedRooms.Length; a++) 
        {
            float dist = Vector3.Distance(currentPos, characterUnlockedRooms[a].transform.position);
            if (dist < minDist) {
                minDist = dist;
                MinObj = characterUnlockedRooms[a];
                deletingIndex = a;
            }
        }
        RemoveAt(ref characterUnlockedRooms, deletingIndex);
        return MinObj;
    }

    /// <summary>
    /// Matches by name, removes only the first match and does nothing if no room matches.
    /// </summary>
    void FindAndDeleteRoom(GameObject deletingRoom) 
    {
        for (int a = 0; a < characterUnlockedRooms.Length; a++) 
        {
            if (deletingRoom.name == characterUnlockedRooms[a].name) {
                RemoveAt(ref characterUnlockedRooms, a);
                return;
            }
        }
    }

    /// <summary>
    /// Returns the first unlocked room with this exact name, or null.
    /// </summary>
    GameObject FindRoom(string RoomName) {
        for (int a = 0; a < characterUnlockedRooms.Length; a++) {
            if (RoomName == characterUnlockedRooms[a].name) {
                return characterUnlockedRooms[a];
            }
        }
        return null;
    }

    /// <summary>
    /// Shifts the later elements down one place, then shrinks the array by one. Example: [A,B,C]
    /// with index 0 becomes [B,C,C] and then [B,C]. The ref parameter is needed because Resize
    /// replaces the array instance.
    /// </summary>
    public static void RemoveAt<T>(ref T[] arr, int index)
    {
        for (int a = index; a < arr.Length - 1; a++) 
        {
            // moving elements downwards, to fill the gap at [index]
            arr[a] = arr[a + 1];
        }
        // finally, let's decrement Array's size by one
        System.Array.Resize(ref arr, arr.Length - 1);
    }

    /// <summary>
    /// Each child of "Room_Locations" is expected to have a first child holding at least one Room
    /// component. The first Room found decides whether the child is locked.
    /// </summary>
    public static void Update_Room()
    {
        GameObject theLocationFolder = GameObject.Find("Room_Locations");
        // The array is sized for every child, filled compactly with the unlocked ones and then
        // shrunk. Example: 5 children with 2 locked leave 3 entries in child order.
        allUnlockedRooms = new GameObject[theLocationFolder.transform.childCount];
        int newRoomIndex = 0;

        for (int a=0; a<theLocationFolder.transform.childCount; a++) 
        {
            if (!theLocationFolder.transform.GetChild(a).gameObject.transform.GetChild(0).GetComponentsInChildren<Room>()[0].isLocked)
            {
                allUnlockedRooms[newRoomIndex] = theLocationFolder.transform.GetChild(a).gameObject;
                newRoomIndex++;
            }
        }
        System.Array.Resize(ref allUnlockedRooms, newRoomIndex);
    }

    /// <summary>
    /// Set_Animation applies the state and speed chosen on the previous frame before
    /// NavmeshToTarget picks new ones, so a state or speed change reaches the Animator and agent
    /// one frame later.
    /// </summary>
    void Update()
    {
        Set_Animation();

        // Velocity-based facing runs only in the Walking or Running state. WalkDown, WalkUp,
        // Ladder and idle states keep the current flip.
        if (Set_Behavior.Walking == false)
        {
            if (Set_Behavior.Running == false)
            {
                
            }
            else
            {
                Check_Direction_Sprite();
            }
        }
        else
        {
            Check_Direction_Sprite();
        }

        NavmeshToTarget();

        if (CharacterRun == false)
        {
            this.SpeedCharacter = this.SpeedWalking;
        }
        else
        {
            this.SpeedCharacter = this.SpeedRunning;
        }

        if(FindObjectOfType<Story>().EventIsActive)
        {
            this.transform.position = this.transform.position;
        }
    }

    /// <summary>
    /// The talk lasts until PauseForTalking_Stop clears isStopForTalking. The untimed
    /// AnimationTalkLoop holds the agent stopped every frame until then.
    /// </summary>
    public void PauseForTalking_Start()
    {
        isStopForTalking = true;
        doingTalk = true;
        StartCoroutine(AnimationTalkLoop(CharacterAnimation.AnimationType.Talking));
    }

    public void PauseForTalking_Stop()
    {
        isStopForTalking = false;
    }
    
    /// <summary>
    /// Timed variant started by OnTriggerEnter. The animation state is left as Talking afterwards,
    /// until the next SetStateLogic call replaces it.
    /// </summary>
    IEnumerator AnimationTalkLoop(CharacterAnimation.AnimationType behaviorType, float timespent)
    {
        isStopForTalking = true;
        doingTalk = true;
        this.agent.isStopped = true;
        SetStateLogic(behaviorType);
        yield return new WaitForSeconds(timespent);
        isStopForTalking = false;
        this.agent.isStopped = false;
        doingTalk = false;
    }
    /// <summary>
    /// Re-asserts isStopped every frame, so nothing else can restart the agent while the talk flag
    /// is set.
    /// </summary>
    IEnumerator AnimationTalkLoop(CharacterAnimation.AnimationType behaviorType)
    {
        this.agent.isStopped = true;
        SetStateLogic(behaviorType);
        while (isStopForTalking)
        {
            this.agent.isStopped = true;
            yield return null;
        }
        this.agent.isStopped = false;
        doingTalk = false;
    }
    

    /// <summary>
    /// Ignored while the agent is crossing an off-mesh link, so a ladder crossing is never
    /// interrupted by a talk.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (this.agent != null)
        {
            if (agent.isOnOffMeshLink)
            {
                return;
            }
            CharacterWalk otherCharacter = other.gameObject.GetComponent<CharacterWalk>();
            if (otherCharacter != null)
            {
                //if sprite looking at this character
                if (this.SPRITE.gameObject.transform.localScale.x *otherCharacter.SPRITE.gameObject.transform.localScale.x < 0)
                {
                    //talk
                    StartCoroutine(AnimationTalkLoop(CharacterAnimation.AnimationType.Talking, TimeSpentTalk));
                }
                
            }
            
        }
    }

    /// <summary>
    /// Does nothing until the gesture system flags a new destination. It then sets a target from
    /// the tapped object's tag once per frame and keeps checking progress while isWalking is true.
    /// </summary>
    void NavmeshToTarget()
    {
        if (gesture_System.fur_is_new_destination) {
            Vector3 target = transform.position;
            if (gesture_System.fur_hit_GameObject != null) {
                // && binds tighter than ||, so any NPC qualifies, while an Item qualifies only if
                // its name lacks "WrongDirection".
                if (gesture_System.fur_hit_GameObject.tag.Equals("Item") && !gesture_System.fur_hit_GameObject.name.Contains("WrongDirection") || gesture_System.fur_hit_GameObject.tag.Equals("NPC")) {

                    // if the object has a renderer to get the transform from
                    if (gesture_System.fur_hit_GameObject.GetComponentInChildren<Renderer>()) {
                        

                        // Aims at the centre of the first child renderer's bounds rather than the
                        // object's pivot.
                        target = gesture_System.fur_hit_GameObject.GetComponentInChildren<Renderer>().bounds.center;



                        // Except for doors, the target is pulled DistanceFromItem toward the
                        // character's side along z. Example: character at z=10, item centre at
                        // z=4, distance 1 gives a target z of 5.
                        if (!gesture_System.fur_hit_GameObject.name.Contains("Door"))
                        {
                            if (transform.position.z > target.z)
                            {
                                target.z += DistanceFromItem;
                            }
                            else
                            {
                                target.z -= DistanceFromItem;
                            }
                        }

                        setAgentDestination(target);
                        this.agent.isStopped = false;

                        isWalking = true;
                        AutoPathToItemTarget = false;
                    } else {
                        // A tapped Item or NPC with no renderer gives no target, so the character
                        // idles in place.
                        SetStateLogic(CharacterAnimation.AnimationType.Idle1);
                        this.agent.isStopped = true;

                        isWalking = false;
                        AutoPathToItemTarget = false;
                    }
                    

                } else if (gesture_System.fur_hit_GameObject.tag.Equals("Item_Msg"))
                {
                    // Item_Msg objects are handled at once without walking. The scene-name check
                    // routes them to the story-specific handler.
                    if (CurrentScene.name.Contains("StrtStart"))
                    {
                        CraneStory_ItemMsg_Tag();
                    } else
                    {
                        ItemMsgManageBase();
                    }



                } else if (gesture_System.fur_hit_GameObject.tag.Equals("Item_Target"))
                {
                    // Item_Target objects send the character to the separate Target object they
                    // reference, not to themselves.
                    target = gesture_System.fur_hit_GameObject.GetComponent<ItemTargetTag_AddTarget>().Target.transform.position;
                    setAgentDestination(target);
                    this.agent.isStopped = false;

                    isWalking = true;
                    AutoPathToItemTarget = true;
                } else
                {
                    // Any other tapped object uses the raw tap point from the gesture system.
                    target = gesture_System.fur_destination;
                    setAgentDestination(target);
                    this.agent.isStopped = false;

                    isWalking = true;
                    AutoPathToItemTarget = false;
                }
            }

            if (isWalking)
            {
                if (agent.isOnOffMeshLink)
                {
                    SetStateLogic(CharacterAnimation.AnimationType.Ladder);
                    AcquireOffmeshLink();
                }
                else
                {
                    ReleaseOffmeshLink();

                    // Movement mostly along negative x, with |z| under 0.5, shows WalkDown, and
                    // mostly along positive x shows WalkUp. Anything else shows Walking or
                    // Running. Example: desired velocity (-1, 0, 0.2) gives WalkDown.
                    if (agent.desiredVelocity.x<-0.5f && agent.desiredVelocity.z > -0.5f && agent.desiredVelocity.z < 0.5f)
                    {
                        SetStateLogic(CharacterAnimation.AnimationType.WalkDown);
                    } else if (agent.desiredVelocity.x > 0.5f && agent.desiredVelocity.z > -0.5f && agent.desiredVelocity.z < 0.5f)
                    {
                        SetStateLogic(CharacterAnimation.AnimationType.WalkUp);
                    }
                    else if (CharacterRun == false)
                    {
                        SetStateLogic(CharacterAnimation.AnimationType.Walking);
                    }
                    else
                    {
                        SetStateLogic(CharacterAnimation.AnimationType.Running);
                    }
                }
                // Stops the walk when the character comes within 1.5 units of the bounds of an
                // Item named with "WrongDirection", but only if the tapped object is itself such
                // an item.
                GameObject[] TriggerObjects = GameObject.FindGameObjectsWithTag("Item");
                foreach (GameObject item in TriggerObjects) {
                    if (item.name.Contains("WrongDirection")) {
                        if (Vector3.Distance(item.GetComponent<Collider>().ClosestPointOnBounds(transform.position),
                            transform.position) <= 1.5f 
                            && gesture_System.fur_hit_GameObject.name.Contains("WrongDirection")) {
                            Debug.Log("Wrong Direction");
                            GameObject.Find("Story").gameObject.GetComponent<Story>().SelectedObject = gesture_System.fur_hit_GameObject;
                            this.agent.isStopped = true;
                            gesture_System.fur_is_new_destination = false;
                            gesture_System.fur_hit_GameObject = null;
                            gesture_System.FirstTouchObj = null;
                            gesture_System.DragStatus = true;
                            target = transform.position;
                            SetStateLogic(CharacterAnimation.AnimationType.Idle1);

                            isWalking = false;
                            break;
                        }
                    }
                }

                // The pathPending check keeps a stale remainingDistance, which can read 0 right
                // after a destination is set, from counting as arrival.
                if (agent.remainingDistance <= agent.stoppingDistance && !agent.pathPending)
                {
                    if (gesture_System.fur_hit_GameObject != null) {
                        // if what was clicked was an item
                        if (gesture_System.fur_hit_GameObject.tag.Equals("Item") || gesture_System.fur_hit_GameObject.tag.Equals("NPC")) {
                            // Turns to face the item by comparing z positions, then hands it to
                            // Story and clears the hit object so the reset below starts from
                            // nothing tapped.
                            Check_Direction_new_destination(gesture_System.fur_hit_GameObject);
                            Debug.Log("item selected: " + gesture_System.fur_hit_GameObject.name);


                            GameObject.Find("Story").gameObject.GetComponent<Story>().SelectedObject = gesture_System.fur_hit_GameObject;

                            target = gesture_System.fur_hit_GameObject.transform.position;

                            gesture_System.fur_hit_GameObject = null;
                            
                            gesture_System.FirstTouchObj = null;
                        } else if(gesture_System.fur_hit_GameObject.tag.Equals("Item_Target"))
                        {
                            SetStateLogic(CharacterAnimation.AnimationType.Idle1);
                            // Faces the side the Item_Target asks for, then runs the
                            // story-specific or default selection.
                            if (gesture_System.fur_hit_GameObject.GetComponent<ItemTargetTag_AddTarget>().LookAtSide
                                == ItemTargetTag_AddTarget.Side.Right)
                            {
                                Check_Direction_Sprite("Right");
                            } else
                            {
                                Check_Direction_Sprite("Left");
                            }

                            if (CurrentScene.name.Contains("StrtStart"))
                            {
                                CraneStory_ItemTarget_Tag();
                            }
                            else
                            {
                                ItemTargetManageBase();
                            }
                        }
                        
                    }
                    // Runs for every arrival regardless of tag: clears the gesture request,
                    // re-enables dragging, idles and stops the agent.
                    gesture_System.fur_is_new_destination = false;
                    gesture_System.fur_hit_GameObject = null;
                    gesture_System.FirstTouchObj = null;
                    gesture_System.DragStatus = true;
                    SetStateLogic(CharacterAnimation.AnimationType.Idle1);

                    isWalking = false;
                    this.agent.isStopped = true;
                }
            }
        }
    }

    /// <summary>
    /// Room-roaming step. On each arrival it records the room, then either advances through this
    /// character's waypoints or moves on to the nearest unvisited room.
    /// </summary>
    void NavmeshToTargetLogic()
    {
        if (agent.isOnOffMeshLink)
        {
            SetStateLogic(CharacterAnimation.AnimationType.Ladder);
            AcquireOffmeshLink();
        } else
        {
            ReleaseOffmeshLink();
            SetStateLogic(CharacterAnimation.AnimationType.Walking);
        }

        if (agent.remainingDistance <= agent.stoppingDistance && !agent.pathPending) {
            character.RoomName = walkingTargetRoom.name;

            // Reads the Room under the room's first child and picks this character's entry from
            // its Character_In_Room list.
            CharacterInRoom charInRoom = getCharacterInRoom(walkingTargetRoom.transform.GetChild(0).GetComponentsInChildren<Room>()[0].Character_In_Room);
            if (charInRoom == null) {
                walkingTargetRoom = FindAndDeleteClosestRoomFromArray();
                UpdateAgentDestination(walkingTargetRoom);
                return;
            }

            if (walkingTargetRoom.transform.childCount > 0 && charInRoom.wayPoints.Length != 0) 
            {
                // Trace with 2 waypoints: on reaching the room the count goes from -1 to 0 and the
                // agent heads to waypoint 0. Each later arrival increments the count and plays
                // that waypoint's animation. Once the count equals 2 the room is left and the
                // count returns to -1.
                if (inRoomTargetCount < charInRoom.wayPoints.Length) {
                    stayInThisRoom = true;
                    if (inRoomTargetCount > -1) {
                        inRoomTargetCount++;
                        doingAnimation = true;
                        StartCoroutine(AnimationLoop(charInRoom));
                        return;
                    } else {
                        inRoomTargetCount = 0;
                        agent.destination = charInRoom.wayPoints[inRoomTargetCount].wayPoint.transform.position;
                    }
                } else {
                    stayInThisRoom = false;
                    inRoomTargetCount = -1;
                }
            }

            if (!stayInThisRoom) {
                walkingTargetRoom = FindAndDeleteClosestRoomFromArray();
                UpdateAgentDestination(walkingTargetRoom);
            }
        }
    }



    /// <summary>
    /// Returns the first entry whose code matches CharacterCode, and otherwise the first entry of
    /// the array.
    /// </summary>
    CharacterInRoom getCharacterInRoom(CharacterInRoom[] chars) {
        for (int a = 0; a < chars.Length; a++) {
            if (chars[a].CharacterCode.Equals(CharacterCode)) {
                return chars[a];
            }
        }
        return chars[0];
    }

    /// <summary>
    /// inRoomTargetCount has already been incremented, so index inRoomTargetCount - 1 is the
    /// waypoint just reached.
    /// </summary>
    IEnumerator AnimationLoop(CharacterInRoom charInRoom) {
        this.agent.isStopped = true;
        CharacterAnimation[] animList = charInRoom.wayPoints[inRoomTargetCount - 1].animationList;
        // Random.Range with int arguments excludes the maximum, so any entry of animList can be
        // picked.
        int animIndex = Random.Range(0, animList.Length);
        SetStateLogic(animList[animIndex].selectedAnimationType);
        float waitTime = animList[animIndex].timespent;
        yield return new WaitForSeconds(waitTime);
        int nextInRoomTargetCount = inRoomTargetCount + 1;
        // Sets the next waypoint only if one exists. After the last waypoint the destination stays
        // where the agent already is.
        if (nextInRoomTargetCount <= charInRoom.wayPoints.Length) {
            agent.destination = charInRoom.wayPoints[nextInRoomTargetCount - 1].wayPoint.transform.position;
        }
        this.agent.isStopped = false;
        doingAnimation = false;
    }

    /// <summary>
    /// The flags are checked in order and the last true one wins, though SetStateLogic normally
    /// leaves only one set. Moving states set agent.speed, Ladder uses SpeedLadder, and the other
    /// states leave the speed unchanged.
    /// </summary>
    void Set_Animation() {
        if (Set_Behavior.Idle1 == true) {
            AnimNmbr = 0;
        }
        if (Set_Behavior.Idle2 == true) {
            AnimNmbr = 1;
        }
        if (Set_Behavior.Walking == true) {
            AnimNmbr = 10;
            this.agent.speed = this.SpeedCharacter;
        }
        if (Set_Behavior.Typing == true) {
            AnimNmbr = 40;
            // Typing also rotates the sprite on every frame it is active.
            SetCharactorCamera(60);
        }
        if (Set_Behavior.Ladder == true) {
            AnimNmbr = 20;
            this.agent.speed = this.SpeedLadder;
        }
        if (Set_Behavior.Sitting == true) {
            AnimNmbr = 30;
        }
        if (Set_Behavior.Talking == true) {
            AnimNmbr = 50;
        }
        if (Set_Behavior.WalkDown == true) {
            AnimNmbr = 12;
            this.agent.speed = this.SpeedCharacter;
        }
        if (Set_Behavior.WalkUp == true) {
            AnimNmbr = 14;
            this.agent.speed = this.SpeedCharacter;
        }
        if (Set_Behavior.Running == true) {
            AnimNmbr = 16;
            this.agent.speed = this.SpeedCharacter;
        }

        if (animator.GetInteger("AnimNmbr") != AnimNmbr) {
            animator.SetInteger("AnimNmbr", AnimNmbr);
        }
    }

    void Check_Direction_Sprite() {
        // Negative z velocity writes the negated scale and "Right". Zero or positive writes the
        // original scale and "Left", so a standing agent counts as Left.
        if (this.agent.desiredVelocity.z < 0)
        {
            SPRITE.gameObject.transform.localScale = new Vector3(-Get_Scale_For_Direction, SPRITE.gameObject.transform.localScale.y, SPRITE.gameObject.transform.localScale.z);
            CharacterLookSide = "Right";
        }
        else
        {
            SPRITE.gameObject.transform.localScale = new Vector3(Get_Scale_For_Direction, SPRITE.gameObject.transform.localScale.y, SPRITE.gameObject.transform.localScale.z);
            CharacterLookSide = "Left";
        }
    }

    void Check_Direction_Sprite(string side) {
        
        // Any value other than "Right" is treated as Left.
        if (side == "Right") {
            SPRITE.gameObject.transform.localScale = new Vector3(-Get_Scale_For_Direction, SPRITE.gameObject.transform.localScale.y, SPRITE.gameObject.transform.localScale.z);
            CharacterLookSide = "Right";
        } else {
            SPRITE.gameObject.transform.localScale = new Vector3(Get_Scale_For_Direction, SPRITE.gameObject.transform.localScale.y, SPRITE.gameObject.transform.localScale.z);
            CharacterLookSide = "Left";
        }
    }

    void Check_Direction_new_destination(GameObject item)
    {
        // Faces Right when the item lies at a lower z than the character, otherwise Left.
        if (this.transform.position.z > item.transform.position.z)
        {
            SPRITE.gameObject.transform.localScale = new Vector3(-Get_Scale_For_Direction, SPRITE.gameObject.transform.localScale.y, SPRITE.gameObject.transform.localScale.z);
            CharacterLookSide = "Right";
        }
        else
        {
            SPRITE.gameObject.transform.localScale = new Vector3(Get_Scale_For_Direction, SPRITE.gameObject.transform.localScale.y, SPRITE.gameObject.transform.localScale.z);
            CharacterLookSide = "Left";
        }
    }

    void Check_Direction_Item_Msg(GameObject item) {
        // Uses the same z comparison as Check_Direction_new_destination, for Item_Msg objects.
        if (this.transform.position.z > item.transform.position.z) {
            SPRITE.gameObject.transform.localScale = new Vector3(-Get_Scale_For_Direction, SPRITE.gameObject.transform.localScale.y, SPRITE.gameObject.transform.localScale.z);
            CharacterLookSide = "Right";
        } else {
            SPRITE.gameObject.transform.localScale = new Vector3(Get_Scale_For_Direction, SPRITE.gameObject.transform.localScale.y, SPRITE.gameObject.transform.localScale.z);
            CharacterLookSide = "Left";
        }
    }

    /// <summary>
    /// Clears every flag first so that exactly one state remains. A type not listed leaves all
    /// flags false, and Set_Animation then keeps the previous AnimNmbr.
    /// </summary>
    void SetStateLogic(CharacterAnimation.AnimationType animType) {
        Set_Behavior.Idle1 = false;
        Set_Behavior.Idle2 = false;
        Set_Behavior.Walking = false;
        Set_Behavior.Typing = false;
        Set_Behavior.Ladder = false;
        Set_Behavior.Sitting = false;
        Set_Behavior.Talking = false;
        Set_Behavior.WalkDown = false;
        Set_Behavior.WalkUp = false;
        Set_Behavior.Running = false;

        if (animType == CharacterAnimation.AnimationType.Idle1) {
            Set_Behavior.Idle1 = true;
            return;
        }
        if (animType == CharacterAnimation.AnimationType.Idle2) {
            Set_Behavior.Idle2 = true;
            return;
        }
        if (animType == CharacterAnimation.AnimationType.Walking) {
            Set_Behavior.Walking = true;
            return;
        }
        if (animType == CharacterAnimation.AnimationType.Typing) {
            Set_Behavior.Typing = true;
            return;
        }
        if (animType == CharacterAnimation.AnimationType.Ladder) {
            Set_Behavior.Ladder = true;
            return;
        }
        if (animType == CharacterAnimation.AnimationType.Sitting) {
            Set_Behavior.Sitting = true;
            return;
        }
        if (animType == CharacterAnimation.AnimationType.Talking) {
            Set_Behavior.Talking = true;
            return;
        }
        if (animType == CharacterAnimation.AnimationType.WalkDown) {
            Set_Behavior.WalkDown = true;
            return;
        }
        if (animType == CharacterAnimation.AnimationType.WalkUp) {
            Set_Behavior.WalkUp = true;
            return;
        }
        if (animType == CharacterAnimation.AnimationType.Running) {
            Set_Behavior.Running = true;
            return;
        }
    }

    void SetCharactorCamera(float Rotation) {
        // Replaces the sprite's rotation with a y-only Euler angle taken from the camera
        // rotation's y value minus Rotation, with x and z set to zero.
        SPRITE.transform.eulerAngles =
             new Vector3(0, GetCamera.transform.rotation.y - Rotation, 0);
    }

    /// <summary>
	/// SpecialCase Method
	/// </summary>
    void SpecialCase() {
        // At story point 0, in an active scene whose name contains the given text, the sprite
        // starts with the negated scale, facing Right.
        if (FindObjectOfType<StatQuo>().StoryPoint == 0) {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("RmFur")) {
                SPRITE.gameObject.transform.localScale = new Vector3(-Get_Scale_For_Direction, SPRITE.gameObject.transform.localScale.y, SPRITE.gameObject.transform.localScale.z);
                CharacterLookSide = "Right";
            }
        }
    }

    /// <summary>
    /// Completes an Item_Msg tap in place: faces the object, selects it in Story, clears the
    /// gesture request and leaves the character idle and stopped.
    /// </summary>
    void ItemMsgManageBase() 
    {
        Check_Direction_Item_Msg(gesture_System.fur_hit_GameObject);
        Debug.Log("item_msg selected: " + gesture_System.fur_hit_GameObject.name);


        GameObject.Find("Story").gameObject.GetComponent<Story>().SelectedObject = gesture_System.fur_hit_GameObject;

        gesture_System.fur_is_new_destination = false;
        gesture_System.fur_hit_GameObject = null;
        
        gesture_System.FirstTouchObj = null;
        gesture_System.DragStatus = true;
        SetStateLogic(CharacterAnimation.AnimationType.Idle1);
        this.agent.isStopped = true;

        isWalking = false;
        AutoPathToItemTarget = false;
    }

    /// <summary>
    /// Only selects the object and clears the hit fields. It runs inside the arrival block of
    /// NavmeshToTarget, which performs the rest of the reset straight after.
    /// </summary>
    void ItemTargetManageBase()
    {
        Debug.Log("item selected: " + gesture_System.fur_hit_GameObject.name);


        GameObject.Find("Story").gameObject.GetComponent<Story>().SelectedObject = gesture_System.fur_hit_GameObject;

        gesture_System.fur_hit_GameObject = null;

        gesture_System.FirstTouchObj = null;
        AutoPathToItemTarget = false;
    }

    /// <summary>
    /// Public form of the arrival reset, for callers outside the walking logic.
    /// </summary>
    public void ResetToIdle()
    {
        gesture_System.fur_is_new_destination = false;
        gesture_System.fur_hit_GameObject = null;

        gesture_System.FirstTouchObj = null;
        gesture_System.DragStatus = true;
        SetStateLogic(CharacterAnimation.AnimationType.Idle1);

        isWalking = false;
        this.agent.isStopped = true;
    }

    void CraneStory_ItemMsg_Tag()
    {
        // When the droid holds none of the three story items, the object is handled as an ordinary
        // message. Otherwise the character only stops and idles, with nothing selected and the
        // gesture fields left as they are.
        if (gesture_System.fur_hit_GameObject.name.Equals("SE030_JkYd_Whale"))
        {
            CraneStreetStory story = FindObjectOfType<CraneStreetStory>();
            if (!DroidInvWalk.FindItemInDroid(story.IntakeName)
                && !DroidInvWalk.FindItemInDroid(story.FilterName)
                && !DroidInvWalk.FindItemInDroid(story.GearName))
            {
                Debug.Log("No items for Crane story puzzles.");
                ItemMsgManageBase();
            } else
            {
                Debug.Log("Crane story puzzles.");
                SetStateLogic(CharacterAnimation.AnimationType.Idle1);
                this.agent.isStopped = true;

                isWalking = false;
                AutoPathToItemTarget = false;
            }
            Debug.Log("(Crane) All item complete: " + story.ItemCollectComplete());
        }
        else
        {
            ItemMsgManageBase();
        }
    }

    void CraneStory_ItemTarget_Tag()
    {
        // Same item test as the Item_Msg version. When at least one item is held it calls
        // DroidStory.CraneStoryTouch instead of selecting the object. The calling arrival block
        // then clears the gesture fields.
        if (gesture_System.fur_hit_GameObject.name.Equals("SE030_JkYd_Whale"))
        {
            CraneStreetStory story = FindObjectOfType<CraneStreetStory>();
            if (!DroidInvWalk.FindItemInDroid(story.IntakeName)
                && !DroidInvWalk.FindItemInDroid(story.FilterName)
                && !DroidInvWalk.FindItemInDroid(story.GearName))
            {
                Debug.Log("No items for Crane story puzzles.");
                ItemTargetManageBase();
            }
            else
            {
                DroidStory droid = FindObjectOfType<DroidStory>();
                droid.CraneStoryTouch();

                Debug.Log("Crane story puzzles.");
                SetStateLogic(CharacterAnimation.AnimationType.Idle1);
                this.agent.isStopped = true;

                isWalking = false;
                AutoPathToItemTarget = false;
            }
            Debug.Log("(Crane) All item complete: " + story.ItemCollectComplete());
        }
        else
        {
            ItemTargetManageBase();
        }
    }
}
