/// <summary>
/// Buff.tbl row, keyed by BuffId. Time types: 0 minute, 1 day, 2 year.
/// </summary>
public class TBL_Buff
{
    /// <summary>
    /// The row key is read from the first column whatever its header is, so this field matches the
    /// key only if it is that column.
    /// </summary>
    public int BuffId;
    public int ClassId;
    /// <summary>
    /// Blank cells are skipped, so Name and Desc stay empty strings, never null.
    /// </summary>
    public string Name = string.Empty;
    public string Desc = string.Empty;
    public int Level;
    public int MaxCount;
    public int Flag;
    public int State;
    /// <summary>
    /// This is an int. A cell such as 1.5 makes Convert.ChangeType throw and aborts the whole load.
    /// </summary>
    public int TotalTime;
    public int TotalTimeType;
    public int CycleTime;
    public int CycleTimeType;
    public int CycleEffect1;
    public int CycleEffect2;
    public int CycleEffect3;
    public int Effect1;
    public int Effect2;
    public int Effect3;
    public int RemoveCondition;
    public int RemoveTimeType;
    public int LevelCount1;
    public int LevelCount2;
    public int LevelCount3;
    public int LevelCount4;
    public int LevelCount5;
}
