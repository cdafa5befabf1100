/// <summary>
/// HumanAgeRate.tbl row, keyed by age; row 100 is the fallback.
/// </summary>
public class TBL_HumanAgeRate
{
    /// <summary>
    /// If the first header cell names no field here, that column only sets the dictionary key. For
    /// example, the age column is not copied into a field.
    /// </summary>
    public float Amusement;
    public float Feeling;
    public float Hunger;
    public float Sleep;
    public float Clean;
    public float BodyNeed;
    public float ConstitutionRate;
    public float WisdomRate;
    public float CharismaRate;
    public float ConstitutionStar1;
    public float ConstitutionStar2;
    public float ConstitutionStar3;
    public float ConstitutionStar4;
    public float ConstitutionStar5;
    public float WisdomStar1;
    public float WisdomStar2;
    public float WisdomStar3;
    public float WisdomStar4;
    public float WisdomStar5;
    public float CharismaStar1;
    public float CharismaStar2;
    public float CharismaStar3;
    public float CharismaStar4;
    public float CharismaStar5;
    /// <summary>
    /// This defaults to an empty string when the cell is blank.
    /// </summary>
    public string AsideText = string.Empty;
}
