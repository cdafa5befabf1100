/*
 * Shows the player's pack and a shop's storage side by side, each split into pages, and lets the
 * player sell a pack item into the storage or buy a storage item into the pack. init wires the
 * buttons, builds per-page slot counts and item lists for both sides, draws page 0 of each and
 * subscribes to item changes on both GoodsPack objects. Clicking an item fills the tip box, stores
 * the item in m_currentItem and shows only the button for its side: Sell for the pack, Buy for the
 * storage. Change events and page turns set a dirty flag so that _update redraws that side later.
 * _onCloseBtnClicked unsubscribes from both packs before the base class closes the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 客服界面
/// 处理游戏内的买卖行为
/// 当前游戏流程需求：该界面只是商店的辅助界面,不建议单独使用该界面
/// </summary>
public class GameStoreUI_SellBuy : GameStoreUIBase
{
    /// <summary>
    /// 预设列表
    /// </summary>
    public GameObject objBtnItem;

    /// <summary>
    /// Prefab handed to _updatePageUI with a page's slot count to draw the free spaces; objBtnItem
    /// goes with the page's item count instead.
    /// </summary>
    public GameObject objBtnItemSpace;

    /// <summary>
    /// 操作按钮
    /// 操作的时候需要特别注意,
    /// 以UI与数据结构的映射关系来看,两边会对应相同的位置
    /// 换言之, 操作UI的时候, 交换了两个UIObj, 对应的 背包列表的映射关系 也会被相应的交换
    /// 所以, 缓存下来的UI对象的数据可能会错位...
    /// </summary>
    public Button uiBtnBuy;
    public Button uiBtnSell;

    /// <summary>
    /// 背包UI
    /// </summary>
    public Text uiTextStoreName_Pack;

    public Text uiTextPageNum_Pack;

    public Button uiBtnTurnPageLeft_Pack;
    public Button uiBtnTurnPageRight_Pack;

    public GridLayoutGroup uiGridItem_Pack;
    public GridLayoutGroup uiGridItemSpace_Pack;

    /// <summary>
    /// Zero-based page shown on the pack side; init sets it to 0 and only the pack turn buttons
    /// change it.
    /// </summary>
    int m_currentPageNum_Pack;
    List<int> m_itemSpaceList_Pack = new List<int>(); //背包允许存放的物品数量
    /// <summary>
    /// One inner list per page of pack items, rebuilt from the pack's itemList on every pack
    /// change; the index of an item button on a page is its index in the inner list.
    /// </summary>
    List<List<ItemGoods>> m_itemList_Pack = new List<List<ItemGoods>>();

    /// <summary>
    /// 库房UI
    /// </summary>
    public Text uiTextStoreName_Storage;

    public Text uiTextPageNum_Storage;

    public Button uiBtnTurnPageLeft_Storage;
    public Button uiBtnTurnPageRight_Storage;

    public GridLayoutGroup uiGridItem_Storage;
    public GridLayoutGroup uiGridItemSpace_Storage;

    int m_currentPageNum_Storage;
    List<int> m_itemSpaceList_Storage = new List<int>();//库房允许存放的物品数量
    List<List<ItemGoods>> m_itemList_Storage = new List<List<ItemGoods>>();

    /// <summary>
    /// 提示框
    /// </summary>
    public RectTransform uiGroupTips;
    public UI_AdaptiveTextBox uiTextBoxTips;

    GoodsPack m_pack_pack;
    GoodsPack m_pack_storage;

    /// <summary>
    /// Item shown in the tip box and acted on by Buy or Sell. A change event for this item, a page
    /// turn on its side, or a finished trade sets it back to null and hides the box.
    /// </summary>
    ItemGoods m_currentItem;
    /// <summary>
    /// Dirty flags set by change events and page turns; _update redraws the side and clears its
    /// flag, so several changes between two _update calls cause one redraw.
    /// </summary>
    bool m_needUpdatePackUI;
    bool m_needUpdateStorageUI;

    public void init(GoodsPack playerPack, GoodsPack goodsStorage)
    {
        EventTriggerListener.Get(uiBtnBuy.gameObject).onClick += () => { _onBtnBuyClicked(); };
        EventTriggerListener.Get(uiBtnSell.gameObject).onClick += () => { _onBtnSellClicked(); };

        EventTriggerListener.Get(uiBtnTurnPageLeft_Pack.gameObject).onClick += () => { _onTurnPageLeftBtnClicked_Pack(); };
        EventTriggerListener.Get(uiBtnTurnPageRight_Pack.gameObject).onClick += () => { _onTurnPageRightBtnClicked_Pack(); };

        EventTriggerListener.Get(uiBtnTurnPageLeft_Storage.gameObject).onClick += () => { _onTurnPageLeftBtnClicked_Storage(); };
        EventTriggerListener.Get(uiBtnTurnPageRight_Storage.gameObject).onClick += () => { _onTurnPageRightBtnClicked_Storage(); };

        // The tip box starts hidden, matching m_currentItem starting as null.
        uiGroupTips.gameObject.SetActive(false);

        m_pack_pack = playerPack;
        m_pack_storage = goodsStorage;

        /// Pack
        {
            uiTextStoreName_Pack.text = "背包";

            // Slot counts per page come from the pack's maxStoreCount and item pages from its
            // current itemList; both lists are filled through ref.
            _buildSpaceList(m_pack_pack.maxStoreCount, ref m_itemSpaceList_Pack);
            _buildItemList(m_pack_pack.itemList, ref m_itemList_Pack);

            // The assignment resets the page to 0 and passes that value, so page 0 is drawn at
            // once.
            _updateUI(m_currentPageNum_Pack = 0, true);
        }
        /// Storage
        {
            // The storage header shows its owner's partName; the owner must be a Goods, since the
            // as-cast otherwise gives null.
            uiTextStoreName_Storage.text = (m_pack_storage.owner as Goods).partName;

            _buildSpaceList(m_pack_storage.maxStoreCount, ref m_itemSpaceList_Storage);
            _buildItemList(m_pack_storage.itemList, ref m_itemList_Storage);

            _updateUI(m_currentPageNum_Storage = 0, false);
        }

        // The same handler is passed for both event arguments, so either kind of change rebuilds
        // that side's pages.
        m_pack_pack.registerEvent(this._onPlayerPackItemUpdate, this._onPlayerPackItemUpdate);
        m_pack_storage.registerEvent(this._onGoodsStorageItemUpdate, this._onGoodsStorageItemUpdate);
    }

    /// <summary>
    /// Only sides whose flag is set are redrawn, and each flag is cleared before its redraw.
    /// </summary>
    protected override void _update()
    {
        if (m_needUpdatePackUI)
        {
            m_needUpdatePackUI = false;
            _updateUI(m_currentPageNum_Pack, true);
        }

        if (m_needUpdateStorageUI)
        {
            m_needUpdateStorageUI = false;
            _updateUI(m_currentPageNum_Storage, false);
        }
    }

    /// <summary>
    /// If the changed item is the one in the tip box, the box closes so that Buy or Sell cannot act
    /// on an item that has moved. The page lists are rebuilt at once, so the next draw indexes
    /// current data, while the redraw itself waits for _update.
    /// </summary>
    void _onPlayerPackItemUpdate(ItemGoods ig, int count)
    {
        if (ig == m_currentItem)
        {
            m_currentItem = null;
            uiGroupTips.gameObject.SetActive(false);
        }

        _buildItemList(m_pack_pack.itemList, ref m_itemList_Pack);
        m_needUpdatePackUI = true;
    }

    /// <summary>
    /// Storage counterpart of the pack handler: the same closing rule, then it rebuilds the storage
    /// pages and flags the storage side.
    /// </summary>
    void _onGoodsStorageItemUpdate(ItemGoods ig, int count)
    {
        if (ig == m_currentItem)
        {
            m_currentItem = null;
            uiGroupTips.gameObject.SetActive(false);
        }

        _buildItemList(m_pack_storage.itemList, ref m_itemList_Storage);
        m_needUpdateStorageUI = true;
    }

    /// <summary>
    /// Picks the widget set for one side, clears and refills its grids for pageNum, and updates its
    /// page label and arrows. A grid is filled only when its list has that page: with three slot
    /// pages, pageNum 3 leaves the space grid empty.
    /// </summary>
    void _updateUI(int pageNum, bool isPack)
    {
        GridLayoutGroup uiGridItem;
        GridLayoutGroup uiGridItemSpace;
        List<int> spaceList;
        List<List<ItemGoods>> itemList;
        Text uiTextPageNum;
        Button uiBtnTurnPageLeft;
        Button uiBtnTurnPageRight;
        GameStoreUIBase.onPageUIUpdate cb;


        if (isPack)
        {
            uiGridItem = uiGridItem_Pack;
            uiGridItemSpace = uiGridItemSpace_Pack;
            spaceList = m_itemSpaceList_Pack;
            itemList = m_itemList_Pack;
            uiTextPageNum = uiTextPageNum_Pack;
            uiBtnTurnPageLeft = uiBtnTurnPageLeft_Pack;
            uiBtnTurnPageRight = uiBtnTurnPageRight_Pack;
            cb = _onPageUIUpdate_Pack;
        }
        else
        {
            uiGridItem = uiGridItem_Storage;
            uiGridItemSpace = uiGridItemSpace_Storage;
            spaceList = m_itemSpaceList_Storage;
            itemList = m_itemList_Storage;
            uiTextPageNum = uiTextPageNum_Storage;
            uiBtnTurnPageLeft = uiBtnTurnPageLeft_Storage;
            uiBtnTurnPageRight = uiBtnTurnPageRight_Storage;
            cb = _onPageUIUpdate_Storage;
        }

        if(isPack)
        {
            _clearChildren(uiGridItemSpace.gameObject);
            if (spaceList.Count > pageNum)
                _updatePageUI(pageNum, spaceList[pageNum], objBtnItemSpace, uiGridItemSpace.gameObject, null);

            // The pack's page count is its number of slot pages, so pages with no items still
            // count.
            _updatePageNumUI(pageNum, m_itemSpaceList_Pack.Count, uiTextPageNum, uiBtnTurnPageLeft.gameObject, uiBtnTurnPageRight.gameObject);
        }
        else //因为pack那边已经涉及到了棚子的数量...所以这里只更新箭头..
        {
            // Storage pages are counted from m_itemList_Storage, not from its slot list.
            _updatePageNumUI(pageNum, m_itemList_Storage.Count, uiTextPageNum, uiBtnTurnPageLeft.gameObject, uiBtnTurnPageRight.gameObject);
        }

        _clearChildren(uiGridItem.gameObject);

        // cb runs for each new item button and binds it to itemList[pageNum][itemIdx].
        if (itemList.Count > pageNum)
            _updatePageUI(pageNum, itemList[pageNum].Count, objBtnItem, uiGridItem.gameObject, cb);
    }

    /// <summary>
    /// Binds one pack button to its item. It shows the player's selling price only when this shop's
    /// storage accepts the item's class, the same check that _onBtnSellClicked makes; other items
    /// show no price. Freshness uses the pack's rate.
    /// </summary>
    void _onPageUIUpdate_Pack(int pageNum, int itemIdx, GameObject uiItem)
    {
        ItemGoods ig = m_itemList_Pack[pageNum][itemIdx];

        GameStoreUI_Item uiItemSrc = uiItem.GetComponent<GameStoreUI_Item>();
        uiItemSrc.init(ig, m_pack_storage.checkGoodsClass(ig.itemData.ClassId) ? GameStoreUI_Item.ShowCostType.PlayerSell : GameStoreUI_Item.ShowCostType.Null, m_pack_pack.freshKeepingRate);

        // The lambda captures the item itself, not its index.
        EventTriggerListener.Get(uiItem).onClick += () => { _onItemBtnClicked_Pack(ig); };
    }

    /// <summary>
    /// Storage buttons always show the shop's selling price and use the storage's freshness rate.
    /// </summary>
    void _onPageUIUpdate_Storage(int pageNum, int itemIdx, GameObject uiItem)
    {
        ItemGoods ig = m_itemList_Storage[pageNum][itemIdx];

        GameStoreUI_Item uiItemSrc = uiItem.GetComponent<GameStoreUI_Item>();
        uiItemSrc.init(ig, GameStoreUI_Item.ShowCostType.ShopSell, m_pack_storage.freshKeepingRate);

        EventTriggerListener.Get(uiItem).onClick += () => { _onItemBtnClicked_Storage(ig); };
    }

    void _onItemBtnClicked_Pack(ItemGoods item)
    {
        _updateTipsUI(item, true);
    }

    void _onItemBtnClicked_Storage(ItemGoods item)
    {
        _updateTipsUI(item, false);
    }


    /// <summary>
    /// Fills the tip box with the name at size 40, centred, the description at size 32, then the
    /// lines from getItemActDesc, fitted to the box's current height. It then records the item and
    /// shows exactly one trade button, which the page-turn handlers read to tell which side the box
    /// belongs to.
    /// </summary>
    void _updateTipsUI(ItemGoods item, bool isPack)
    {
        if (!uiGroupTips.gameObject.activeSelf)
            uiGroupTips.gameObject.SetActive(true);

        UITextData data1 = new UITextData();
        data1.fontSize = 40;
        data1.color = Color.black;
        data1.align = TextAlignment.Center;
        data1.text = item.itemName;

        UITextData data2 = new UITextData();
        data2.color = Color.black;
        data2.fontSize = 32;
        data2.text = item.itemData.Desc;

        List<UITextData> textDataList = new List<UITextData>();
        textDataList.Add(data1);
        textDataList.Add(data2);
        textDataList.AddRange(getItemActDesc(item.itemData));

        uiTextBoxTips.setText(textDataList, uiTextBoxTips.GetComponent<RectTransform>().sizeDelta.y);

        m_currentItem = item;
        if(isPack)
        {
            uiBtnSell.gameObject.SetActive(true);
            uiBtnBuy.gameObject.SetActive(false);
        }
        else
        {
            uiBtnSell.gameObject.SetActive(false);
            uiBtnBuy.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 购买
    /// 购买的时候有比较多的 判断项, 所以放在UI脚本里面最合适...
    /// </summary>
    void _onBtnBuyClicked() //购买功能仅限于 从库房到背包..
    {
        // Every check runs before anything changes: first pack space, then money. A failed buy
        // leaves the money and both packs as they were.
        if (!m_pack_pack.haveEmptySpace)
        {
            GameWorldManager.instance.player.say_system("东西太多拿不下啦!");
            return;
        }

        GameWorldManager gameInst = GameWorldManager.instance;
        Player player = gameInst.player;

        float cost = gameInst.getItemBuyCost(m_currentItem);
        if (player.money < cost)
        {
            player.say_system("= =!钱不够...");
            return;
        }

        // Money is taken before the swap, at the price from GameWorldManager.getItemBuyCost.
        player.money -= cost;

        // swap is called on the storage with the pack as the other side, which moves the chosen
        // item into the pack.
        m_pack_storage.swap(m_currentItem, m_pack_pack);

        // The box closes after a trade, so the next Buy or Sell needs a fresh item click.
        m_currentItem = null;
        uiGroupTips.gameObject.SetActive(false);
    }

    /// <summary>
    /// 出售
    /// </summary>
    void _onBtnSellClicked()
    {
        // The item's class is checked before free space, so an item the shop does not accept gets
        // that message even when the shop is full.
        if(!m_pack_storage.checkGoodsClass(m_currentItem.itemData.ClassId))
        {
            GameWorldManager.instance.player.say_system("这家店不收这个...");
            return;
        }

        if (!m_pack_storage.haveEmptySpace)
        {
            GameWorldManager.instance.player.say_system("店主说今天不收了,改日再来卖吧");
            return;
        }

        GameWorldManager gameInst = GameWorldManager.instance;
        Player player = gameInst.player;
        // The player is paid before the swap, at the price from GameWorldManager.getItemSellCost.
        player.money += gameInst.getItemSellCost(m_currentItem);

        // The item moves from the pack into the shop's storage.
        m_pack_pack.swap(m_currentItem, m_pack_storage);
    
        m_currentItem = null;
        uiGroupTips.gameObject.SetActive(false);
    }

    void _onTurnPageLeftBtnClicked_Pack()
    {
        m_currentPageNum_Pack--;
        m_needUpdatePackUI = true;

        // The detail box closes, and m_currentItem is cleared, only if it was showing an item
        // from this side.
        if (uiBtnSell.isActiveAndEnabled)
        {
            m_currentItem = null;
            uiGroupTips.gameObject.SetActive(false);
        }
    }

    void _onTurnPageRightBtnClicked_Pack()
    {
        m_currentPageNum_Pack++;
        m_needUpdatePackUI = true;

        // The same rule as the left turn: the box closes only when Sell is showing, because the
        // item then belongs to the pack page being left.
        if (uiBtnSell.isActiveAndEnabled)
        {
            m_currentItem = null;
            uiGroupTips.gameObject.SetActive(false);
        }
    }

    void _onTurnPageLeftBtnClicked_Storage()
    {
        m_currentPageNum_Storage--;
        m_needUpdateStorageUI = true;

        // Storage turns close the box only when Buy is showing, so an open pack item stays
        // selected while the storage pages change.
        if (uiBtnBuy.isActiveAndEnabled)
        {
            m_currentItem = null;
            uiGroupTips.gameObject.SetActive(false);
        }
    }

    void _onTurnPageRightBtnClicked_Storage()
    {
        m_currentPageNum_Storage++;
        m_needUpdateStorageUI = true;

        if (uiBtnBuy.isActiveAndEnabled)
        {
            m_currentItem = null;
            uiGroupTips.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Unsubscribes the same handler pairs that init passed to registerEvent, before the base class
    /// closes the screen, so later pack changes stop calling into this screen.
    /// </summary>
    protected override void _onCloseBtnClicked()
    {
        m_pack_pack.releaseEvent(this._onPlayerPackItemUpdate, this._onPlayerPackItemUpdate);
        m_pack_storage.releaseEvent(this._onGoodsStorageItemUpdate, this._onGoodsStorageItemUpdate);
        base._onCloseBtnClicked();
    }
}
