/*
 * Serializable description of one character in a room: its code and the waypoints it visits, each
 * with a list of animations.
 */
using UnityEngine;

[System.Serializable]
public class CharacterInRoom
{
    public string CharacterCode;
    public WayPoint[] wayPoints;

    [System.Serializable]
    public class WayPoint
    {
        public GameObject wayPoint;
        public CharacterAnimation[] animationList;
    }
}
