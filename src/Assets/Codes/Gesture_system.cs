using UnityEngine;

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

    public void CenterCamToLocation(float Z, float Y, bool ZoomTrue, float X, bool ReturnOnEnd)
    {
    }

    public void CenterTopCamToLocation(float Z, float Y, bool ZoomTrue, float X)
    {
    }

    public void SetPathTarget(GameObject target)
    {
    }

    public void SetAutoPathGestureSystem(bool cinema)
    {
    }

    public void ResetAutoPathGestureSystem()
    {
    }
}
