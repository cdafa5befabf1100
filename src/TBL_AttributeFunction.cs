/// <summary>
/// AttributeFunction.tbl row: up to three effects, each a main type, a sub type, six values, a text,
/// restriction flags and a chance.
/// </summary>
public class TBL_AttributeFunction
{
    public int MainType1;
    public int SubType1;
    public float Value1_1;
    public float Value1_2;
    public float Value1_3;
    public float Value1_4;
    public float Value1_5;
    public float Value1_6;
    public string Text1_1 = string.Empty;
    public int Flag1;
    public int Chance1;
    public int MainType2;
    public int SubType2;
    public float Value2_1;
    public float Value2_2;
    public float Value2_3;
    public float Value2_4;
    public float Value2_5;
    public float Value2_6;
    public string Text2_1 = string.Empty;
    public int Flag2;
    public int Chance2;
    public int MainType3;
    public int SubType3;
    public float Value3_1;
    public float Value3_2;
    public float Value3_3;
    public float Value3_4;
    public float Value3_5;
    public float Value3_6;
    public string Text3_1 = string.Empty;
    public int Flag3;
    public int Chance3;
}
