/*
 * Implements the user-controlled character on top of Character. init creates a buff controller, an
 * on-time updater and a player action controller, and the game-clock hooks forward elapsed time to
 * the first two. A radial menu of action buttons on actCanvas is driven by ActionUIState: entering
 * goods, clicking the player or changing the pack sets the state, and each game-time tick
 * re-checks canAct so the buttons follow condition changes. Table rows are applied through
 * AttributeRevise, which dispatches effect slots via ChooseAttributeMainType to helpers that
 * change attributes, buffs, scene rights, sub data, scene goods and pack items. CheckCondition
 * evaluates table condition rows with AND, OR and NOT flags and gates actions through canAct. XML
 * save writes info, subInfo, event counts, flags and buffs in one fixed order, and load reads them
 * back in that same order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class Player : Character
{
    #region general

    //constant member
    public const int MaxSurvival = 10000;
    /// <summary>
    /// Upper bound for info.Happiness, applied only when ControlPlayerMaxValue runs.
    /// </summary>
    public const int MaxHappiness = 10000;

    /// <summary>角色信息</summary>
    public CharacterData info;
    public CharacterSubData subInfo;
    /// <summary>状态flag</summary>
    public CharacterFlagData flagData = new CharacterFlagData();
    /// <summary>建议金钱</summary>
    public float money
    {
        get { return info.Money; }
        // Rounds the new value to one decimal and caps it at 999999, with no lower bound. It then
        // fires the money event with the rounded difference, but only if that difference is
        // non-zero. Example: Money 10.0 set to 12.347 stores 12.3 and raises the event with +2.3.
        // Setting 1000500 stores 999999.
        set
        {
            float m = (float)Math.Round(value, 1);
            if (m > 999999f) m = 999999f;
            float add = (float)Math.Round((m - info.Money), 1);
            info.Money = m;
            if (add != 0f && _onMoneyChanged != null)
                _onMoneyChanged(add);
        }
    }
    /// <summary>动作界面</summary>
    public Canvas actCanvas;

    /// <summary>角色的动作表现</summary>
    private PlayerActionController m_actController;
    /// <summary>
    /// Exposes the player controller through the base ActionController type. It stays null until
    /// init has run.
    /// </summary>
    public override ActionController actController { get { return m_actController; } }
    /// <summary>buff</summary>
    private BuffController m_buffController;
    public BuffController buffController { get { return m_buffController; } }
    private CharacterOntimeUpdater m_ontimeUpdater;
    public CharacterOntimeUpdater ontimeUpdater { get { return m_ontimeUpdater; } }
    /// <summary>
    /// Holds an action passed to _onImmediatelyMoveAndAct. The next onEnterGoods runs and clears it
    /// instead of opening the menu.
    /// </summary>
    private Action m_immediatelyAct;

    //event
    public delegate void onIntoGateDelegate(Gate gt);
    /// <summary>
    /// All events are private, so subscribers can only be added or removed through the
    /// register/release pairs below. Each raise site checks for null first.
    /// </summary>
    private event onIntoGateDelegate _onIntoGateEvent;
    public delegate void onBuffUpdateDelegate();
    private event onBuffUpdateDelegate _onBuffUpdate;
    public delegate void onConstitutionChanged();
    private event onConstitutionChanged _onConstitutionChangedEvent;
    public delegate void onWisdomChanged();
    private event onWisdomChanged _onWisdomChangedEvent;
    public delegate void onCharismaChanged();
    private event onCharismaChanged _onCharismaChangedEvent;
    public delegate void onMoneyChanged(float addMoney);
    private event onMoneyChanged _onMoneyChanged;

    /// <summary>
    /// Chooses which action lists the menu shows. Goods uses the entered goods, Pack uses the
    /// player's pack items, and GoodsAndPack uses both. The field starts at Nothing because that
    /// member is the enum default.
    /// </summary>
    public enum ActionUIState
    {
        Nothing,
        Goods,
        Pack,
        GoodsAndPack,
    }
    private ActionUIState m_actionUIState;
    public override int homeId { get { return subInfo.homeId; } }
    public override int schoolId { get { return subInfo.schoolId; } }
    public override int companyId { get { return subInfo.companyId; } }
    public enum SpState
    {
        NoScene = 1,
        NoAct = 2,
    }
    /// <summary>判断是否可以执行物品动作</summary>
    /// <param name="act"></param>
    /// <returns></returns>
    public override bool canAct(Action act)
    {
        // Gateway actions carry a scene id offset by GameScene.actIdFlag. An id exactly equal to
        // the flag is refused. Otherwise the target scene must be in sceneList; for example,
        // ActionId = actIdFlag + 7 requires scene 7.
        if (act.managerPart is Gateway)
        {
            //sp
            if (act.data.ActionId == GameScene.actIdFlag)
                return false;
            return subInfo.sceneList.Contains(act.data.ActionId - GameScene.actIdFlag);
        }
        else if (act.ownerPart is Goods)
        {
            Goods g = act.ownerPart as Goods;
            // Goods actions with ids 2, 3 and 4 return here without consulting any condition row.
            // Every other goods action falls through to CheckCondition.
            if (act.data.ActionId == 4)
            {
                //拿取
                if (g.speciaPlace.userId == cId)
                    return true;
                else
                    return false;
            }
            else if (act.data.ActionId == 2 || act.data.ActionId == 3)
            {
                //购物，借书
                if (!g.speciaPlace.unmanned)
                {
                    // For ids 2 and 3 on a manned place, someone must occupy userPlace. Unmanned
                    // places always allow them.
                    if (g.speciaPlace.userPlace.user == null)
                        return false;
                }
                return true;
            }
        }
        // Everything else depends on the action's condition row. A ConId of None passes at once
        // inside CheckCondition.
        return CheckCondition(act.data.ConId);
    }
    public override GameScene locatedScene { get { return GameWorldManager.instance.sceneManager.currentScene; } }
    /// <summary>
    /// The flags act as counters: any non-zero value blocks scene changes or actions, not just 1.
    /// </summary>
    public override bool canChangeScene { get { return flagData.canNotChangeScene == 0; } }
    public override bool canDoAct { get { return flagData.canNotDoAct == 0; } }
    #endregion

    public void registerGateEvent(onIntoGateDelegate ig) { _onIntoGateEvent += ig; }
    public void releaseGateEvent(onIntoGateDelegate ig) { _onIntoGateEvent -= ig; }
    public void registerBuffEvent(onBuffUpdateDelegate del) { _onBuffUpdate += del; }
    public void releaseBuffEvent(onBuffUpdateDelegate del) { _onBuffUpdate -= del; }
    #region personal info
    public void registerPlayerInfoChangedEvent(onConstitutionChanged del0, onWisdomChanged del1, onCharismaChanged del2)
    {
        _onConstitutionChangedEvent += del0;
        _onWisdomChangedEvent += del1;
        _onCharismaChangedEvent += del2;
    }
    public void releasePlayerInfoChangedEvent(onConstitutionChanged del0, onWisdomChanged del1, onCharismaChanged del2)
    {
        _onConstitutionChangedEvent -= del0;
        _onWisdomChangedEvent -= del1;
        _onCharismaChangedEvent -= del2;
    }
    public void registerMoneyChanged(onMoneyChanged del) { _onMoneyChanged += del; }
    public void releaseMoneyChanged(onMoneyChanged del) { _onMoneyChanged -= del; }
    #endregion

    /// <summary>
    /// The three helpers are built and the updater initialised before base.init. The hooks below
    /// use m_buffController, m_actController and m_ontimeUpdater without null checks.
    /// </summary>
    public override void init()
    {
        m_buffController = new BuffController(this);
        m_actController = new PlayerActionController(this);
        m_ontimeUpdater = new CharacterOntimeUpdater(this);

        m_ontimeUpdater.init();

        base.init();
    }
    #region inherit function

    /// <summary>
    /// Closes the menu while the old state is still valid. It then replaces info, subInfo and
    /// flagData with fresh objects and empties the buffs. Anything holding references to the old
    /// data objects keeps the stale ones.
    /// </summary>
    protected override void _onResetInfo()
    {
        if (m_actionUIState != ActionUIState.Nothing)
            setActionUIState(ActionUIState.Nothing);
        info = new CharacterData();
        subInfo = new CharacterSubData();
        flagData = new CharacterFlagData();

        m_buffController.clear();
    }
    /// <summary>
    /// A null scene is refused. Otherwise the player needs the scene's id in sceneList.
    /// </summary>
    public override bool scenePermission(GameScene gs)
    {
        if (gs == null)
            return false;
        return subInfo.sceneList.Contains(gs.sceneID);
    }
    protected override void _onUpdate(float deltaTime)
    {

    }
    /// <summary>
    /// Buffs advance before the on-time updater. When the menu is open, _updateActList then
    /// re-checks each shown action so enabled buttons track condition changes.
    /// </summary>
    protected override void _onGameTimeUpdate(float gameDeltaTime)
    {
        //buff
        m_buffController.update(gameDeltaTime);

        //ontime
        m_ontimeUpdater.update(gameDeltaTime);

        if (m_actionUIState != ActionUIState.Nothing)
            _updateActList();
    }
    /// <summary>
    /// On a scene change the menu closes and any booking is cancelled. The running action is
    /// stopped with the System interrupt type, and the player is put into idle.
    /// </summary>
    protected override void _onSceneChanged(GameScene scene)
    {
        if (m_actionUIState != ActionUIState.Nothing)
            setActionUIState(ActionUIState.Nothing);
        cancelBook();
        actController.stopAction(ActionController.InterruptType.System);
        idle();
    }
    /// <summary>
    /// Differs from the scene-change path: it stops with ActEnd, does not call idle, and closes the
    /// menu last.
    /// </summary>
    public void cancelAllAct()
    {
        cancelBook();
        actController.stopAction(ActionController.InterruptType.ActEnd);
        if (m_actionUIState != ActionUIState.Nothing)
            setActionUIState(ActionUIState.Nothing);
    }
    public void move()
    {
        // ScreenToWorldPoint returns a Vector3; assigning it to Vector2 drops z, so only x and y
        // reach moveTo.
        Vector2 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        moveTo(p);
    }
    /// <summary>
    /// Does nothing outside a GameSceneStage or for an id the scene manager cannot find.
    /// </summary>
    public void goToScene(int sceneId)
    {
        GameSceneStage stage = MainGame.instance.currentStage as GameSceneStage;
        if (stage == null)
            return;
        GameSceneManager sm = GameWorldManager.instance.sceneManager;
        GameScene scene = sm.findScene(sceneId);
        if (scene != null)
            stage.suddenChangeScene(scene);
    }
    /// <summary>
    /// The int is cast to SceneType, and the lookup also receives this player. An unknown type or
    /// null result is ignored.
    /// </summary>
    public void goToSceneByType(int type)
    {
        GameSceneStage stage = MainGame.instance.currentStage as GameSceneStage;
        if (stage == null)
            return;
        GameSceneManager sm = GameWorldManager.instance.sceneManager;
        GameScene scene = sm.findScene((GameSceneManager.SceneType)type, this);
        if (scene != null)
            stage.suddenChangeScene(scene);
    }
    /// <summary>
    /// Unity 2D trigger callback. Only colliders carrying a Gate component are forwarded to the
    /// gate subscribers.
    /// </summary>
    protected void OnTriggerEnter2D(Collider2D other)
    {
        Gate gt = other.GetComponent<Gate>();
        if (gt != null)
        {
            if (_onIntoGateEvent != null)
                _onIntoGateEvent(gt);
        }
    }
    //move
    protected override void onMoveStart()
    {

    }
    protected override void onMoving()
    {

    }
    protected override void onMoveEnd()
    {

    }

    #endregion

    #region exterior function

    /// <summary>
    /// Gives other code a way to raise the private buff event.
    /// </summary>
    public void onBuffUpdate()
    {
        if (_onBuffUpdate != null)
            _onBuffUpdate();
    }
    public bool addBuff(int buffId, int count = 1)
    {
        return m_buffController.create(buffId, count);
    }
    public bool removeBuff(int buffId, int level = 999999, int count = -1)
    {
        return m_buffController.removeBuff(buffId, level, count);
    }
    public bool removeBuffsWithClass(int classId, int level = 999999, int count = -1)
    {
        return m_buffController.removeBuffWithClass(classId, level, count);
    }
    /// <summary>执行动作 GameScene.goToStage GameScene.checkIn Goods.use/takePlace Gate.goThrough</summary>
    /// <param name="act"></param>
    /// <returns></returns>
    public bool doAction(Action act)
    {
        // Action ids above 100 release the speed-up lock that onEnterGoods sets, before the
        // controller runs the action.
        if (act.data.ActionId > 100)
            GameWorldManager.instance.system.speedUpLock = false;
        return m_actController.doAction(act);
    }
    /// <summary>
    /// The item's buff is skipped while loading. Buffs are saved and restored separately through
    /// m_buffController, so adding them again here would stack them. An open menu is rebuilt to
    /// include the new item.
    /// </summary>
    protected override void _onAddItem(ItemGoods ig, bool isLoadData)
    {
        if (!isLoadData)
        {
            if (ig.itemData.BuffId > 0)
                addBuff(ig.itemData.BuffId, 1);
        }
        if (m_actionUIState != ActionUIState.Nothing)
            _updateActionUI();
    }

    /// <summary>
    /// Removing an item also removes its buff, using the default level and count. If the running
    /// action belongs to this item, the action is forced to stop with Compel.
    /// </summary>
    protected override void _onRemoveItem(ItemGoods ig)
    {
        if (ig.itemData.BuffId > 0)
        {
            removeBuff(ig.itemData.BuffId);
        }
        if (m_actionUIState != ActionUIState.Nothing)
            _updateActionUI();
        if (actController.currentAct != null && actController.currentAct.ownerPart == ig)
            actController.stopAction(ActionController.InterruptType.Compel);
    }
    protected override void _onClearPack() { }
    /// <summary>
    /// A pending immediate action takes priority: it runs at once, is cleared, and the menu and
    /// speed-up lock are left untouched. Otherwise speed-up is locked and the menu opens, with pack
    /// actions included only when the goods allow them.
    /// </summary>
    public override void onEnterGoods(Goods goods)
    {
        if (m_immediatelyAct != null)
        {
            m_actController.doAction(m_immediatelyAct);
            m_immediatelyAct = null;
            return;
        }
        GameWorldManager.instance.system.speedUpLock = true;

        setActionUIState(goods.userPackActionEnabled ? ActionUIState.GoodsAndPack : ActionUIState.Goods);
    }
    /// <summary>
    /// Always clears the speed-up lock, even when the menu is already closed.
    /// </summary>
    public override void onLeaveGoods(Goods goods)
    {
        GameWorldManager.instance.system.speedUpLock = false;
        if (m_actionUIState != ActionUIState.Nothing)
            setActionUIState(ActionUIState.Nothing);
    }
    /// <summary>
    /// Called when the goods are taken by someone else: the booking is dropped and the player shows
    /// a short line for 1 unit.
    /// </summary>
    public override void onGoodsEngaged(Goods goods)
    {
        cancelBook();
        say("没位置了...", 1);
    }
    /// <summary>
    /// While an action runs, it stops only if the goods no longer list that action id, and the menu
    /// is not touched. When idle, a failed use condition makes the player leave; otherwise the menu
    /// is reopened.
    /// </summary>
    public override void onUsedGoodsActUpdate(Goods goods)
    {
        if (actController.currentAct != null)
        {
            if (!goods.actionDict.ContainsKey(actController.currentAct.data.ActionId))
            {
                actController.stopAction(ActionController.InterruptType.Compel);
            }
            return;
        }
        if (!CheckCondition(goods.useCondition))
        {
            //leave goods
            leaveGoods();
            return;
        }
        setActionUIState(goods.userPackActionEnabled ? ActionUIState.GoodsAndPack : ActionUIState.Goods);
    }

    protected override void _onImmediatelyMoveAndAct(Action act)
    {
        // Stored only; onEnterGoods executes it when the player reaches the goods.
        m_immediatelyAct = act;
    }

    /// <summary>
    /// faceAgeType moves from 0 to 1 once age reaches character2ndFaceAge and is never reset here.
    /// After buffs and the updater have seen the year change, the game is saved.
    /// </summary>
    protected override void _onYearChanged(int addYear)
    {
        info.Age += addYear;
        if (0 == faceAgeType)
        {
            if (info.Age >= GameWorldManager.instance.system.character2ndFaceAge)
                faceAgeType = 1;
        }
        m_buffController.onYearUpdate(addYear);
        m_ontimeUpdater.onYearUpdate(addYear);
        MainGame.instance.xml_saveGameData();
    }
    /// <summary>
    /// Season changes also trigger a save; day, hour and minute changes do not.
    /// </summary>
    protected override void _onSeasonChanged(int addSeason)
    {
        m_ontimeUpdater.onSeasonUpdate(addSeason);
        MainGame.instance.xml_saveGameData();
    }
    protected override void _onDayChanged(int addDay)
    {
        m_buffController.onDayUpdate(addDay);
        m_ontimeUpdater.onDayUpdate(addDay);
    }
    protected override void _onHourChanged(int addHour)
    {
        m_ontimeUpdater.onHourUpdate(addHour);
    }
    protected override void _onMinuteChanged(int addMinute)
    {
        m_buffController.onMinuteUpdate(addMinute);
        m_ontimeUpdater.onMinuteUpdate(addMinute);
    }
    /// <summary>
    /// The state and canvas visibility are always applied, but buttons are rebuilt only when the
    /// state actually changes. Setting the same non-Nothing state again just re-shows the canvas.
    /// Setting Nothing hides it and leaves the old buttons in place until the next rebuild.
    /// </summary>
    public void setActionUIState(ActionUIState state)
    {
        bool change = (m_actionUIState != state);
        m_actionUIState = state;
        if (m_actionUIState == ActionUIState.Nothing)
            actCanvas.gameObject.SetActive(false);
        else
        {
            actCanvas.gameObject.SetActive(true);
            if (change)
                _updateActionUI();
        }
    }
    /// <summary>
    /// Compares the cached enabled flags in actEnabledDict_Goods and actEnabledDict_Pack with a
    /// fresh canAct result. The first missing key or mismatch triggers a full rebuild and stops
    /// scanning that list. In GoodsAndPack each list is scanned separately, so a tick can rebuild
    /// twice.
    /// </summary>
    private void _updateActList()
    {
        GameSceneManager sm = GameWorldManager.instance.sceneManager;
        switch (m_actionUIState)
        {
            case ActionUIState.Nothing:
                break;
            case ActionUIState.Goods:
                {
                    foreach (int aid in currentEnterGoods.actionDict.Keys)
                    {
                        if (!actEnabledDict_Goods.ContainsKey(aid) ||
                            actEnabledDict_Goods[aid] != canAct(currentEnterGoods.actionDict[aid]))
                        {
                            _updateActionUI();
                            break;
                        }
                    }
                }
                break;
            case ActionUIState.Pack:
                {
                    foreach (Action iAct in m_itemActs)
                    {
                        if (actEnabledDict_Pack.ContainsKey(iAct.data.ActionId))
                        {
                            if (actEnabledDict_Pack[iAct.data.ActionId] != canAct(iAct))
                            {
                                _updateActionUI();
                                break;
                            }
                        }
                        else
                        {
                            _updateActionUI();
                            break;
                        }
                    }
                }
                break;
            case ActionUIState.GoodsAndPack:
                {
                    foreach (int aid in currentEnterGoods.actionDict.Keys)
                    {
                        if (!actEnabledDict_Goods.ContainsKey(aid) ||
                        actEnabledDict_Goods[aid] != canAct(currentEnterGoods.actionDict[aid]))
                        {
                            _updateActionUI();
                            break;
                        }
                    }
                    foreach (Action iAct in m_itemActs)
                    {
                        if (actEnabledDict_Pack.ContainsKey(iAct.data.ActionId))
                        {
                            if (actEnabledDict_Pack[iAct.data.ActionId] != canAct(iAct))
                            {
                                _updateActionUI();
                                break;
                            }
                        }
                        else
                        {
                            _updateActionUI();
                            break;
                        }
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Every existing Button under the canvas is destroyed before the list is rebuilt, so each
    /// rebuild starts from an empty menu.
    /// </summary>
    private void _updateActionUI()
    {
        foreach (Button b in actCanvas.transform.GetComponentsInChildren<Button>())
        {
            Destroy(b.gameObject);
        }
        GameWorldManager wm = GameWorldManager.instance;
        //实例化预制
        List<Action> show_acts = new List<Action>();
        switch (m_actionUIState)
        {
            case ActionUIState.Nothing:
                return;
            case ActionUIState.Goods:
                show_acts.AddRange(currentEnterGoods.getEnabledActList(this));
                break;
            case ActionUIState.Pack:
                show_acts.AddRange(getPackEnabledActList());
                break;
            case ActionUIState.GoodsAndPack:
                show_acts.AddRange(currentEnterGoods.getEnabledActList(this));
                show_acts.AddRange(getPackEnabledActList());
                break;
        }
        // Walks backwards so removing a damaged item's action does not shift entries that are
        // still to be checked.
        for (int i = show_acts.Count - 1; i >= 0; i--)
        {
            if (show_acts[i].ownerPart is ItemGoods)
            {
                ItemGoods item = show_acts[i].ownerPart as ItemGoods;
                if (item.isDamaged)
                {
                    show_acts.Remove(show_acts[i]);
                }
            }
        }
        // With nothing to show, the canvas stays active but empty.
        if (show_acts.Count == 0)
        {
            return;
        }
        float groupRadiusTemp;
        // Gets one position per button arranged on a sector, and outputs the group radius used
        // below to push the group aside.
        Vector2[] posGroup = Func.posAllotWithSector(show_acts.Count,
            wm.system.goods_actGroupAngle, wm.system.goods_actGroupSpacing,
            wm.system.goods_actGroupRadius, wm.system.goods_actGroupSpacing,
            out groupRadiusTemp);
        float deltaX = 0f;
        float deltaY = 0f;
        // Gateways move the group down by viewport y × 500 and sideways by the radius toward the
        // gate's side. Example: a gateway at viewport y 0.4 on the right gives deltaY −200 and
        // deltaX = +radius.
        if (currentEnterGoods != null && currentEnterGoods is Gateway)
        {
            Vector3 p = Camera.main.WorldToViewportPoint(currentEnterGoods.transform.position);
            deltaY = -p.y * 500f;
            Gateway gw = currentEnterGoods as Gateway;
            if (gw.isRight)
                deltaX = groupRadiusTemp;
            else deltaX = -groupRadiusTemp;
        }
        for (int i = 0; i < show_acts.Count; ++i)
        {
            Action act = show_acts[i];
            RectTransform rt = PrefabFactory.instance.create<RectTransform>(DataPathManager.resPrefabLoadPath + "UI/ActIcon");
            ///修改text
            Text t = rt.FindChild("Text").GetComponent<Text>();
            rt.transform.position = new Vector3(posGroup[i].x + deltaX, posGroup[i].y + deltaY, rt.transform.position.z);
            // SetParent with worldPositionStays false keeps the transform's local values rather
            // than its world placement.
            rt.SetParent(actCanvas.transform, false);
            t.text = act.data.Name;
            //按钮被点击
            EventTriggerListener.Get(rt.gameObject).onClick += () => { _onActButtonClicked(act); };
            /// group goods
            Text tName = rt.FindChild("ItemName").GetComponent<Text>();
            Text tPackName = rt.FindChild("PackName").GetComponent<Text>();
            tName.text = string.Empty;
            // Pack items show their pack name in brackets: green for the player's own goodsPack,
            // cyan for any other pack. Goods actions show the part name and no pack name.
            if (act.ownerPart is ItemGoods)
            {
                var itemGoods = act.ownerPart as ItemGoods;
                if (itemGoods.ownerPack == goodsPack)
                    tPackName.color = new Color(0, 0.8f, 0);
                else
                    tPackName.color = new Color(0, 0.8f, 0.8f);
                tName.text = itemGoods.itemName;
                tPackName.text = "[" + itemGoods.ownerPack.packName + "]";
            }
            else
            {
                tPackName.text = string.Empty;
                tName.text = act.ownerPart.partName;
            }

            // Adds one star image per action level into the icon's grid layout. Level 0 shows
            // none.
            if (act.data.Level > 0)
            {
                for (int j = 0; j < act.data.Level; j++)
                {
                    GridLayoutGroup grid = rt.GetComponentInChildren<GridLayoutGroup>();
                    Image img = PrefabFactory.instance.create<Image>(DataPathManager.resPrefabLoadPath + "UI/Star");
                    img.rectTransform.SetParent(grid.transform, false);
                }
            }
        }
    }
    /// <summary>
    /// Negates the canvas x scale on every call, so two calls restore the original orientation.
    /// </summary>
    protected override void _onUIDirectionUpdate()
    {
        Vector3 scl = actCanvas.transform.localScale;
        scl.x *= -1f;
        actCanvas.transform.localScale = scl;
    }
    /// <summary>
    /// The menu closes before anything runs. The action executes only if the player is inside goods
    /// or the action belongs to a pack item; otherwise the click just closes the menu.
    /// </summary>
    private void _onActButtonClicked(Action act)
    {
        setActionUIState(ActionUIState.Nothing);
        if (currentEnterGoods != null)
        {
            doAction(act);
        }
        else if (act.ownerPart is ItemGoods)
        {
            doAction(act);
        }
    }
    public override bool reaction(int id, float SayChance = 100)
    {
        // A reaction id missing from the table returns false with no effect.
        Dictionary<int, TBL_Reaction> dict = TableDataManager<TBL_Reaction>.instance.getTbls(0);
        if (!dict.ContainsKey(id))
            return false;
        Dictionary<int, TBL_HumanAgeRate> humanAge = TableDataManager<TBL_HumanAgeRate>.instance.getTbls(0);
        bool amusementUse = true;
        bool feelingUse = true;
        // The age row is indexed by the truncated age. A zero Amusement or Feeling entry for that
        // age turns off changes to that stat.
        if (humanAge[(int)info.Age].Amusement == 0)
            amusementUse = false;
        if (humanAge[(int)info.Age].Feeling == 0)
            feelingUse = false;
        TBL_Reaction data = dict[id];
        // Only the first of the four MBTI masks that matches is applied. Its Amusement and Feeling
        // deltas are scaled by _GetMBTIRate. The method returns true only if a line was actually
        // spoken, so stats can change even when it returns false.
        if (_checkMBTI(data.MBTI1))
        {
            //means MBTI1 is true
            if (amusementUse)
                info.Amusement += _GetMBTIRate(data.MBTI1) * data.Amusement1;
            if (feelingUse)
                info.Feeling += _GetMBTIRate(data.MBTI1) * data.Feeling1;
            if (data.PlayerText1 != string.Empty && Func.ChancePass(SayChance))
            {
                say(data.PlayerText1, 5);
                return true;
            }
        }
        else if (_checkMBTI(data.MBTI2))
        {
            //means MBTI2 is true
            if (amusementUse)
                info.Amusement += _GetMBTIRate(data.MBTI2) * data.Amusement2;
            if (feelingUse)
                info.Feeling += _GetMBTIRate(data.MBTI2) * data.Feeling2;
            if (data.PlayerText2 != string.Empty && Func.ChancePass(SayChance))
            {
                say(data.PlayerText2, 5);
                return true;
            }
        }
        else if (_checkMBTI(data.MBTI3))
        {
            //means MBTI3 is true
            if (amusementUse)
                info.Amusement += _GetMBTIRate(data.MBTI3) * data.Amusement3;
            if (feelingUse)
                info.Feeling += _GetMBTIRate(data.MBTI3) * data.Feeling3;
            if (data.PlayerText3 != string.Empty && Func.ChancePass(SayChance))
            {
                say(data.PlayerText3, 5);
                return true;
            }
        }
        else if (_checkMBTI(data.MBTI4))
        {
            //means MBTI4 is true
            if (amusementUse)
                info.Amusement += _GetMBTIRate(data.MBTI4) * data.Amusement4;
            if (feelingUse)
                info.Feeling += _GetMBTIRate(data.MBTI4) * data.Feeling4;
            if (data.PlayerText4 != string.Empty && Func.ChancePass(SayChance))
            {
                say(data.PlayerText4, 5);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// A zero mask never matches. Each set flag requires its axis to have a strict sign, and an
    /// axis value of 0 fails any flag on it. Flags not in the mask impose nothing. Example:
    /// Introverted|Reason passes with EI −30 and FT 20.
    /// </summary>
    public bool _checkMBTI(int MBTIMask)
    {
        if (MBTIMask == 0)
            return false;
        if (Func.IsSomeValueInMask(MBTIMask, (int)CharacterData.MBTIFlag.EI_Introverted) && info.EI >= 0)
            return false;
        if (Func.IsSomeValueInMask(MBTIMask, (int)CharacterData.MBTIFlag.EI_Extraversion) && info.EI <= 0)
            return false;
        if (Func.IsSomeValueInMask(MBTIMask, (int)CharacterData.MBTIFlag.SN_ImaginativeIntuition) && info.SN >= 0)
            return false;
        if (Func.IsSomeValueInMask(MBTIMask, (int)CharacterData.MBTIFlag.SN_ObservationPerception) && info.SN <= 0)
            return false;
        if (Func.IsSomeValueInMask(MBTIMask, (int)CharacterData.MBTIFlag.FT_ConsiderFeeling) && info.FT >= 0)
            return false;
        if (Func.IsSomeValueInMask(MBTIMask, (int)CharacterData.MBTIFlag.FT_Reason) && info.FT <= 0)
            return false;
        if (Func.IsSomeValueInMask(MBTIMask, (int)CharacterData.MBTIFlag.PJ_Sober) && info.PJ >= 0)
            return false;
        if (Func.IsSomeValueInMask(MBTIMask, (int)CharacterData.MBTIFlag.PJ_Perception) && info.PJ <= 0)
            return false;
        return true;
    }
    /// <summary>
    /// Each mask axis whose sign matches adds |value| and 100 to the maximum. The else-if means at
    /// most one side per axis counts.
    /// </summary>
    public float _GetMBTIRate(int MBTIMask)
    {
        float besidesValue = 0f;
        float MBTIValueCount = 0f;
        float MBTIMaxValue = 0f;

        if (Func.IsSomeValueInMask(MBTIMask, (int)CharacterData.MBTIFlag.EI_Introverted) && info.EI < 0)
        {
            besidesValue += Mathf.Abs(info.EI);
            MBTIValueCount++;
            MBTIMaxValue += 100f;
        }
        else if (Func.IsSomeValueInMask(MBTIMask, (int)CharacterData.MBTIFlag.EI_Extraversion) && info.EI > 0)
        {
            besidesValue += Mathf.Abs(info.EI);
            MBTIValueCount++;
            MBTIMaxValue += 100f;
        }
        if (Func.IsSomeValueInMask(MBTIMask, (int)CharacterData.MBTIFlag.SN_ImaginativeIntuition) && info.SN < 0)
        {
            besidesValue += Mathf.Abs(info.SN);
            MBTIValueCount++;
            MBTIMaxValue += 100f;
        }
        else if (Func.IsSomeValueInMask(MBTIMask, (int)CharacterData.MBTIFlag.SN_ObservationPerception) && info.SN > 0)
        {
            besidesValue += Mathf.Abs(info.SN);
            MBTIValueCount++;
            MBTIMaxValue += 100f;
        }
        if (Func.IsSomeValueInMask(MBTIMask, (int)CharacterData.MBTIFlag.FT_ConsiderFeeling) && info.FT < 0)
        {
            besidesValue += Mathf.Abs(info.FT);
            MBTIValueCount++;
            MBTIMaxValue += 100f;
        }
        else if (Func.IsSomeValueInMask(MBTIMask, (int)CharacterData.MBTIFlag.FT_Reason) && info.FT > 0)
        {
            besidesValue += Mathf.Abs(info.FT);
            MBTIValueCount++;
            MBTIMaxValue += 100f;
        }
        if (Func.IsSomeValueInMask(MBTIMask, (int)CharacterData.MBTIFlag.PJ_Sober) && info.PJ < 0)
        {
            besidesValue += Mathf.Abs(info.PJ);
            MBTIValueCount++;
            MBTIMaxValue += 100f;
        }
        else if (Func.IsSomeValueInMask(MBTIMask, (int)CharacterData.MBTIFlag.PJ_Perception) && info.PJ > 0)
        {
            besidesValue += Mathf.Abs(info.PJ);
            MBTIValueCount++;
            MBTIMaxValue += 100f;
        }

        // Maps the summed magnitudes onto 0.3–1.0. One axis at 1 gives 0.3 and at 100 gives 1.0.
        // EI −51 gives (50×0.7)/99 + 0.3 ≈ 0.654. No matching axis returns 0.
        if (MBTIValueCount != 0)
        {
            float rate = ((besidesValue - MBTIValueCount) * 0.7f) / (MBTIMaxValue - MBTIValueCount) + 0.3f;
            return rate;
        }
        else
        {
            return 0f;
        }
    }

    /// <summary>
    /// Records up to three attribute changes made by one AttributeRevise(id) call. An index of −1
    /// marks an unused slot.
    /// </summary>
    public class AttributeData
    {
        public float value1;
        public float value2;
        public float value3;
        public int index1 = -1;
        public int index2 = -1;
        public int index3 = -1;
    }
    /// <summary>
    /// Subtracts each recorded value from its field. This reverses the deltas returned by the id
    /// overload, read and written as floats.
    /// </summary>
    public void AttributeRevise(AttributeData data)
    {
        object o = info.getFieldValue(data.index1);
        if(data.index1>-1)
            info.setFieldValue(data.index1, info.getFieldValue<float>(data.index1) - data.value1);
        if(data.index2>-1)
            info.setFieldValue(data.index2, info.getFieldValue<float>(data.index2) - data.value2);
        if (data.index3 > -1)
            info.setFieldValue(data.index3, info.getFieldValue<float>(data.index3) - data.value3);
    }
    /// <summary>
    /// 属性调整功能
    /// </summary>
    public AttributeData AttributeRevise(int id, int count = 1)
    {
        // Each of the row's three slots runs only if its main type is not None and its chance is 0
        // or passes its roll. Id 0 or an unknown id returns empty data. count multiplies attribute
        // changes.
        AttributeData data = new AttributeData();
        Dictionary<int, TBL_AttributeFunction> dict = TableDataManager<TBL_AttributeFunction>.instance.getTbls(0);
        if (dict.ContainsKey(id) && id != 0)
        {
            //choose MainType
            if (dict[id].MainType1 != (int)CharacterData.AttributeFunctionFlag.None)
            {
                if (dict[id].Chance1 == 0 || Func.ChancePass(dict[id].Chance1))
                {
                    ChooseAttributeMainType(dict[id].MainType1, dict[id].SubType1, dict[id].Value1_1, dict[id].Value1_2, dict[id].Value1_3, dict[id].Value1_4, dict[id].Value1_5, dict[id].Value1_6, dict[id].Text1_1, dict[id].Flag1, dict[id].Chance1, ref data.index1, ref data.value1, count);
                }
            }
            if (dict[id].MainType2 != (int)CharacterData.AttributeFunctionFlag.None)
            {
                if (dict[id].Chance2 == 0 || Func.ChancePass(dict[id].Chance2))
                {
                    ChooseAttributeMainType(dict[id].MainType2, dict[id].SubType2, dict[id].Value2_1, dict[id].Value2_2, dict[id].Value2_3, dict[id].Value2_4, dict[id].Value2_5, dict[id].Value2_6, dict[id].Text2_1, dict[id].Flag2, dict[id].Chance2, ref data.index2, ref data.value2, count);
                }
            }
            if (dict[id].MainType3 != (int)CharacterData.AttributeFunctionFlag.None)
            {
                if (dict[id].Chance3 == 0 || Func.ChancePass(dict[id].Chance3))
                {
                    ChooseAttributeMainType(dict[id].MainType3, dict[id].SubType3, dict[id].Value3_1, dict[id].Value3_2, dict[id].Value3_3, dict[id].Value3_4, dict[id].Value3_5, dict[id].Value3_6, dict[id].Text3_1, dict[id].Flag3, dict[id].Chance3, ref data.index3, ref data.value3, count);
                }
            }
        }
        return data;
    }
    /// <summary>
    /// Applies each id in order and discards the returned change records.
    /// </summary>
    public void AttributeRevise(List<int> ReviseList)
    {
        for (int i = 0; i < ReviseList.Count; i++)
        {
            AttributeRevise(ReviseList[i]);
        }
    }
    /// <summary>
    /// The StopCurrentAction flag stops the running action before the effect, whatever the main
    /// type. Only PlayerAttributeRevise fills ModifyType and ModifyValue, and Text1 is parsed there
    /// as the percent part.
    /// </summary>
    private void ChooseAttributeMainType(int MainType, int SubType, float Value1, float Value2, float Value3, float Value4, float Value5, float Value6, string Text1, int Flag, int Chance, ref int ModifyType, ref float ModifyValue, int count = 1)
    {
        if (Func.IsSomeValueInMask(Flag, (int)CharacterData.AttributeFunctionRestrictionFlag.StopCurrentAction))
        {
            m_actController.stopAction(ActionController.InterruptType.Compel);
        }
        switch (MainType)
        {
            
            case (int)CharacterData.AttributeFunctionFlag.PlayerAttributeRevise:
                ModifyValue = _RevisePlayerAttribute(SubType, Value1, Value2, Value3, (int)Value4, Value5, Value6,Func.TryConvertStringToInt(Text1), Flag, count);
                ModifyType = SubType;
                break;
            case (int)CharacterData.AttributeFunctionFlag.PlayerBuff:
                _RevisePlayerBuff(SubType, Value1, Value2, Value3, Value4, Value5, Value6);
                break;
            case (int)CharacterData.AttributeFunctionFlag.RemoveBuff:
                _RemovePlayerBuff(SubType, Value1, Value2, Value3, Value4, Value5, Value6);
                break;
            case (int)CharacterData.AttributeFunctionFlag.PlayerScenes:
                _ChangePlayerScene(SubType, (int)Value1, (int)Value2);
                break;
            case (int)CharacterData.AttributeFunctionFlag.CreatePassiveAction:
                _CreatePassiveAction(SubType, (int)Value1, (int)Value2, (int)Value3, (int)Value4, (int)Value5);
                break;
            case (int)CharacterData.AttributeFunctionFlag.PlayerSceneRight:
                _RevisePlayerSceneRight(SubType, (int)Value1, (int)Value2, (int)Value3, (int)Value4, (int)Value5, (int)Value6);
                break;
            case (int)CharacterData.AttributeFunctionFlag.PlayerSubData:
                _RevisePlayerSubData(SubType, (int)Value1, (int)Value2, (int)Value3);
                break;
            case (int)CharacterData.AttributeFunctionFlag.ScenesRelatedRevise:
                _ScenesRelatedRevise(SubType, (int)Value1, (int)Value2, (int)Value3, (int)Value4, (int)Value5, (int)Value6);
                break;
            case (int)CharacterData.AttributeFunctionFlag.GoodsRelatedRevise:
                _RevisePlayerItem(SubType, (int)Value1, (int)Value2, (int)Value3, (int)Value4, (int)Value5, (int)Value6);
                break;
            case (int)CharacterData.AttributeFunctionFlag.ItemDurabilityRevise:
                _ReviseItemDurability(SubType, (int)Value1,(int)Value2,(int)Value3, (int)Value4, Value5, Value6, Flag);
                break;
            case (int)CharacterData.AttributeFunctionFlag.ConditionToAttributeFunction:
                _ConditionToAttributeFunction((int)Value1, (int)Value2, (int)Value3, (int)Value4, (int)Value5, (int)Value6);
                break;
            default:
                break;
        }
    }
    private float _RevisePlayerAttribute(int ModifyType, float ValueRevise, float ReviseMin, float ReviseMax, int RelatedType, float RelatedValue, float PercentMinMax, int PercentRevise, int Flag, int count = 1)
    {
        if (ModifyType == (int)CharacterData.AttributeFunctionModifyType.None)
            return 0f;
        // With the EnergyOffset flag, energy scales the effect, with a floor of 5 so it never
        // drops below 5%. Without the flag, the full 100 is used.
        float energyOffset; // 体力对动作效果的影响
        if (Func.IsSomeValueInMask(Flag, (int)CharacterData.AttributeFunctionRestrictionFlag.EnergyOffset))
        {
            if (info.EnergyRate < 5f)
            {
                energyOffset = 5f;
            }
            else
            {
                energyOffset = info.EnergyRate;
            }
        }
        else
        {
            energyOffset = 100f;
        }
        float offsetRate;
        // A related attribute turns the row's related value and packed min/max into a multiplier;
        // with none the multiplier is 1.
        if (RelatedType == (int)CharacterData.AttributeModifyData.None)
        {
            offsetRate = 1f;
        }//if no Attribute, use the original Value
        else
        {
            float min, max;
            Func.SplitNumToMinAndMax(PercentMinMax, out min, out max);
            offsetRate = Func.GetRateBetweenTwoBorder(info.getFieldValue<float>(RelatedType),RelatedValue, min, max);
        }

        float value = info.getFieldValue<float>(ModifyType);
        // Example: value 200, PercentRevise 10, ValueRevise 5, multiplier 1, EnergyRate 50 with
        // the flag, count 2 gives (20+5)×0.5×2 = 25, so 225.
        float ModifyValue = ((value * (PercentRevise / 100.0f)) + ValueRevise) * offsetRate * (energyOffset / 100.0f) * count;
        float afterModifyValue = value + ModifyValue;
        // Only the bound facing the change direction is checked. A drop that crosses ReviseMin
        // stops at it; for example 12 − 5 with min 10 gives −2. A value already below the minimum
        // is left unchanged. Rises are treated the same way against ReviseMax.
        if (ReviseMin != (int)CharacterData.BorderCondition.None && afterModifyValue < value)
        {
            if (afterModifyValue <= ReviseMin && value > ReviseMin)
            {
                ModifyValue = ReviseMin - value;
                afterModifyValue = ReviseMin;
            }
            else if (value < ReviseMin)
            {
                ModifyValue = 0;
                afterModifyValue = value;
            }
        }//如果大于最大值，则最大值为上限值
        else if (ReviseMax != (int)CharacterData.BorderCondition.None && afterModifyValue > value)
        {
            if (afterModifyValue >= ReviseMax && value < ReviseMax)
            {
                ModifyValue = ReviseMax - value;
                afterModifyValue = ReviseMax;
            }
            else if (value > ReviseMax)
            {
                ModifyValue = 0;
                afterModifyValue = value;
            }
        }
        info.setFieldValue(ModifyType, afterModifyValue);

        // Field identity decides which UI and events fire. The money event gets the raw delta
        // here, bypassing the rounding and cap in the money setter.
        if (ModifyValue != 0f)
        {
            if (info.getField(ModifyType) == info.getField("Constitution"))
            {
                _showUpUI(uiConUp, ref m_upUIConTimer);
                if (_onConstitutionChangedEvent != null)
                    _onConstitutionChangedEvent();
            }
            if (info.getField(ModifyType) == info.getField("Wisdom") && _onWisdomChangedEvent != null)
            {
                _showUpUI(uiWisUp, ref m_upUIWisTimer);
                if (_onWisdomChangedEvent != null)
                    _onWisdomChangedEvent();
            }
            if (info.getField(ModifyType) == info.getField("Charisma") && _onCharismaChangedEvent != null)
            {
                _showUpUI(uiCharmUp, ref m_upUICharmTimer);
                if (_onCharismaChangedEvent != null)
                    _onCharismaChangedEvent();
            }
            if (info.getField(ModifyType) == info.getField("Money"))
            {
                if (_onMoneyChanged != null)
                    _onMoneyChanged(ModifyValue);
            }
        }
       
        return ModifyValue;
    }
    /// <summary>
    /// In the list modes, Value_1 and Value_2 are buff ids and Value_3 is the count, with 0 meaning
    /// 1. Value_4 names an attribute that scales the count through Value_5 and Value_6. The count
    /// is truncated by the int cast, so 1.8 becomes 1.
    /// </summary>
    private void _RevisePlayerBuff(int ModifyType, float Value_1, float Value_2, float Value_3, float Value_4, float Value_5, float Value_6)
    {
        if (ModifyType == (int)CharacterData.AttributeFunctionModifyType.AddAllBuffToPlayerList || ModifyType == (int)CharacterData.AttributeFunctionModifyType.AddRandomBuffToPlayerList)
        {
            float multiply = Value_3;
            if (Value_3 == 0)
                multiply = 1f;
            if(Value_4 != 0)
            {
                float offsetRate = 1f;
                float min, max;
                Func.SplitNumToMinAndMax(Value_6, out min, out max);
                offsetRate = Func.GetRateBetweenTwoBorder(info.getFieldValue<float>((int)Value_4), Value_5, min, max);
                multiply = multiply * offsetRate;
            }

            List<int> BuffList = new List<int> { (int)Value_1, (int)Value_2 };
            if (ModifyType == (int)CharacterData.AttributeFunctionModifyType.AddAllBuffToPlayerList)
            {
                for (int i = 0; i < BuffList.Count; i++)
                {
                    addBuff(BuffList[i], (int)multiply);
                }
            }
            else if (ModifyType == (int)CharacterData.AttributeFunctionModifyType.AddRandomBuffToPlayerList)
            {
                addBuff(BuffList[UnityEngine.Random.Range(0, BuffList.Count)], (int)multiply);
            }
        }
        else if (ModifyType == (int)CharacterData.AttributeFunctionModifyType.AddRandomBuffToAllRelationship)
        {
            List<int> BuffList = new List<int> { (int)Value_1, (int)Value_2, (int)Value_3, (int)Value_4, (int)Value_5, (int)Value_6 };
            addBuff(BuffList[UnityEngine.Random.Range(0, BuffList.Count)], 1);
        }
        else if (ModifyType == (int)CharacterData.AttributeFunctionModifyType.AddAllBuffToAllRelationship)
        {
            List<int> BuffList = new List<int> { (int)Value_1, (int)Value_2, (int)Value_3, (int)Value_4, (int)Value_5, (int)Value_6 };
            BuffList = Func.RemoveAllZeroFromIntList(BuffList);
            for (int i = 0; i < BuffList.Count; i++)
            {
                addBuff(BuffList[i], 1);
            }
        }
    }
    /// <summary>
    /// Value_1 is the buff or class id and Value_2 the maximum level, where None becomes 99999.
    /// Value_3 is the count, where None becomes −1. Scaling applies only when an explicit count is
    /// given, so the −1 default is passed unchanged. Example: count 4 with multiplier 0.6 removes
    /// 2.
    /// </summary>
    private void _RemovePlayerBuff(int ModifyType, float Value_1, float Value_2, float Value_3, float Value_4, float Value_5, float Value_6)
    {
        if (Value_1 != (int)CharacterData.AttributeFunctionModifyType.None)
        {
            //Value_3 is Multipiler
            float multiply = Value_3;
            if (Value_3 == (int)CharacterData.ValueRevision.None)
                multiply = -1f;
            //Value_2 is max Value for check
            int maxLevel = (int)Value_2;
            if (Value_2 == (int)CharacterData.ValueRevision.None)
                maxLevel = 99999;
            //Value_4 is Related Var, choose offSetRate and multiple it
            if (Value_4 != (int)CharacterData.AttributeFunctionModifyType.None && Value_3 != (int)CharacterData.ValueRevision.None)
            {
                float offsetRate = 1;
                float min, max;
                Func.SplitNumToMinAndMax(Value_6, out min, out max);
                offsetRate = Func.GetRateBetweenTwoBorder(info.getFieldValue<float>((int)Value_4), Value_5, min, max);
                multiply = multiply * offsetRate;
            }
            if (ModifyType == (int)CharacterData.AttributeFunctionModifyType.RemovePlayerBuff)
                removeBuff((int)Value_1, maxLevel, (int)multiply);
            else if (ModifyType == (int)CharacterData.AttributeFunctionModifyType.RemovePlayerBuffListClassId)
                removeBuffsWithClass((int)Value_1, maxLevel, (int)multiply);
        }
    }
    /// <summary>
    /// A positive scene id takes precedence over the scene type. With neither positive, nothing
    /// happens.
    /// </summary>
    private void _ChangePlayerScene(int ModifyType, int SceneId, int SceneEnum)
    {
        if (SceneId > 0)
        {
            goToScene(SceneId);
        }
        else if (SceneEnum > 0)
        {
            goToSceneByType(SceneEnum);
        }
    }
    /// <summary>
    /// Optionally changes scene first, then asks the base to move to the goods identified by class
    /// and index and act with the given action class.
    /// </summary>
    private void _CreatePassiveAction(int ModifyType, int SceneId, int SceneEnum, int GoodClassId, int GoodIndex, int ActionClassId)
    {
        if (SceneId > 0 || SceneEnum > 0)
        {
            _ChangePlayerScene(ModifyType, SceneId, SceneEnum);
        }
        immediatelyMoveTo(GoodClassId, GoodIndex, ActionClassId);
    }
    /// <summary>
    /// Zero ids are dropped first. Adding skips ids already present, so sceneList gains no
    /// duplicates; removing ignores ids not present.
    /// </summary>
    private void _RevisePlayerSceneRight(int ModifyType, int SceneID1, int SceneID2, int SceneID3, int SceneID4, int SceneID5, int SceneID6)
    {
        List<int> SceneIdList = new List<int> { SceneID1, SceneID2, SceneID3, SceneID4, SceneID5, SceneID6 };
        SceneIdList = Func.RemoveAllZeroFromIntList(SceneIdList);
        if (ModifyType == (int)CharacterData.AttributeFunctionModifyType.AddScenesRight && SceneIdList.Count > 0)
        {
            for (int i = 0; i < SceneIdList.Count; i++)
            {
                if (!subInfo.sceneList.Contains(SceneIdList[i]))
                    subInfo.sceneList.Add(SceneIdList[i]);
            }
        }
        else if (ModifyType == (int)CharacterData.AttributeFunctionModifyType.RemoveScenesRight && SceneIdList.Count > 0)
        {
            for (int i = 0; i < SceneIdList.Count; i++)
            {
                if (subInfo.sceneList.Contains(SceneIdList[i]))
                    subInfo.sceneList.Remove(SceneIdList[i]);
            }
        }
    }
    private void _RevisePlayerSubData(int ModifyType, int MinValue, int MaxValue, int ValueRevise)
    {
        // Runs only for a positive MinValue or the Salary type. A MaxValue of 0 collapses the
        // range to MinValue.
        if (MinValue > 0 || (int)CharacterData.AttributeFunctionModifyType.Salary == ModifyType)
        {
            if (MaxValue == 0)
                MaxValue = MinValue;
            switch (ModifyType)
            {
                case (int)CharacterData.AttributeFunctionModifyType.FaceId:
                    faceId = MinValue;
                    break;
                case (int)CharacterData.AttributeFunctionModifyType.FaceAgeType:
                    faceAgeType = MinValue;
                    break;
                case (int)CharacterData.AttributeFunctionModifyType.HomeId:
                    subInfo.homeId = MinValue;
                    break;
                case (int)CharacterData.AttributeFunctionModifyType.SchoolId:
                    subInfo.schoolId = MinValue;
                    break;
                case (int)CharacterData.AttributeFunctionModifyType.SchoolLevel:
                    // Random.Range with ints excludes its upper end, hence the +1. For example, 2
                    // and 4 yields 2, 3 or 4.
                    subInfo.schoolLevel = UnityEngine.Random.Range(MinValue, MaxValue + 1);
                    break;
                case (int)CharacterData.AttributeFunctionModifyType.Salary:
                    // With both bounds 0, salary is adjusted by ValueRevise. Otherwise a new
                    // salary is drawn from the inclusive range, e.g. 3000–5000.
                    if (MinValue == 0 && MaxValue == 0)
                    {
                        subInfo.salary += ValueRevise;
                    }
                    else
                    {
                        subInfo.salary = UnityEngine.Random.Range(MinValue, MaxValue + 1);
                    }
                    break;
                case (int)CharacterData.AttributeFunctionModifyType.InterestClassCount:
                    subInfo.interestClassCount += MinValue;
                    break;
                default:
                    break;
            }
        }
    }
    private void _ScenesRelatedRevise(int ModifyType, int SceneId, int SceneEnum, int GoodsClassId, int GoodsIndex, int Value1, int Value2)
    {
        // The scene type wins when positive. Otherwise a scene id of 0 means the current scene and
        // a positive id is looked up. A negative id with no type leaves the scene null, which logs
        // a warning and returns.
        GameScene gs = null;
        //If none SceneID, use Enum to get the scene
        if (SceneEnum > 0)
        {
            gs = GameWorldManager.instance.sceneManager.findScene((GameSceneManager.SceneType)SceneEnum, this);
        }
        //If no sceneID and Enum, use current scene
        else if (SceneId == 0)
        {
            gs = GameWorldManager.instance.sceneManager.currentScene;
        }
        else if (SceneId > 0)
        {
            gs = GameWorldManager.instance.sceneManager.findScene(SceneId);
        }//Last use SceneId
        if (gs == null)
        {
            Debug.LogWarning("Not Found Scene! Scene ID:"+Value1+"or Scene Enum:"+Value2);
            return;
        }
            
        switch (ModifyType)
        {
            // Action and temp-condition edits apply up to two ids, Value1 and Value2, to the goods
            // at the given class and index. A zero id is skipped.
            case (int)CharacterData.AttributeFunctionModifyType.AddAction:
                {
                    if (Value1 != 0)
                    {
                        gs.addAction(GoodsClassId, GoodsIndex, Value1);
                    }
                    if (Value2 != 0)
                    {
                        gs.addAction(GoodsClassId, GoodsIndex, Value2);
                    }
                    break;
                }
            case (int)CharacterData.AttributeFunctionModifyType.DeleteAction:
                {
                    if (Value1 != 0)
                    {
                        gs.removeAction(GoodsClassId, GoodsIndex, Value1);
                    }
                    if (Value2 != 0)
                    {
                        gs.removeAction(GoodsClassId, GoodsIndex, Value2);
                    }
                    break;
                }
            case (int)CharacterData.AttributeFunctionModifyType.AddTempCondition:
                {
                    if (Value1 != 0)
                    {
                        gs.addTempCondition(GoodsClassId, GoodsIndex, Value1);
                    }
                    if (Value2 != 0)
                    {
                        gs.addTempCondition(GoodsClassId, GoodsIndex, Value2);
                    }
                    break;
                }
            case (int)CharacterData.AttributeFunctionModifyType.DeleteTempCondition:
                {
                    if (Value1 != 0)
                    {
                        gs.removeTempCondition(GoodsClassId, GoodsIndex, Value1);
                    }
                    if (Value2 != 0)
                    {
                        gs.removeTempCondition(GoodsClassId, GoodsIndex, Value2);
                    }
                    break;
                }
            case (int)CharacterData.AttributeFunctionModifyType.CreateGoods:
                {
                    ItemGoods onlyGood = gs.createTempGoods(GoodsClassId, GoodsIndex, Value1);
                    // Value2 is a durability percent of the item's maximum; for example, 80 × 50 /
                    // 100 gives 40. Zero keeps the default.
                    if (onlyGood != null && Value2 != 0)
                    {
                        onlyGood.durability = onlyGood.itemData.Durability * Value2 / 100.0f;
                    }
                    //revise durability
                    break;
                }
            case (int)CharacterData.AttributeFunctionModifyType.DestroyGoods:
                {
                    gs.destroyTempGoods(GoodsClassId, GoodsIndex, Value1);
                    break;
                }
            default:
                break;
        }
    }
    private void _RevisePlayerItem(int ModifyType, int ItemId1, int ItemId2, int ItemId3, int ItemDurability1, int ItemDurability2, int ItemDurability3)
    {
        List<int> ItemList = new List<int> { ItemId1, ItemId2, ItemId3 };
        List<int> DurabilityList = new List<int> { ItemDurability1, ItemDurability2, ItemDurability3 };
        // Removes the durability slot of each zero item id, except in destroy mode, so the lists
        // stay aligned after compaction. Ids (5,0,7) with durabilities (50,90,0) become (5,7) and
        // (50,0).
        for (int i = ItemList.Count - 1; i >= 0; i--)
            if (ItemList[i] == 0 && ModifyType != (int)CharacterData.AttributeFunctionModifyType.DestroyItemFromPack)
                DurabilityList.RemoveAt(i);
        ItemList = Func.RemoveAllZeroFromIntList(ItemList);
        if (ModifyType == (int)CharacterData.AttributeFunctionModifyType.CreateItemToPack)
        {
            for (int i = 0; i < ItemList.Count; i++)
            {
                ItemGoods onlyGoods = createItem(ItemList[i]);
                // A durability entry of 0 keeps the new item's default durability. Entries line up
                // with the item ids by position; the slots of zero ids were removed above.
                if (onlyGoods != null && DurabilityList[i] != 0)
                {
                    onlyGoods.durability = onlyGoods.itemData.Durability * DurabilityList[i] / 100f;
                }
            }
        }
        else if (ModifyType == (int)CharacterData.AttributeFunctionModifyType.DestroyItemFromPack)
        {
            for (int i = 0; i < ItemList.Count; i++)
            {
                destroyItem(ItemList[i]);
            }
            for (int i = 0; i < DurabilityList.Count; i++)
            {
                destroyItem(DurabilityList[i]);
            }
        }
        else if(ModifyType == (int)CharacterData.AttributeFunctionModifyType.DestroyOrCreateForChance)
        {
            for (int i = 0; i < ItemList.Count; i++)
            {
                if (DurabilityList[i] == 0 || Func.ChancePass(DurabilityList[i]))
                {
                    //create
                    createItem(ItemList[i]);
                }
            }
        }
    }
    /// <summary>
    /// Does nothing unless an action is running. The target is the Goods owning the current action.
    /// </summary>
    private void _ReviseItemDurability(int ModifyType, int ActionId, int PercentRevise, int ValueRevise, int RelatedType, float RelatedValue, float PercentMinMax, int Flag)
    {
        if (actController.currentAct == null)
            return;
        float energyOffset = 0f; // 体力对动作效果的影响
        if (Func.IsSomeValueInMask(Flag, (int)CharacterData.AttributeFunctionRestrictionFlag.EnergyOffset))
        {
            if (info.EnergyRate < 5f)
            {
                energyOffset = 5f;
            }
            else
            {
                energyOffset = info.EnergyRate;
            }
        }
        else
        {
            energyOffset = 100f;
        }
        Action act = actController.currentAct;
        Goods g = act.ownerPart as Goods;
        float bDurability = g.durability;
        float reviseDurability = 0f;

        float offsetRate;
        if (RelatedType == (int)CharacterData.ValueRevision.None)
        {
            offsetRate = 1f;
        }//if 0, use the original Value
        else
        {
            float min, max;
            Func.SplitNumToMinAndMax(PercentMinMax, out min, out max);
            offsetRate = Func.GetRateBetweenTwoBorder(info.getFieldValue<float>(RelatedType), RelatedValue, min, max);
        }
        // Uses the same formula as attribute revision but with no count and no clamping. Example:
        // durability 60, 10% plus 2, no related attribute, no energy flag gives 8, so a downward
        // revise leaves 52.
        reviseDurability = ((bDurability * (PercentRevise / 100f)) + ValueRevise) * offsetRate * (energyOffset / 100f);
        if(ModifyType == (int)CharacterData.AttributeFunctionModifyType.ReviseDurabilityDown)
        {
            g.durability -= reviseDurability;
        }
        else if(ModifyType == (int)CharacterData.AttributeFunctionModifyType.ReviseDurabilityUp)
        {
            g.durability += reviseDurability;
        }
    }
    /// <summary>
    /// Pairs each condition with an effect id. None conditions are skipped, and each passing one
    /// applies its effect row once. An effect row may itself contain this type, so the chain can
    /// continue.
    /// </summary>
    private void _ConditionToAttributeFunction(int ConID1, int Effect1, int ConID2, int Effect2, int ConID3, int Effect3)
    {
        List<int> ConIDList = new List<int>() { ConID1, ConID2, ConID3 };
        List<int> EffectList = new List<int>() { Effect1, Effect2, Effect3 };
        for (int i = 0; i < ConIDList.Count; i++)
        {
            if (ConIDList[i] != (int)CharacterData.ValueRevision.None && CheckCondition(ConIDList[i]))
            {
                AttributeRevise(EffectList[i],1);
            }
        }
    }
    public bool CheckCondition(int ConId, int TableIndex = 0)
    {
        // A None condition always passes. A missing table or row fails.
        if (ConId == (int)CharacterData.ValueRevision.None)
            return true;
        Dictionary<int, TBL_ConditionFunction> dict = TableDataManager<TBL_ConditionFunction>.instance.getTbls(TableIndex);
        if (dict == null)
            return false;
        if (dict.ContainsKey(ConId))
        {
            int[] MainCon = { dict[ConId].MainCon1, dict[ConId].MainCon2, dict[ConId].MainCon3, dict[ConId].MainCon4 };
            int[] SubCon = { dict[ConId].SubCon1, dict[ConId].SubCon2, dict[ConId].SubCon3, dict[ConId].SubCon4 };
            float[] MinValue = { dict[ConId].MinValue1, dict[ConId].MinValue2, dict[ConId].MinValue3, dict[ConId].MinValue4 };
            float[] MaxValue = { dict[ConId].MaxValue1, dict[ConId].MaxValue2, dict[ConId].MaxValue3, dict[ConId].MaxValue4 };
            int[] ExtraValue = { dict[ConId].ExtraValue1, dict[ConId].ExtraValue2, dict[ConId].ExtraValue3, dict[ConId].ExtraValue4 };
            float[] ExtraValueMin = { dict[ConId].ExtraMin1, dict[ConId].ExtraMin2, dict[ConId].ExtraMin3, dict[ConId].ExtraMin4 };
            float[] ExtraValueMax = { dict[ConId].ExtraMax1, dict[ConId].ExtraMax2, dict[ConId].ExtraMax3, dict[ConId].ExtraMax4 };
            int[] OrFlag = { dict[ConId].Flag1, dict[ConId].Flag2, dict[ConId].Flag3, dict[ConId].Flag4 };
            bool AndCheck = true;
            bool OrCheck = false;
            bool isSomeOrCon = false;
            // Slots without the Or flag are ANDed: after one fails, the next AND slot returns
            // false at once, and a failure in the last slot is still carried into the result. Or
            // slots stop evaluating after the first pass. Not inverts a single slot.
            for (int i = 0; i < MainCon.Length; i++)
            {
                if (MainCon[i] == (int)CharacterData.MainConditionType.None)
                    continue;
                if (Func.IsSomeValueInMask(OrFlag[i], (int)CharacterData.ConFlag.Or))
                {
                    isSomeOrCon = true;
                    if(OrCheck == false)
                        //为true时跳过,为false才判断
                        OrCheck = Func.IsSomeValueInMask(OrFlag[i], (int)CharacterData.ConFlag.Not) ?
                                    !_CheckConditionSub(MainCon[i], SubCon[i], MinValue[i], MaxValue[i],
                                                        ExtraValue[i], ExtraValueMin[i], ExtraValueMax[i]) :
                                    _CheckConditionSub(MainCon[i], SubCon[i], MinValue[i], MaxValue[i],
                                                       ExtraValue[i], ExtraValueMin[i], ExtraValueMax[i]);
                }
                else
                {
                    if (AndCheck == false)
                        //只要条件一不满足，跳出
                        //false代表无需继续check
                        return false;
                    AndCheck = Func.IsSomeValueInMask(OrFlag[i], (int)CharacterData.ConFlag.Not) ?
                                    !_CheckConditionSub(MainCon[i], SubCon[i], MinValue[i], MaxValue[i],
                                                        ExtraValue[i], ExtraValueMin[i], ExtraValueMax[i]) :
                                    _CheckConditionSub(MainCon[i], SubCon[i], MinValue[i], MaxValue[i],
                                                        ExtraValue[i], ExtraValueMin[i], ExtraValueMax[i]);
                }
            }
            // Without any Or slot the OR group counts as satisfied. Example: AND pass, OR fail, OR
            // pass gives true.
            if (isSomeOrCon == false)
                OrCheck = true;
            return AndCheck && OrCheck;
        }
        return false;
    }
    /// <summary>
    /// 属性上限管控,需要参考属性表最大值
    /// </summary>
    public void ControlPlayerMaxValue()
    {
        info.Money = Func.ControlValueBetweenZeroToMax(info.Money, 100000000);
        info.Survival = Func.ControlValueBetweenZeroToMax(info.Survival, Player.MaxSurvival);
        info.Happiness = Func.ControlValueBetweenZeroToMax(info.Happiness, Player.MaxHappiness);
    }
    private bool _CheckConditionSub(int MainCon, int SubCon, float MinValue, float MaxValue,int ExtraValue, float ExtraMin, float ExtraMax)
    {
        // Most types AND the primary check with the optional extra one, and an extra of None means
        // the primary check alone decides. WorldTime ORs them, so either time window passes.
        // Unknown types pass.
        switch (MainCon)
        {
            case (int)CharacterData.MainConditionType.Attribute:
                return Func.CheckConLogic(info.getFieldValue<float>(SubCon), MinValue, MaxValue, false)
                    && (ExtraValue == (int)CharacterData.ValueRevision.None
                        || Func.CheckConLogic(info.getFieldValue<float>(ExtraValue), ExtraMin, ExtraMax, false));
            case (int)CharacterData.MainConditionType.Buff:
                return Func.CheckConLogic(buffController.getBuffCount(SubCon), MinValue, MaxValue, true)
                    && (ExtraValue == (int)CharacterData.ValueRevision.None
                        || Func.CheckConLogic(buffController.getBuffCount(ExtraValue), ExtraMin, ExtraMax, true));
            case (int)CharacterData.MainConditionType.BuffLevel:
                return _CheckBuffLevel(SubCon, (int)MinValue, (int)MaxValue)
                    && (ExtraValue == (int)CharacterData.ValueRevision.None
                        || _CheckBuffLevel(ExtraValue, (int)ExtraMin, (int)ExtraMax));
            case (int)CharacterData.MainConditionType.WorldTime:
                return _CheckWorldTime(SubCon, MinValue, MaxValue)
                    || ExtraValue != (int)CharacterData.ValueRevision.None
                        && _CheckWorldTime(ExtraValue, ExtraMin, ExtraMax);
            case (int)CharacterData.MainConditionType.PlayerSubData:
                return _CheckPlayerSubData(SubCon, MinValue, MaxValue)
                    && (ExtraValue == (int)CharacterData.ValueRevision.None
                        || _CheckPlayerSubData(ExtraValue, ExtraMin, ExtraMax));
            case (int)CharacterData.MainConditionType.PlayerScenes:
                return _CheckPlayerNowScene(SubCon, (int)MinValue, (int)MaxValue, ExtraValue, (int)ExtraMin, (int)ExtraMax);
            case (int)CharacterData.MainConditionType.NowActionInfo:
                return _CheckNowActionInfo(SubCon, (int)MinValue, (int)MaxValue, ExtraValue, (int)ExtraMin, (int)ExtraMax);
            case (int)CharacterData.MainConditionType.ScenesGoodActionLevel:
                return _CheckScenesGoodActionClassLevel(SubCon, (int)MinValue, (int)MaxValue, ExtraValue, (int)ExtraMin, (int)ExtraMax);
            case (int)CharacterData.MainConditionType.OnBodyItem:
                return _CheckOnBodyItem(SubCon, (int)MinValue, (int)MaxValue, (int)ExtraValue, (int)ExtraMin, (int)ExtraMax);
            case (int)CharacterData.MainConditionType.PlayerDataOnAgeStar:
                return _CheckPlayerDataOnAgeStar(SubCon, (int)MinValue, (int)MaxValue);
            default:
                return true;
        }
    }
    /// <summary>
    /// Level thresholds come from the buff row, with level 0 set to 0 counts. Level L spans from
    /// its own count up to the next level's count minus 1; the top level ends at the last count.
    /// Example: counts 1,3,6,10,15 with levels 2–3 means 3–9 stacks. A MinLevel of 6 or more fails.
    /// </summary>
    private bool _CheckBuffLevel(int BuffId, int MinLevel, int MaxLevel)
    {
        Dictionary<int, TBL_Buff> dict = TableDataManager<TBL_Buff>.instance.getTbls();
        int BuffCount = buffController.getBuffCount(BuffId);
        int NeedMinCount = 0;
        int NeedMaxCount = 0;
        int[] NeedBuffCount = new int[] { 0, dict[BuffId].LevelCount1, dict[BuffId].LevelCount2, dict[BuffId].LevelCount3, dict[BuffId].LevelCount4, dict[BuffId].LevelCount5 };
        if (MinLevel >= NeedBuffCount.Length)
            return false;
        NeedMinCount = NeedBuffCount[MinLevel];
        if (MaxLevel + 1 >= NeedBuffCount.Length)
            NeedMaxCount = NeedBuffCount[NeedBuffCount.Length - 1];
        else NeedMaxCount = NeedBuffCount[MaxLevel + 1] - 1;
        return Func.CheckConLogic(BuffCount, NeedMinCount, NeedMaxCount, true);
    }
    /// <summary>
    /// Only hour slots and seasons are supported; any other time type fails.
    /// </summary>
    private bool _CheckWorldTime(int TimeType, float MinValue, float MaxValue)
    {
        switch (TimeType)
        {
            case (int)CharacterData.WorldTimeType.HourSlot:
                return Func.CheckTimeLogic(GameWorldManager.instance.gameTime.hour, (int)MinValue, (int)MaxValue);
            case (int)CharacterData.WorldTimeType.Season:
                return Func.CheckTimeLogic(GameWorldManager.instance.gameTime.season, (int)MinValue, (int)MaxValue);
            default:
                return false;
        }
    }
    private bool _CheckPlayerSubData(int SubType, float MinValue, float MaxValue)
    {
        switch (SubType)
        {
            case (int)CharacterData.PlayerSubDataType.FaceId:
                return Func.CheckConLogic(faceId, MinValue, MaxValue, true);
            case (int)CharacterData.PlayerSubDataType.FaceAgeType:
                return Func.CheckConLogic(faceAgeType, MinValue, MaxValue, true);
            case (int)CharacterData.PlayerSubDataType.HomeId:
                // Home and school match if the id equals either bound, rather than falling within
                // a range.
                return subInfo.homeId == MinValue || subInfo.homeId == (int)MaxValue;
            case (int)CharacterData.PlayerSubDataType.SchoolId:
                return subInfo.schoolId == MinValue || subInfo.schoolId == (int)MaxValue;
            case (int)CharacterData.PlayerSubDataType.SchoolLevel:
                return Func.CheckConLogic(subInfo.schoolLevel, MinValue, MaxValue, true);
            case (int)CharacterData.PlayerSubDataType.Salary:
                return Func.CheckConLogic(subInfo.salary, MinValue, MaxValue, true);
            // Each positive bound names a scene that must be accessible; both must be present.
            case (int)CharacterData.PlayerSubDataType.AccessibleScene:
                if (MinValue > 0 && !subInfo.sceneList.Contains((int)MinValue))
                    return false;
                if (MaxValue > 0 && !subInfo.sceneList.Contains((int)MaxValue))
                    return false;
                return true;
            case (int)CharacterData.PlayerSubDataType.InterestClassCount:
                return Func.CheckConLogic(subInfo.interestClassCount, MinValue, MaxValue, true);
            default:
                return true;
        }
    }
    /// <summary>
    /// Passes if the current scene is the one the scene type resolves to, or its id is among the
    /// non-zero listed ids.
    /// </summary>
    private bool _CheckPlayerNowScene(int SubType, int SceneId1, int SceneId2, int SceneId3, int SceneId4, int SceneId5)
    {
        GameSceneManager sm = GameWorldManager.instance.sceneManager;
        //Check player sceneEnum
        if (SubType != 0)
        {
            if (sm.currentScene == sm.findScene((GameSceneManager.SceneType)SubType, this))
                return true;
        }
        int currentScene = sm.currentScene.sceneID;
        List<int> ScenesList = new List<int> { SceneId1, SceneId2, SceneId3, SceneId4, SceneId5 };
        ScenesList = Func.RemoveAllZeroFromIntList(ScenesList);
        for (int i = 0; i < ScenesList.Count; i++)
        {
            if (ScenesList[i] == currentScene)
                return true;
        }
        return false;
    }
    private bool _CheckNowActionInfo(int SubType, int ListId1, int ListId2, int ListId3, int ListId4, int ListId5)
    {
        if (actController.currentAct == null)
            return false;
        List<int> IntList = new List<int> { ListId1, ListId2, ListId3, ListId4,ListId5 };
        IntList = Func.RemoveAllZeroFromIntList(IntList);

        // The level check uses the first two raw values as min and max, not the zero-filtered
        // list.
        if (SubType == (int)CharacterData.ActionInfoType.ActionLevel)
        {
            return Func.CheckConLogic(actController.currentAct.data.Level, ListId1, ListId2, true);
        }
        else if (SubType == (int)CharacterData.ActionInfoType.ActionClass)
        {
            for (int i = 0; i < IntList.Count; i++)
            {
                if (actController.currentAct.data.ClassId == IntList[i])
                    return true;
            }
        }
        else if (SubType == (int)CharacterData.ActionInfoType.GoodsId || SubType == (int)CharacterData.ActionInfoType.GoodsClass)
        {
            // Goods id and class are compared on a goods resolved from the action's owner and its
            // manager.
            Goods owner = actController.currentAct.ownerPart as Goods;
            Goods manager = owner.manager;
            Goods g;
            if (manager) g = owner;
            else g = owner.manager;
            if (g == null)
                g = owner;
            if (SubType == (int)CharacterData.ActionInfoType.GoodsId)
            {
                for (int i = 0; i < IntList.Count; i++)
                {
                    if (g.partId == IntList[i])
                        return true;
                }
            }
            else if (SubType == (int)CharacterData.ActionInfoType.GoodsClass)
            {
                for (int i = 0; i < IntList.Count; i++)
                {
                    if (g.classID == IntList[i])
                        return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// SubType 0 selects the current scene, values below 1000 a scene type, and anything else a
    /// scene id. Passes if any action of the given class on the goods has a level within range.
    /// </summary>
    private bool _CheckScenesGoodActionClassLevel(int SubType, int GoodsClass, int GoodsIndex, int ActionClass, int MinLevel, int MaxLevel)
    {
        GameScene gs;
        if (SubType == 0)
        {
            gs = GameWorldManager.instance.sceneManager.currentScene;
        }
        else if (SubType < 1000)
        {
            gs = GameWorldManager.instance.sceneManager.findScene((GameSceneManager.SceneType)SubType, this);
            if (gs == null)
                return false;
        }
        else
        {
            if (GameWorldManager.instance.sceneManager.findScene(SubType) == null)
                return false;
            gs = GameWorldManager.instance.sceneManager.findScene(SubType);
        }
        Goods g = gs.findGoods(GoodsClass, GoodsIndex);
        Dictionary<int, Action> dict = g.actionDict;
        foreach (int i in dict.Keys)
        {
            if (dict[i].data.ClassId == ActionClass)
            {
                if (Func.CheckConLogic(dict[i].data.Level, MinLevel, MaxLevel, true))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// ById and ByClass pass if any of up to five ids is found on the player. The durability
    /// variants take only the first three as ids, and use the last two as a durabilityRate range
    /// for any matching item.
    /// </summary>
    private bool _CheckOnBodyItem(int SubType, int ItemId1, int ItemId2, int ItemId3, int ItemId4, int ItemId5)
    {
        List<int> IntList = new List<int> { ItemId1, ItemId2, ItemId3, ItemId4, ItemId5 };
        IntList = Func.RemoveAllZeroFromIntList(IntList);
        if (SubType == (int)CharacterData.OnBodyItemType.ById)
        {
            for (int i = 0; i < IntList.Count; i++)
            {
                ItemGoods im = findItem(IntList[i]);
                if (im != null)
                    return true;
            }
        }
        else if (SubType == (int)CharacterData.OnBodyItemType.ByClass)
        {
            for (int i = 0; i < IntList.Count; i++)
            {
                ItemGoods im = findItemByClass(IntList[i]);
                if (im != null)
                    return true;
            }
        }
        else if (SubType == (int)CharacterData.OnBodyItemType.ByIdDurability)
        {
            List<int> IdList = new List<int> { ItemId1, ItemId2, ItemId3 };
            IdList = Func.RemoveAllZeroFromIntList(IdList);
            for (int i = 0; i < IdList.Count; i++)
            {
                List<ItemGoods> result = findItemList(IdList[i]);
                for(int j = 0; j < result.Count; j++)
                {
                    if(Func.CheckConLogic(result[j].durabilityRate,ItemId4,ItemId5, true))
                        return true;
                }
            }
        }
        else if (SubType == (int)CharacterData.OnBodyItemType.ByClassDurability)
        {
            List<int> IdList = new List<int> { ItemId1, ItemId2, ItemId3 };
            IdList = Func.RemoveAllZeroFromIntList(IdList);
            for (int i = 0; i < IdList.Count; i++)
            {
                List<ItemGoods> result = findItemListByClass(IdList[i]);
                for (int j = 0; j < result.Count; j++)
                {
                    if (Func.CheckConLogic(result[j].durabilityRate, ItemId4, ItemId5, true))
                        return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Star selects threshold 1–5, and 0 fails. Age 0 means the player's truncated age, while an
    /// explicit age missing from the table fails. Passes when the attribute is at or above that
    /// star's threshold.
    /// </summary>
    private bool _CheckPlayerDataOnAgeStar(int Subtype,int Age, int Star)
    {
        Dictionary<int, TBL_HumanAgeRate> AgeTable = TableDataManager<TBL_HumanAgeRate>.instance.getTbls();
        if (Star == 0 || (Age != 0 && !AgeTable.ContainsKey(Age)))
            return false;
        if (Age == 0)
            Age = (int)info.Age;
        if (Subtype == (int)CharacterData.PlayerDataOnAgeStarSubtype.ConstitutionOnAge)
        {
            float[] ConstitutionStar = {0f, AgeTable[Age].ConstitutionStar1, AgeTable[Age].ConstitutionStar2, AgeTable[Age].ConstitutionStar3,AgeTable[Age].ConstitutionStar4,AgeTable[Age].ConstitutionStar5 };
            if (info.Constitution >= ConstitutionStar[Star])
            {
                return true;
            }
        }
        else if(Subtype == (int)CharacterData.PlayerDataOnAgeStarSubtype.WisdomOnAge)
        {
            float[] WisdomStar = { 0f, AgeTable[Age].WisdomStar1, AgeTable[Age].WisdomStar2, AgeTable[Age].WisdomStar3, AgeTable[Age].WisdomStar4, AgeTable[Age].WisdomStar5 };
            if (info.Wisdom >= WisdomStar[Star])
            {
                return true;
            }
        }
        else if(Subtype == (int)CharacterData.PlayerDataOnAgeStarSubtype.CharimaOnAge)
        {
            float[] CharismaStar = { 0f, AgeTable[Age].CharismaStar1, AgeTable[Age].CharismaStar2, AgeTable[Age].CharismaStar3, AgeTable[Age].CharismaStar4, AgeTable[Age].CharismaStar5 };
            if (info.Charisma >= CharismaStar[Star])
            {
                return true;
            }
        }
        return false;
    }
    #region mouse response

    /// <summary>
    /// Always true, so mouse presses reach _onMouseDown.
    /// </summary>
    public override bool touchable { get { return true; } }

    //press on self
    protected override void _onMouseDown(Vector3 pos)
    {
        // Clicking the player clears bookings, actions and any menu, then opens the pack menu.
        cancelAllAct();
        setActionUIState(ActionUIState.Pack);
    }

    #endregion
    #endregion

    #region save/load
    protected override void _onLoad(BinaryReader reader)
    {

    }

    protected override void _onSave(BinaryWriter writer)
    {
    }
    /// <summary>
    /// Writes info, subInfo, the eventCount element with its num attribute and event children, the
    /// flag element, and then the buffs. xml_onLoad reads them back in exactly this order.
    /// canNotDoAct is stored under the attribute name canNotAct.
    /// </summary>
    protected override void xml_onSave(XmlTextWriter xWriter)
    {
        XmlSerializer xs = new XmlSerializer(info.GetType());
        xs.Serialize(xWriter, info);

        xs = new XmlSerializer(subInfo.GetType());
        xs.Serialize(xWriter, subInfo);

        xWriter.WriteStartElement("eventCount");
        xWriter.WriteAttributeString("num", flagData.eventCount.Count.ToString());
        foreach (int key in flagData.eventCount.Keys)
        {
            xWriter.WriteStartElement("event");
            xWriter.WriteAttributeString("id", key.ToString());
            xWriter.WriteAttributeString("count", flagData.eventCount[key].ToString());
            xWriter.WriteEndElement();
        }
        xWriter.WriteEndElement();

        xWriter.WriteStartElement("flag");
        xWriter.WriteAttributeString("canNotChangeScene", flagData.canNotChangeScene.ToString());
        xWriter.WriteAttributeString("canNotAct", flagData.canNotDoAct.ToString());
        xWriter.WriteEndElement();

        m_buffController.xml_save(xWriter);
    }
    protected override void xml_onLoad(XmlReader xReader)
    {
        // Each do-while advances the reader to the next start element so Deserialize or
        // GetAttribute begins on the right node. The count is read from num, then that many event
        // elements follow. Keys already in eventCount but absent from the file are kept.
        XmlSerializer xs = new XmlSerializer(info.GetType());
        //read begin element
        do
        {
            xReader.Read();
        } while (xReader.NodeType != XmlNodeType.Element);
        //
        info = xs.Deserialize(xReader) as CharacterData;

        xs = new XmlSerializer(subInfo.GetType());
        //read begin element
        do
        {
            xReader.Read();
        } while (xReader.NodeType != XmlNodeType.Element);
        //
        subInfo = xs.Deserialize(xReader) as CharacterSubData;

        //eventCount
        do
        {
            xReader.Read();
        } while (xReader.NodeType != XmlNodeType.Element);

        int count = System.Convert.ToInt32(xReader.GetAttribute("num"));
        for (int i = 0; i < count; i++)
        {
            do
            {
                xReader.Read();
            } while (xReader.NodeType != XmlNodeType.Element);

            int id = System.Convert.ToInt32(xReader.GetAttribute("id"));
            flagData.eventCount[id] = System.Convert.ToInt32(xReader.GetAttribute("count"));
        }
        //flag
        do
        {
            xReader.Read();
        } while (xReader.NodeType != XmlNodeType.Element);
        flagData.canNotChangeScene = System.Convert.ToInt32(xReader.GetAttribute("canNotChangeScene"));
        flagData.canNotDoAct = System.Convert.ToInt32(xReader.GetAttribute("canNotAct"));

        m_buffController.xml_load(xReader);
    }
    #endregion
}
