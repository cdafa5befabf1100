/// <summary>
/// Event.tbl row, keyed by EventId.
/// </summary>
public class TBL_Event
{
    public int EventId;
    public int ShowType;
    public int Priority;
    public int Proportion;
    public int TriggerTime;
    /// <summary>
    /// Unlike the int ConId of other rows, this is a string, so the cell is copied as text without
    /// parsing.
    /// </summary>
    public string ConId = string.Empty;
    /// <summary>
    /// Text columns default to empty strings, so a blank cell never leaves null.
    /// </summary>
    public string Icon = string.Empty;
    public string ImageName = string.Empty;
    public string Name = string.Empty;
    public string MainText = string.Empty;
    public string Author = string.Empty;
    public string EndName1 = string.Empty;
    public string EndName2 = string.Empty;
    public string EndName3 = string.Empty;
    public string EndText1 = string.Empty;
    public string EndText2 = string.Empty;
    public string EndText3 = string.Empty;
    /// <summary>
    /// The EndReAction, EndCon and EndEffect columns are ints. A non-numeric cell throws during
    /// load, and no table is stored.
    /// </summary>
    public int EndReAction1;
    public int EndReAction2;
    public int EndReAction3;
    public int EndCon1_1;
    public int EndCon1_2;
    public int EndCon1_3;
    public int EndCon2_1;
    public int EndCon2_2;
    public int EndCon2_3;
    public int EndCon3_1;
    public int EndCon3_2;
    public int EndCon3_3;
    public int EndEffect1_1;
    public int EndEffect1_2;
    public int EndEffect1_3;
    public int EndEffect2_1;
    public int EndEffect2_2;
    public int EndEffect2_3;
    public int EndEffect3_1;
    public int EndEffect3_2;
    public int EndEffect3_3;
}
