/*
 * Walks the character into or out of a yard in two automatic legs, resizing it along the way.
 * PathStatus null means idle. Entering DoorArea starts the "In" route to CenterPoint and then
 * InYardPoint; entering InYardArea starts the "Out" route to CenterPoint and then DoorPoint.
 * Update runs the two start checks around the step logic in TouchCenterPoint. All three share
 * AutoPath and PathStatus, so only one route is active at a time. Steering and the player lock go
 * through the shared Gesture_system fields, which are cleared again at the final point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JunkyardAutoPath : MonoBehaviour
{
    private Gesture_system gesture_System;
    public GameObject DoorArea;
    public GameObject InYardArea;
    public GameObject DoorPoint;
    public GameObject InYardPoint;
    public GameObject CenterPoint;
    private GameObject Character;
    private bool AutoPath = false;
    private string PathStatus = null;
    /// <summary>
    /// Lerp rate for ChangeSizeCharacter, which divides it by 100.
    /// </summary>
    public float SizeSpeed = 2.0f;
    private Vector3 CharacterSizeNormal;
    private Vector3 CharacterSizeInYard;



    void Start()
    {
        Character = FindObjectOfType<CharacterWalk>().gameObject;
        gesture_System = FindObjectOfType<Gesture_system>();
        AutoPath = false;
        PathStatus = null;
        // Local scale values the character is eased toward outside and inside the yard.
        CharacterSizeNormal = new Vector3(10, 10, 10);
        CharacterSizeInYard = new Vector3(8, 8, 8);
    }
    void Update()
    {
        InToYard();
        TouchCenterPoint();
        OutFromYard();
    }
    private void InToYard()
    {
        // A route starts only when none is running.
        if (!AutoPath)
        {
            if (PathStatus == null)
            {
                if (DoorArea.GetComponent<Collider>().bounds.Contains(Character.transform.position))
                {
                    PathStatus = "In";
                    AutoPath = true;
                    FindObjectOfType<Gesture_system>().StopGesture = true; //disable player move
                    FindObjectOfType<Gesture_system>().FerRun = false;
                    FindObjectOfType<Gesture_system>().AutoPath = true;
                    FindObjectOfType<FollowCharacterCamera>().CharacterMoveStatus = "Right";
                    gesture_System.fur_destination = CenterPoint.transform.position;
                    gesture_System.fur_hit_GameObject = CenterPoint.transform.gameObject;
                    gesture_System.fur_is_new_destination = true;
                }
            }
        }
    }
    private void TouchCenterPoint()
    {
        if (AutoPath)
        {
            // Running stays off throughout either route.
            FindObjectOfType<CharacterWalk>().CharacterRun = false;
            if (PathStatus == "In")
            {
                // Once the character is inside CenterPoint, the destination switches to
                // InYardPoint for the second leg.
                if (CenterPoint.GetComponent<Collider>().bounds.Contains(Character.transform.position))
                {
                    gesture_System.fur_destination = InYardPoint.transform.position;
                    gesture_System.fur_hit_GameObject = InYardPoint.transform.gameObject;
                    gesture_System.fur_is_new_destination = true;
                }

                // A new ChangeSizeCharacter coroutine starts on each frame the character is still
                // inside DoorArea, and each running one applies its own step to the scale.
                if (DoorArea.GetComponent<Collider>().bounds.Contains(Character.transform.position))
                {
                    StartCoroutine(ChangeSizeCharacter(CharacterSizeInYard));
                }

                // Arrival at InYardPoint ends the route and returns control to the player.
                if (InYardPoint.GetComponent<Collider>().bounds.Contains(Character.transform.position))
                {
                    PathStatus = null;
                    AutoPath = false;
                    FindObjectOfType<Gesture_system>().StopGesture = false;
                    FindObjectOfType<Gesture_system>().AutoPath = false;
                }
            }
            // Mirror of the "In" route, heading back to DoorPoint; here the growth back to normal
            // size starts on frames spent inside CenterPoint.
            if (PathStatus == "Out")
            {
                if (CenterPoint.GetComponent<Collider>().bounds.Contains(Character.transform.position))
                {
                    gesture_System.fur_destination = DoorPoint.transform.position;
                    gesture_System.fur_hit_GameObject = DoorPoint.transform.gameObject;
                    gesture_System.fur_is_new_destination = true;
                }
                if (CenterPoint.GetComponent<Collider>().bounds.Contains(Character.transform.position))
                {
                    StartCoroutine(ChangeSizeCharacter(CharacterSizeNormal));
                }

                if (DoorPoint.GetComponent<Collider>().bounds.Contains(Character.transform.position))
                {
                    PathStatus = null;
                    AutoPath = false;
                    FindObjectOfType<Gesture_system>().StopGesture = false;
                    FindObjectOfType<Gesture_system>().AutoPath = false;
                }
            }

        }
    }
    private void OutFromYard()
    {
        if (!AutoPath)
        {
            if (PathStatus == null)
            {
                // Leaving the yard is triggered from InYardArea, and the camera status is set to
                // "Left" instead of "Right".
                if (InYardArea.GetComponent<Collider>().bounds.Contains(Character.transform.position))
                {
                    PathStatus = "Out";
                    AutoPath = true;
                    FindObjectOfType<Gesture_system>().StopGesture = true; //disable player move
                    FindObjectOfType<Gesture_system>().AutoPath = true;
                    FindObjectOfType<Gesture_system>().FerRun = false;
                    FindObjectOfType<FollowCharacterCamera>().CharacterMoveStatus = "Left";
                    gesture_System.fur_destination = CenterPoint.transform.position;
                    gesture_System.fur_hit_GameObject = CenterPoint.transform.gameObject;
                    gesture_System.fur_is_new_destination = true;
                }
            }
        }
    }


    /// <summary>
    /// Eases the character's scale toward size for 7 seconds of frame time, moving it speed *
    /// deltaTime of the remaining gap each frame. With SizeSpeed 2 the speed is 0.02, so at 60 fps
    /// a frame covers about 0.03% of the gap and the 7 seconds about 13%; one coroutine takes a
    /// scale of 10 toward 8 to about 9.74.
    /// </summary>
    IEnumerator ChangeSizeCharacter(Vector3 size)
    {
        float time = 7;
        float t = 0;
        float speed = SizeSpeed / 100;
        while (t < time)
        {
            t += Time.deltaTime;
            Character.transform.localScale = Vector3.Lerp(Character.transform.localScale, size, speed * Time.deltaTime);
            yield return null;
        }
    }
}
