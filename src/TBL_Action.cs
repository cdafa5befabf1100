/// <summary>
/// Action.tbl row, keyed by ActionId.
/// </summary>
public class TBL_Action
{
    /// <summary>
    /// TableDataManager fills each field from the column whose header equals the field's name, so
    /// renaming a field silently drops that column. The dictionary key comes from the first column,
    /// not from this field.
    /// </summary>
    public int ActionId;
    public int ConId;
    public string Name = string.Empty;
    public int Level;
    public int ClassId;
    public int StartEffect;
    public int EndEffect;
    public int StartReAction;
    public int EndReAction;
    public int BreakConId1;
    public int BreakConId2;
    public int BreakConId3;
    public int BreakReAction1;
    public int BreakReAction2;
    public int BreakReAction3;
    public int BreakEffect1;
    public int BreakEffect2;
    public int BreakEffect3;
    public int CycleEffect1;
    public int CycleEffect2;
    public int MBTIEffect;
    public int ChanceEvent1;
    public int ChanceEvent2;
    public int ChanceEvent3;
    public int ChanceEvent4;
    public int ChanceEvent5;
    public int CertainEvent1;
    public int CertainEvent2;
    public int CertainEvent3;
    public int CertainEvent4;
    public int CertainEvent5;
    /// <summary>
    /// This is parsed with the invariant culture, so the file must use a dot as the decimal
    /// separator.
    /// </summary>
    public float EventChance;
}
