/// <summary>
/// A reduced set of CharacterData fields plus the ids of home, school and company.
/// </summary>
[System.Serializable]
public class NpcData : ReflectionData
{
    public string Name;               //名称
    public float Gender;             //性别
    public float Age;                //年龄
    public float EI;                    //基本人格轴 外向-内向 E-I  
    public float SN;                    //基本人格轴 知觉-直觉 S-N
    public float FT;                   //基本人格轴 理智-情感 F-T
    public float PJ;                    //基本人格轴 判断-洞察 P-J
    public int homeId;//家
    public int schoolId;//学校
    public int companyId;//公司
}
