/// <summary>
/// HumanRealTimeUpdater.tbl row. CheckFrequency: 0 minute, 1 hour, 2 day, 3 year.
/// </summary>
public class TBL_HumanRealTimeUpdater
{
    /// <summary>
    /// This is read as an int, so the cell must hold a whole number, or the load throws.
    /// </summary>
    public int CheckFrequency;
    public int ConId;
    public int BuffId;
    public int BuffCount;
    public int Effect;
    public float EventChance;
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
}
