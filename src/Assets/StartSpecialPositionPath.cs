/*
 * Places the character at StartTarget when the scene starts, then, after an optional delay, walks
 * it once to EndTarget with player input blocked until EndTarget's collider is reached. In scenes
 * whose name contains "RmFur", at StoryPoint 0 or 5, it instead moves the character to the object
 * named StartWhenPreviousSceneIsNull. It also leaves DelayStart false there, so Update never
 * starts the walk.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartSpecialPositionPath : MonoBehaviour
{
    private Gesture_system gesture_System;
    public GameObject StartTarget;
    public GameObject EndTarget;
    public GameObject Character;
    public bool UseDelayOnStart = true;
    public float DelayTimeOnStart = 4.5f;
    private bool AutoPath;
    private bool DelayStart;
    private bool UseStartPosition;
    /// <summary>
    /// Resolves the character in Awake when none is assigned in the inspector.
    /// </summary>
    void Awake()
    {
        if (Character == null)
        {
            Character = FindObjectOfType<CharacterWalk>().gameObject;
        }
        gesture_System = FindObjectOfType<Gesture_system>();
    }
    void Start()
    {
        AutoPath = false;
        // UseStartPosition turns off after the walk, so the walk runs at most once per scene load.
        UseStartPosition = true;
        if (SceneManager.GetActiveScene().name.Contains("RmFur"))
        {
            if (FindObjectOfType<StatQuo>().StoryPoint == 0
                        || FindObjectOfType<StatQuo>().StoryPoint == 5)
            {
                Character.transform.position = GameObject.Find("StartWhenPreviousSceneIsNull").transform.position;
                return;
            }
        }
        Character.transform.position = StartTarget.transform.position;
        if (UseDelayOnStart)
        {
            // Gesture_system.AutoPath is raised during the wait, before the walk itself begins.
            FindObjectOfType<Gesture_system>().AutoPath = true;
            StartCoroutine(WaitOnStart());
            // The coroutine sets DelayStart true only after DelayTimeOnStart seconds, 4.5 by
            // default.
            DelayStart = false;
        }
        else
        {
            DelayStart = true;
        }
    }

    IEnumerator WaitOnStart()
    {
        yield return new WaitForSeconds(DelayTimeOnStart);
        DelayStart = true;
    }
    void Update()
    {
        if (UseStartPosition && DelayStart)
        {
            if (!AutoPath)
            {
                FindObjectOfType<Gesture_system>().StopGesture = true;
                FindObjectOfType<Gesture_system>().FerRun = false;
                FindObjectOfType<Gesture_system>().AutoPath = true;
                gesture_System.fur_destination = EndTarget.transform.position;
                gesture_System.fur_hit_GameObject = EndTarget.transform.gameObject;
                gesture_System.fur_is_new_destination = true;
                AutoPath = true;
            }
            if (AutoPath)
            {
                // Completion needs the character inside EndTarget's collider; there is no distance
                // fallback.
                if (EndTarget.GetComponent<Collider>().bounds.Contains(Character.transform.position))
                {
                    gesture_System.StopGesture = false;
                    gesture_System.AutoPath = false;
                    // Also clears the new-destination flag.
                    gesture_System.fur_is_new_destination = false;
                    AutoPath = false;
                    UseStartPosition = false;
                }
            }
        }
    }
}
