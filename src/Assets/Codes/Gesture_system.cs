/*
 * Turns mouse or touch input into walk destinations and glides the camera. A press released before
 * moving DragDistance pixels counts as a tap, but only while StopGesture is off and Story has no
 * active event. A tap raycasts onto layer 9 and stores the hit point and object in the fur_
 * fields, raising fur_is_new_destination for the walking scripts. While that flag is up, each
 * frame copies FerRun to CharacterWalk. CenterCamToLocation and SetAutoPathGestureSystem block
 * taps; they come back when a glide started with ReturnOnEnd arrives, or on
 * ResetAutoPathGestureSystem.
 */
using UnityEngine;

/// Turns taps on the "MainSet_camera" into destinations for the walking scripts, and glides the camera.
public class Gesture_system : MonoBehaviour
{
    public bool fur_is_new_destination;
    public Vector3 fur_destination;
    public GameObject fur_hit_GameObject;
    public GameObject FirstTouchObj;
    public GameObject ItemForDroid;
    public bool DragStatus;
    public bool StopGesture;
    public bool AutoPath;
    public bool FerRun;

    public float DragDistance = 50f;
    public float DoubleTapTime = 0.3f;
    public float CamSpeed = 3f;

    private Camera GetCamera;
    private CharacterWalk characterWalk;
    private Vector3 TouchStart;
    private float LastTapTime = -1f;
    private bool CamGlide;
    private bool CamReturnOnEnd;
    private Vector3 CamGoal;

    void Start()
    {
        GetCamera = GetComponent<Camera>();
        characterWalk = FindObjectOfType<CharacterWalk>();
    }

    void Update()
    {
        GlideCamera();

        if (Input.GetMouseButtonDown(0))
        {
            TouchStart = Input.mousePosition;
            DragStatus = false;
        }

        if (Input.GetMouseButton(0) && Vector3.Distance(Input.mousePosition, TouchStart) >= DragDistance)
        {
            DragStatus = true;
        }

        // Story is looked up on every release, so a scene without a Story throws a
        // NullReferenceException here.
        if (Input.GetMouseButtonUp(0) && !DragStatus && !StopGesture && !FindObjectOfType<Story>().EventIsActive)
        {
            Tap();
        }

        if (fur_is_new_destination && characterWalk != null)
        {
            characterWalk.CharacterRun = FerRun;
        }
    }

    void Tap()
    {
        RaycastHit hit;
        if (RaycastTouch(out hit))
        {
            // Taps at 1.0 s and 1.25 s are 0.25 s apart, within 0.3, so the second one runs. With
            // LastTapTime starting at -1, a first tap at time 0 is 1 s apart and walks.
            FerRun = Time.time - LastTapTime <= DoubleTapTime;
            LastTapTime = Time.time;

            fur_destination = hit.point;
            fur_hit_GameObject = hit.collider.gameObject;
            fur_is_new_destination = true;

            string tag = fur_hit_GameObject.tag;
            // Only these tags change ItemForDroid, so a tap on the floor keeps the previous
            // target.
            if (tag == "Item" || tag == "NPC" || tag == "Item_Msg" || tag == "Item_Target")
            {
                ItemForDroid = fur_hit_GameObject;
            }
        }
    }

    bool RaycastTouch(out RaycastHit hit)
    {
        Ray ray = GetCamera.ScreenPointToRay(Input.mousePosition);
        int layerMask = 1 << 9;
        return Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask);
    }

    void GlideCamera()
    {
        if (CamGlide)
        {
            // Each frame closes a fixed share of the gap, so the glide eases out. At 60 fps with
            // CamSpeed 3, each frame covers 5 percent; the camera snaps to the goal once within
            // 0.01.
            transform.position = Vector3.Lerp(transform.position, CamGoal, Time.deltaTime * CamSpeed);
            if (Vector3.Distance(transform.position, CamGoal) < 0.01f)
            {
                transform.position = CamGoal;
                CamGlide = false;
                // Without ReturnOnEnd, StopGesture stays true after arriving, until
                // ResetAutoPathGestureSystem clears it.
                if (CamReturnOnEnd)
                {
                    StopGesture = false;
                }
            }
        }
    }

    public void CenterCamToLocation(float Z, float Y, bool ZoomTrue, float X, bool ReturnOnEnd)
    {
        // X is used only when ZoomTrue. Otherwise the camera keeps its x and moves only in y and
        // z. Note the argument order: Z comes before Y.
        CamGoal = new Vector3(ZoomTrue ? X : transform.position.x, Y, Z);
        CamGlide = true;
        CamReturnOnEnd = ReturnOnEnd;
        StopGesture = true;
    }

    public void CenterTopCamToLocation(float Z, float Y, bool ZoomTrue, float X)
    {
        CenterCamToLocation(Z, Y, ZoomTrue, X, true);
    }

    public void SetPathTarget(GameObject target)
    {
        fur_destination = target.transform.position;
        fur_hit_GameObject = target;
        fur_is_new_destination = true;
    }

    public void SetAutoPathGestureSystem(bool cinema)
    {
        StopGesture = true;
        FerRun = false;
        AutoPath = cinema;
    }

    public void ResetAutoPathGestureSystem()
    {
        StopGesture = false;
        AutoPath = false;
        // Clearing the flag drops any tap destination still pending.
        fur_is_new_destination = false;
    }
}
