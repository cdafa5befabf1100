/// <summary>
/// Buff ids of the needs' debuffs in Buff.tbl.
/// </summary>
public static class EffectType
{
    public const int HUNGER = 101;
    public const int TIRED = 102;
    public const int DIRTY = 103;
    public const int COLD = 104;
}
