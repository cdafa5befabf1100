/// <summary>
/// Item.tbl row, keyed by item id. Time is in minutes in the file and seconds once MainGame has
/// loaded it.
/// </summary>
public class TBL_Item
{
    public enum Type
    {
        Item = 0,
    }

    public string Name = string.Empty;
    public string Desc = string.Empty;
    public int ClassId;
    public float Time;
    public float Durability;
    public float Cost;
    public int BuffId;
    public int StackNum;
    public int ActionId;
    public int Flag;
}
