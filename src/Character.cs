/*
 * Abstract base for people in the world: walking, speech bubbles, game-clock callbacks, an item
 * pack and XML persistence, with hooks that subclasses implement. init must run first: it finds
 * the CharacterAnimator, links the pack's add and remove events to the item hooks, and subscribes
 * to every clock unit. Walking heads to a target point step by step in update. useGoods books a
 * place on goods, walks there and enters the goods on arrival, while cancelBook and leaveGoods
 * undo booking and occupancy. The subclass's ActionController runs on each game tick. Saving
 * writes the base attributes, then the subclass's, then the pack, and loading reads them back in
 * the same order.
 */
using System.Collections.Generic;
using System.Xml;
using GameAvatar;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A person in the world: walks, books and uses goods, carries a pack, speaks and thinks, follows
/// the game clock, and saves itself as a Player or Npc element.
/// </summary>
public abstract class Character : Part
{
    /// <summary>
    /// The move events fire only on transitions: start when a standing character begins to walk,
    /// end when idle stops a walking one.
    /// </summary>
    public delegate void onMoveDelegate();
    private event onMoveDelegate _onMoveStartEvent;
    private event onMoveDelegate _onMoveEndEvent;
    /// <summary>
    /// leaveScene raises this event and does nothing else itself.
    /// </summary>
    public delegate void onLeaveSceneDelegate(Character character, GameScene target);
    private event onLeaveSceneDelegate _onLeaveSceneEvent;

    public int cId;
    /// <summary>
    /// World units per second of the deltaTime passed to update.
    /// </summary>
    public float moveSpeed = 3f;
    public GoodsPack goodsPack = new GoodsPack();
    public Text uiSayText;
    public Text uiThinkText;

    /// <summary>"Attribute went up" arrows, shown for upUITime seconds.</summary>
    public GameObject uiConUp;
    public GameObject uiWisUp;
    public GameObject uiCharmUp;
    public float upUITime = 1f;
    /// <summary>
    /// _showUpUI sets a timer to upUITime. update counts it down and hides the matching arrow when
    /// it reaches 0.
    /// </summary>
    protected float m_upUIConTimer;
    protected float m_upUIWisTimer;
    protected float m_upUICharmTimer;

    /// <summary>
    /// Filled by getPackEnabledActList with every item action it checks, enabled or not.
    /// </summary>
    protected List<Action> m_itemActs = new List<Action>();
    protected internal Dictionary<int, bool> actEnabledDict_Goods = new Dictionary<int, bool>();
    /// <summary>
    /// Maps ActionId to whether canAct allowed it at the last getPackEnabledActList. Two items with
    /// the same ActionId share one entry, and the last one checked wins.
    /// </summary>
    protected internal Dictionary<int, bool> actEnabledDict_Pack = new Dictionary<int, bool>();

    private int m_faceId;
    private int m_faceAgeType;
    private CharacterAnimator m_animator;
    private bool m_moving;
    private Vector3 m_moveTarget;
    private Goods m_targetGoods;
    private float m_sayTimer;
    /// <summary>
    /// Stored truncated to int, so a line said with priority 2.7 ranks as 2 against later lines.
    /// </summary>
    private int m_sayPriority;
    private float m_thinkTimer;
    /// <summary>
    /// True only while xml_load recreates pack items, so _onAddItem can tell loaded items from new
    /// ones.
    /// </summary>
    private bool m_loadingPack;
    private Goods m_currentEnterGoods;
    private UserPlace m_targetPlace;

    public Character()
    {
        m_type = Type.CHARACTER;
    }

    public int faceId
    {
        get { return m_faceId; }
        // Before init finds the animator, only the field changes.
        set
        {
            m_faceId = value;
            if (m_animator != null)
                m_animator.faceId = value;
        }
    }

    public int faceAgeType
    {
        get { return m_faceAgeType; }
        set
        {
            m_faceAgeType = value;
            if (m_animator != null)
                m_animator.faceAgeType = value;
        }
    }

    public Goods currentEnterGoods { get { return m_currentEnterGoods; } set { m_currentEnterGoods = value; } }
    public UserPlace targetPlace { get { return m_targetPlace; } set { m_targetPlace = value; } }
    public bool isMoving { get { return m_moving; } }

    public abstract ActionController actController { get; }
    public abstract int homeId { get; }
    public abstract int schoolId { get; }
    public abstract int companyId { get; }
    public abstract GameScene locatedScene { get; }
    public abstract bool canChangeScene { get; }
    public abstract bool canDoAct { get; }
    public abstract bool canAct(Action act);
    public abstract bool scenePermission(GameScene gs);
    public abstract bool reaction(int id, float SayChance = 100);

    protected abstract void _onResetInfo();
    protected abstract void _onUpdate(float deltaTime);
    protected abstract void _onGameTimeUpdate(float gameDeltaTime);
    protected abstract void _onSceneChanged(GameScene scene);
    protected abstract void onMoveStart();
    protected abstract void onMoving();
    protected abstract void onMoveEnd();
    protected abstract void _onAddItem(ItemGoods ig, bool isLoadData);
    protected abstract void _onRemoveItem(ItemGoods ig);
    protected abstract void _onClearPack();
    public abstract void onEnterGoods(Goods goods);
    public abstract void onLeaveGoods(Goods goods);
    public abstract void onGoodsEngaged(Goods goods);
    public abstract void onUsedGoodsActUpdate(Goods goods);
    protected abstract void _onImmediatelyMoveAndAct(Action act);
    protected abstract void _onYearChanged(int addYear);
    protected abstract void _onSeasonChanged(int addSeason);
    protected abstract void _onDayChanged(int addDay);
    protected abstract void _onHourChanged(int addHour);
    protected abstract void _onMinuteChanged(int addMinute);
    protected abstract void _onUIDirectionUpdate();
    protected abstract void xml_onSave(XmlTextWriter xWriter);
    protected abstract void xml_onLoad(XmlReader xReader);

    /// <summary>
    /// Called once by GameCharacterManager.init.
    /// </summary>
    public virtual void init()
    {
        // The first CharacterAnimator on this object or its children; without one, animation calls
        // are skipped.
        m_animator = GetComponentInChildren<CharacterAnimator>();
        goodsPack.owner = this;
        goodsPack.registerEvent(_onPackAdd, _onPackRemove);
        GameWorldManager.GameTime gt = GameWorldManager.instance.gameTime;
        gt.registerMinuteChangedEvent(_onMinuteChanged);
        gt.registerHourChangedEvent(_onHourChanged);
        gt.registerDayChangedEvent(_onDayChanged);
        gt.registerSeasonChangedEvent(_onSeasonChanged);
        gt.registerYearChangedEvent(_onYearChanged);
        // Both bubbles start hidden; say and think show them.
        if (uiSayText != null) uiSayText.gameObject.SetActive(false);
        if (uiThinkText != null) uiThinkText.gameObject.SetActive(false);
    }

    /// <summary>
    /// A new game starts with an empty pack.
    /// </summary>
    public void resetInfo()
    {
        // The pack is cleared first, so _onResetInfo already sees it empty.
        clearPack();
        _onResetInfo();
    }

    public void setFaceAgeType(int t)
    {
        faceAgeType = t;
    }

    public void registerMoveEvent(onMoveDelegate start, onMoveDelegate end)
    {
        _onMoveStartEvent += start;
        _onMoveEndEvent += end;
    }

    public void releaseMoveEvent(onMoveDelegate start, onMoveDelegate end)
    {
        _onMoveStartEvent -= start;
        _onMoveEndEvent -= end;
    }

    public void registerLeaveSceneEvent(onLeaveSceneDelegate del) { _onLeaveSceneEvent += del; }
    public void releaseLeaveSceneEvent(onLeaveSceneDelegate del) { _onLeaveSceneEvent -= del; }

    /// <summary>
    /// Per frame, with real seconds scaled by the game rate: walking, bubbles and up-arrows.
    /// </summary>
    public void update(float deltaTime)
    {
        if (m_moving)
            _updateMove(deltaTime);
        // Only a running timer counts down. When it crosses 0 the bubble hides and the priority
        // drops to 0, so any line can show next.
        if (m_sayTimer > 0 && (m_sayTimer -= deltaTime) <= 0)
        {
            m_sayPriority = 0;
            uiSayText.gameObject.SetActive(false);
        }
        if (m_thinkTimer > 0 && (m_thinkTimer -= deltaTime) <= 0)
            thinkEnd();
        // Passed by ref, so each countdown writes back into its field.
        _updateUpUI(uiConUp, ref m_upUIConTimer, deltaTime);
        _updateUpUI(uiWisUp, ref m_upUIWisTimer, deltaTime);
        _updateUpUI(uiCharmUp, ref m_upUICharmTimer, deltaTime);
        _onUpdate(deltaTime);
    }

    /// <summary>
    /// Per game tick: the character's own hook, then its running action.
    /// </summary>
    public void onGameTimeUpdate(float gameDeltaTime)
    {
        _onGameTimeUpdate(gameDeltaTime);
        // Without an ActionController only the subclass hook runs.
        if (actController != null)
            actController.update(gameDeltaTime);
    }

    public void onLocatedSceneChanged(GameScene scene)
    {
        _onSceneChanged(scene);
    }

    /// <summary>
    /// Stops walking and hides the bubbles; a running action is stopped by the next scene change.
    /// </summary>
    public void onLeaveGameSceneStage()
    {
        // Booking is dropped and walking stops; idle fires the move-end events only if the
        // character was walking.
        cancelBook();
        idle();
        thinkEnd();
        if (uiSayText != null) uiSayText.gameObject.SetActive(false);
        m_sayTimer = 0;
        m_sayPriority = 0;
    }

    #region move
    public void moveTo(Vector2 p)
    {
        // Walking anywhere first takes the character out of the goods it is in.
        if (currentEnterGoods != null)
            leaveGoods();
        // z is kept from the current position, so depth does not change while walking.
        m_moveTarget = new Vector3(p.x, p.y, transform.position.z);
        // Retargeting during a walk changes only the target; the start events and run animation
        // are not repeated.
        if (!m_moving)
        {
            m_moving = true;
            if (m_animator != null)
                m_animator.play(CharacterAnimator.State.Run);
            onMoveStart();
            if (_onMoveStartEvent != null)
                _onMoveStartEvent();
        }
        _faceTo(m_moveTarget.x);
    }

    /// <summary>
    /// Books the goods and walks to the place it gives; arriving enters the goods.
    /// </summary>
    public void useGoods(Goods goods)
    {
        cancelBook();
        if (currentEnterGoods != null)
            leaveGoods();
        // The Vector3 becomes a Vector2 for moveTo, which drops z; moveTo keeps the character's
        // own z.
        Vector3 p = goods.bookPlace(this);
        moveTo(p);
        // Set after moveTo; _updateMove enters these goods when the walk ends.
        m_targetGoods = goods;
    }

    public void cancelBook()
    {
        // A walk in progress is not stopped, so arrival then enters nothing.
        if (targetPlace != null)
            targetPlace.bookList.Remove(this);
        targetPlace = null;
        m_targetGoods = null;
    }

    public void idle()
    {
        bool wasMoving = m_moving;
        m_moving = false;
        if (m_animator != null)
            m_animator.play(CharacterAnimator.State.Idle_Front);
        if (wasMoving)
            _onMoveEnded();
    }

    public void leaveGoods()
    {
        if (currentEnterGoods != null)
            currentEnterGoods.leave(this);
    }

    public void immediatelyMoveTo(int goodsClassId, int goodsIndex, int actionClassId)
    {
        GameScene scene = locatedScene;
        Goods goods = scene == null ? null : scene.findGoods(goodsClassId, goodsIndex);
        // A missing scene or goods only logs a warning; booking, walking and occupancy stay as
        // they were.
        if (goods == null)
        {
            Debug.LogWarning("Not found goods! class:" + goodsClassId + " index:" + goodsIndex);
            return;
        }
        cancelBook();
        idle();
        if (currentEnterGoods != null)
            leaveGoods();
        // Only the first action with a matching ClassId goes to the hook. If none matches, the
        // character is still placed and enters the goods.
        foreach (Action act in goods.actionDict.Values)
        {
            if (act.data.ClassId == actionClassId)
            {
                _onImmediatelyMoveAndAct(act);
                break;
            }
        }
        _placeAt(goods.transform.position);
        goods.enter(this, true);
    }

    public void immediatelyMoveTo(GameScene scene)
    {
        // Without a scene or a gateway nothing happens.
        if (scene == null || scene.gateway == null)
            return;
        cancelBook();
        idle();
        _placeAt(scene.gateway.transform.position);
    }

    public void leaveScene(GameScene target)
    {
        if (target == null)
            return;
        if (_onLeaveSceneEvent != null)
            _onLeaveSceneEvent(this, target);
    }

    private void _placeAt(Vector3 p)
    {
        // Whatever z the caller gives, the character keeps its own depth.
        p.z = transform.position.z;
        transform.position = p;
    }

    private void _updateMove(float deltaTime)
    {
        Vector3 pos = transform.position;
        Vector2 delta = new Vector2(m_moveTarget.x - pos.x, m_moveTarget.y - pos.y);
        // With moveSpeed 3 and deltaTime 0.5 the step is 1.5. With 4 units left, the offset is
        // scaled by 1.5/4 and the character moves 1.5 units toward the target. Once the step
        // covers the rest, the character snaps to the target, goes idle and enters any booked
        // goods. That also covers a zero distance, with no division.
        float step = moveSpeed * deltaTime;
        if (step < delta.magnitude)
        {
            delta = delta * (step / delta.magnitude);
            _placeAt(pos + new Vector3(delta.x, delta.y, 0));
            onMoving();
            return;
        }
        _placeAt(m_moveTarget);
        idle();
        if (m_targetGoods != null)
        {
            Goods goods = m_targetGoods;
            // Clearing before enter means a new target set while entering is not wiped out
            // afterwards.
            m_targetGoods = null;
            goods.enter(this);
        }
    }

    private void _onMoveEnded()
    {
        onMoveEnd();
        if (_onMoveEndEvent != null)
            _onMoveEndEvent();
    }

    /// <summary>
    /// A positive x scale faces right; turning flips the scale and tells the UI.
    /// </summary>
    private void _faceTo(float x)
    {
        Vector3 scl = transform.localScale;
        float dx = x - transform.position.x;
        // Turns only when the target lies on the side opposite the facing; a target straight above
        // or below keeps the current facing.
        if ((dx > 0 && scl.x < 0) || (dx < 0 && scl.x > 0))
        {
            scl.x *= -1;
            transform.localScale = scl;
            _onUIDirectionUpdate();
        }
    }
    #endregion

    #region talk
    /// <summary>
    /// Shows a line for a time that grows with its length; a line of lower priority than the one
    /// showing is dropped.
    /// </summary>
    public void say(string text, float priority)
    {
        // A lower priority is dropped only while a line is showing; an equal or higher one
        // replaces it.
        if (uiSayText == null || (m_sayTimer > 0 && priority < m_sayPriority))
            return;
        m_sayPriority = (int)priority;
        m_sayTimer = _talkTime(text);
        uiSayText.text = text;
        uiSayText.gameObject.SetActive(true);
        Debug.Log(name + ": " + text);
    }

    public void say_system(string text)
    {
        // While a system line shows, only a priority of 9999 or more can replace it.
        say(text, 9999);
    }

    /// <summary>
    /// With a time of 0 the thought shows as long as a line of its length is said.
    /// </summary>
    public void think(string iconOrText, float time)
    {
        if (uiThinkText == null)
            return;
        uiThinkText.text = iconOrText;
        uiThinkText.gameObject.SetActive(true);
        m_thinkTimer = time > 0 ? time : _talkTime(iconOrText);
    }

    private float _talkTime(string text)
    {
        GameWorldManager.SystemConfig sys = GameWorldManager.instance.system;
        // With characterTalkSpeed 0.1, a 12-character line lasts 1.2 s, raised to
        // characterTalkMinTime when that is larger.
        float t = text.Length * sys.characterTalkSpeed;
        return t < sys.characterTalkMinTime ? sys.characterTalkMinTime : t;
    }

    public void thinkEnd()
    {
        m_thinkTimer = 0;
        if (uiThinkText != null)
            uiThinkText.gameObject.SetActive(false);
    }

    protected void _showUpUI(GameObject ui, ref float timer)
    {
        if (ui == null)
            return;
        ui.SetActive(true);
        timer = upUITime;
    }

    private void _updateUpUI(GameObject ui, ref float timer, float deltaTime)
    {
        // The timer counts down only while positive; the arrow hides on the frame it crosses 0,
        // and a null ui still counts down.
        if (timer > 0 && (timer -= deltaTime) <= 0 && ui != null)
            ui.SetActive(false);
    }
    #endregion

    #region pack
    /// <summary>
    /// Every item that comes into the pack, a stacked piece too; a whole item that leaves.
    /// </summary>
    private void _onPackAdd(ItemGoods ig, int count)
    {
        // Items created by xml_load reach the hook with isLoadData true.
        _onAddItem(ig, m_loadingPack);
    }

    private void _onPackRemove(ItemGoods ig, int count)
    {
        // Only a count of 0 reaches _onRemoveItem.
        if (count == 0)
            _onRemoveItem(ig);
    }

    /// <summary>
    /// A stackable item joins an unfull stack of its kind; otherwise a new item takes a free slot.
    /// Null when the pack is full or the id is unknown.
    /// </summary>
    public ItemGoods createItem(int itemId)
    {
        return goodsPack.createItem(itemId);
    }

    /// <summary>
    /// Removes one piece of the first item with this table id; 0 or an absent id does nothing.
    /// </summary>
    public bool destroyItem(int itemId)
    {
        ItemGoods ig = findItem(itemId);
        if (ig == null)
            return false;
        // 1 removes a single piece; discardItem passes 0 to remove the whole item.
        goodsPack.destroyItem(ig, 1);
        return true;
    }

    /// <summary>
    /// Takes the whole item out of the pack, into where, or gone when where is null.
    /// </summary>
    public void discardItem(ItemGoods ig, GoodsPack where)
    {
        // Null items and items held in another pack are ignored.
        if (ig == null || ig.ownerPack != goodsPack)
            return;
        if (where != null)
            goodsPack.swap(ig, where);
        else
            goodsPack.destroyItem(ig, 0);
    }

    public void clearPack()
    {
        goodsPack.clear();
        _onClearPack();
    }

    public ItemGoods findItem(int itemId)
    {
        // Find gives null when nothing matches; the FindAll versions below give an empty list.
        return goodsPack.itemList.Find(ig => ig.itemId == itemId);
    }

    public ItemGoods findItemByClass(int classId)
    {
        return goodsPack.itemList.Find(ig => ig.itemData.ClassId == classId);
    }

    public List<ItemGoods> findItemList(int itemId)
    {
        return goodsPack.itemList.FindAll(ig => ig.itemId == itemId);
    }

    public List<ItemGoods> findItemListByClass(int classId)
    {
        return goodsPack.itemList.FindAll(ig => ig.itemData.ClassId == classId);
    }

    /// <summary>
    /// Actions of the items in the pack and in the pack of the goods the character is in, those
    /// that canAct allows; refreshes m_itemActs and actEnabledDict_Pack.
    /// </summary>
    public List<Action> getPackEnabledActList()
    {
        m_itemActs.Clear();
        actEnabledDict_Pack.Clear();
        // A copy, so adding the goods' items does not change the character's own pack list.
        List<ItemGoods> items = new List<ItemGoods>(goodsPack.itemList);
        if (currentEnterGoods != null && currentEnterGoods.goodsPack != null)
            items.AddRange(currentEnterGoods.goodsPack.itemList);
        List<Action> res = new List<Action>();
        foreach (ItemGoods ig in items)
        {
            foreach (Action act in ig.actionDict.Values)
            {
                bool enabled = canAct(act);
                m_itemActs.Add(act);
                // A later item with the same ActionId overwrites an earlier entry here, though
                // both actions stay in m_itemActs.
                actEnabledDict_Pack[act.data.ActionId] = enabled;
                if (enabled)
                    res.Add(act);
            }
        }
        return res;
    }
    #endregion

    #region save/load
    public void xml_save(XmlTextWriter xWriter)
    {
        // The Player element has no id; an Npc element is keyed by cId.
        if (this is Player)
        {
            xWriter.WriteStartElement("Player");
        }
        else
        {
            xWriter.WriteStartElement("Npc");
            xWriter.WriteAttributeString("id", cId.ToString());
        }
        xWriter.WriteAttributeString("name", name);
        // A scale x of 0 is saved as left.
        xWriter.WriteAttributeString("direction", transform.localScale.x > 0 ? "right" : "left");
        Vector3 p = transform.position;
        // InvariantCulture writes a period decimal separator whatever the locale; xml_load parses
        // with the same culture.
        xWriter.WriteAttributeString("x", p.x.ToString(System.Globalization.CultureInfo.InvariantCulture));
        xWriter.WriteAttributeString("y", p.y.ToString(System.Globalization.CultureInfo.InvariantCulture));
        xWriter.WriteAttributeString("z", p.z.ToString(System.Globalization.CultureInfo.InvariantCulture));
        xWriter.WriteAttributeString("faceId", faceId.ToString());
        xWriter.WriteAttributeString("faceAgeType", faceAgeType.ToString());
        // The start tag is still open, so attributes the subclass writes land on the Player or Npc
        // element.
        xml_onSave(xWriter);

        xWriter.WriteStartElement("pack");
        // num tells xml_load how many item elements to read.
        xWriter.WriteAttributeString("num", goodsPack.itemList.Count.ToString());
        foreach (ItemGoods ig in goodsPack.itemList)
            ig.xml_save(xWriter);
        xWriter.WriteEndElement();

        xWriter.WriteEndElement();
    }

    /// <summary>
    /// The reader stands on the element xml_save opened and ends on the last element it wrote.
    /// </summary>
    public void xml_load(XmlReader xReader)
    {
        System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
        Vector3 scl = transform.localScale;
        // Any direction other than "right" faces left; the magnitude of the scale is kept.
        scl.x = Mathf.Abs(scl.x) * (xReader.GetAttribute("direction") == "right" ? 1 : -1);
        transform.localScale = scl;
        transform.position = new Vector3(System.Convert.ToSingle(xReader.GetAttribute("x"), ci),
            System.Convert.ToSingle(xReader.GetAttribute("y"), ci), System.Convert.ToSingle(xReader.GetAttribute("z"), ci));
        // Convert.ToInt32 of a missing attribute (null) gives 0.
        faceId = System.Convert.ToInt32(xReader.GetAttribute("faceId"));
        faceAgeType = System.Convert.ToInt32(xReader.GetAttribute("faceAgeType"));

        // Called before the reader moves, so the subclass can read its attributes from the same
        // element.
        xml_onLoad(xReader);

        do
        {
            // Skips text and whitespace nodes to the next element, the pack element written by
            // xml_save.
            xReader.Read();
        } while (xReader.NodeType != XmlNodeType.Element);
        m_loadingPack = true;
        int num = System.Convert.ToInt32(xReader.GetAttribute("num"));
        for (int i = 0; i < num; ++i)
        {
            do
            {
                xReader.Read();
            } while (xReader.NodeType != XmlNodeType.Element);
            // An unknown id gives null; its element is skipped and the remaining items are still
            // read.
            ItemGoods ig = goodsPack.createItem(System.Convert.ToInt32(xReader.GetAttribute("id")), false);
            if (ig != null)
                ig.xml_load(xReader);
        }
        m_loadingPack = false;
    }
    #endregion
}
