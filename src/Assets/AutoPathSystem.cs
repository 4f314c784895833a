/*
 * Drives the character along a fixed chain of scene objects once it reaches the first one, taking
 * movement away from the player until the last one is reached. Each frame, Update first checks
 * that the shared Gesture_system is not already on an automatic path and that the start condition
 * holds. It then steers toward the current target by writing fur_destination, fur_hit_GameObject
 * and fur_is_new_destination on that Gesture_system. StopGesture and Gesture_system.AutoPath are
 * set when the walk starts and cleared when it ends. TargetOrder needs at least two entries, since
 * the walk begins by heading for the second.
 */
using UnityEngine;

public class AutoPathSystem : MonoBehaviour
{
    private Gesture_system gesture_System;
    public string PathName;
    [Header("Set Targets (ordered by arrays).")]
    public GameObject[] TargetOrder;
    /// <summary>
    /// Sent to FollowCharacterCamera as the string "Right" or "Left" when the path starts.
    /// </summary>
    public Type WalkSide = Type.Right;
    public enum Type
    {
        Left = 0,
        Right = 1
    }
    /// <summary>
    /// When set, the path also waits for Story.TouchOnDoor to be true before it may start.
    /// </summary>
    public bool TouchOnDoor;
    /// <summary>
    /// Extra reach around TargetOrder[0]: the path also starts when the character is this close to
    /// its pivot, even outside its collider.
    /// </summary>
    public float DistanceOnFirstTarget;
    /// <summary>
    /// True while this component walks the path; it keeps the start check from running again
    /// mid-walk.
    /// </summary>
    private bool AutoPath;
    private GameObject NextTarget;
    private GameObject Character;
    void Start()
    {
        Character = FindObjectOfType<CharacterWalk>().gameObject;
        gesture_System = FindObjectOfType<Gesture_system>();
        AutoPath = false;
    }
    void Update()
    {
        //Check if Ready to start path
        if (!FindObjectOfType<Gesture_system>().AutoPath)
        {
            if (!AutoPath)
            {
                // Allow carries the optional door condition; without TouchOnDoor only the
                // character's position matters.
                bool Allow = false;
                if (TouchOnDoor)
                {
                    Allow = FindObjectOfType<Story>().TouchOnDoor;
                }
                else
                {
                    Allow = true;
                }
                // With DistanceOnFirstTarget set to 2, a distance of 1.5 starts the path even when
                // the character is outside the first collider.
                float Distance = Vector3.Distance(Character.transform.position, TargetOrder[0].transform.position);
                if (
                    (TargetOrder[0].GetComponent<Collider>().bounds.Contains(Character.transform.position) || Distance <= DistanceOnFirstTarget) &&
                    Allow == true)
                {
                    AutoPath = true;
                    FindObjectOfType<Gesture_system>().StopGesture = true; //disable player move
                    FindObjectOfType<Gesture_system>().FerRun = false;
                    FindObjectOfType<Gesture_system>().AutoPath = true;
                    if (WalkSide == Type.Right)
                    {
                        FindObjectOfType<FollowCharacterCamera>().CharacterMoveStatus = "Right";
                    }
                    else
                    {
                        FindObjectOfType<FollowCharacterCamera>().CharacterMoveStatus = "Left";
                    }
                    // TargetOrder[0] only triggers the path; the walk starts toward index 1.
                    NextTarget = TargetOrder[1];
                    gesture_System.fur_destination = NextTarget.transform.position;
                    gesture_System.fur_hit_GameObject = NextTarget.transform.gameObject;
                    gesture_System.fur_is_new_destination = true;
                }
            }
        }
        //Start Path
        if (AutoPath)
        {
            // Running is switched off on every frame of the walk.
            FindObjectOfType<CharacterWalk>().CharacterRun = false;
            // A target counts as reached inside its collider or within 0.1 units of its pivot.
            if (NextTarget.GetComponent<Collider>().bounds.Contains(Character.transform.position) ||
                Vector3.Distance(Character.transform.position, NextTarget.transform.position) <= 0.1f)
            {
                if (NextTarget != TargetOrder[TargetOrder.Length - 1])
                {
                    // Finds NextTarget's index and moves to the entry after it: with [A, B, C] and
                    // NextTarget B, a stops at 1 and C becomes next. If an object appears twice,
                    // the first match wins.
                    int a = 0;
                    foreach (var item in TargetOrder)
                    {
                        if (NextTarget == item)
                        {
                            int next = a + 1;
                            NextTarget = TargetOrder[next];

                            gesture_System.fur_destination = NextTarget.transform.position;
                            gesture_System.fur_hit_GameObject = NextTarget.transform.gameObject;
                            gesture_System.fur_is_new_destination = true;
                            break;
                        }
                        a += 1;
                    }
                }
                else
                {
                    // Reaching the last entry hands control back to the player; with AutoPath
                    // false the start check runs again, so standing in the first target starts the
                    // path anew.
                    AutoPath = false;
                    FindObjectOfType<Gesture_system>().StopGesture = false;
                    FindObjectOfType<Gesture_system>().AutoPath = false;
                }
            }
        }
    }
}
