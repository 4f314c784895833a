/// <summary>
/// Saved record of one mission: name, item, location, travel minutes, step, and two end times held
/// as ticks.
/// </summary>
[System.Serializable]
public class Mission
{
    public string Name;
    public string Item;
    public string Location;
    public int TravelTimeMins;
    public int MissionStep;
    public long EndTime; //ticks
    public long PlanetEndTime; //ticks
}
