/// <summary>
/// Serializable holder of a single room code string.
/// </summary>
[System.Serializable]
public class RoomVariables
{
    public string RoomCode;
}
