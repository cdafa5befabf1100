/*
 * Drives the in-game stage: it wires the HUD buttons to player, world and scene-manager callbacks
 * in _onInit and _onEnter, and removes them again in _onLeave. Each _onUpdate frame advances the
 * world and maps F1/F2 to the speed-up buttons. The same frame turns clicks into player movement,
 * steps the curtain state machine, and refreshes the buff, attribute, time and salary widgets. A
 * scene change always runs as a chain: openCurtain, a fade-in, a fixed wait in the intermediate
 * scene, the real changeScene, then a fade-out that unlocks input. Buff and task-buff buttons are
 * rebuilt lazily through a dirty flag, and tooltips are shared through one adaptive text box.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 游戏场景舞台
/// </summary>
public class GameSceneStage : StageManager.Stage
{
    public GameSceneUI gameUI;                              //游戏场景UI
    public Button uiObjBuffBtn;                             //area任务Buff按钮
    public Slider uiObjTaskBuffSlider;                      //长期任务buff的滑条
    public float curtainTime = 0.3f;                        //过场幕布运行时间
    public float changeSceneTime = 0.5f;                    //变换场景所花时常
    public int fontSize_act = 24;                           //Action文本字号
    public int fontSize_actClass = 28;                      //ActionClass文本字号
    public int fontSize_buff = 24;                          //Buff的文本字号
    public int tips_titleFontSize = 28;                     //tips的标题字号
    public int tips_fontSize = 26;                          //tips的字体大小
    public int tips_width = 380;                            //tips的最大宽度
    public int tips_minHeight = 200;                        //tips的最小高度
    public int tips_marginSpacing = 10;                     //tips整体留白大小
    public int tips_textSpacing = 10;                       //tips文字之间的间距
    public Color tips_bkgColor = Color.white;               //tips背景的颜色
    public Color tips_titleColor = Color.yellow;            //tips标题的颜色
    public Color tips_descColor = Color.black;              //tips文本的颜色
    Color hp_color = Color.green;                           //生存度颜色
    Color sp_color = Color.cyan;                            //精神度颜色

    /// <summary>
    /// Per-frame alpha step for the attribute fill-bar flash. The flash bounces alpha between 0.2
    /// and 1 by 0.03 per frame, and its sign flips at each bound.
    /// </summary>
    const float FlashChangeValue = -0.03f;
    /// <summary>
    /// Declared but not read anywhere in this class.
    /// </summary>
    List<string> m_startupTextList = new List<string>();

    public enum ChangeSceneState
    {
        Null,               //Null
        OpenCurtain,        //幕布打开
        OnChanging,         //正在场景切换
        CloseCurtain,       //幕布关闭
    }

    MainGame m_mainGame;
    GameWorldManager m_world;
    Player m_player;
    GameSceneManager m_sceneManager;
    GameCharacterManager m_characterManager;

    bool m_onSpeedUpHourDown;                   //1小时按钮是否按下
    bool m_onSpeedUpMinuteDown;                 //1分钟按钮是否按下
    ChangeSceneState m_changeSceneState;        //场景切换状态
    float m_closeCurtainTimer;                  //关闭幕布计时器
    float m_openCurtainTimer;                   //打开幕布计时器
    float m_changeSceneTimer;                   //变换场景计时器
    float m_tipsTimer;                          //提示计时器
    GameScene m_nextGameScene;                  //下一个场景的相关指针
    bool m_newGameGuide;                        //新游戏指导
    bool m_actUIlocked;                         //UI上按键的UI锁定状态
    bool m_isLoadPlayerData;                    //玩家相关数据是否已经读取,主要用来进行exit后还原读取时的玩家状态
    bool m_needUpdateBuffUI;                    //是否需要重建BuffUI ( 一般是由于Buff状态发生变化 )
    UI_AdaptiveTextBox m_uiAdaptiveTextBox;     //提示的UI
    GameObject m_uiCurrentBuffBtn;              //当前点击的Buff
    float m_defaultTipsHeight;                  //提示框的缺省高度
    Camera m_mainCamera;
    CanvasScaler m_canvasScaler;

    /// <summary>
    /// 屏幕缩放比例
    /// </summary>
    float m_uiZoomRate = 1;

    /// <summary>
    /// Per-attribute flash state. The *FlashState flag marks a running or recovering flash, and
    /// *FlashTime counts down the 0.5 s flash window. *FlashValue holds the current signed alpha
    /// step; all three are advanced in _updateCharacterAttributeUI.
    /// </summary>
    bool ConstitutionFlashState = false;
    bool WisdomFlashState = false;
    bool CharismaFlashState = false;
    float ConstitutionFlashTime = 1.0f;
    float WisdomFlashTime = 1.0f;
    float CharismaFlashTime = 1.0f;
    float ConstitutionFlashValue = Mathf.Abs(FlashChangeValue);
    float WisdomFlashValue = Mathf.Abs(FlashChangeValue);
    float CharismaFlashValue = Mathf.Abs(FlashChangeValue);

    /// <summary>
    /// Returns false only when no GameSceneUI child exists. Every later step reads gameUI, so the
    /// order of that check matters.
    /// </summary>
    protected override bool _onInit()
    {
        m_mainGame = MainGame.instance;
        m_world = GameWorldManager.instance;
        m_sceneManager = m_world.sceneManager;
        m_characterManager = m_world.characterManager;
        m_player = m_world.player;

        // These two callbacks are registered once at init rather than per enter, so they stay
        // attached across stage leave/enter cycles.
        m_player.actController.registerActionStartEvent(_onPlayerActionStart);
        m_player.actController.registerActionEndedEvent(_onPlayerActionEnded);

        gameUI = GetComponentInChildren<GameSceneUI>();
        
        if (gameUI == null)
        {
            Debug.LogError("Not found GameSceneUI!");
            return false;
        }

        m_mainCamera = Camera.main;
        m_canvasScaler = gameUI.GetComponent<CanvasScaler>();
        m_defaultTipsHeight = gameUI.uiTips.sizeDelta.y;

        EventTriggerListener listener = EventTriggerListener.Get(gameUI.uiGoodsPackBtn.gameObject);
        listener.onClick += onGoodsPackBtnClicked;
       
        // The speed-up buttons referenced by gameUI are swapped between the top and bottom movers.
        // Selecting the top pair first and the bottom pair at 117 lets the same listener code hook
        // both pairs.
        _setCurrentSpeedUpBtn(true);

        // 恢复按钮
        listener = EventTriggerListener.Get(gameUI.uiSpeedUpHourBtn.gameObject);
        listener.onDown += onSpeedUpHourBtnDown;
        listener.onUp += onSpeedUpHourBtnUp;
        listener = EventTriggerListener.Get(gameUI.uiSpeedUpMinuteBtn.gameObject);
        listener.onDown += onSpeedUpMinuteBtnDown;
        listener.onUp += onSpeedUpMinuteBtnUp;
        
        // Switches gameUI's button references to the bottom mover so the following block attaches
        // the same handlers to the bottom pair.
        _setCurrentSpeedUpBtn(false);
       
        // 恢复按钮
        listener = EventTriggerListener.Get(gameUI.uiSpeedUpHourBtn.gameObject);
        listener.onDown += onSpeedUpHourBtnDown;
        listener.onUp += onSpeedUpHourBtnUp;
        
        listener = EventTriggerListener.Get(gameUI.uiSpeedUpMinuteBtn.gameObject);
        listener.onDown += onSpeedUpMinuteBtnDown;
        listener.onUp += onSpeedUpMinuteBtnUp;

        //生存
        listener = EventTriggerListener.Get(gameUI.uiSurvival.gameObject);
        listener.onDown += _onHPBtnDown;
        listener.onUp += _onUITipsBtnUp;
        //精神
        listener = EventTriggerListener.Get(gameUI.uiHappiness.gameObject);
        listener.onDown += _onSPBtnDown;
        listener.onUp += _onUITipsBtnUp;
        //健康
        listener = EventTriggerListener.Get(gameUI.uiConstitution.gameObject);
        listener.onDown += _onConstitutionBtnDown;
        listener.onUp += _onUITipsBtnUp;
        //智慧
        listener = EventTriggerListener.Get(gameUI.uiWisdom.gameObject);
        listener.onDown += _onWisdomBtnDown;
        listener.onUp += _onUITipsBtnUp;
        //魅力
        listener = EventTriggerListener.Get(gameUI.uiCharisma.gameObject);
        listener.onDown += _onCharismaBtnDown;
        listener.onUp += _onUITipsBtnUp;
        //展开任务buff列表的按钮
        listener = EventTriggerListener.Get(gameUI.uiTaskBuffTarget.gameObject);
        listener.onClick += _onTaskBuffUnfoldButtonClicked;

        listener = EventTriggerListener.Get(gameUI.uiGameSettingBtn.gameObject);
        listener.onClick += onGameSettingBtnClicked;

        gameUI.uiCommand.onEndEdit.AddListener(onCommand);

        m_uiAdaptiveTextBox = gameUI.uiTips.GetComponent<UI_AdaptiveTextBox>();

        // The inspector colours are captured here so _updateCharacterAttributeUI can restore them
        // after showing the low-value red/magenta colours.
        hp_color = gameUI.uiSurvivalFillBar.color;
        sp_color = gameUI.uiHappinessFillBar.color;

        // 注册感应container信息
        gameUI.uiSpeedUpMoverTop.register(_onSpeedUpTopEnter, 0.5f, true);
        gameUI.uiSpeedUpMoverBottom.register(_onSpeedUpBottomEnter, 0.5f, false);

        // With this switch on, the command field's text colour gets alpha 0. Typed input is
        // invisible, but onEndEdit still reaches onCommand.
        if (MainGame.instance.OnOffTextList)
        {
            gameUI.uiCommand.GetComponentInChildren<Text>().color = new Color(0, 0, 0, 0);
        }
        
        return true;
    }

    protected override void _onRelease() 
    {
    }

    protected override void _onEnter()
    {
        // Clears any spin left on the speed-up buttons and selects the top pair before the scene
        // manager starts.
        _resetSpeedUpBtn();

        m_tipsTimer = 0;

        m_characterManager.setActive(true);

        m_sceneManager.registerSceneEvent(_beforeSceneChange, _onSceneChanged);
        // The flag passed is true only for a fresh game, not when a save was loaded.
        m_sceneManager.init(!m_mainGame.isLoadSaveData);

        // Each handler registered here has a matching release call in _onLeave. Adding one here
        // without a release would leave the callback attached after leaving the stage.
        m_player.registerMoveEvent(_onPlayerMoveStart, _onPlayerMoveEnded);
        m_player.registerBuffEvent(_onPlayerBuffUpdate);
        m_player.registerPlayerInfoChangedEvent(_onPlayerConstitutionChanged,_onPlayerWisdomChanged,_onPlayerCharismaChanged);
        m_player.registerLeaveSceneEvent(_onPlayerChangeSceneStart);
        m_player.goodsPack.registerEvent(_onPlayerPackAddItem, _onPlayerPackRemoveItem);
        m_player.registerMoneyChanged(_onPlayerMoneyChanged);

        // Only when scenes exist but none is current yet. On a fresh game the player is then
        // placed at fixed start coordinates, while a loaded save keeps its stored position.
        if ( m_sceneManager.scenes.Count > 0 && m_sceneManager.currentScene == null )
        {
            m_sceneManager.changeScene(m_sceneManager.defaultScene);
            if (!m_mainGame.isLoadSaveData)
            {
                m_player.immediatelyMoveTo(2010, 1, 1000);
            }
        }

        // 清除PrefabFactory缓存
        PrefabFactory.instance.releaseAssets();

        // Arms the one-shot guide check in _onUpdate for new games only.
        if (!m_mainGame.isLoadSaveData)
        {
            m_newGameGuide = true;
        }
    }

    protected override void _onLeave()
    {
        // Drops any curtain transition in progress and unlocks both UI and player actions. A stage
        // left mid-fade therefore does not come back locked.
        m_changeSceneState = ChangeSceneState.Null;
        m_openCurtainTimer = m_closeCurtainTimer = 0;
        m_actUIlocked = false;
        m_player.actController.locked = false;

        gameUI.uiTextRoller.clear();
        // 清空特殊按钮按下的状态
        m_onSpeedUpHourDown = false;
        m_onSpeedUpMinuteDown = false;
        GameScene gs = m_sceneManager.currentScene;

        m_sceneManager.releaseSceneEvent(_beforeSceneChange, _onSceneChanged);
        // Called after the scene events are released and before the player's own callbacks are
        // removed.
        m_player.onLeaveGameSceneStage();

        m_player.releaseMoveEvent(_onPlayerMoveStart, _onPlayerMoveEnded);
        m_player.releaseBuffEvent(_onPlayerBuffUpdate);
        m_player.releasePlayerInfoChangedEvent(_onPlayerConstitutionChanged, _onPlayerWisdomChanged, _onPlayerCharismaChanged);
        m_player.releaseLeaveSceneEvent(_onPlayerChangeSceneStart);
        m_player.goodsPack.releaseEvent(_onPlayerPackAddItem, _onPlayerPackRemoveItem);
        m_player.releaseMoneyChanged(_onPlayerMoneyChanged);

        m_characterManager.setActive(false);

        m_sceneManager.release();

        // Re-arms the loaded-save branch in _onSceneChanged for the next enter.
        m_isLoadPlayerData = false;

        MainGame.instance.stopAudio();
    }

    protected override void _onUpdate(float deltaTime)
    {
        // 更新ui缩放比例
        if (m_uiZoomRate != m_world.system.ui_zoomRate)
        {
            m_uiZoomRate = m_world.system.ui_zoomRate;
            m_canvasScaler.referenceResolution = new Vector2(1920, 1080) / m_uiZoomRate;
        }
        
        m_world.update(deltaTime);

        //按下f1等同按下speedupminute
        if (Input.GetKeyDown(KeyCode.F1))
        {
            onSpeedUpMinuteBtnDown();
        }
        //按下f2等同按下speeduphour
        if (Input.GetKeyDown(KeyCode.F2))
        {
            onSpeedUpHourBtnDown();
        }
        if (Input.GetKeyUp(KeyCode.F1))
        {
            onSpeedUpMinuteBtnUp();
        }
        if (Input.GetKeyUp(KeyCode.F2))
        {
            onSpeedUpHourBtnUp();
        }

        if (m_sceneManager.currentScene != null)
        {
            // A left click moves the player only if the pointer is neither over a UI element nor a
            // game part, and only if the player can act. Pending actions are cancelled before the
            // move starts.
            if (Input.GetMouseButtonDown(0))
            {
                if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject() && !MainGame.instance.touchEventManager.IsPointerOverGamePart && m_player.canDoAct)
                {
                    m_player.cancelAllAct();
                    m_player.move();
                }
            }

            Camera.main.transform.position = m_mainGame.revisePosWithCamera( m_player.transform.position );
        }

        // Curtain steps come before the buff and attribute refresh, so a scene change completed
        // this frame is reflected in the same frame's UI.
        _updateChangeSceneEvent(deltaTime);

        // 更新Buff按钮UI
        _updateBuffUI();

        // A positive m_tipsTimer means a tooltip that closes itself. Tooltips opened with a timer
        // of 0 stay until a button-up handler closes them.
        if (m_tipsTimer > 0)
        {
            m_tipsTimer -= deltaTime;
            if (m_tipsTimer <= 0)
            {
                m_tipsTimer = 0;
                _closeTips();
            }
        }

        _updateUISpeedUpButton();

        // Repositions the camera every frame, even without a current scene, aiming 1.9 units above
        // the player's position.
        Camera.main.transform.position = m_mainGame.revisePosWithCamera( m_player.transform.position + new Vector3(0, 1.9f, 0) );

        _updateCharacterAttributeUI();

        // Buff events only set this flag. Several buff changes in one frame therefore cause a
        // single rebuild here.
        if (m_needUpdateBuffUI)
        {
            m_needUpdateBuffUI = false;
            _resetBuffUI();
        }

        _updatePlayerAttributeUILimit();

        // 新游戏指导!
        // 指导条件:
        // 1.属性为true
        // 2.指导进行中标记已下
        // 3.时间为6点12分5秒
        if (m_newGameGuide && m_world.system.ui_newGameGuide && m_world.gameTime.hour == 6 && m_world.gameTime.minute == 12 && m_world.gameTime.second >= 5)
        {
            m_newGameGuide = false;
            m_mainGame.setNewGameGuideEnabled(false);
            GameGuideUI gui = PrefabFactory.instance.create<GameGuideUI>(DataPathManager.resPrefabLoadPath + "UI/GameGuide");
            gui.play();
        }
    }

    protected override void _onPause()
    {
    }

    protected override void _onResume()
    {
    }

    protected override void _onQuit()
    {

    }

    /// <summary>
    /// 玩家相关角色场景改变开始
    /// </summary>
    /// <param name="player">相关玩家也是调用者</param>
    /// <param name="gs">目标场景</param>
    void _onPlayerChangeSceneStart(Character player, GameScene gs)
    {
        // Stops any fast-forward spin before the transition begins. The target scene is held in
        // m_nextGameScene until the wait in _updateChangeSceneEvent ends.
        _resetSpeedUpBtn();

        m_nextGameScene = gs;
        openCurtain();
    }

    /// <summary>
    /// 玩家相关角色场景改变结束
    /// </summary>
    void _onPlayerChangeSceneEnd()
    {
        // Runs only after the OnChanging wait expires. The actual scene swap happens behind a
        // fully opaque curtain.
        m_sceneManager.changeScene(m_nextGameScene);
        m_nextGameScene = null;
        closeCurtain();
    }

    /// <summary>
    /// 打开过清慕
    /// </summary>
    public void openCurtain()
    {
        // 设置场景切换状态为幕布开启
        m_changeSceneState = ChangeSceneState.OpenCurtain;
        // 初始化幕布开启计时器
        m_openCurtainTimer = curtainTime;
        // 锁定UI
        m_actUIlocked = true;
        // 角色行为也需要锁定
        m_player.actController.locked = true;
    }

    /// <summary>
    /// 关闭过清慕
    /// </summary>
    public void closeCurtain()
    {
        // 设置场景切换状态为幕布关闭
        m_changeSceneState = ChangeSceneState.CloseCurtain;
        // 初始化幕布关闭计时器
        m_closeCurtainTimer = curtainTime;
    }

    /// <summary>
    /// 幕布开启
    /// </summary>
    void _onCurtainOpened()
    {
        // 场景切换正式开始!
        m_changeSceneState = ChangeSceneState.OnChanging;

        // 场景切换计时初始化!
        m_changeSceneTimer = changeSceneTime;

        // 强制调整场景切换中的时间系数为正常
        m_world.system.rate_gameTime = 1;

        // 切换过程提示场景
        m_sceneManager.changeScene(1); // 切换场景到引导场景，一是不占用GPU，二是灯光照明好一点。

        // 手动更新时间,保证切换场景完成后显示的准确时间是正确计算过场景切换所花时长的
        m_world.onGameTimeUpdate(m_world.system.changeSceneCostTime);
    }

    /// <summary>
    /// 幕布关闭
    /// </summary>
    void _onCurtainClosed()
    {
        // 场景切换状态归零
        m_changeSceneState = ChangeSceneState.Null;

        // 解锁角色行为
        m_player.actController.locked = false;

        // 解锁UI
        m_actUIlocked = false;
    }

    /// <summary>
    /// 突然强制切换场景
    /// </summary>
    /// <param name="gs">目标场景</param>
    public void suddenChangeScene(GameScene gs)
    {
        // 设置场景切换状态为正在场景切换状态
        m_changeSceneState = ChangeSceneState.OnChanging;
        Color c = gameUI.uiSceneCurtain.color;
        c.a = 1;
        gameUI.uiSceneCurtain.color = c;

        // 场景切换计时初始化!
        m_changeSceneTimer = 0;

        // 强制调整场景切换中的时间系数为正常
        m_world.system.rate_gameTime = 1;
        m_nextGameScene = gs;
    }

    void _onPlayerMoveStart()
    {
    }

    void _onPlayerMoveEnded()
    {
    }

    /// <summary>
    /// Unlike the wisdom and charisma handlers, a new change here restarts the 0.5 s window even
    /// while a flash is already running.
    /// </summary>
    void _onPlayerConstitutionChanged()
    {
        ConstitutionFlashState = true;
        ConstitutionFlashTime = 0.5f;
    }

    /// <summary>
    /// A change that arrives while the flag is still set, including the alpha recovery after the
    /// window, is ignored and does not extend the flash.
    /// </summary>
    void _onPlayerWisdomChanged()
    {
        if (WisdomFlashState)
        {
            return;
        }
        WisdomFlashState = true;
        WisdomFlashTime = 0.5f;
    }
    void _onPlayerCharismaChanged()
    {
        if (CharismaFlashState)
        {
            return;
        }
        CharismaFlashState = true;
        CharismaFlashTime = 0.5f;
    }
    /// <summary>
    /// Adds FlashValue to the image's alpha. Unity's Color does not clamp it here, so the value can
    /// briefly step past 1 or below 0.2 before the bounds in _updateCharacterAttributeUI react.
    /// </summary>
    void FillBarFlash(Image Pic,float FlashValue)
    {
        Pic.color = new Color(
            Pic.color.r,
            Pic.color.g,
            Pic.color.b,
            Pic.color.a + FlashValue);
    }

    void _onPlayerActionStart(Action act)
    {
        // Game data is written to XML at every action start and every action end.
        MainGame.instance.xml_saveGameData();

        // Gateway-owned actions skip the speed-up mover animation, which only plays when the
        // ui_speedUpBottom setting is on.
        if (act.ownerPart is Gateway)
        {
            return;
        }

        if (m_world.system.ui_speedUpBottom)
        {
            gameUI.uiSpeedUpMoverTop.goTo();
            gameUI.uiSpeedUpMoverBottom.goTo();
        }
    }

    void _onPlayerActionEnded(Action act, ActionController.InterruptType type)
    {
        MainGame.instance.xml_saveGameData();

        // For a gateway-managed action the time rate is left unchanged. For all other actions the
        // rate returns to normal before the owner check below.
        if (act.managerPart is Gateway)
        {
            return;
        }

        GameWorldManager.instance.system.rate_gameTime = 1f;

        if (act.ownerPart is Gateway)
        {
            return;
        }

        if (m_world.system.ui_speedUpBottom)
        {
            gameUI.uiSpeedUpMoverTop.goBack();
            gameUI.uiSpeedUpMoverBottom.goBack();
        }
    }

    void _resetBuffUI()
    {
        // Unity's Destroy is deferred to the end of the frame, so childCount and GetChild(i) stay
        // valid while this loop destroys children.
        for (int i = 0; i < gameUI.uiBuffBtnGroup.childCount; ++i)
        {
            GameObject child = gameUI.uiBuffBtnGroup.GetChild(i).gameObject;
            // If the button whose tooltip is open is being destroyed, the tooltip is closed and
            // the reference cleared. Otherwise a later button-down would be blocked by a stale
            // reference.
            if (m_uiCurrentBuffBtn != null && m_uiCurrentBuffBtn.gameObject == child)
            {
                m_uiCurrentBuffBtn = null;
                gameUI.uiTips.gameObject.SetActive(false);
            }
            EventTriggerListener.Get(child).release();
            Destroy(child);
        }
        for (int i = 0; i < gameUI.uiTaskBuffBtnGrid.transform.childCount; ++i)
        {
            GameObject child = gameUI.uiTaskBuffBtnGrid.transform.GetChild(i).gameObject;
            if (m_uiCurrentBuffBtn != null && m_uiCurrentBuffBtn.gameObject == child)
            {
                m_uiCurrentBuffBtn = null;
                gameUI.uiTips.gameObject.SetActive(false);
            }
            EventTriggerListener.Get(child).release();
            Destroy(child);
        }

        bool containTaskBuff = false;

        // Rebuilds from scratch. Buffs with flag bit 1 get a plain button in the buff group. Buffs
        // with bit 4 or 8 get a progress slider in the task grid, but only while count is below
        // maxCount.
        foreach (List<Buff> bl in m_player.buffController.buffClassDict.Values)
        {
            foreach (Buff buff in bl)
            {
                // 创建 areaBuff按钮
                if (Func.IsSomeValueInMask(buff.data.Flag, 1))
                {
                    Button btn = Instantiate(uiObjBuffBtn);
                    btn.GetComponent<RectTransform>().SetParent(gameUI.uiBuffBtnGroup, false);
                    Text t = btn.GetComponentInChildren<Text>();
                    // The GameObject name holds the buff's name. _updateBuffUI later finds buffs
                    // through the slider's name, so names must identify buffs.
                    btn.name = buff.data.Name;
                    t.fontSize = fontSize_buff;
                    t.text = btn.name;
                    EventTriggerListener.Get(btn.gameObject).onUp += delegate { _onBuffButtonUp(btn.gameObject); };
                    EventTriggerListener.Get(btn.gameObject).onDown += delegate { _onBuffButtonDown(buff, btn); };
                }
                // 创建 任务Buff按钮
                if (Func.IsSomeValueInMask(buff.data.Flag, 4) ||
                    Func.IsSomeValueInMask(buff.data.Flag, 8))
                {
                    if (buff.count < buff.maxCount)
                    {
                        containTaskBuff = true;
                        // The label is looked up among active objects, so the panel is shown first.
                        gameUI.uiTaskBuffBtnGroup.gameObject.SetActive(true);
                        Slider sl = Instantiate(uiObjTaskBuffSlider);
                        sl.name = buff.data.Name;
                        sl.GetComponent<RectTransform>().SetParent(gameUI.uiTaskBuffBtnGrid.transform, false);
                        _updateTaskBuffSliderText(sl, buff);
                        EventTriggerListener.Get(sl.gameObject).onUp += delegate { _onBuffButtonUp(sl.gameObject); };
                        EventTriggerListener.Get(sl.gameObject).onDown += delegate { _onTaskBuffButtonDown(buff, sl); };
                    }
                }
            }
        }

        // The task panel is hidden when no unfinished task buff produced a slider.
        if (containTaskBuff)
        {
            gameUI.uiTaskBuffBtnGroup.gameObject.SetActive(true);
        }
        else
        {
            gameUI.uiTaskBuffBtnGroup.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The slider value is the percentage from _getSkillLvRate. The label shows the level being
    /// worked towards (lv + 1), and skill buffs (bit 4) get a learning prefix.
    /// </summary>
    void _updateTaskBuffSliderText(Slider sl, Buff buff)
    {
        Text t = sl.GetComponentInChildren<Text>();
        int lv;
        float rate;
        _getSkillLvRate(buff, out lv, out rate);
        sl.value = rate;
        lv++;
        bool isSkill = Func.IsSomeValueInMask(buff.data.Flag, 4);
        t.text = (isSkill ? "学习" + buff.data.Name : buff.data.Name) + " ★" + lv;
    }

    /// <summary>
    /// 更新Buff显示
    /// </summary>
    void _updateBuffUI()
    {
        // Sizes the buff group to the grid's minimum width plus its left padding, with zero height
        // delta.
        gameUI.uiBuffBtnGroup.sizeDelta = new Vector2(gameUI.uiBuffBtnGrid.minWidth + gameUI.uiBuffBtnGrid.padding.left, 0);

        Slider[] sls = gameUI.uiTaskBuffBtnGrid.GetComponentsInChildren<Slider>();

        foreach (Slider sl in sls)
        {
            // Sliders whose buff can no longer be found are left alone until the next full
            // rebuild. A buff that reached maxCount has its slider destroyed.
            var buff = m_player.buffController.findBuff(sl.name);
            if (buff != null)
            {
                if (buff.count < buff.maxCount)
                {
                    _updateTaskBuffSliderText(sl, buff);
                }
                else
                {
                    Destroy(sl.gameObject);
                }

            }
        }
    }

    /// <summary>
    /// 更新场景切换事件
    /// </summary>
    /// <param name="deltaTime"></param>
    void _updateChangeSceneEvent(float deltaTime)
    {
        // While the world is paused or an event is running, the curtain timers do not advance, so
        // a transition freezes mid-fade.
        if (m_world.system.pause || m_world.eventManager.onEvent)
        {
            return;
        }

        switch (m_changeSceneState)
        {
            //幕布开启
            case ChangeSceneState.OpenCurtain:
                m_openCurtainTimer -= deltaTime;
                Color trueColor = gameUI.uiSceneCurtain.color;
                if (m_openCurtainTimer <= 0)
                {
                    m_openCurtainTimer = 0;
                    trueColor.a = 1;
                    gameUI.uiSceneCurtain.color = trueColor;
                    _onCurtainOpened();
                }
                else
                {
                    // Alpha rises from 0 to 1 over curtainTime. Example: with curtainTime 0.3 and
                    // 0.15 s left, curve_fastSlow receives 0.5.
                    trueColor.a = Func.curve_fastSlow(1.0f - m_openCurtainTimer / curtainTime, 1);
                    gameUI.uiSceneCurtain.color = trueColor;
                }
                break;
            //正式切换场景
            case ChangeSceneState.OnChanging:
                m_changeSceneTimer -= deltaTime;
                if (m_changeSceneTimer <= 0)
                {
                    m_changeSceneTimer = 0;
                    _onPlayerChangeSceneEnd();
                }
                break;
            //关闭幕布
            case ChangeSceneState.CloseCurtain:
                m_closeCurtainTimer -= deltaTime;
                Color falseColor = gameUI.uiSceneCurtain.color;
                if (m_closeCurtainTimer <= 0)
                {
                    m_closeCurtainTimer = 0;
                    falseColor.a = 0.0f;
                    gameUI.uiSceneCurtain.color = falseColor;
                    _onCurtainClosed();
                }
                else
                {
                    // Alpha falls from 1 to 0 as the timer runs down. Example: with 0.15 of 0.3 s
                    // left, curve_slowFast receives 0.5.
                    falseColor.a = Func.curve_slowFast(m_closeCurtainTimer / curtainTime, 1);
                    gameUI.uiSceneCurtain.color = falseColor;
                }
                break;
        }
    }

    void _updatePlayerAttributeUILimit()
    {
        // Reads the table row indexed by the player's integer age, so the age must lie within the
        // rows of table 0.
        TBL_HumanAgeRate tbl = TableDataManager<TBL_HumanAgeRate>.instance.getTbls(0)[(int)m_player.info.Age];

        float value;
        _updatePlayerAttributeStarUI(out value, gameUI.uiConstitutionStar, m_player.info.Constitution, tbl.ConstitutionStar1, tbl.ConstitutionStar2, tbl.ConstitutionStar3, tbl.ConstitutionStar4, tbl.ConstitutionStar5);
        gameUI.uiConstitution.value = value;

        _updatePlayerAttributeStarUI(out value, gameUI.uiWisdomStar, m_player.info.Wisdom, tbl.WisdomStar1, tbl.WisdomStar2, tbl.WisdomStar3, tbl.WisdomStar4, tbl.WisdomStar5);
        gameUI.uiWisdom.value = value;

        _updatePlayerAttributeStarUI(out value, gameUI.uiCharismaStar, m_player.info.Charisma, tbl.CharismaStar1, tbl.CharismaStar2, tbl.CharismaStar3, tbl.CharismaStar4, tbl.CharismaStar5);
        gameUI.uiCharisma.value = value;
    }

    /// <summary>
    /// Finds which of the five ascending thresholds the value has passed and sets uiValue to the
    /// fraction of the way to the next one. Example: thresholds 10/20/30/40/50 and value 25 give
    /// rank 3 and uiValue 0.5, so after the decrement 2 stars are shown. A value at or above lv5
    /// gives 5 stars and a full bar; a value below lv1 gives 0 stars and value/lv1.
    /// </summary>
    void _updatePlayerAttributeStarUI(out float uiValue, GridLayoutGroup grid, float playerValue, float lv1, float lv2, float lv3, float lv4, float lv5)
    {
        int rank;
        if (playerValue >= lv5)
        {
            rank = 6;
            uiValue = 1.0f;
        }
        else
        {
            if (playerValue >= lv4)
            {
                rank = 5;
                uiValue = (playerValue - lv4) / (lv5 - lv4);
            }
            else
            {
                if (playerValue >= lv3)
                {
                    rank = 4;
                    uiValue = (playerValue - lv3) / (lv4 - lv3);
                }
                else
                {
                    if (playerValue >= lv2)
                    {
                        rank = 3;
                        uiValue = (playerValue - lv2) / (lv3 - lv2);
                    }
                    else
                    {
                        if (playerValue >= lv1)
                        {
                            rank = 2;
                            uiValue = (playerValue - lv1) / (lv2 - lv1);
                        }
                        else
                        {
                            rank = 1;
                            uiValue = playerValue / lv1;
                        }
                    }
                }
            }
        }

        rank--;

        Image[] images = grid.GetComponentsInChildren<Image>();
        // Stars are recreated only when the shown count differs from the computed rank, so an
        // unchanged rank creates no objects per frame.
        if (images.Length != rank )
        {
            foreach (Image img in images)
            {
                Destroy(img.gameObject);
            }
            for (int i = 0; i < rank; i++)
            {
                Image img = PrefabFactory.instance.create<Image>(DataPathManager.resPrefabLoadPath + "UI/Star1");
                img.transform.SetParent(grid.transform, false);
            }
        }
    }

    /// <summary>
    /// 特色;Player相关的Buff更新事件
    /// </summary>
    void _onPlayerBuffUpdate()
    {
        m_needUpdateBuffUI = true;
    }

    /// <summary>
    /// 场景切换之前
    /// </summary>
    void _beforeSceneChange()
    {

    }

    /// <summary>
    /// 场景切换之后
    /// </summary>
    void _onSceneChanged()
    {
        _resetSpeedUpBtn();

        if (m_sceneManager.currentScene.gateway != null )
        {
            // The first scene change after loading a save keeps the loaded player position and
            // only sets the flag. Every later change with a gateway moves the player into the new
            // scene.
            if ( m_mainGame.isLoadSaveData && !m_isLoadPlayerData )
            {
                m_isLoadPlayerData = true;
            }
            else
            {
                m_player.immediatelyMoveTo(m_sceneManager.currentScene);
            }
        }

        _onSceneChangedUpdate();

        // Forces a buff UI rebuild after every scene change.
        _onPlayerBuffUpdate();
    }

    /// <summary>
    /// 场景切换之后某些更新
    /// </summary>
    void _onSceneChangedUpdate()
    {
    }

    /// <summary>
    /// 把秒数转化为字符串描述
    /// </summary>
    string _secondToDateText(float sec)
    {
        // Example: 90000 seconds gives 1500 minutes, shown as 00 minutes. That is 25 hours, shown
        // as hour 01. That is 1.04 days, so (int)d % 4 gives 1 for the season part, and with fewer
        // than 4 days no year part is added.
        float min = sec / 60;
        int m = (int)min % 60;
        string text = (m < 10 ? "0" + m : m.ToString()) + "分";
        if (min >= 60)
        {
            float hour = min / 60;
            m = (int)hour % 24;
            text = (m < 10 ? "0" + m : m.ToString()) + "时 " + text;
            if (hour >= 24)
            {
                float d = hour / 24;
                text = ((int)d % 4).ToString() + "季 " + text;
                if (d >= 4)
                {
                    text = ((int)d / 4).ToString() + "年 " + text;
                }
            }
        }
        return text;
    }

    /// <summary>
    /// When there are two or more strings, the first is styled as a title. A single string uses the
    /// body size and colour. A timer of 0 keeps the tip open until a close call.
    /// </summary>
    void _showTips(string[] strs, float timer = 0f)
    {
        gameUI.uiTips.gameObject.SetActive(true);
        gameUI.uiTips.GetComponent<Image>().color = tips_bkgColor;
        m_tipsTimer = timer;

        List<UITextData> textDataList = new List<UITextData>();
        for (int i = 0; i < strs.Length; ++i)
        {
            UITextData data = new UITextData();
            data.text = strs[i];
            data.fontSize = tips_fontSize;
            data.color = tips_descColor;
            textDataList.Add(data);
        }

        if (textDataList.Count > 1)
        {
            textDataList[0].fontSize = tips_titleFontSize;
            textDataList[0].color = tips_titleColor;
        }

        m_uiAdaptiveTextBox.marginSpacing = tips_marginSpacing;
        m_uiAdaptiveTextBox.textSpacing = tips_textSpacing;
        m_uiAdaptiveTextBox.setWidth(tips_width);
        m_uiAdaptiveTextBox.setText(textDataList, tips_minHeight);

        // rateX and rateY convert the 50 and 10 pixel offsets from screen resolution to canvas
        // units.
        Vector3 size = gameUI.size;
        float rateX = size.x / Screen.currentResolution.width;
        float rateY = size.y / Screen.currentResolution.height;
        Vector2 tipsSize = gameUI.uiTips.sizeDelta;

        Vector3 mousePosOnCanvas = Func.ScreenToUICanvasPoint(Input.mousePosition, gameUI.size);
        mousePosOnCanvas.z = gameUI.uiTips.localPosition.z;

        float uiOffsetX = 50 * rateX;
        float uiOffsetY = 10 * rateY;

        // On the right half of the canvas the tip is placed left of the cursor, and on the left
        // half to the right. The horizontal distance is the offset plus half the tip width.
        mousePosOnCanvas.x += mousePosOnCanvas.x > size.x * 0.5f ? - uiOffsetX - tipsSize.x * 0.5f : uiOffsetX + tipsSize.x * 0.5f;
        //解决UI显示问题
        float maxY = size.y - tipsSize.y * 0.5f - uiOffsetY;
        float minY = uiOffsetY + tipsSize.y * 0.5f;
        if (mousePosOnCanvas.y > maxY)
        {
            mousePosOnCanvas.y = maxY;
        }
        else if (mousePosOnCanvas.y < minY)
        {
            mousePosOnCanvas.y = minY;
        }
        // Converts from a bottom-left canvas point to a position relative to the centred canvas
        // origin.
        gameUI.uiTips.localPosition = mousePosOnCanvas - size * 0.5f;
        
    }

    void _closeTips()
    {
        gameUI.uiTips.gameObject.SetActive(false);
    }

    /// <summary>
    /// Null while the pack window is closed; onGoodsPackBtnClicked uses that as its toggle state.
    /// </summary>
    GameStoreUI_Pack m_playerPack;

    /// <summary>
    /// 商店品品栏按钮点击触发函数
    /// </summary>
    public void onGoodsPackBtnClicked()
    {
        if (m_playerPack == null)
        {
            m_playerPack = PrefabFactory.instance.create<GameStoreUI_Pack>(DataPathManager.resPrefabLoadPath + "Modules/GameStorePackFrame");
            m_playerPack.init(m_player.goodsPack);
        }
        else
        {
            Destroy(m_playerPack.gameObject);
            m_playerPack = null;
        }
    }

    /// <summary>
    /// Selecting the bottom pair and then the top pair clears the rotation of all four buttons,
    /// because _setCurrentSpeedUpBtn zeroes the current pair before switching. The top pair ends up
    /// selected.
    /// </summary>
    void _resetSpeedUpBtn()
    {
        _setCurrentSpeedUpBtn(false);
        _setCurrentSpeedUpBtn(true);
        gameUI.uiSpeedUpMoverTop.reset();
        gameUI.uiSpeedUpMoverBottom.reset();
    }

    void _setCurrentSpeedUpBtn(bool isTop)
    {
        // Rotation is cleared on the pair being left, so a spinning button does not stay tilted
        // after the references switch.
        gameUI.uiSpeedUpHourBtn.transform.rotation = new Quaternion();
        gameUI.uiSpeedUpMinuteBtn.transform.rotation = new Quaternion();

        gameUI.uiSpeedUpHourBtn = isTop ? gameUI.uiSpeedUpMoverTop.transform.FindChild("SpeedUpHour").GetComponent<Button>() : gameUI.uiSpeedUpMoverBottom.transform.FindChild("SpeedUpHour").GetComponent<Button>();
        gameUI.uiSpeedUpMinuteBtn = isTop ? gameUI.uiSpeedUpMoverTop.transform.FindChild("SpeedUpMinute").GetComponent<Button>() : gameUI.uiSpeedUpMoverBottom.transform.FindChild("SpeedUpMinute").GetComponent<Button>();
    }

    void _onSpeedUpTopEnter()
    {
        _setCurrentSpeedUpBtn(true);
    }

    void _onSpeedUpBottomEnter()
    {
        _setCurrentSpeedUpBtn(false);
    }

    /// <summary>
    /// 快速推移时间按钮被按下
    /// </summary>
    public void onSpeedUpHourBtnDown()
    {
        // Presses are ignored while paused, while speed-up is locked, or while a curtain is
        // fading. During OnChanging both curtain timers are 0, so presses are accepted then.
        if (m_world.system.pause || m_world.system.speedUpLock )
        {
            return;
        }

        if (m_openCurtainTimer != 0 || m_closeCurtainTimer != 0)
        {
            return;
        }

        m_onSpeedUpHourDown = true;
        m_world.system.rate_gameTime = m_world.system.gameTimeMaxSpeedUp;
    }

    /// <summary>
    /// 快速推移时间按钮被解除按下
    /// </summary>
    public void onSpeedUpHourBtnUp()
    {
        if (m_world.system.pause || m_world.system.speedUpLock)
        {
            return;
        }

        if (m_openCurtainTimer != 0 || m_closeCurtainTimer != 0)
        {
            return;
        }

        m_onSpeedUpHourDown = false;
        m_world.system.rate_gameTime = 1.0f;
    }

    /// <summary>
    /// 快速推移时间按钮被按下
    /// </summary>
    public void onSpeedUpMinuteBtnDown()
    {
        if (m_world.system.pause || m_world.system.speedUpLock)
        {
            return;
        }

        if (m_openCurtainTimer != 0 || m_closeCurtainTimer != 0)
        {
            return;
        }

        m_onSpeedUpMinuteDown = true;
        m_world.system.rate_gameTime = m_world.system.gameTimeMinSpeedUp;
    }

    /// <summary>
    /// 快速推移时间按钮被解除按下
    /// </summary>
    public void onSpeedUpMinuteBtnUp()
    {
        if (m_world.system.pause || m_world.system.speedUpLock)
        {
            return;
        }

        if (m_openCurtainTimer != 0 || m_closeCurtainTimer != 0)
        {
            return;
        }

        m_onSpeedUpMinuteDown = false;
        m_world.system.rate_gameTime = 1.0f;
    }

    /// <summary>
    /// 游戏设置按钮被按下
    /// </summary>
    public void onGameSettingBtnClicked()
    {
        if(MainGame.instance.gameSetting.opened)
        {
            MainGame.instance.gameSetting.close();
        }
        else
        {
            MainGame.instance.gameSetting.open();
        }
    }

    /// <summary>
    /// 任务Buff列表展开按钮被按下
    /// </summary>
    void _onTaskBuffUnfoldButtonClicked()
    {
        gameUI.audioPlayer.playAudio(1, false, 0);

        // A non-zero quaternion z means the target is rotated. The unfolded state uses a 20 degree
        // tilt and no spacing; the folded state uses no tilt and a -55 vertical spacing that
        // stacks the sliders over each other.
        if (gameUI.uiTaskBuffTarget.rotation.z != 0)
        {
            gameUI.uiTaskBuffTarget.localEulerAngles = new Vector3(0, 0, 0);
            gameUI.uiTaskBuffBtnGrid.spacing = new Vector2(0, -55);
            gameUI.uiTaskBuffUnfoldText.text = "展开";
        }
        else
        {
            gameUI.uiTaskBuffTarget.localEulerAngles = new Vector3(0, 0, 20);
            gameUI.uiTaskBuffBtnGrid.spacing = new Vector2(0, 0);
            gameUI.uiTaskBuffUnfoldText.text = "叠起";
        }
    }
    
    /// <summary>
    /// 更新跳时按钮
    /// </summary>
    void _updateUISpeedUpButton()
    {
        GameWorldManager.SystemConfig sysConfig = GameWorldManager.instance.system;

        // The maximum rate is checked first, so at full speed only the hour button spins, at 1500
        // degrees per second. The minute button spins at 400 degrees per second for rates between
        // the minimum and the maximum.
        if (sysConfig.rate_gameTime >= sysConfig.gameTimeMaxSpeedUp)
        {
            float value = -Time.deltaTime * 1500;
            gameUI.uiSpeedUpHourBtn.transform.Rotate(new Vector3(0, 0, value));
            gameUI.uiSpeedUpMinuteBtn.transform.rotation = new Quaternion();
        }
        else if (sysConfig.rate_gameTime >= sysConfig.gameTimeMinSpeedUp)
        {
            float value = -Time.deltaTime * 400;
            gameUI.uiSpeedUpMinuteBtn.transform.Rotate(new Vector3(0, 0, value));
            gameUI.uiSpeedUpHourBtn.transform.rotation = new Quaternion();
        }
        else
        {
            gameUI.uiSpeedUpMinuteBtn.transform.rotation = new Quaternion();
            gameUI.uiSpeedUpHourBtn.transform.rotation = new Quaternion();
        }
    }

    void _onPlayerPackAddItem(ItemGoods ig, int count)
    {
        string str = "<color=#A3FF96FF>获得:</color>[" + ig.itemName;
        // Only stackable items show a quantity. A count of 0 means the item's own current count is
        // shown.
        if (ig.itemData.StackNum > 0)
        {
            str += "x" + (count == 0 ? ig.count : count);
        }
        str += "]";
        gameUI.uiTextRoller.push(str);
    }

    void _onPlayerPackRemoveItem(ItemGoods ig, int count)
    {
        string str = "<color=red>失去:</color>[" + ig.itemName;
        if (ig.itemData.StackNum > 0)
        {
            str += "x" + (count == 0 ? ig.count : count);
        }
        str += "]";
        gameUI.uiTextRoller.push(str);
    }

    void _onPlayerMoneyChanged(float addMoney)
    {
        // A change of 0 or less is reported as a loss with its absolute value, for example -25
        // shows a loss of 25G.
        string str = (addMoney > 0 ? "<color=#A3FF96FF>获得</color>" : "<color=red>失去</color>") + Mathf.Abs(addMoney).ToString() + "G";
        gameUI.uiTextRoller.push(str);
    }

    void _onBuffButtonDown(Buff buff, Button btn)
    {
        // Only one tooltip is bound at a time. While another button holds it, presses are ignored
        // until that button's up handler clears m_uiCurrentBuffBtn.
        if (m_uiCurrentBuffBtn != null)
        {
            return;
        }
        _showTips(new string[] { buff.data.Name, buff.data.Desc });
        this.m_uiCurrentBuffBtn = btn.gameObject;
    }

    void _onBuffButtonUp(GameObject go)
    {
        // Only the button that opened the tip can close it through its release.
        if (m_uiCurrentBuffBtn == go)
        {
            m_uiCurrentBuffBtn = null;
            _closeTips();
        }
    }

    void _onTaskBuffButtonDown(Buff buff, Slider sld)
    {
        if (m_uiCurrentBuffBtn != null)
        {
            return;
        }

        int lv;
        float rate;
        _getSkillLvRate(buff, out lv, out rate);
        // The tooltip shows the level reached (lv), unlike the slider label, which shows lv + 1.
        string lvstr = (lv == 0 ? "无" : "★" + lv);

        _showTips(new string[] { buff.data.Name, "<color=green>当前级别:" + lvstr + "   完成度:" + ((int)rate).ToString() + "%</color>\n" + (buff.data.Desc) });
        this.m_uiCurrentBuffBtn = sld.gameObject;
    }

    /// <summary>
    /// Picks the highest tier whose next threshold is larger and whose start the count has reached,
    /// then gives the progress inside that tier as a percentage. Example: thresholds
    /// 10/30/60/100/150 with count 45 fall in the 30 to 60 tier, giving lv 2 and rate 15/30*100 =
    /// 50. Below the first threshold, lv is 0 and the rate is count/LevelCount1*100.
    /// </summary>
    void _getSkillLvRate(Buff buff, out int lv, out float rate)
    {
        lv = 0;
        float value = buff.count;
        float maxValue = buff.data.LevelCount1;
        if (buff.data.LevelCount5 > buff.data.LevelCount4 && buff.count >= buff.data.LevelCount4)
        {
            value -= buff.data.LevelCount4;
            maxValue = buff.data.LevelCount5 - buff.data.LevelCount4;
            lv = 4;
        }
        else if (buff.data.LevelCount4 > buff.data.LevelCount3 && buff.count >= buff.data.LevelCount3)
        {
            value -= buff.data.LevelCount3;
            maxValue = buff.data.LevelCount4 - buff.data.LevelCount3;
            lv = 3;
        }
        else if (buff.data.LevelCount3 > buff.data.LevelCount2 && buff.count >= buff.data.LevelCount2)
        {
            value -= buff.data.LevelCount2;
            maxValue = buff.data.LevelCount3 - buff.data.LevelCount2;
            lv = 2;
        }
        else if (buff.data.LevelCount2 > buff.data.LevelCount1 && buff.count >= buff.data.LevelCount1)
        {
            value -= buff.data.LevelCount1;
            maxValue = buff.data.LevelCount2 - buff.data.LevelCount1;
            lv = 1;
        }
        rate = value / maxValue * 100;
    }

    void _onUITipsBtnUp()
    {
        _closeTips();
    }

    void _onHPBtnDown()
    {
        _showTips( new string[] { "生存指标,如果降低到0则会死亡,睡眠,食物,清洁,温度,都会对生存指标进行影响"} );
    }

    void _onSPBtnDown()
    {
        _showTips( new string[] { "精神指标,越低则精神状况和幸福感受就越低,娱乐,心情,等其他,都会对精神指标进行影响" } );
    }

    void _onConstitutionBtnDown()
    {
        _showTips(new string[] { "体质值", "身体素质,运动技能,一切对于运动能力的总体衡量标准\n\n<color=red>相同的体质值在不同的年龄下的评定星级是不同的</color>"});
    }

    void _onWisdomBtnDown()
    {
        _showTips(new string[] { "智慧值", "运算能力,谋略能力等,一切对于脑力行为的总体衡量标准\n\n<color=red>相同的智慧值在不同的年龄下的评定星级是不同的</color>"});
    }

    void _onCharismaBtnDown()
    {
        _showTips(new string[] { "魅力值", "外貌,交流能力,一切对于社交行为的总体衡量标准\n\n<color=red>相同的魅力值在不同的年龄下的评定星级是不同的</color>"});
    }

    public void onSaveButtonClicked()
    {
        //切换场景为开始;
        m_mainGame.exit();

        Debug.Log("Save GameData Ok.");
    }

    public void onCommand(string text)
    {
        // Tokens are split on spaces with empty entries dropped, so repeated spaces are harmless.
        // Arguments go through Convert.ToInt32, which throws on non-numeric text; the input field
        // is then not cleared.
        string[] strs = text.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (strs == null || strs.Length == 0)
        {
            gameUI.uiCommand.text = string.Empty;
            return;
        }
        switch(strs[0])
        {
            case "buff":
                if (strs.Length > 1)
                {
                    // 删除buff类操作
                    if (strs[1] == "-c" && strs.Length >= 3)
                    {
                        _removeBuffClass(System.Convert.ToInt32(strs[2]));
                    }
                    else
                    {
                        int count = strs.Length >= 3 ? System.Convert.ToInt32(strs[2]) : 1;
                        _addBuff(System.Convert.ToInt32(strs[1]), count);
                    }
                }
                break;
            case "event":
                if (strs.Length > 1)
                {
                    this._addEvent(System.Convert.ToInt32(strs[1]));
                }
                break;
            case "say":
                if (strs.Length > 1)
                {
                    // Two tokens make the player speak. Three tokens are an NPC id and a one-word
                    // text. Longer input does nothing.
                    if (strs.Length == 2)
                    {
                        string text0 = strs[1];
                        m_player.say(text0, 9999);
                    }
                    else if (strs.Length == 3)
                    {
                        string text0 = strs[2];
                        int id = System.Convert.ToInt32(strs[1]);
                        Npc npc = m_world.characterManager.findNpc(id);
                        if (npc != null)
                        {
                            npc.say(text0, 9999);
                        }
                    }
                }
                break;
            case "tips":
                if (strs.Length > 1)
                {
                    string mes = strs[1];
                    // Rejoins the remaining tokens with single spaces and shows them as a tip that
                    // closes after 2 seconds.
                    for (int i = 2; i < strs.Length; ++i )
                    {
                        mes += ' ' + strs[i];
                    }
                    _showTips(new string[] { "测试TIPS", mes }, 2f);
                }
                break;
            case "think":
                if (strs.Length > 1)
                {
                    m_player.think(strs[1], 0f);
                }
                else
                {
                    m_player.thinkEnd();
                }
                break;
            case "speed":
                if (strs.Length > 1)
                {
                    m_world.system.rate_gameTime = System.Convert.ToInt32(strs[1]);
                }
                break;
            case "age":
                if (strs.Length > 1)
                {
                    m_player.info.Age = System.Convert.ToInt32(strs[1]);
                }
                break;
            case "year":
                if (strs.Length > 1)
                {
                    m_world.gameTime.year = System.Convert.ToInt32(strs[1]);
                }
                break;
            case "season":
                if (strs.Length > 1)
                {
                    m_world.gameTime.season = System.Convert.ToInt32(strs[1]);
                }
                break;
            case "day":
                if (strs.Length > 1)
                {
                    m_world.gameTime.day = System.Convert.ToInt32(strs[1]);
                }
                break;
            case "hour":
                if (strs.Length > 1)
                {
                    m_world.gameTime.hour = System.Convert.ToInt32(strs[1]);
                }
                break;
            case "minute":
                if (strs.Length > 1)
                {
                    m_world.gameTime.minute = System.Convert.ToInt32(strs[1]);
                }
                break;
            case "exit":
                m_mainGame.exit();
                break;
            case "scene":
                if (strs.Length > 1)
                {
                    GameWorldManager.instance.player.leaveScene(GameWorldManager.instance.sceneManager.findScene(System.Convert.ToInt32(strs[1])));
                }
                break;
            case "item":
                if (strs.Length > 1)
                {
                    //如果参数长度大于2
                    if (strs.Length == 3)
                    {
                        if (strs[1] == "-")
                        {
                            //strs[2]是TABLE_ID;
                            m_world.player.destroyItem(System.Convert.ToInt32(strs[2]));
                        }
                        else if (strs[1] == "~")
                        {
                            //strs[2]是item_goods_id
                            ItemGoods ig = m_world.player.goodsPack.findItemGoods(System.Convert.ToInt32(strs[2]));
                            if (ig != null)
                            {
                                m_world.player.discardItem(ig, null);
                            }
                        }
                    }
                    else//创建Item
                    {
                        m_world.player.createItem(System.Convert.ToInt32(strs[1]));
                    }
                }
                break;
            case "money":
                if (strs.Length <= 1)
                {
                    break;
                }
                m_player.money = System.Convert.ToInt32(strs[1]);
                break;
        }
        gameUI.uiCommand.text = string.Empty;
    }

    void _addBuff(int buffId, int count)
    {
        //如果是小于0的id
        if( buffId < 0 )
        {
            // A negative id removes buff -id. A count of 0 or 1 removes one; other counts are
            // passed through. Example: "buff -5" removes one of buff 5.
            m_player.removeBuff(-buffId, 999999, count > 1 || count < 0 ? count : 1 );
        }
        else
        {
            m_player.addBuff(buffId, count);
        }
    }

    void _removeBuffClass(int classId)
    {
        m_player.removeBuffsWithClass(classId, 999999, -1);
    }

    void _addEvent(int eventId)
    {
        m_world.eventManager.pushEvent(eventId, m_player, false);
    }

    void _updateCharacterAttributeUI()
    {
        // During the 0.5 s window alpha bounces between 0.2 and 1. After the window it climbs by
        // 0.03 per frame until above 1, and only then are the flag cleared and the timer reset to
        // 1.0.
        if (ConstitutionFlashState && ConstitutionFlashTime > 0)
        {
            ConstitutionFlashTime -= Time.deltaTime;
            if (gameUI.uiConstitutionFillBar.color.a <= 0.2)
            {
                ConstitutionFlashValue = Mathf.Abs(FlashChangeValue);
            }
            else if (gameUI.uiConstitutionFillBar.color.a >= 1)
            {
                ConstitutionFlashValue = FlashChangeValue;
            }
            FillBarFlash(gameUI.uiConstitutionFillBar, ConstitutionFlashValue);
        }
        else
        {
            if (gameUI.uiConstitutionFillBar.color.a <= 1)
            {
                FillBarFlash(gameUI.uiConstitutionFillBar, Mathf.Abs(FlashChangeValue));
            }
            else
            {
                ConstitutionFlashState = false;
                ConstitutionFlashTime = 1.0f;
            }
        }
        if (WisdomFlashState && WisdomFlashTime > 0)
        {
            WisdomFlashTime -= Time.deltaTime;
            if (gameUI.uiWisdomFillBar.color.a <= 0.2)
            {
                WisdomFlashValue = Mathf.Abs(FlashChangeValue);
            }
            else if (gameUI.uiWisdomFillBar.color.a >= 1)
            {
                WisdomFlashValue = FlashChangeValue;
            }
            FillBarFlash(gameUI.uiWisdomFillBar, WisdomFlashValue);
        }
        else
        {
            if (gameUI.uiWisdomFillBar.color.a <= 1)
            {
                FillBarFlash(gameUI.uiWisdomFillBar, Mathf.Abs(FlashChangeValue));
            }
            else
            {
                WisdomFlashState = false;
                WisdomFlashTime = 1.0f;
            }
        }
        if (CharismaFlashState && CharismaFlashTime > 0)
        {
            CharismaFlashTime -= Time.deltaTime;
            if (gameUI.uiCharismaFillBar.color.a <= 0.2)
            {
                CharismaFlashValue = Mathf.Abs(FlashChangeValue);
            }
            else if (gameUI.uiCharismaFillBar.color.a >= 1)
            {
                CharismaFlashValue = FlashChangeValue;
            }
            FillBarFlash(gameUI.uiCharismaFillBar, CharismaFlashValue);
        }
        else
        {
            if (gameUI.uiCharismaFillBar.color.a <= 1)
            {
                FillBarFlash(gameUI.uiCharismaFillBar, Mathf.Abs(FlashChangeValue));
            }
            else
            {
                CharismaFlashState = false;
                CharismaFlashTime = 1.0f;
            }
        }
        gameUI.uiSurvival.value = m_player.info.Survival;
        // At or above 3000 the bar keeps its inspector colour; below 3000 it turns red. Happiness
        // follows the same rule with magenta.
        if (m_player.info.Survival >= 3000)
        {
            gameUI.uiSurvivalFillBar.color = hp_color;
        }
        else
        {
            gameUI.uiSurvivalFillBar.color = Color.red;
        }

        gameUI.uiHappiness.value = m_player.info.Happiness;
        if (m_player.info.Happiness >= 3000)
        {
            gameUI.uiHappinessFillBar.color = sp_color;
        }
        else
        {
            gameUI.uiHappinessFillBar.color = Color.magenta;
        }
        gameUI.uiAge.text = m_player.info.Age.ToString();
        // Only seasons 0 to 3 are labelled. Any other value leaves the previous text.
        switch (m_world.gameTime.season)
        {
            case 0:
                gameUI.uiSeason.text = MainGame.instance.language == MainGame.Language.English ? "Spr" : "春";
                break;
            case 1:
                gameUI.uiSeason.text = MainGame.instance.language == MainGame.Language.English ? "Sum" : "夏";
                break;
            case 2:
                gameUI.uiSeason.text = MainGame.instance.language == MainGame.Language.English ? "Aut" : "秋";
                break;
            case 3:
                gameUI.uiSeason.text = MainGame.instance.language == MainGame.Language.English ? "Win" : "冬";
                break;
        }

        string hour = string.Empty;
        string minute = string.Empty;

        // Zero-pads hour and minute to two digits, for example 6:5 becomes 06:05.
        if (m_world.gameTime.hour < 10)
        {
            hour = "0" + m_world.gameTime.hour;
        }
        else
        {
            hour = m_world.gameTime.hour.ToString();
        }

        if (m_world.gameTime.minute < 10)
        {
            minute = "0" + m_world.gameTime.minute;
        }
        else
        {
            minute = m_world.gameTime.minute.ToString();
        }

        gameUI.uiTime.text = hour + ":" + minute;
        gameUI.uiMoney.text = m_player.money.ToString();

        string strtext = string.Empty;

        // Maps salary into ten labels in steps of 10, from below 10 up to 90 and above.
        if (m_player.subInfo.salary < 10)
        {
            strtext = "饥寒交迫";
        }
        else if (m_player.subInfo.salary >= 10 && m_player.subInfo.salary < 20)
        {
            strtext = "穷困潦倒";
        }
        else if (m_player.subInfo.salary >= 20 && m_player.subInfo.salary < 30)
        {
            strtext = "一贫如洗";
        }
        else if (m_player.subInfo.salary >= 30 && m_player.subInfo.salary < 40)
        {
            strtext = "粗茶淡饭";
        }
        else if (m_player.subInfo.salary >= 40 && m_player.subInfo.salary < 50)
        {
            strtext = "安居乐业";
        }
        else if (m_player.subInfo.salary >= 50 && m_player.subInfo.salary < 60)
        {
            strtext = "丰衣足食";
        }
        else if (m_player.subInfo.salary >= 60 && m_player.subInfo.salary < 70)
        {
            strtext = "财大气粗";
        }
        else if (m_player.subInfo.salary >= 70 && m_player.subInfo.salary < 80)
        {
            strtext = "家财万贯";
        }
        else if (m_player.subInfo.salary >= 80 && m_player.subInfo.salary < 90)
        {
            strtext = "富甲一方";
        }
        else if (m_player.subInfo.salary >= 90)
        {
            strtext = "富可敌国";
        }

        gameUI.uiHomeSalary.text = strtext;
    }

    /// <summary>
    /// Unity calls this when the application quits, so the game data is written once more on exit.
    /// </summary>
    void OnApplicationQuit()
    {
        m_mainGame.xml_saveGameData();
    }
}
