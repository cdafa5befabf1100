using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds inspector references for the in-game status display; it has no behaviour of its own beyond
/// the size property.
/// </summary>
public class GameSceneUI : MonoBehaviour
{
    //
    // properties
    //

    //text
    /// <summary>
    /// Command input
    /// </summary>
    public InputField uiCommand;

    /// <summary>
    /// Curtain when enter scene
    /// </summary>
    public Image uiSceneCurtain;

    /// <summary>
    /// Calls GetComponent on every read, so cache the value when using it in a loop.
    /// </summary>
    public Vector2 size { get { return this.GetComponent<RectTransform>().sizeDelta; } }

    //buttons
    /// <summary>
    /// Game Setting button
    /// </summary>
    public Button uiGameSettingBtn;
    /// <summary>
    /// Goods package button
    /// </summary>
    public Button uiGoodsPackBtn;
    /// <summary>
    /// Speed up hour button
    /// </summary>
    public Button uiSpeedUpHourBtn;
    /// <summary>
    /// Speed up minute button
    /// </summary>
    public Button uiSpeedUpMinuteBtn;
    /// <summary>
    /// Speed up Mover top
    /// </summary>
    public UI_Mover uiSpeedUpMoverTop;
    /// <summary>
    /// Speed up Mover bottom
    /// </summary>
    public UI_Mover uiSpeedUpMoverBottom;

    //tips
    /// <summary>
    /// Tips fo goods display
    /// </summary>
    public RectTransform uiTips;
    /// <summary>
    /// Buff button group
    /// </summary>
    public RectTransform uiBuffBtnGroup;
    /// <summary>
    /// Task Buff button group
    /// </summary>
    public RectTransform uiTaskBuffBtnGroup;
    /// <summary>
    /// Grids that lay out the buff and task buff buttons inside their groups.
    /// </summary>
    public GridLayoutGroup uiBuffBtnGrid;
    public GridLayoutGroup uiTaskBuffBtnGrid;
    public RectTransform uiTaskBuffTarget;
    public Text uiTaskBuffUnfoldText;

    //result
    /// <summary>
    /// Text of character age
    /// </summary>
    public Text uiAge;
    /// <summary>
    /// Text of season
    /// </summary>
    public Text uiSeason;
    /// <summary>
    /// Text of time
    /// </summary>
    public Text uiTime;
    /// <summary>
    /// Text of money
    /// </summary>
    public Text uiMoney;

    /// <summary>
    /// Text of person home salary
    /// </summary>
    public Text uiHomeSalary;

    /// <summary>
    /// Slider of character survive
    /// </summary>
    public Slider uiSurvival;
    /// <summary>
    /// Slider of character happiness
    /// </summary>
    public Slider uiHappiness;
    /// <summary>
    /// Slider of character constitution
    /// </summary>
    public Slider uiConstitution;
    /// <summary>
    /// Slider of character wisdom
    /// </summary>
    public Slider uiWisdom;
    /// <summary>
    /// Slider of character charisma
    /// </summary>
    public Slider uiCharisma;

    /// <summary>
    /// star
    /// </summary>
    public GridLayoutGroup uiConstitutionStar;
    /// <summary>
    /// Star grids sit beside the matching constitution, wisdom and charisma sliders.
    /// </summary>
    public GridLayoutGroup uiWisdomStar;
    public GridLayoutGroup uiCharismaStar;

    //image
    public Image uiSurvivalFillBar;
    /// <summary>
    /// Fill images for the sliders, kept separately so their look can be changed apart from the
    /// slider value.
    /// </summary>
    public Image uiHappinessFillBar;
    public Image uiConstitutionFillBar;
    public Image uiWisdomFillBar;
    public Image uiCharismaFillBar;

    public AudioPlayer audioPlayer;

    //rolling text
    public UI_AutoTextRoller uiTextRoller;
}
