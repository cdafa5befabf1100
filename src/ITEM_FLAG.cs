/// <summary>
/// TBL_Item.Flag bits.
/// </summary>
public enum ITEM_FLAG
{
    DisableNpcStore = 1,
}
