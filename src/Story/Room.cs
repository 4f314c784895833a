/*
 * Inspector-set room data: a type label, a lock flag and the characters assigned to the room.
 */
using UnityEngine;

public class Room : MonoBehaviour
{
    public string RoomType;
    public bool isLocked;

    [Tooltip("1) First Element = DefaultWayPoint, 2) Adding CharacterCode will override the DefaultWayPoints")]
    public CharacterInRoom[] Character_In_Room;
}
