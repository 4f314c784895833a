/*
 * Sets up the droid's story beats. In scenes whose name contains "RmFur" at story point 0, Start
 * gives the droid the floppy disk item if it is missing. Update then hands StartPointInRoom to
 * Story as the selected object once the droid reaches that point along z. At story point 70, the
 * crane methods send the droid to DroidToCranePoint. A coroutine waits until the droid arrives,
 * activates CraneStreetStory's items and returns the droid to Character. Awake must run first,
 * because the later methods use the references it caches.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DroidStory : MonoBehaviour
{
    /// <summary>
    /// Cached once in Awake, so every scene-name check below uses the scene that was active when
    /// this object woke.
    /// </summary>
    private Scene CurrentScene;

    private Gesture_system gesture_System;
    private DroidInvWalk droidInvWalk;
    private StatQuo statQuo;

    [Header("Start Story")]
    public GameObject StartPointInRoom;

    /// <summary>
    /// Keeps the first instance found of each collaborator; the methods below use these references
    /// without null checks, so each one must exist in the scene.
    /// </summary>
    private void Awake()
    {
        gesture_System = FindObjectOfType<Gesture_system>();
        droidInvWalk = FindObjectOfType<DroidInvWalk>();
        statQuo = FindObjectOfType<StatQuo>();
        CurrentScene = SceneManager.GetActiveScene();
    }

    private void Start()
    {
        SetFloppyDisk();
    }

    private void Update()
    {
        StartDialogAfterFloppyDisk();
    }

    private void SetFloppyDisk()
    {
        if (CurrentScene.name.Contains("RmFur"))
        {
            if (FindObjectOfType<StatQuo>().StoryPoint == 0)
            {
                // The static inventory lookup stops a duplicate disk from being added when the
                // droid already carries one.
                if(!DroidInvWalk.FindItemInDroid("It010_RmFr_Floppy"))
                {
                    droidInvWalk.AddItemToDroid("It010_RmFr_Floppy", true);
                }
            }
        }
    }

    private void StartDialogAfterFloppyDisk()
    {
        if (CurrentScene.name.Contains("RmFur"))
        {
            if(FindObjectOfType<StatQuo>().StoryPoint == 0)
            {
                // Fires when the droid's z is at least the start point's z minus 0.1; for example,
                // a start z of 5 and a droid z of 4.95 give 0.05, which starts the dialog.
                if(StartPointInRoom.transform.position.z - this.transform.position.z <= 0.1f)
                {
                    //Start Dialog Story
                    FindObjectOfType<Story>().SelectedObject = StartPointInRoom;
                }
            }
        }
    }

    private void CraneStoryManage()
    {
        if (CurrentScene.name.Contains("StrtStart"))
        {
            GameObject DroidToCranePoint = GameObject.Find("DroidToCranePoint");
            GameObject SE030_JkYd_Whale = GameObject.Find("SE030_JkYd_Whale");

            // Needs story point 70, the whale object as the gesture system's chosen target,
            // fur_is_new_destination set, and at least one of the three crane parts in the droid;
            // any single part is enough.
            if (statQuo.StoryPoint == 70)
            {
                if (gesture_System.ItemForDroid == SE030_JkYd_Whale)
                {
                    if (gesture_System.fur_is_new_destination == true)
                    {
                        if (DroidInvWalk.FindItemInDroid("It030_JkYd_010_Intake") 
                            || DroidInvWalk.FindItemInDroid("It030_JkYd_020_Filter") 
                            || DroidInvWalk.FindItemInDroid("It030_JkYd_030_Gear"))
                        {
                            droidInvWalk.GoingToWayPoint(DroidToCranePoint);
                            // Started after GoingToWayPoint, so the coroutine polls the droid
                            // while it moves toward the crane point.
                            StartCoroutine(CraneStoryCheck(0.0f, DroidToCranePoint));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same crane sequence as CraneStoryManage, but with no scene-name check, so the caller decides
    /// where it applies.
    /// </summary>
    public void CraneStoryTouch()
    {
        GameObject DroidToCranePoint = GameObject.Find("DroidToCranePoint");
        GameObject SE030_JkYd_Whale = GameObject.Find("SE030_JkYd_Whale");

        if (statQuo.StoryPoint == 70)
        {
            if (gesture_System.ItemForDroid == SE030_JkYd_Whale)
            {
                if (gesture_System.fur_is_new_destination == true)
                {
                    if (DroidInvWalk.FindItemInDroid("It030_JkYd_010_Intake")
                        || DroidInvWalk.FindItemInDroid("It030_JkYd_020_Filter")
                        || DroidInvWalk.FindItemInDroid("It030_JkYd_030_Gear"))
                    {
                        droidInvWalk.GoingToWayPoint(DroidToCranePoint);

                        StartCoroutine(CraneStoryTouchCheck(0.0f, DroidToCranePoint));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Polls every frame until the droid reached through CharacterWalk is within 1 unit of target,
    /// then activates the crane items, waits time seconds (both callers pass 0) and sends the droid
    /// back to Character.
    /// </summary>
    IEnumerator CraneStoryCheck(float time, GameObject target)
    {
        //Wait until the droid reaches the crane point
        while (Vector3.Distance(FindObjectOfType<CharacterWalk>().droidInvWalk.gameObject.transform.position, target.transform.position) > 1f)
        {
            yield return null;
        }

        FindObjectOfType<CraneStreetStory>().SetItemActive();

        yield return new WaitForSeconds(time);

        droidInvWalk.GoingResetToWayPoint(droidInvWalk.Character);
    }

    /// <summary>
    /// Same steps as CraneStoryCheck; CraneStoryTouch starts this one.
    /// </summary>
    IEnumerator CraneStoryTouchCheck(float time, GameObject target)
    {
        //Wait until the droid reaches the crane point
        while (Vector3.Distance(FindObjectOfType<CharacterWalk>().droidInvWalk.gameObject.transform.position, target.transform.position) > 1f)
        {
            yield return null;
        }

        FindObjectOfType<CraneStreetStory>().SetItemActive();

        yield return new WaitForSeconds(time);

        droidInvWalk.GoingResetToWayPoint(droidInvWalk.Character);
    }
}
