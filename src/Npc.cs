/*
 * Npc is a Character whose own actions do nothing: NpcActionController ends every action on its
 * first update. On each game-time tick, an npc that stands in a scene other than its home, where
 * that scene has a gateway, and that is not inside goods, booked or moving, uses the gateway.
 * canAct lets it take only the gateway action leading home, and on entering any goods it runs the
 * first enabled action or leaves. A save stores the scene by name as an attribute, followed by the
 * serialized NpcData.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// A non-player character. It lives in one scene at a time and, when it stands outside its home,
/// walks to the scene's gateway and takes it home.
/// </summary>
public class Npc : Character
{
    public NpcData info = new NpcData();

    private NpcActionController m_actController;
    private GameScene m_locatedScene;

    /// <summary>
    /// Npc actions only carry the npc through goods; they have no effects of their own.
    /// </summary>
    private class NpcActionController : ActionController
    {
        private Npc m_npc;
        public NpcActionController(Npc npc) { m_npc = npc; }
        protected override Character character { get { return m_npc; } }
        /// <summary>
        /// Ends the action with ActEnd on its first update, so the npc only passes through the
        /// goods.
        /// </summary>
        protected override void _onUpdate(float gameDeltaTime) { stopAction(InterruptType.ActEnd); }
        protected override void _onStart() { }
        protected override void _onEnd(InterruptType type) { }
        protected override void _onClear() { }
    }

    public override ActionController actController { get { return m_actController; } }
    public override int homeId { get { return info.homeId; } }
    public override int schoolId { get { return info.schoolId; } }
    public override int companyId { get { return info.companyId; } }
    public override GameScene locatedScene { get { return m_locatedScene; } }
    public override bool canChangeScene { get { return true; } }
    public override bool canDoAct { get { return true; } }

    public override void init()
    {
        m_actController = new NpcActionController(this);
        // The controller is assigned before base.init runs, so actController already returns it
        // during that call.
        base.init();
    }

    /// <summary>
    /// Puts the npc in a scene, at its gateway when it has one.
    /// </summary>
    public void setLocatedScene(GameScene scene)
    {
        m_locatedScene = scene;
        // Moves the npc first; _onSceneChanged then drops any booking and idles it.
        immediatelyMoveTo(scene);
        _onSceneChanged(scene);
    }

    public override bool canAct(Action act)
    {
        // For a gateway action, ActionId minus GameScene.actIdFlag gives a scene id, and only the
        // home id passes; actions of any other goods are always allowed.
        return act.managerPart is Gateway ? act.data.ActionId - GameScene.actIdFlag == homeId : true;
    }

    public override bool scenePermission(GameScene gs)
    {
        return gs != null;
    }

    public override bool reaction(int id, float SayChance = 100)
    {
        // Npcs never react.
        return false;
    }

    /// <summary>
    /// A fresh record that keeps who the npc is (name, gender, age, home, school, company).
    /// </summary>
    protected override void _onResetInfo()
    {
        // Every field not copied here starts from the NpcData defaults.
        NpcData old = info;
        info = new NpcData();
        info.Name = old.Name;
        info.Gender = old.Gender;
        info.Age = old.Age;
        info.homeId = old.homeId;
        info.schoolId = old.schoolId;
        info.companyId = old.companyId;
    }

    protected override void _onUpdate(float deltaTime)
    {
    }

    protected override void _onGameTimeUpdate(float gameDeltaTime)
    {
        GameScene scene = m_locatedScene;
        // Nothing happens at home or in a scene without a gateway.
        if (scene == null || scene.sceneID == homeId || scene.gateway == null)
            return;
        // Retried on each tick until the npc is inside goods, has a target place or is moving.
        if (currentEnterGoods == null && targetPlace == null && !isMoving)
            useGoods(scene.gateway);
    }

    protected override void _onSceneChanged(GameScene scene)
    {
        cancelBook();
        idle();
    }

    public override void onEnterGoods(Goods goods)
    {
        // The loop returns at its first element, so only the first enabled action runs; with none
        // the npc leaves.
        foreach (Action act in goods.getEnabledActList(this))
        {
            actController.doAction(act);
            return;
        }
        leaveGoods();
    }

    public override void onLeaveGoods(Goods goods) { }
    /// <summary>
    /// Drops the booking, so the game-time check can try the gateway again.
    /// </summary>
    public override void onGoodsEngaged(Goods goods) { cancelBook(); }
    public override void onUsedGoodsActUpdate(Goods goods) { }
    protected override void onMoveStart() { }
    protected override void onMoving() { }
    protected override void onMoveEnd() { }
    protected override void _onAddItem(ItemGoods ig, bool isLoadData) { }
    protected override void _onRemoveItem(ItemGoods ig) { }
    protected override void _onClearPack() { }
    protected override void _onImmediatelyMoveAndAct(Action act) { }
    /// <summary>
    /// Age grows with the years that pass.
    /// </summary>
    protected override void _onYearChanged(int addYear) { info.Age += addYear; }
    protected override void _onSeasonChanged(int addSeason) { }
    protected override void _onDayChanged(int addDay) { }
    protected override void _onHourChanged(int addHour) { }
    protected override void _onMinuteChanged(int addMinute) { }
    protected override void _onUIDirectionUpdate() { }

    protected override void xml_onSave(XmlTextWriter xWriter)
    {
        // An empty name is written when the npc has no scene.
        xWriter.WriteAttributeString("scene", m_locatedScene == null ? string.Empty : m_locatedScene.name);
        new XmlSerializer(typeof(NpcData)).Serialize(xWriter, info);
    }

    protected override void xml_onLoad(XmlReader xReader)
    {
        GameScene scene = GameWorldManager.instance.sceneManager.findSceneByObjName(xReader.GetAttribute("scene"));
        // The position is kept so that it is restored after the scene handling below.
        Vector3 pos = transform.position;
        // Skips the nodes after the npc's attributes until the NpcData element is reached.
        do
        {
            xReader.Read();
        } while (xReader.NodeType != XmlNodeType.Element);
        info = new XmlSerializer(typeof(NpcData)).Deserialize(xReader) as NpcData;
        // When no scene matches, the npc keeps its current scene and only the loaded info changes.
        if (scene != null)
        {
            m_locatedScene = scene;
            _onSceneChanged(scene);
        }
        transform.position = pos;
    }

    protected override void _onLoad(BinaryReader reader)
    {
    }

    protected override void _onSave(BinaryWriter writer)
    {
    }
}
