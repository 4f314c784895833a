/*
 * Starts a story conversation when the character enters this object's collider at the matching
 * story point, optionally after an automatic walk to TargetPoint. The talk is started by pointing
 * Story.SelectedObject at the scene object named NameOfStory, then resetting the Gesture_system
 * auto-path and putting the character to idle.
 */
using UnityEngine;

public class AutoTalk : MonoBehaviour
{
    private Gesture_system gesture_System;
    [Header("Setting")]
    public int StoryPoint;
    /// <summary>
    /// Used in the log text and as the scene object name looked up by GameObject.Find.
    /// </summary>
    public string NameOfStory;
    [Header("Target Setting")]
    public bool GoToTargetPoint;
    /// <summary>
    /// Passed to SetAutoPathGestureSystem when the walk to TargetPoint begins.
    /// </summary>
    public bool ActiveCinemaModeWhileWalkToTarget;
    public GameObject TargetPoint;
    private bool AutoPath;
    private GameObject Character;
    void Start()
    {
        gesture_System = FindObjectOfType<Gesture_system>();
        Character = FindObjectOfType<CharacterWalk>().gameObject;
        // A missing target is only reported here, not replaced.
        if (GoToTargetPoint && TargetPoint == null)
        {
            Debug.LogError("PLEASE INSERT TARGET FOR " + NameOfStory);
        }
    }
    void Update()
    {
        if (FindObjectOfType<StatQuo>().StoryPoint == StoryPoint)
        {
            //No target
            if (!GoToTargetPoint)
            {
                // Fires on every frame the character stays inside the collider at this story
                // point.
                if (GetComponent<Collider>().bounds.Contains(Character.transform.position))
                {
                    Debug.Log("Auto Talk: " + NameOfStory);
                    FindObjectOfType<Story>().SelectedObject = GameObject.Find(NameOfStory);
                    gesture_System.ResetAutoPathGestureSystem();
                    FindObjectOfType<CharacterWalk>().ResetToIdle();
                }
            }
            //with target
            if (GoToTargetPoint)
            {
                if (!AutoPath)
                {
                    if (GetComponent<Collider>().bounds.Contains(Character.transform.position))
                    {
                        Debug.Log("(Auto Talk) Going to target: " + NameOfStory);
                        // The walk is set up once; AutoPath then keeps later frames on the arrival
                        // check.
                        gesture_System.SetPathTarget(TargetPoint);
                        gesture_System.SetAutoPathGestureSystem(ActiveCinemaModeWhileWalkToTarget);
                        AutoPath = true;
                    }
                }
                else
                {
                    //Check if Target is reached
                    float dis = Vector3.Distance(TargetPoint.transform.position, Character.transform.position);
                    // Being within 1 unit of TargetPoint, measured pivot to pivot, counts as
                    // arrival; the talk then runs again on each frame the character stays that
                    // close.
                    if (dis <= 1.00f)
                    {
                        Debug.Log("Auto Talk: " + NameOfStory);
                        FindObjectOfType<Story>().SelectedObject = GameObject.Find(NameOfStory);
                        gesture_System.ResetAutoPathGestureSystem();
                        FindObjectOfType<CharacterWalk>().ResetToIdle();
                    }
                }
            }
        }
    }
}
