/// <summary>
/// Serializable item record with code, display name, story text, value and amount, all set by the
/// constructor.
/// </summary>
[System.Serializable]
public class Item
{
    public string ItemCode;
    public string ItemName;
    public string ItemStory;
    public int Value;
    public int Amount;

    public Item(string ItemCode, string ItemName, string ItemStory, int Value, int Amount)
    {
        this.ItemCode = ItemCode;
        this.ItemName = ItemName;
        this.ItemStory = ItemStory;
        this.Value = Value;
        this.Amount = Amount;
    }
}
