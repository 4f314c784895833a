/*
 * Moves a NavMeshAgent NPC between random child waypoints, idling for a random time at each one,
 * and turns it toward the player while it is being addressed. Each frame, Update refreshes the
 * Animator from the current behavior flags and lets NPCFindWay count down the idle time or pick a
 * new waypoint. NavmeshToTarget then walks, stops or holds the agent, and finally SpeedWalking is
 * copied onto the agent. AtTarget and WalkingToTarget pass control between the two steps. Facing
 * is done by flipping the sign of the object's z scale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class NPCRandomWalk : MonoBehaviour
{
    [Header("Set NPC Look at side in scene start.")]
    public Type StartSide = Type.Right;
    public enum Type
    {
        Left = 0,
        Right = 1
    }
    private NavMeshAgent agent;
    public float SpeedWalking = 1f;
    private Renderer SPRITE;
    /// <summary>
    /// The z scale read at start; facing flips between this value and its negative.
    /// </summary>
    private float Get_Scale_For_Direction;
    private Sprite_Behavior_State Set_Behavior;
    /// <summary>
    /// Integer written to the Animator's AnimNmbr parameter.
    /// </summary>
    private int AnimNmbr = 0;
    private Animator animator;
    public GameObject WayPoints;
    private GameObject[] AllWayPoints;
    private float TimeIdle;
    private GameObject CurrentTarget;
    private bool WalkingToTarget;
    private bool AtTarget;
    private void Start()
    {
        // Requires a child named SPRITE that carries both a Renderer and an Animator.
        SPRITE = transform.Find("SPRITE").gameObject.GetComponent<Renderer>();
        animator = transform.Find("SPRITE").gameObject.GetComponent<Animator>();
        Set_Behavior = new Sprite_Behavior_State();
        Set_Behavior.Idle1 = true;
        Get_Scale_For_Direction = gameObject.transform.localScale.z;
        agent = GetComponent<NavMeshAgent>();
        WalkingToTarget = false;
        CurrentTarget = null;
        AtTarget = true;
        // Integer overload of Random.Range, so the first idle time is 10 to 19 seconds before
        // NPCFindWay clamps it.
        TimeIdle = Random.Range(10, 20);
        GetWayPoints();
    }
    private void Update()
    {
        Set_Animation();
        NPCFindWay();
        NavmeshToTarget();
        SetSpeed();
    }
    public void GetWayPoints()
    {
        // Snapshot of WayPoints' direct children at the time of the call.
        AllWayPoints = new GameObject[WayPoints.transform.childCount];
        for (int a = 0; a < WayPoints.transform.childCount; a++)
        {
            AllWayPoints[a] = WayPoints.transform.GetChild(a).gameObject;
        }
    }
    private void NPCFindWay()
    {
        if (TimeIdle > 0f && AtTarget)
        {
            // Counts down and clamps to 0..15, so a start value of 18 drops to 15 on the first
            // frame.
            TimeIdle = Mathf.Clamp(TimeIdle -= Time.deltaTime, 0f, 15f);
            SetStateLogic(CharacterAnimation.AnimationType.Idle1);
            WalkingToTarget = false;
        }
        else if (AtTarget)
        {
            // Candidates leave out the current waypoint, so the NPC always moves to a different
            // one; with two waypoints it alternates between them.
            List<GameObject> findWayPoints = new List<GameObject>();
            foreach (var point in AllWayPoints)
            {
                if (point != CurrentTarget)
                {
                    findWayPoints.Add(point);
                }
            }
            int random = Random.Range(0, findWayPoints.Count);
            CurrentTarget = findWayPoints[random];
            AtTarget = false;
            WalkingToTarget = true;
        }
    }
    private void NavmeshToTarget()
    {
        // While the player's gesture has just targeted this NPC, or Story has it selected, it
        // holds still and faces the player. No walking or arrival is handled then, although
        // NPCFindWay keeps running.
        if (
                (FindObjectOfType<Gesture_system>().fur_is_new_destination 
                && FindObjectOfType<Gesture_system>().fur_hit_GameObject == this.gameObject)
                || (FindObjectOfType<Story>().SelectedObject == gameObject)
            )
        {
            SetStateLogic(CharacterAnimation.AnimationType.Idle1);
            agent.isStopped = true;
            Check_Direction_Player();
        }
        else
        {
            if (WalkingToTarget && CurrentTarget != null)
            {
                // The destination is sent again on every walking frame.
                agent.destination = CurrentTarget.transform.position;
                // The pathPending guard keeps a freshly set destination from counting as reached
                // before its path exists.
                if (
                    agent.remainingDistance <= agent.stoppingDistance &&
                    !agent.pathPending)
                {
                    //character stop
                    SetStateLogic(CharacterAnimation.AnimationType.Idle1);
                    // Later idles last 5 to 14 seconds.
                    TimeIdle = Random.Range(5, 15);
                    AtTarget = true;
                    WalkingToTarget = false;
                    agent.isStopped = true;
                }
                else
                {
                    //character move
                    Check_Direction_Sprite();
                    SetStateLogic(CharacterAnimation.AnimationType.Walking);
                    WalkingToTarget = true;
                    agent.isStopped = false;
                }
            }
        }
    }
    /// <summary>
    /// Compares the target's z with the NPC's own z: for a Right start, a target further along z
    /// gives the negative scale, and a Left start inverts this.
    /// </summary>
    private void Check_Direction_Sprite()
    {
        if (WalkingToTarget && CurrentTarget != null)
        {
            if (StartSide == Type.Left)
            {
                if (CurrentTarget.transform.position.z > transform.position.z)
                {
                    transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, Get_Scale_For_Direction);
                }
                else
                {
                    transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, -Get_Scale_For_Direction);
                }
            }
            else
            {
                if (CurrentTarget.transform.position.z > transform.position.z)
                {
                    transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, -Get_Scale_For_Direction);
                }
                else
                {
                    transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, Get_Scale_For_Direction);
                }
            }
        }
    }
    /// <summary>
    /// Same flip rule applied toward the player character while the NPC is stopped.
    /// </summary>
    private void Check_Direction_Player()
    {
        Vector3 CharPos = FindObjectOfType<CharacterWalk>().gameObject.transform.position;
        if (StartSide == Type.Left)
        {

            if (CharPos.z < transform.position.z)
            {
                transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, -Get_Scale_For_Direction);
            }
            else
            {
                transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, Get_Scale_For_Direction);
            }
        }
        else
        {
            if (CharPos.z < transform.position.z)
            {
                transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, Get_Scale_For_Direction);
                print("Right: On Right");
            }
            else
            {
                transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, -Get_Scale_For_Direction);
                print("Right: On Left");
            }
        }
    }
    private void SetSpeed()
    {
        agent.speed = SpeedWalking;
    }
    private void Set_Animation()
    {
        // Later checks win if several flags are set, but SetStateLogic leaves exactly one true, so
        // each flag maps to one number; for example, Walking gives 10.
        if (Set_Behavior.Idle1) { AnimNmbr = 0; }
        if (Set_Behavior.Idle2) { AnimNmbr = 1; }
        if (Set_Behavior.Walking) { AnimNmbr = 10; }
        if (Set_Behavior.Typing) { AnimNmbr = 40; }
        if (Set_Behavior.Ladder) { AnimNmbr = 20; }
        if (Set_Behavior.Sitting) { AnimNmbr = 30; }
        if (Set_Behavior.Talking) { AnimNmbr = 50; }
        // Writes the parameter only when the value changes.
        if (animator.GetInteger("AnimNmbr") != AnimNmbr)
        {
            animator.SetInteger("AnimNmbr", AnimNmbr);
        }
    }
    /// <summary>
    /// Clears all flags, then sets the one matching animType; Set_Animation applies it on the next
    /// Update.
    /// </summary>
    private void SetStateLogic(CharacterAnimation.AnimationType animType)
    {
        Set_Behavior.Idle1 = false;
        Set_Behavior.Idle2 = false;
        Set_Behavior.Walking = false;
        Set_Behavior.Typing = false;
        Set_Behavior.Ladder = false;
        Set_Behavior.Sitting = false;
        Set_Behavior.Talking = false;
        if (animType == CharacterAnimation.AnimationType.Idle1) { Set_Behavior.Idle1 = true; }
        if (animType == CharacterAnimation.AnimationType.Idle2) { Set_Behavior.Idle2 = true; }
        if (animType == CharacterAnimation.AnimationType.Walking) { Set_Behavior.Walking = true; }
        if (animType == CharacterAnimation.AnimationType.Typing) { Set_Behavior.Typing = true; }
        if (animType == CharacterAnimation.AnimationType.Ladder) { Set_Behavior.Ladder = true; }
        if (animType == CharacterAnimation.AnimationType.Sitting) { Set_Behavior.Sitting = true; }
        if (animType == CharacterAnimation.AnimationType.Talking) { Set_Behavior.Talking = true; }
    }
    /// <summary>
    /// One flag per animation state, kept mutually exclusive by SetStateLogic.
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
    }
}
