/// <summary>
/// TBL_Buff.Flag bits beside the literal 1 (area button), 4 (skill) and 8 (task).
/// </summary>
public enum BUFF_FLAG
{
    gameAside = 2,
}
