/// <summary>
/// Serializable panel record: the strings EV, BG, FG, IT, Name, Item and Location plus an integer
/// TravelTime, all set by the constructor.
/// </summary>
[System.Serializable]
public class Panel
{
	public string EV;
	public string BG;
	public string FG;
	public string IT;
	public string Name;
	public string Item;
	public string Location;
	public int TravelTime;

	public Panel(string EV, string BG, string FG, string IT, string Name, string Item, string Location, int TravelTime)
	{
		this.EV = EV;
		this.BG = BG;
		this.FG = FG;
		this.IT = IT;
		this.Name = Name;
		this.Item = Item;
		this.Location = Location;
		this.TravelTime = TravelTime;
	}
}
