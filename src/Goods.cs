/*
 * Goods is a scene part that characters book, enter and act on. Awake builds actionDict from the
 * Action table; addAction, removeAction and the temp conditions change what it offers at runtime,
 * and each change is sent to the seated users. A character calls bookPlace to queue and get a
 * point to walk to, enter to claim a seat, and leave to free it. When a Player starts an action
 * listed in storeActions, a store window prefab is created and bound to the player's pack and this
 * goods' pack, and stopping any action closes it. saveTempData and loadTempData copy durability,
 * action ids, temp conditions and pack items to and from a TempData record.
 */
using System.Collections.Generic;
using System.IO;
using GameAvatar;
using UnityEngine;

/// <summary>
/// Furniture and facilities: characters book them, take one of their places and run the actions
/// they offer. A store action opens its window on the goods' own pack.
/// </summary>
public class Goods : Part
{
    /// <summary>
    /// What a save keeps of goods: durability, offered actions, temp conditions and pack items.
    /// </summary>
    public class TempData
    {
        /// <summary>
        /// One pack entry; on load it becomes its own item, and these values are written over the
        /// new item's defaults.
        /// </summary>
        public class ItemData
        {
            public int id;
            public int count;
            public float durability;
            public float lifeTime;
        }

        public float durability;
        public List<int> actionIds = new List<int>();
        public List<int> tempConditions = new List<int>();
        public List<ItemData> items = new List<ItemData>();
    }

    [System.Serializable]
    public class StoreAction
    {
        public int actionId;
        public string uiPrefab;
    }

    public int classID;
    /// <summary>
    /// Condition id a Player must pass through CheckCondition before entering.
    /// </summary>
    public int useCondition;
    public bool userPackActionEnabled;
    /// <summary>Action.tbl ids the goods offer.</summary>
    public List<int> actionIds = new List<int>();
    /// <summary>Actions that open a store window (prefab path under Prefabs/Modules/).</summary>
    public List<StoreAction> storeActions = new List<StoreAction>();
    /// <summary>
    /// General seats; enter takes the first one whose user is null.
    /// </summary>
    public List<UserPlace> userPlaceList = new List<UserPlace>();
    /// <summary>
    /// A seat reserved for the character whose cId equals its userId; a userId of 0 reserves it for
    /// no one.
    /// </summary>
    public SpecialPlace speciaPlace = new SpecialPlace();
    public GoodsPack goodsPack = new GoodsPack();
    /// <summary>Item.tbl ids the pack holds at the start of a new game.</summary>
    public List<int> packItemIds = new List<int>();
    public float durability = 100f;

    /// <summary>
    /// Keyed by action id, so adding an id that is already present replaces its Action.
    /// </summary>
    public Dictionary<int, Action> actionDict = new Dictionary<int, Action>();
    /// <summary>
    /// Shared queue: bookPlace adds the character to its bookList and makes it the character's
    /// targetPlace.
    /// </summary>
    protected UserPlace m_waitPlace = new UserPlace();
    private List<int> m_tempConditionList = new List<int>();
    private GameStoreUIBase m_storeUI;
    /// <summary>
    /// Captured in Awake so resetData can restore the starting durability.
    /// </summary>
    private float m_initDurability;
    private Goods m_manager;

    public Goods()
    {
        m_type = Type.GOODS;
    }

    public Goods manager { get { return m_manager; } set { m_manager = value; } }
    public override bool touchable { get { return true; } }
    public override System.Type tempDataType { get { return typeof(TempData); } }

    private void Awake()
    {
        // The owner is set before any item is created, so createItem parents new ItemGoods under
        // this goods' transform.
        goodsPack.owner = this;
        m_initDurability = durability;
        _setActions(actionIds);
    }

    private void _setActions(List<int> ids)
    {
        actionDict.Clear();
        // Ids missing from table 0, or all ids when the table is null, are skipped without error.
        var tbl = TableDataManager<TBL_Action>.instance.getTbls(0);
        foreach (int id in ids)
        {
            if (tbl != null && tbl.ContainsKey(id))
                actionDict[id] = new Action(tbl[id], this, this);
        }
    }

    /// <summary>
    /// Back to the state the prefab and the scene file give.
    /// </summary>
    public void resetData()
    {
        durability = m_initDurability;
        _setActions(actionIds);
        m_tempConditionList.Clear();
        goodsPack.clear();
        foreach (int id in packItemIds)
            goodsPack.createItem(id);
    }

    public void saveTempData(object data)
    {
        TempData td = data as TempData;
        td.durability = durability;
        // Saves the current keys, so actions added or removed at runtime survive a save.
        td.actionIds = new List<int>(actionDict.Keys);
        td.tempConditions = new List<int>(m_tempConditionList);
        // Cleared first so reusing the same record does not duplicate items.
        td.items.Clear();
        foreach (ItemGoods ig in goodsPack.itemList)
        {
            TempData.ItemData item = new TempData.ItemData();
            item.id = ig.itemId;
            item.count = ig.count;
            item.durability = ig.durability;
            item.lifeTime = ig.lifeTime;
            td.items.Add(item);
        }
    }

    public void loadTempData(object data)
    {
        TempData td = data as TempData;
        durability = td.durability;
        _setActions(td.actionIds);
        m_tempConditionList = new List<int>(td.tempConditions);
        goodsPack.clear();
        foreach (TempData.ItemData item in td.items)
        {
            // joinStack false keeps each saved entry as a separate item instead of merging it into
            // an earlier stack; a null result (unknown id or full pack) drops the entry.
            ItemGoods ig = goodsPack.createItem(item.id, false);
            if (ig == null)
                continue;
            ig.count = item.count;
            ig.durability = item.durability;
            ig.lifeTime = item.lifeTime;
        }
    }

    public IEnumerable<Action> getEnabledActList(Character user)
    {
        List<Action> res = new List<Action>();
        foreach (Action act in actionDict.Values)
        {
            bool enabled = user.canAct(act);
            // Records the result for every action, disabled ones included, keyed by action id.
            user.actEnabledDict_Goods[act.data.ActionId] = enabled;
            if (enabled)
                res.Add(act);
        }
        return res;
    }

    /// <summary>
    /// Queues the user at the goods and gives the point to walk to.
    /// </summary>
    public virtual Vector3 bookPlace(Character user, bool special = false)
    {
        if (!m_waitPlace.bookList.Contains(user))
            m_waitPlace.bookList.Add(user);
        user.targetPlace = m_waitPlace;
        // Every booked character walks to the goods' own position; seats have no positions of
        // their own.
        return transform.position;
    }

    /// <summary>
    /// Takes a free place (the special one when asked); with none free the user is told the goods
    /// are engaged. A player must meet the use condition and every temp condition.
    /// </summary>
    public virtual bool enter(Character user, bool skipAnim = false)
    {
        // The booking is cancelled whether or not the entry succeeds.
        user.cancelBook();
        Player player = user as Player;
        // Only players are checked against conditions; other characters skip them.
        if (player != null && !_checkConditions(player))
            return false;
        UserPlace place = null;
        // Example: userId 7, a user with cId 7 and a free special seat gives that seat; any other
        // case falls back to the first free general seat.
        if (speciaPlace.userId != 0 && speciaPlace.userId == user.cId && speciaPlace.userPlace.user == null)
            place = speciaPlace.userPlace;
        if (place == null)
            place = userPlaceList.Find(p => p.user == null);
        if (place == null)
        {
            user.onGoodsEngaged(this);
            return false;
        }
        place.user = user;
        user.currentEnterGoods = this;
        Vector3 p0 = transform.position;
        // Snaps x and y to the goods but keeps the user's own z.
        p0.z = user.transform.position.z;
        user.transform.position = p0;
        user.onEnterGoods(this);
        return true;
    }

    public virtual void leave(Character user)
    {
        // Frees every seat the user holds, not only the first one found.
        foreach (UserPlace up in userPlaceList)
        {
            if (up.user == user)
                up.user = null;
        }
        if (speciaPlace.userPlace.user == user)
            speciaPlace.userPlace.user = null;
        user.currentEnterGoods = null;
        user.onLeaveGoods(this);
    }

    public virtual void onActionStart(Action act, Character user)
    {
        // Matches on action id; only a Player gets a window.
        StoreAction sa = storeActions.Find(s => s.actionId == act.data.ActionId);
        Player player = user as Player;
        if (sa == null || player == null)
            return;
        m_storeUI = PrefabFactory.instance.create<GameStoreUIBase>(DataPathManager.resPrefabLoadPath + "Modules/" + sa.uiPrefab);
        // SellBuy and Storage get the player's pack first, Trash gets this goods' pack first; a
        // prefab of any other type is created without init.
        if (m_storeUI is GameStoreUI_SellBuy)
            (m_storeUI as GameStoreUI_SellBuy).init(player.goodsPack, goodsPack);
        else if (m_storeUI is GameStoreUI_Storage)
            (m_storeUI as GameStoreUI_Storage).init(player.goodsPack, goodsPack);
        else if (m_storeUI is GameStoreUI_Trash)
            (m_storeUI as GameStoreUI_Trash).init(goodsPack, player.goodsPack);
    }

    /// <summary>
    /// A store window still open when its action stops is closed.
    /// </summary>
    public virtual void onActionStop(Action act, Character user, ActionController.InterruptType interruptType)
    {
        // Runs for any action and any interrupt type, closing whatever window is still open.
        if (m_storeUI != null)
        {
            Destroy(m_storeUI.gameObject);
            m_storeUI = null;
        }
    }

    public void addAction(int actionId)
    {
        var tbl = TableDataManager<TBL_Action>.instance.getTbls(0);
        if (!tbl.ContainsKey(actionId))
            return;
        // An existing entry is replaced by a fresh Action, and seated users are told.
        actionDict[actionId] = new Action(tbl[actionId], this, this);
        _notifyUsers();
    }

    public void removeAction(int actionId)
    {
        if (actionDict.Remove(actionId))
            _notifyUsers();
    }

    public void addTempCondition(int conId)
    {
        // Duplicates are allowed; removeTempCondition takes away one occurrence at a time.
        m_tempConditionList.Add(conId);
        _notifyUsers();
    }

    public void removeTempCondition(int conId)
    {
        if (m_tempConditionList.Remove(conId))
            _notifyUsers();
    }

    private bool _checkConditions(Player player)
    {
        // The use condition and every temp condition must pass; the first failure ends the check.
        if (!player.CheckCondition(useCondition))
            return false;
        foreach (int conId in m_tempConditionList)
        {
            if (!player.CheckCondition(conId))
                return false;
        }
        return true;
    }

    private void _notifyUsers()
    {
        // Only characters sitting here are notified, not ones that are still walking in.
        foreach (UserPlace up in userPlaceList)
        {
            if (up.user != null)
                up.user.onUsedGoodsActUpdate(this);
        }
    }

    protected override void _onMouseDown(Vector3 pos)
    {
        Player player = GameWorldManager.instance.player;
        // Ignored while the player can't act or its controller is locked; otherwise pending acts
        // are cancelled before this goods is used.
        if (!player.canDoAct || player.actController.locked)
            return;
        player.cancelAllAct();
        player.useGoods(this);
    }

    protected override void _onLoad(BinaryReader reader)
    {
    }

    protected override void _onSave(BinaryWriter writer)
    {
    }
}
