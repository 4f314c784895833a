/*
 * Serializable record of a character's code, display name, room name and position. The constructor
 * leaves the integer Room at its default of 0.
 */
using UnityEngine;

[System.Serializable]
public class Character
{
    public string CharacterCode;
    public string CharacterName;
    public string RoomName;
    public int Room;
    public Vector3 Position;

    public Character(string CharacterCode, string CharacterName, string RoomName, Vector3 Position)
    {
        this.CharacterCode = CharacterCode;
        this.CharacterName = CharacterName;
        this.RoomName = RoomName;
        this.Position = Position;
    }
}
