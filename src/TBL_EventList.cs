/// <summary>
/// EventList.tbl row: up to fifteen event ids, 0 for an empty slot.
/// </summary>
public class TBL_EventList
{
    public int EventId0;
    public int EventId1;
    public int EventId2;
    public int EventId3;
    public int EventId4;
    public int EventId5;
    public int EventId6;
    public int EventId7;
    public int EventId8;
    public int EventId9;
    public int EventId10;
    public int EventId11;
    public int EventId12;
    public int EventId13;
    public int EventId14;
}
