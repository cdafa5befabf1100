/*
 * A serializable data record for one character: a name plus float fields for identity, money, four
 * personality axes, base talents with their Z_ potential values, needs, and the nutrition and
 * exercise totals. Fields with these names are read and rewritten over game time by
 * CharacterOntimeUpdater, including a daily reset of Nutrition and Exercise. The record also
 * declares the enums that encode personality flags, attribute function kinds and restrictions,
 * modify types and condition types.
 */
using System;

[System.Serializable]
public class CharacterData : ReflectionData
{
    public string Name;               //名称
    public float Gender;             //性别
    public float Age;                //年龄
    public float Money;              //金钱
    public float EnergyRate;         //角色气场 
    public float EI;                    //基本人格轴 外向-内向 E-I  
    public float SN;                    //基本人格轴 知觉-直觉 S-N
    public float FT;                   //基本人格轴 理智-情感 F-T
    public float PJ;                    //基本人格轴 判断-洞察 P-J
    /// <summary>
    /// Each base talent has a matching Z_ potential field. The daily update uses the potential to
    /// scale growth when the age rate is positive.
    /// </summary>
    public float Constitution;          //基本天赋 体质
    public float Z_Constitution;        //体质潜力
    public float Wisdom;                //基本天赋 智力
    public float Z_Wisdom;              //智慧潜力
    public float Charisma;              //基本天赋 魅力
    public float Z_Charisma;            //魅力潜力
    public float Survival;          //生存 = 剩余在当前场景的时间/最大时间
    public float Hunger; ///饥饿
    public float Sleep; ///睡眠
    public float Clean;///清洁
    public float EnvironmentNeed;   //环境满足
    public float Happiness;  //幸福
    public float Amusement; ///社会需求 娱乐需求
    public float Feeling; ///情绪
    public float Sexuality; ///社会需求 性需求
    public float Happiness_BackUp2;////备用
    public float MaleSex;   //男性魅力
    public float FemaleSex; //女性魅力
    /// <summary>
    /// The daily update turns Nutrition into a growth factor and then sets both Nutrition and
    /// Exercise back to 0.
    /// </summary>
    public float Nutrition;     //营养值
    public float Exercise;  //运动值

    /// <summary>
    /// Each member is a distinct power of two, with two options for each axis. They can be combined
    /// bitwise, for example Introverted, ImaginativeIntuition, ConsiderFeeling and Sober give
    /// 1+4+16+64 = 85.
    /// </summary>
    public enum MBTIFlag
    {
        EI_Introverted = 1,
        EI_Extraversion = 2,
        SN_ImaginativeIntuition = 4,
        SN_ObservationPerception = 8,
        FT_ConsiderFeeling = 16,
        FT_Reason = 32,
        PJ_Sober = 64,
        PJ_Perception = 128,
    }
    /// <summary>
    /// Members take consecutive values from None = 0 to ConditionToAttributeFunction = 11, so each
    /// value names a single kind.
    /// </summary>
    public enum AttributeFunctionFlag
    {
        None, PlayerAttributeRevise, PlayerBuff, RemoveBuff, PlayerScenes, CreatePassiveAction, PlayerSceneRight,
        PlayerSubData, ScenesRelatedRevise, GoodsRelatedRevise, ItemDurabilityRevise, ConditionToAttributeFunction,
    }
    /// <summary>
    /// The two values are separate bits, so both restrictions together are 3.
    /// </summary>
    public enum AttributeFunctionRestrictionFlag
    {
        StopCurrentAction = 1,
        EnergyOffset = 2,
    }
    /// <summary>
    /// Values run consecutively from None = 0, so FaceId is 9 and FaceAgeType is 10 here. In
    /// PlayerSubDataType, FaceId is 1.
    /// </summary>
    public enum AttributeFunctionModifyType
    {
        None, AddAllBuffToPlayerList, AddRandomBuffToPlayerList, AddRandomBuffToAllRelationship, AddAllBuffToAllRelationship,
        RemovePlayerBuff, RemovePlayerBuffListClassId, AddScenesRight, RemoveScenesRight,
        FaceId, FaceAgeType, HomeId, SchoolId, SchoolLevel, Salary, InterestClassCount,
        AddAction, DeleteAction, AddTempCondition, DeleteTempCondition, CreateGoods, DestroyGoods,
        CreateItemToPack, DestroyItemFromPack, DestroyOrCreateForChance, ReviseDurabilityDown, ReviseDurabilityUp,
    }
    /// <summary>
    /// Each of these three enums declares only None.
    /// </summary>
    public enum AttributeModifyData { None }
    public enum BorderCondition { None }
    public enum ValueRevision { None }
    /// <summary>
    /// Values run consecutively from None = 0 to PlayerDataOnAgeStar = 10.
    /// </summary>
    public enum MainConditionType
    {
        None, Attribute, Buff, BuffLevel, WorldTime, PlayerSubData, PlayerScenes, NowActionInfo, ScenesGoodActionLevel,
        OnBodyItem, PlayerDataOnAgeStar,
    }
    /// <summary>
    /// Or and Not are separate bits and can be combined as 3.
    /// </summary>
    public enum ConFlag
    {
        Or = 1,
        Not = 2,
    }
    /// <summary>
    /// These sub-type enums start at 1, so 0 matches no member. Season is 2, and InterestClassCount
    /// in PlayerSubDataType is 8.
    /// </summary>
    public enum WorldTimeType { HourSlot = 1, Season }
    public enum PlayerSubDataType { FaceId = 1, FaceAgeType, HomeId, SchoolId, SchoolLevel, Salary, AccessibleScene, InterestClassCount }
    public enum ActionInfoType { ActionLevel = 1, ActionClass, GoodsId, GoodsClass }
    public enum OnBodyItemType { ById = 1, ByClass, ByIdDurability, ByClassDurability }
    public enum PlayerDataOnAgeStarSubtype { ConstitutionOnAge = 1, WisdomOnAge, CharimaOnAge }
}
