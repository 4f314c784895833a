/*
 * Data-only component storing a Target object and the side to look at it from.
 */
using UnityEngine;

public class ItemTargetTag_AddTarget : MonoBehaviour
{
    public GameObject Target;
    [Header("Set Look at side to object.")]
    public Side LookAtSide = Side.Right;
    public enum Side
    {
        Left = 0,
        Right = 1
    }
}
