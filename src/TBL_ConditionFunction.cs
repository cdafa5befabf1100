/// <summary>
/// ConditionFunction.tbl (table 0) and ConditionFunctionEvent.tbl (table 1) row, keyed by ConId.
/// </summary>
public class TBL_ConditionFunction
{
    /// <summary>
    /// Both tables use this type. load appends a new table only for a new path, so the table index
    /// is the order in which the paths were first loaded.
    /// </summary>
    public int ConId;
    public string Name = string.Empty;
    public int MainCon1;
    public int SubCon1;
    /// <summary>
    /// The Min, Max, ExtraMin and ExtraMax floats are parsed with the invariant culture, so
    /// decimals in the file must use a dot.
    /// </summary>
    public float MinValue1;
    public float MaxValue1;
    public int ExtraValue1;
    public float ExtraMin1;
    public float ExtraMax1;
    public int Flag1;
    public int MainCon2;
    public int SubCon2;
    public float MinValue2;
    public float MaxValue2;
    public int ExtraValue2;
    public float ExtraMin2;
    public float ExtraMax2;
    public int Flag2;
    public int MainCon3;
    public int SubCon3;
    public float MinValue3;
    public float MaxValue3;
    public int ExtraValue3;
    public float ExtraMin3;
    public float ExtraMax3;
    public int Flag3;
    public int MainCon4;
    public int SubCon4;
    public float MinValue4;
    public float MaxValue4;
    public int ExtraValue4;
    public float ExtraMin4;
    public float ExtraMax4;
    public int Flag4;
}
