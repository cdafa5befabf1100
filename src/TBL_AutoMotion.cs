/// <summary>
/// NpcAi.tbl row; no column is read yet.
/// </summary>
public class TBL_AutoMotion
{
}
