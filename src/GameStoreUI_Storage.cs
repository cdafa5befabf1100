/*
 * Shows the player's pack and a storage side by side, each split into pages, and moves items
 * between them. Deposit sends a pack item to the storage and Fetch brings a storage item into the
 * pack, with no money involved. init wires the buttons, builds slot and item pages for both sides,
 * draws page 0 of each and subscribes to changes on both GoodsPack objects. Clicking an item fills
 * the tip box, stores the item in m_currentItem and shows only the button for its side. Change
 * events and page turns set dirty flags that _update turns into redraws, and _onCloseBtnClicked
 * unsubscribes before the base class closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 库房界面
/// 处理背包与库房之间的物品存取
/// 当前游戏流程需求：该界面只是商店的辅助界面,不建议单独使用该界面
/// </summary>
public class GameStoreUI_Storage : GameStoreUIBase
{
    /// <summary>
    /// 预设列表
    /// </summary>
    public GameObject objBtnItem;

    /// <summary>
    /// Prefab handed to _updatePageUI with a page's slot count to draw the free spaces; objBtnItem
    /// goes with the page's item count.
    /// </summary>
    public GameObject objBtnItemSpace;

    /// <summary>
    /// 操作按钮
    /// 操作的时候需要特别注意,
    /// 以UI与数据结构的映射关系来看,两边会对应相同的位置
    /// 换言之, 操作UI的时候, 交换了两个UIObj, 对应的 背包列表的映射关系 也会被相应的交换
    /// 所以, 缓存下来的UI对象的数据可能会错位...
    /// </summary>
    public Button uiBtnDeposit;
    /// <summary>
    /// While the tip box is open, _updateTipsUI leaves only one of these visible: Deposit for a
    /// pack item, Fetch for a storage item. The page-turn handlers read this to tell which side the
    /// box belongs to.
    /// </summary>
    public Button uiBtnFetch;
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
    /// One inner list per page of pack items, rebuilt on every pack change and indexed by
    /// [page][button index] when buttons are bound.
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
    /// Item shown in the tip box and moved by Deposit or Fetch. A change event for it, a page turn
    /// on its side, or a finished move sets it back to null and hides the box.
    /// </summary>
    ItemGoods m_currentItem;
    /// <summary>
    /// Dirty flags that _update checks and clears; several changes between two calls give one
    /// redraw.
    /// </summary>
    bool m_needUpdatePackUI;
    bool m_needUpdateStorageUI;

    public void init(GoodsPack playerPack, GoodsPack goodsStorage)
    {
        EventTriggerListener.Get(uiBtnDeposit.gameObject).onClick += () => { _onBtnDepositClicked(); };
        EventTriggerListener.Get(uiBtnFetch.gameObject).onClick += () => { _onBtnFetchClicked(); };

        EventTriggerListener.Get(uiBtnTurnPageLeft_Pack.gameObject).onClick += () => { _onTurnPageLeftBtnClicked_Pack(); };
        EventTriggerListener.Get(uiBtnTurnPageRight_Pack.gameObject).onClick += () => { _onTurnPageRightBtnClicked_Pack(); };

        EventTriggerListener.Get(uiBtnTurnPageLeft_Storage.gameObject).onClick += () => { _onTurnPageLeftBtnClicked_Storage(); };
        EventTriggerListener.Get(uiBtnTurnPageRight_Storage.gameObject).onClick += () => { _onTurnPageRightBtnClicked_Storage(); };

        // The tip box starts hidden, matching m_currentItem starting as null.
        uiGroupTips.gameObject.SetActive(false);

        m_pack_pack = playerPack;

        /// Pack
        {
            uiTextStoreName_Pack.text = "背包";

            _buildSpaceList(m_pack_pack.maxStoreCount, ref m_itemSpaceList_Pack);
            _buildItemList(m_pack_pack.itemList, ref m_itemList_Pack);

            // The assignment resets the pack page to 0 and draws it at once.
            _updateUI(m_currentPageNum_Pack = 0, true);
        }
        /// Storage
        m_pack_storage = goodsStorage;
        {
            // m_pack_storage is set just above because this line reads it; its owner must be a
            // Goods, or the as-cast gives null.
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
    /// Only flagged sides are redrawn, and each flag is cleared before its redraw.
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
    /// Closes the tip box if it shows the changed item, so that Deposit cannot act on an item that
    /// has moved. It then rebuilds the pack pages at once and leaves the redraw to _update.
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
    /// The storage handler follows the same rule for the storage side.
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
    /// Both sides clear and redraw their space slots and items for pageNum, and each side's page
    /// count is its number of slot pages.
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

        _clearChildren(uiGridItemSpace.gameObject);
        // With two slot pages and pageNum 2, both grids stay empty after clearing, yet the label
        // and arrows still update.
        if (spaceList.Count > pageNum)
            _updatePageUI(pageNum, spaceList[pageNum], objBtnItemSpace, uiGridItemSpace.gameObject, null);
        _clearChildren(uiGridItem.gameObject);

        // cb binds each new item button to itemList[pageNum][itemIdx].
        if (itemList.Count > pageNum)
        _updatePageUI(pageNum, itemList[pageNum].Count, objBtnItem, uiGridItem.gameObject, cb);

        //箭头 需要最后刷新
        _updatePageNumUI(pageNum, spaceList.Count, uiTextPageNum, uiBtnTurnPageLeft.gameObject, uiBtnTurnPageRight.gameObject);
    }

    /// <summary>
    /// Pack buttons show no price, since nothing is bought or sold here, and use the pack's
    /// freshness rate.
    /// </summary>
    void _onPageUIUpdate_Pack(int pageNum, int itemIdx, GameObject uiItem)
    {
        ItemGoods ig = m_itemList_Pack[pageNum][itemIdx];

        GameStoreUI_Item uiItemSrc = uiItem.GetComponent<GameStoreUI_Item>();
        uiItemSrc.init(ig, GameStoreUI_Item.ShowCostType.Null, m_pack_pack.freshKeepingRate);

        EventTriggerListener.Get(uiItem).onClick += () => { _onItemBtnClicked_Pack(ig); };
    }

    /// <summary>
    /// Storage buttons also show no price and use the storage's freshness rate.
    /// </summary>
    void _onPageUIUpdate_Storage(int pageNum, int itemIdx, GameObject uiItem)
    {
        ItemGoods ig = m_itemList_Storage[pageNum][itemIdx];

        GameStoreUI_Item uiItemSrc = uiItem.GetComponent<GameStoreUI_Item>();
        uiItemSrc.init(ig, GameStoreUI_Item.ShowCostType.Null, m_pack_storage.freshKeepingRate);

        // The lambda captures the item itself, not its index.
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
    /// Fills the tip box with the name at size 40, centred, the description at size 32 and the
    /// getItemActDesc lines. It records the item and shows Deposit for a pack item or Fetch for a
    /// storage item.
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
        if (isPack)
        {
            uiBtnDeposit.gameObject.SetActive(true);
            uiBtnFetch.gameObject.SetActive(false);
        }
        else
        {
            uiBtnDeposit.gameObject.SetActive(false);
            uiBtnFetch.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Checks that the storage accepts the item's class, then that it has room; either failure only
    /// shows a message and leaves both packs unchanged.
    /// </summary>
    void _onBtnDepositClicked()
    {
        if(!m_pack_storage.checkGoodsClass(m_currentItem.itemData.ClassId))
        {
            GameWorldManager.instance.player.say_system("不能放在这里.");
            return;
        }

        if (!m_pack_storage.haveEmptySpace)
        {
            GameWorldManager.instance.player.say_system("这里已经放不下啦!");
            return;
        }

        // swap is called on the pack with the storage as the other side, which moves the item into
        // the storage.
        m_pack_pack.swap(m_currentItem, m_pack_storage);

        m_currentItem = null;
        uiGroupTips.gameObject.SetActive(false);
    }

    void _onBtnFetchClicked()
    {
        // Only the pack's free space is checked here; no class check applies in this direction.
        if (!m_pack_pack.haveEmptySpace)
        {
            GameWorldManager.instance.player.say_system("东西太多拿不下啦!");
            return;
        }

        // The item moves from the storage into the pack, and the box closes so that the next move
        // needs a fresh click.
        m_pack_storage.swap(m_currentItem, m_pack_pack);

        m_currentItem = null;
        uiGroupTips.gameObject.SetActive(false);
    }

    void _onTurnPageLeftBtnClicked_Pack()
    {
        m_currentPageNum_Pack--;
        m_needUpdatePackUI = true;

        // The detail box closes, and m_currentItem is cleared, only when it is showing a pack
        // item.
        if (uiBtnDeposit.isActiveAndEnabled)
        {
            m_currentItem = null;
            uiGroupTips.gameObject.SetActive(false);
        }
    }

    void _onTurnPageRightBtnClicked_Pack()
    {
        m_currentPageNum_Pack++;
        m_needUpdatePackUI = true;

        // The same rule as the left turn: the box closes only while Deposit is showing.
        if (uiBtnDeposit.isActiveAndEnabled)
        {
            m_currentItem = null;
            uiGroupTips.gameObject.SetActive(false);
        }
    }

    void _onTurnPageLeftBtnClicked_Storage()
    {
        m_currentPageNum_Storage--;
        m_needUpdateStorageUI = true;

        // Storage turns close the box only when Fetch is showing, so an open pack item stays
        // selected.
        if (uiBtnFetch.isActiveAndEnabled)
        {
            m_currentItem = null;
            uiGroupTips.gameObject.SetActive(false);
        }
    }

    void _onTurnPageRightBtnClicked_Storage()
    {
        m_currentPageNum_Storage++;
        m_needUpdateStorageUI = true;

        if (uiBtnFetch.isActiveAndEnabled)
        {
            m_currentItem = null;
            uiGroupTips.gameObject.SetActive(false);
        }
    }

    protected override void _onCloseBtnClicked()
    {
        // Releases the same handler pairs that init registered before the base class closes, so
        // later pack changes stop reaching this screen.
        m_pack_pack.releaseEvent(this._onPlayerPackItemUpdate, this._onPlayerPackItemUpdate);
        m_pack_storage.releaseEvent(this._onGoodsStorageItemUpdate, this._onGoodsStorageItemUpdate);
        base._onCloseBtnClicked();
    }
}
