/*
 * Drives a companion droid that walks a NavMesh beside the player character, fetches items and
 * hands carried items to NPCs. The carried inventory lives in the StatQuo list DroidItemCarrying,
 * and the item objects stacked under ItemCollectPoint are rebuilt from that list. Each frame
 * Update picks a destination, which is beside the character, an item to grab, an NPC, or
 * StayPoint. It derives a walk, idle or grab state from the agent's distance and the carry count,
 * then turns that state into an animator integer, sprite facing, speed and scale. AddItemToNPC
 * starts a pickup, or a delivery when the code starts with "-", and DroidBusy blocks further
 * requests until arrival clears it. GoingToWayPoint and GoingResetToWayPoint switch between
 * stay-point mode and follow mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Serialization;

public class DroidInvWalk : MonoBehaviour
{
    /// <summary>
    /// SetStateLogic keeps at most one of these flags true, and Set_Animation maps the true flag to
    /// AnimNmbr.
    /// </summary>
    public class Sprite_Behavior_State
    {
        public bool Idle01;
        public bool Grab_Idle01;
        public bool Walking;
        public bool Grab_walk;
        public bool Grab_grab;
    }

    [Header("GameObject")]
    public GameObject Character;
    public GameObject DetailTouchSet;
    public GameObject StayPoint;
    /// <summary>
    /// Refreshed from the character at the start of each Update, and also polled by the
    /// SeQ06Droi_Back_Dist coroutine.
    /// </summary>
    private Vector3 ChaPos;
    /// <summary>
    /// Last target chosen by NavmeshToTarget, which Check_Direction_Sprite and SetSpeed also read
    /// later in the same frame.
    /// </summary>
    private Vector3 new_destination;

    [Header("Setting")]
    [HideInInspector]
    public bool DroidBusy = false;
    /// <summary>
    /// When false, AddItemToNPC only starts a pickup if the droid currently carries nothing.
    /// </summary>
    private bool CarryMultipleItem = true;
    public bool CarryOnStart = true;
    public bool LookAtCharactor = false;
    public bool FollowChracter = true;
    /// <summary>
    /// Per-item stacking offsets: with two items already stacked, the next one is placed 2 × 0.5 =
    /// 1.0 higher and 2 × 0.001 = 0.002 further along negative x.
    /// </summary>
    private float RateInsItemToDroid_Y = 0.5f;
    private float RateInsItemToDroid_X = 0.001f;
    public float SpeedWalking = 1.0f;
    /// <summary>
    /// Gap kept along z from the character, on the side the character faces.
    /// </summary>
    private float DistanceFromCharacter = 1.2f;
    private Renderer SPRITE;
    /// <summary>
    /// Original sprite x scale, whose sign Check_Direction_Sprite flips to face left or right.
    /// </summary>
    private float Get_Scale_For_Direction;

    // Critical Scrips
    private Gesture_system gesture_System;
    private DroidStory droidStory;
    private StatQuo statQuo;
    private CharacterWalk characterWalk;

    // CarryObjectToNPC
    public bool GrabItem = false;
    private bool GiveItemMode = false;
    /// <summary>
    /// Item code for the current job: it is added on arrival at a pickup and removed on arrival at
    /// an NPC.
    /// </summary>
    private string GiveItemNPCName;
    private GameObject ItemCollect;
    private GameObject ItemCollectInv;
    public Transform ItemCollectPoint;
    /// <summary>
    /// Captured once when a delivery starts, so the destination does not follow the NPC if it moves
    /// afterwards.
    /// </summary>
    private Vector3 NPCPosition;

    // NavMesh
    private NavMeshAgent agent;
    private OffMeshLink offmeshlink;
    private float oldLinkCost;

    // Set Animation
    private Sprite_Behavior_State Set_Behavior;
    /// <summary>
    /// 0 idle, 5 idle while carrying, 10 walk, 15 walk while carrying, 100 grab action.
    /// </summary>
    private int AnimNmbr;
    private Animator animator;
    private bool isWalking;


    [Header("Story Point Item")]
    public List<DroidItemWithStoryPointData> StoryPointShowStory = new List<DroidItemWithStoryPointData>();

    [Header("DEBUG LOG")]
    public GameObject new_destination_OBJ;

    private void Start()
    {
        if (Character == null)
        {
            Character = FindObjectOfType<CharacterWalk>().gameObject;
        }

        // Needs a child named "SPRITE" carrying both the Renderer and the Animator.
        SPRITE = this.transform.Find("SPRITE").gameObject.GetComponent<Renderer>();
        agent = GetComponent<NavMeshAgent>();
        offmeshlink = null;

        animator = this.transform.Find("SPRITE").gameObject.GetComponent<Animator>();
        Set_Behavior = new Sprite_Behavior_State();
        Set_Behavior.Idle01 = true;
        Get_Scale_For_Direction = SPRITE.gameObject.transform.localScale.x;

        gesture_System = FindObjectOfType<Gesture_system>();
        droidStory = GetComponent<DroidStory>();
        statQuo = FindObjectOfType<StatQuo>();
        characterWalk = Character.GetComponent<CharacterWalk>();

        if (DetailTouchSet)
        {
            DetailTouchSet.name = "SE095_Droi_Talk";
        }
        
        // Rebuilds the carried items from the saved StatQuo list, and when not following sets the
        // first destination to StayPoint, which must then be assigned.
        CarryOnStartEnable();
        NotFollowCharacter();
    }

    private void NotFollowCharacter()
    {
        if (!FollowChracter)
        {
            new_destination = StayPoint.transform.position;
        }
    }

    private void CarryOnStartEnable()
    {
        if (CarryOnStart)
        {
            AddItemAllToDroidFromStatQuo();
        }
    }

    /// <summary>
    /// Order matters: NavmeshToTarget sets the behavior state that Set_Animation and SetSpeed read,
    /// and the destination that Check_Direction_Sprite reads.
    /// </summary>
    private void Update()
    {
        ChaPos = Character.transform.position;
        NavmeshToTarget();
        Set_Animation();
        Check_Direction_Sprite();
        SetSpeed();
        SetSize();

        StoryPointShowStoryUpdate();
    }

    /// <summary>
    /// Runs every frame, so it overrides the names set by AddItemToDroid and RemoveItemFromDroid. A
    /// story entry for the current StoryPoint wins, and Find takes the first matching entry.
    /// Otherwise exactly one carried item gives "SE095_Droi_&lt;code&gt;", while zero or two or
    /// more carried items give "Talk".
    /// </summary>
    void StoryPointShowStoryUpdate()
    {
        int CurrentStoryPoint = statQuo.StoryPoint;
        DroidItemWithStoryPointData FindStory = StoryPointShowStory.Find(x => x.StoryPoint == CurrentStoryPoint);
        if (FindStory == null)
        {
            if (GetItemInDroidAmount() == 1)
            {
                DetailTouchSet.name = "SE095_Droi_" + GetFirstItemInDroid();
            }
            else
            {
                DetailTouchSet.name = "SE095_Droi_Talk";
            }
        }
        else
        {
            string StoryShowOn = FindStory.StoryName;
            DetailTouchSet.name = "SE095_Droi_" + StoryShowOn;
        }
    }

    #region "Control NavigationAgent"
    /// <summary>
    /// Priority order: grabbing beats giving, and following the character is used only when neither
    /// is active. Example: with the character at z = 5 facing "Left", the destination becomes z =
    /// 3.8. Any other facing value leaves the destination on the character itself.
    /// </summary>
    private void NavmeshToTarget()
    {
        // New Navigation Path
        if (FollowChracter)
        {
            if (!GrabItem && !GiveItemMode)
            {
                new_destination = ChaPos;
                new_destination_OBJ = Character;
                if (Character.GetComponent<CharacterWalk>().CharacterLookSide == "Left")
                {
                    new_destination.z -= DistanceFromCharacter;
                }
                else if (Character.GetComponent<CharacterWalk>().CharacterLookSide == "Right")
                {
                    new_destination.z += DistanceFromCharacter;

                }
            }
            else if (GrabItem)
            {
                new_destination = ItemCollect.transform.position;
                new_destination_OBJ = ItemCollect;
            }
            else if (GiveItemMode)
            {
                new_destination = NPCPosition;
                new_destination_OBJ = gesture_System.ItemForDroid;
            }
        }
        else
        {
            new_destination = StayPoint.transform.position;
            new_destination_OBJ = StayPoint;
        }
        agent.destination = new_destination;
        // New Navigation Path End
        
        if (agent.remainingDistance <= agent.stoppingDistance && !agent.pathPending)
        {
            isWalking = false;
            agent.isStopped = true;
        }
        else
        {
            isWalking = true;
            agent.isStopped = false;
        }

        // The four combinations of moving and carrying choose the base animation state for this
        // frame.
        if (isWalking == true && GetItemInDroidAmount() == 0)
        {
            SetStateLogic(CharacterAnimation.AnimationType.Walking);
        } else if (isWalking == true && GetItemInDroidAmount() > 0)
        {
            SetStateLogic(CharacterAnimation.AnimationType.Grab_walk);
        } else if (isWalking == false && GetItemInDroidAmount() == 0)
        {
            SetStateLogic(CharacterAnimation.AnimationType.Idle1);
        }
        else if (isWalking == false && GetItemInDroidAmount() > 0)
        {
            SetStateLogic(CharacterAnimation.AnimationType.Grab_Idle01);
        }


        // Arrival means within 0.1 straight-line distance of the destination. Grab_grab overrides
        // the state only for this frame, because the next frame recomputes it.
        if (GrabItem)
        {
            if (Vector3.Distance(agent.transform.position, agent.destination) <= 0.1f)
            {
                SetStateLogic(CharacterAnimation.AnimationType.Grab_grab);
                // The object reached is destroyed, and AddItemToDroid both records GiveItemNPCName
                // in StatQuo and spawns the carried copy.
                Destroy(ItemCollect.gameObject);
                AddItemToDroid(GiveItemNPCName);
                ItemCollect = null;
                GrabItem = false;
                DroidBusy = false;
            }
        }
        else if (GiveItemMode)
        {
            if (Vector3.Distance(agent.transform.position, agent.destination) <= 0.1f)
            {
                SetStateLogic(CharacterAnimation.AnimationType.Grab_grab);
                // Removes the first matching entry from StatQuo and rebuilds every carried visual.
                RemoveItemFromDroid(GiveItemNPCName);
                GiveItemNPCName = null;
                GiveItemMode = false;
                DroidBusy = false;
            }
        }
    }

    #endregion

    # region "Check_Direction_Sprite"
    /// <summary>
    /// In grab or stay-point mode the droid faces its destination, unless LookAtCharactor is set.
    /// Otherwise it faces the character. Only z is compared, so a target with greater z gives
    /// positive x scale, and an equal z counts as the other side.
    /// </summary>
    private void Check_Direction_Sprite()
    {
        Vector3 LookAtPoint;
        if (GrabItem || !FollowChracter)
        {
            if (!LookAtCharactor)
            {
                LookAtPoint = new_destination;
            }
            else
            {
                LookAtPoint = ChaPos;
            }
        }
        else
        {
            LookAtPoint = ChaPos;
        }

        if (LookAtPoint.z > this.transform.position.z)
        {
            SPRITE.gameObject.transform.localScale = new Vector3(Get_Scale_For_Direction, SPRITE.gameObject.transform.localScale.y, SPRITE.gameObject.transform.localScale.z);
        }
        else
        {
            SPRITE.gameObject.transform.localScale = new Vector3(-Get_Scale_For_Direction, SPRITE.gameObject.transform.localScale.y, SPRITE.gameObject.transform.localScale.z);
        }
    }
    #endregion

    #region "Set"

    private void SetSpeed()
    {
        if (Set_Behavior.Walking || Set_Behavior.Grab_walk)
        {
            float SearchDistance = Vector3.Distance(transform.position, new_destination);
            // Clamp(d, SpeedWalking, d) works out to max(SpeedWalking, d). Example: 3 units away
            // gives speed 3, and 0.5 units away gives 1, so the droid catches up faster the
            // farther it lags.
            if (FollowChracter)
                agent.speed = Mathf.Clamp(SearchDistance, SpeedWalking, SearchDistance);
            else
                agent.speed = SpeedWalking * 2f;
        }
        else
        {
            // Any non-walking state zeroes speed, alongside the isStopped set in NavmeshToTarget.
            agent.speed = 0f;
        }
    }

    private void SetSize()
    {
        // Follows the character's scale every frame: a character at (3,3,3) gives the droid
        // (1,1,1).
        transform.localScale = Character.transform.localScale - new Vector3(2f, 2f, 2f);
    }

    /// <summary>
    /// Later checks win if several flags were true, and the animator is written only when the value
    /// changes.
    /// </summary>
    void Set_Animation()
    {
        //Set Transition
        if (Set_Behavior.Idle01)
        {
            AnimNmbr = 0;
        }

        if (Set_Behavior.Grab_Idle01)
        {
            AnimNmbr = 5;
        }

        if (Set_Behavior.Walking)
        {
            AnimNmbr = 10;
        }

        if (Set_Behavior.Grab_walk)
        {
            AnimNmbr = 15;
        }

        if (Set_Behavior.Grab_grab)
        {
            AnimNmbr = 100;
        }

        if (animator.GetInteger("AnimNmbr") != AnimNmbr)
        {
            animator.SetInteger("AnimNmbr", AnimNmbr);
        }
    }

    /// <summary>
    /// Clears every flag first. A type matched by none of the branches leaves all flags false, so
    /// Set_Animation keeps the previous AnimNmbr.
    /// </summary>
    void SetStateLogic(CharacterAnimation.AnimationType animType)
    {
        Set_Behavior.Idle01 = false;
        Set_Behavior.Grab_Idle01 = false;
        Set_Behavior.Walking = false;
        Set_Behavior.Grab_walk = false;
        Set_Behavior.Grab_grab = false;

        if (animType == CharacterAnimation.AnimationType.Idle1)
        {
            Set_Behavior.Idle01 = true;
        }


        if (animType == CharacterAnimation.AnimationType.Grab_Idle01)
        {
            Set_Behavior.Grab_Idle01 = true;
        }

        if (animType == CharacterAnimation.AnimationType.Walking)
        {
            Set_Behavior.Walking = true;
        }

        if (animType == CharacterAnimation.AnimationType.Grab_walk)
        {
            Set_Behavior.Grab_walk = true;
        }
        if (animType == CharacterAnimation.AnimationType.Grab_grab)
        {
            Set_Behavior.Grab_grab = true;
        }
    }

    #endregion

    #region "ItemControl"

    /// <summary>
    /// ItemCode must be non-empty, and codes without "-" need at least 10 characters. The prefab
    /// path is "40_item/&lt;first 10 characters&gt;/&lt;code&gt;".
    /// </summary>
    public void AddItemToNPC(string ItemCode)
    {
        if (!DroidBusy)
        {
                    if (ItemCode.Substring(0, 1) != "-")
            {
                Debug.Log("Droid carry: " + ItemCode);

                if (!CarryMultipleItem)
                {
                    if (GetItemInDroidAmount() == 0)
                    {
                        GiveItemNPCName = ItemCode;
                        if (gesture_System.ItemForDroid != null)
                        {
                            // An NPC target gets a new copy of the item spawned 0.5 toward
                            // negative x of it, turned -90° and enlarged by 1 per axis, for the
                            // droid to walk to. An "Item"-tagged target is the scene object
                            // itself. Any other tag stores GiveItemNPCName but starts nothing.
                            if (gesture_System.ItemForDroid.tag.Equals("NPC"))
                            {
                                string LoadItem = "40_item/" + ItemCode.Substring(0, 10) + "/" + ItemCode;
                                ItemCollect = Instantiate(Resources.Load(LoadItem), gesture_System.ItemForDroid.transform.position + new Vector3(-0.5f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
                                ItemCollect.transform.rotation = Quaternion.Euler(0, -90, 0);
                                ItemCollect.transform.localScale = ItemCollect.transform.localScale + new Vector3(1f, 1f, 1f);
                                GrabItem = true;
                                DroidBusy = true;
                            }
                            else if (gesture_System.ItemForDroid.tag.Equals("Item"))
                            {
                                ItemCollect = gesture_System.ItemForDroid;
                                GrabItem = true;
                                DroidBusy = true;
                            }
                        }
                    }
                }
                else
                {
                    GiveItemNPCName = ItemCode;
                    if (gesture_System.ItemForDroid != null)
                    {
                        if (gesture_System.ItemForDroid.tag.Equals("NPC"))
                        {
                            string LoadItem = "40_item/" + ItemCode.Substring(0, 10) + "/" + ItemCode;
                            ItemCollect = Instantiate(Resources.Load(LoadItem), gesture_System.ItemForDroid.transform.position + new Vector3(-0.5f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
                            ItemCollect.transform.rotation = Quaternion.Euler(0, -90, 0);
                            ItemCollect.transform.localScale = ItemCollect.transform.localScale + new Vector3(1f, 1f, 1f);
                            GrabItem = true;
                            DroidBusy = true;
                        }
                        else if (gesture_System.ItemForDroid.tag.Equals("Item"))
                        {
                            ItemCollect = gesture_System.ItemForDroid;
                            GrabItem = true;
                            DroidBusy = true;
                        }
                    }
                }
            }

            // Delivery path: "-ABC" looks for "ABC" in the carried list and starts only if it is
            // found. ItemForDroid must be set here, because its position is read directly.
            if (ItemCode.Substring(0, 1) == "-")
            {
                Debug.Log("Droid give item to NPC: " + ItemCode);
                string ItemToFind = ItemCode.Substring(1, ItemCode.Length - 1);

                if (FindItemInDroid(ItemToFind))
                {
                    GiveItemNPCName = ItemToFind;
                    NPCPosition = gesture_System.ItemForDroid.transform.position;
                    GiveItemMode = true;
                    DroidBusy = true;
                }
            }
        }
    }

    /// <summary>
    /// Empty codes are ignored. SaveToStatQuo is false when rebuilding from the list, so the list
    /// is not duplicated. The child count is taken before instantiating, which makes the first item
    /// sit at the point's own position. The prefab is loaded once just to read its scale, and that
    /// scale plus 1 is applied to the new instance.
    /// </summary>
    public void AddItemToDroid(string itemV, bool SaveToStatQuo = true)
    {
        if (!itemV.Equals(null) && !itemV.Equals(""))
        {
            Debug.Log("Droid Carry: " + itemV + " =>  Done.");
            if (SaveToStatQuo)
            {
                AddItemToStatQuo(itemV);
            }
            int ChildCount = ItemCollectPoint.childCount;
            string LoadItem = "40_item/" + itemV.Substring(0, 10) + "/" + itemV;
            Vector3 ScaleObj = Resources.Load<GameObject>(LoadItem).transform.localScale + new Vector3(1f, 1f, 1f);
            Quaternion RotObj = Quaternion.Euler(0, -90, 0);
            GameObject ItemCollect = Instantiate(Resources.Load(LoadItem), ItemCollectPoint) as GameObject;
            Vector3 ItemCollectPosition = ItemCollect.transform.position;
            ItemCollect.transform.position = new Vector3(ItemCollectPosition.x -(ChildCount * RateInsItemToDroid_X),
                ItemCollectPosition.y + (ChildCount * RateInsItemToDroid_Y), ItemCollectPosition.z);
            ItemCollect.transform.localScale = ScaleObj;
            ItemCollect.transform.rotation = RotObj;
            // The holder's rotation is reset after every added item.
            ItemCollectPoint.transform.rotation = Quaternion.Euler(0, 0, 0);
            ItemCollectInv = null;
            DetailTouchSet.name = "SE095_Droi_" + itemV;
        }
    }

    public void AddItemAllToDroidFromStatQuo()
    {
        foreach (Transform child in ItemCollectPoint)
        {
            print(child.name);
            Destroy(child.gameObject);
        }
        // Destroy is deferred to the end of the frame, so detaching is what makes childCount read
        // 0 immediately. That lets the stacking offsets restart from zero during the rebuild
        // below.
        ItemCollectPoint.DetachChildren();

        List<DroidCarringData> Data = FindObjectOfType<StatQuo>().DroidItemCarrying;
        foreach (DroidCarringData data in Data)
        {
            AddItemToDroid(data.ItemCode, false);
        }
    }

    /// <summary>
    /// Appends without checking, so the same code can be carried more than once.
    /// </summary>
    public void AddItemToStatQuo(string itemname)
    {
        if (!itemname.Equals(null) && !itemname.Equals(""))
        {
            DroidCarringData Saver = new DroidCarringData(itemname);
            statQuo.DroidItemCarrying.Add(Saver);
        }
    }

    public void RemoveItemFromDroid(string itemname)
    {
        DetailTouchSet.name = "SE095_Droi_Talk";
        RemoveItemDroidFromStatQuo(itemname);
        AddItemAllToDroidFromStatQuo();
    }

    public static void RemoveItemDroidFromStatQuo(string itemname)
    {
        List<DroidCarringData> Data = FindObjectOfType<StatQuo>().DroidItemCarrying;
        foreach(DroidCarringData data in Data)
        {
            if (data.ItemCode == itemname)
            {
                // Only the first match is removed, and the break is required because changing a
                // List while enumerating it with foreach throws.
                FindObjectOfType<StatQuo>().DroidItemCarrying.Remove(data);
                break;
            }
        }
    }

    /// <summary>
    /// Static, and looks StatQuo up on every call, so it works without a droid instance.
    /// </summary>
    public static int GetItemInDroidAmount()
    {
        return FindObjectOfType<StatQuo>().DroidItemCarrying.Count;
    }

    /// <summary>
    /// Throws on an empty list, and StoryPointShowStoryUpdate calls it only after checking that the
    /// count is exactly one.
    /// </summary>
    public static string GetFirstItemInDroid()
    {
        return FindObjectOfType<StatQuo>().DroidItemCarrying[0].ItemCode;
    }

    public static bool FindItemInDroid(string itemname)
    {
        bool IsFindInDroid = false;
        List<DroidCarringData> Data = FindObjectOfType<StatQuo>().DroidItemCarrying;
        foreach (DroidCarringData data in Data)
        {
            if (data.ItemCode == itemname)
            {
                IsFindInDroid = true;
                break;
            }
        }
        return IsFindInDroid;
    }

    #endregion

    /// <summary>
    /// Switches to stay-point mode, stops gestures and resets the character to idle. It also clears
    /// the gesture system's pending destination and touch target, and turns on AutoPath and
    /// DragStatus.
    /// </summary>
    public void GoingToWayPoint(GameObject target)
    {
        StayPoint = target;
        FollowChracter = false;
        gesture_System.StopGesture = true;
        DroidBusy = true;
        characterWalk.ResetToIdle();

        // Stop Characer Auto walking;
        gesture_System.fur_is_new_destination = false;
        gesture_System.fur_hit_GameObject = null;
        gesture_System.FirstTouchObj = null;
        gesture_System.DragStatus = true;
        FindObjectOfType<Gesture_system>().AutoPath = true;
    }

    /// <summary>
    /// FollowChracter stays false until the coroutine finishes, so the droid heads to the new
    /// StayPoint meanwhile.
    /// </summary>
    public void GoingResetToWayPoint(GameObject target)
    {
        StayPoint = target;
        StartCoroutine(SeQ06Droi_Back_Dist());
    }

    /// <summary>
    /// Polls once per frame until the droid is within 1 unit of the character's last cached
    /// position, then restores follow mode and releases the gesture system and DroidBusy.
    /// </summary>
    IEnumerator SeQ06Droi_Back_Dist()
    {
        float dis = Vector3.Distance(this.transform.position, ChaPos);

        while (dis > 1)
        {
            dis = Vector3.Distance(this.transform.position, ChaPos);
            yield return null;
        }
        FollowChracter = true;
        gesture_System.StopGesture = false;
        StayPoint = null;
        DroidBusy = false;
        FindObjectOfType<Gesture_system>().AutoPath = false;
    }
}

/// <summary>
/// Inspector-editable pairing of a story point with the story name that StoryPointShowStoryUpdate
/// puts on the touch object.
/// </summary>
[System.Serializable]
public class DroidItemWithStoryPointData
{
    public int StoryPoint;
    public string StoryName;

    public DroidItemWithStoryPointData(int StoryPoint, string StoryName)
    {
        this.StoryPoint = StoryPoint;
        this.StoryName = StoryName;
    }
}
