/// <summary>
/// ReAction.tbl row: four personality masks, each with its need changes and line.
/// </summary>
public class TBL_Reaction
{
    public int MBTI1;
    public int MBTI2;
    public int MBTI3;
    public int MBTI4;
    public float Amusement1;
    public float Amusement2;
    public float Amusement3;
    public float Amusement4;
    public float Feeling1;
    public float Feeling2;
    public float Feeling3;
    public float Feeling4;
    public string PlayerText1 = string.Empty;
    public string PlayerText2 = string.Empty;
    public string PlayerText3 = string.Empty;
    public string PlayerText4 = string.Empty;
}
