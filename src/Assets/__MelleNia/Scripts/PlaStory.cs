/*
 * Walks a NavMeshAgent character along a scripted path chosen by the game's current story point.
 * Each frame, the StoryPoint is read from StatQuo and the StoryScript with the same number is
 * looked up. When the story point changes, progress is reset, and the children of that script's
 * WayPoints object are then visited in order. While the character walks or runs, the sprite is
 * mirrored according to the agent's velocity. While no Story event is active, the character is
 * also scaled to a smaller size right of x = 0.5 and back to normal elsewhere. The scaling runs in
 * a coroutine that also updates NPCLookAt's scale value.
 */
using Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class PlaStory : MonoBehaviour, ICharacterStory
{
    public float SpeedRunning = 2;
    public float SpeedWalking = 1;
    public string CharacterCode;
    [Header("Size")]
    Vector3 CharacterSizeNormal;
    Vector3 CharacterSizeInYard;
    public float SizeSpeed = 2;

    bool isWalking;

    /// <summary>
    /// Path scripts, one per story point. If two entries share a StoryPoint, only the first one is
    /// used.
    /// </summary>
    public List<StoryScript> storyScripts = new List<StoryScript>();

    /// <summary>
    /// Set when a matching script starts walking. It is cleared only when that path completes.
    /// </summary>
    [HideInInspector]
    public bool isOnStory;

    /// <summary>
    /// Set once the last waypoint is reached, so the finished path is not walked again until the
    /// story point changes.
    /// </summary>
    bool isDoneStory;

    CharacterAnimation CharacterAnim;
    NavMeshAgent agent;

    Camera GetCamera;
    Renderer SPRITE;
    Animator animator;

    float Get_Scale_For_Direction;

    [HideInInspector]
    public string CharacterLookSide;

    OffMeshLink offmeshlink;

    private void Start()
    {
        GetCamera = GameObject.Find("MainSet_camera").gameObject.GetComponent<Camera>();
        // Requires a child object named "SPRITE" that carries both a Renderer and an Animator.
        SPRITE = transform.Find("SPRITE").gameObject.GetComponent<Renderer>();
        animator = transform.Find("SPRITE").gameObject.GetComponent<Animator>();
        agent = GetComponent<NavMeshAgent>();
        // The sprite's starting x scale is the magnitude that Check_Direction_Sprite flips between
        // positive and negative.
        Get_Scale_For_Direction = SPRITE.gameObject.transform.localScale.x;
        offmeshlink = null;
        CharacterAnim = new CharacterAnimation();
        AnimationMapping();

        npcLookAt = GetComponent<NPCLookAt>();

        CharacterSizeNormal = new Vector3(1,1,1);
        CharacterSizeInYard = new Vector3(0.8f, 0.8f, 0.8f);
    }

    /// <summary>
    /// These numbers are the values SetBehavior writes into the animator's "AnimNmbr" integer for
    /// each animation type.
    /// </summary>
    void AnimationMapping()
    {
        CharacterAnim.SetAnimationMap(CharacterAnimation.AnimationType.Idle1, 0);
        CharacterAnim.SetAnimationMap(CharacterAnimation.AnimationType.Idle2, 1);
        CharacterAnim.SetAnimationMap(CharacterAnimation.AnimationType.Walking, 10);
        CharacterAnim.SetAnimationMap(CharacterAnimation.AnimationType.Typing, 40);
        CharacterAnim.SetAnimationMap(CharacterAnimation.AnimationType.Ladder, 20);
        CharacterAnim.SetAnimationMap(CharacterAnimation.AnimationType.Sitting, 30);

        CharacterAnim.SetAnimationMap(CharacterAnimation.AnimationType.Talking, 50);

        CharacterAnim.SetAnimationMap(CharacterAnimation.AnimationType.WalkDown, 12);
        CharacterAnim.SetAnimationMap(CharacterAnimation.AnimationType.WalkUp, 14);

        CharacterAnim.SetAnimationMap(CharacterAnimation.AnimationType.Running, 16);
    }

    /// <summary>
    /// Returns the children in hierarchy order, so sibling order defines the walking order. A
    /// WayPoints object with no children yields an empty array.
    /// </summary>
    GameObject[] GetAllWayPoints(GameObject WayPoints)
    {
        GameObject[] Targets = new GameObject[WayPoints.transform.childCount];

        for (int i = 0; i < WayPoints.transform.childCount; i++)
        {
            Targets[i] = WayPoints.transform.GetChild(i).gameObject;
        }

        return Targets;
    }

    int PreviousStoryPoint;
    /// <summary>
    /// Index of the next waypoint to send to the agent.
    /// </summary>
    int WayPointCount;
    private void Update()
    {
        int currentStoryPoint = FindObjectOfType<StatQuo>().StoryPoint;
        // List.Find returns null when no script has this story point, and in that case no walking
        // happens this frame.
        StoryScript storyScript = storyScripts.Find(x => x.StoryPoint == currentStoryPoint);

        // A change of story point re-arms walking from the first waypoint of the new script.
        if (PreviousStoryPoint != currentStoryPoint)
        {
            isDoneStory = false;
            WayPointCount = 0;
        }

        PreviousStoryPoint = currentStoryPoint;

        if (storyScript != null && !isDoneStory)
        {
            isOnStory = true;
            WalkThePaths(storyScript.WayPoints);
        }

        if (CharacterAnim.isType(CharacterAnimation.AnimationType.Walking) || CharacterAnim.isType(CharacterAnimation.AnimationType.Running))
            Check_Direction_Sprite();

        if (!GameObject.FindObjectOfType<Story>().EventIsActive)
        {
            SetScale();
        }
    }

    void WalkThePaths(GameObject WayPoints)
    {
        GameObject[] Targets = GetAllWayPoints(WayPoints);
        // Targets is rebuilt from the hierarchy on every call, so waypoints added or reordered
        // while walking are picked up.
        agent.speed = SpeedWalking;

        // Check if we've reached the destination
        if ((isReachingTarget() && !agent.pathPending) || !isWalking)
        {
            // For example, with 3 waypoints, destinations 0, 1 and 2 are issued and the count
            // reaches 3. At the next arrival, 3 >= 4 fails and the path ends.
            if (Targets.Length >= WayPointCount + 1)
            {
                // If the agent is off the NavMesh, the destination is not set, but the waypoint is
                // still counted as issued.
                setAgentDestination(Targets[WayPointCount].transform.position);
                WayPointCount++;
                isWalking = true;
            }
            else
            {
                SetBehavior(CharacterAnimation.AnimationType.Idle1);
                this.isWalking = false;
                this.agent.isStopped = true;
                isDoneStory = true;
                isOnStory = false;
                Debug.Log("Done story point script.");
            }
        }
        else
        {
            // This branch also clears isStopped, so after a finished path has stopped the agent, a
            // new path resumes once the agent starts moving toward its first destination.
            SetBehavior(CharacterAnimation.AnimationType.Walking);
            this.isWalking = true;
            this.agent.isStopped = false;
        }
    }

    bool isReachingTarget()
    {
        return agent.remainingDistance <= agent.stoppingDistance;
    }

    void SetBehavior(CharacterAnimation.AnimationType animType)
    {
        CharacterAnim.SetAnimation(animType);
        int MappingAnimNmbr = CharacterAnim.GetAnimationNumber(animType);

        // Writing the parameter only when it changes avoids setting it again every frame.
        if (animator.GetInteger("AnimNmbr") != MappingAnimNmbr)
        {
            animator.SetInteger("AnimNmbr", MappingAnimNmbr);
        }
    }

    void Check_Direction_Sprite()
    {
        // Negative z velocity keeps the original x scale and looks "Right". Any other value,
        // including zero, mirrors the sprite and looks "Left".
        if (agent.desiredVelocity.z < 0)
        {
            SPRITE.gameObject.transform.localScale = new Vector3(Get_Scale_For_Direction, SPRITE.gameObject.transform.localScale.y, SPRITE.gameObject.transform.localScale.z);
            CharacterLookSide = "Right";
        }else{
            SPRITE.gameObject.transform.localScale = new Vector3(-Get_Scale_For_Direction, SPRITE.gameObject.transform.localScale.y, SPRITE.gameObject.transform.localScale.z);
            CharacterLookSide = "Left";
        }
    }

    public void setAgentDestination(Vector3 new_destination)
    {
        if (agent.isOnNavMesh)
        {
            agent.destination = new_destination;
        }
    }

    public bool isCharacterOnStory()
    {
        return isOnStory;
    }

    /// <summary>
    /// Each flag is true while a resize coroutine toward that size is running, so the same resize
    /// is not started again every frame. Both flags are cleared when the coroutine ends.
    /// </summary>
    bool SetToYardSize;
    bool SetToNormalSize;

    void SetScale()
    {
        if (transform.position.x > 0.5f)
        {
            if (!SetToYardSize)
            {
                // Vector3.Equals compares exactly, so any small difference from the target scale
                // starts a resize.
                if (!this.transform.localScale.Equals(CharacterSizeInYard))
                {
                    StartCoroutine(ChangeSizeCharacter(CharacterSizeInYard));
                    SetToYardSize = true;
                }
            }
        }
        else
        {
            if (!SetToNormalSize)
            {
                if (!this.transform.localScale.Equals(CharacterSizeNormal))
                {
                    StartCoroutine(ChangeSizeCharacter(CharacterSizeNormal));
                    SetToNormalSize = true;
                }
            }
        }
    }

    /// <summary>
    /// This runs for 7 seconds and moves the scale toward size by a fraction of SizeSpeed / 100 per
    /// second. With SizeSpeed 2, that is 0.02 per second, which closes only about 13% of the gap in
    /// 7 seconds. The scale then snaps to size at the end.
    /// </summary>
    IEnumerator ChangeSizeCharacter(Vector3 size)
    {
        float time = 7;
        float t = 0f;

        float speed = SizeSpeed / 100;

        while (t < time)
        {
            t += Time.deltaTime;
            this.transform.localScale = Vector3.Lerp(this.transform.localScale, size, speed * Time.deltaTime);
            // NPCLookAt's direction scale follows whichever axis it mirrors, x or z, so its
            // flipping uses the new size.
            if (npcLookAt.SetAxisToSetLookAt == NPCLookAt.AxisScale.X)
            {
                npcLookAt.Get_Scale_For_Direction = Mathf.Lerp(npcLookAt.Get_Scale_For_Direction, size.x, speed * Time.deltaTime);
            }

            if (npcLookAt.SetAxisToSetLookAt == NPCLookAt.AxisScale.Z)
            {
                npcLookAt.Get_Scale_For_Direction = Mathf.Lerp(npcLookAt.Get_Scale_For_Direction, size.z, speed * Time.deltaTime);
            }
            yield return null;
        }

        this.transform.localScale = size;
        if (npcLookAt.SetAxisToSetLookAt == NPCLookAt.AxisScale.X)
        {
            npcLookAt.Get_Scale_For_Direction = size.x;
        }

        if (npcLookAt.SetAxisToSetLookAt == NPCLookAt.AxisScale.Z)
        {
            npcLookAt.Get_Scale_For_Direction = size.z;
        }
        SetToYardSize = false;
        SetToNormalSize = false;
    }

    NPCLookAt npcLookAt;
}

/// <summary>
/// Pairs a story point with a parent object whose children are the waypoints to walk when StatQuo
/// reaches that point.
/// </summary>
[System.Serializable]
public class StoryScript
{
    public int StoryPoint;
    public GameObject WayPoints;
}
