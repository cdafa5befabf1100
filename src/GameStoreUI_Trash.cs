/*
 * Shows the user's pack as pages of item buttons beside a trash pack, shows tips for a picked
 * item, and moves the picked item into the trash pack. init wires the buttons, builds the per-page
 * slot and item lists from the user pack and subscribes to its item events. Those events rebuild
 * the lists and raise a flag that the per-frame _update turns into a single redraw of the current
 * page. The selection lives in m_currentItem and is cleared on page turns, on trashing, and when
 * that item is updated. Closing unsubscribes from the user pack.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;


public class GameStoreUI_Trash : GameStoreUIBase
{
    public GameObject objBtnItem;
    public GameObject objBtnItemSpace;
    public Button uiBtnTrash;
    public Button uiBtnTurnPageLeft;
    public Button uiBtnTurnPageRight;
    public Text uiTextStoreName;
    public Text uiTextPageNum;
    public UI_AdaptiveTextBox uiTextBoxTips;
    public GridLayoutGroup uiGridItem;
    public GridLayoutGroup uiGridItemSpace;
    public RectTransform uiGroupTips;

    /// <summary>
    /// Slot-background count per page, built from the user pack's capacity; its Count is the page
    /// total passed to the page-number UI.
    /// </summary>
    private List<int> m_itemSpaceList = new List<int>();
    private GoodsPack m_userPack;
    private GoodsPack m_pack;
    /// <summary>
    /// User pack items split into pages, indexed [page][slot]; rebuilt on every item event from the
    /// user pack.
    /// </summary>
    List<List<ItemGoods>> m_itemList = new List<List<ItemGoods>>();
    private int m_currentPageNum;
    private ItemGoods m_currentItem;

    /// <summary>
    /// Set by item events and page turns and consumed by _update, so several changes in one frame
    /// cause one redraw.
    /// </summary>
    bool m_needUpdatePackUI;

    public void init(GoodsPack pack,  GoodsPack userPack)
    {
        EventTriggerListener.Get(uiBtnTrash.gameObject).onClick += delegate { _onTrashBtnClicked(); };
        EventTriggerListener.Get(uiBtnTurnPageLeft.gameObject).onClick += delegate { _onTurnPageLeftBtnClicked(); };
        EventTriggerListener.Get(uiBtnTurnPageRight.gameObject).onClick += delegate { _onTurnPageRightBtnClicked(); };

        uiTextStoreName.text = "背包";

        m_userPack = userPack;
        m_pack = pack;

        _buildSpaceList(m_userPack.maxStoreCount, ref m_itemSpaceList);
        _buildItemList<ItemGoods>(m_userPack.itemList, ref m_itemList);

        uiGroupTips.gameObject.SetActive(false);

        m_currentPageNum = 0;
        _updateUI(m_currentPageNum);

        // The same handler serves both events; _onCloseBtnClicked releases this same pair.
        m_userPack.registerEvent(_onItemUpdate, _onItemUpdate);
    }

    protected override void _update()
    {
        if (m_needUpdatePackUI)
        {
            m_needUpdatePackUI = false;
            _updateUI(m_currentPageNum);
        }
    }

    void _onItemUpdate(ItemGoods ig, int count)
    {
        // Clears the selection when the updated item is the one picked, so the trash button never
        // acts on tips for a changed item.
        if (ig == m_currentItem)
        {
            m_currentItem = null;
            uiGroupTips.gameObject.SetActive(false);
        }
        _buildItemList<ItemGoods>(m_userPack.itemList, ref m_itemList);
        m_needUpdatePackUI = true;
    }

    void _updateUI(int pageNum)
    {
        _clearChildren(uiGridItemSpace.gameObject);
        // A page beyond the end of either list is drawn with no buttons instead of being indexed.
        if (m_itemSpaceList.Count > pageNum)
            _updatePageUI(pageNum, m_itemSpaceList[pageNum], objBtnItemSpace,
                uiGridItemSpace.gameObject, null);

        _clearChildren(uiGridItem.gameObject);
        if (m_itemList.Count > pageNum)
            _updatePageUI(pageNum, m_itemList[pageNum].Count, objBtnItem, 
                uiGridItem.gameObject, _onPageUIUpdate);

        _updatePageNumUI(pageNum, m_itemSpaceList.Count, uiTextPageNum,
           uiBtnTurnPageLeft.gameObject, uiBtnTurnPageRight.gameObject);
    }

    void _onPageUIUpdate(int pageNum, int itemIdx, GameObject uiItem)
    {        
        ItemGoods ig = m_itemList[pageNum][itemIdx];
        GameStoreUI_Item script = uiItem.GetComponent<GameStoreUI_Item>();
        // Prices are hidden, and freshness uses the trash pack's rate rather than the user pack's.
        script.init(ig, GameStoreUI_Item.ShowCostType.Null, m_pack.freshKeepingRate);
        EventTriggerListener.Get(uiItem).onClick += delegate { _onItemBtnClicked(ig); };
    }

    void _onItemBtnClicked(ItemGoods item)
    {
        if (!uiGroupTips.gameObject.activeSelf)
            uiGroupTips.gameObject.SetActive(true);

        UITextData name = new UITextData();
        name.fontSize = 40;
        name.color = Color.black;
        name.align = TextAlignment.Center;
        name.text = item.itemName;

        UITextData desc = new UITextData();
        desc.color = Color.black;
        desc.fontSize = 32;
        desc.text = item.itemData.Desc;

        List<UITextData> tList = new List<UITextData>();
        tList.Add(name);
        tList.Add(desc);
        tList.AddRange(getItemActDesc(item.itemData));

        // The tip box keeps its current height when the text is laid out.
        uiTextBoxTips.setText(tList, uiTextBoxTips.GetComponent<RectTransform>().sizeDelta.y);

        // Remembered so the trash button knows which item to move.
        m_currentItem = item;
    }

    void _onTrashBtnClicked()
    {
        if (!m_pack.haveEmptySpace)
        {
            GameWorldManager.instance.player.say_system("垃圾桶塞满了...");
            return;
        }

        // Only items with a durability maximum lose 20% of their current durability, e.g. 50
        // becomes 40.
        if (m_currentItem.itemData.Durability > 0)
            m_currentItem.durability *= 0.8f;
        m_userPack.swap(m_currentItem, m_pack);
        m_currentItem = null;
        uiGroupTips.gameObject.SetActive(false);
    }

    /// <summary>
    /// Both page buttons step the page, defer the redraw to _update and hide the tips of the old
    /// page.
    /// </summary>
    public void _onTurnPageLeftBtnClicked()
    {
        m_currentPageNum--;
        m_needUpdatePackUI = true;
        m_currentItem = null;
        uiGroupTips.gameObject.SetActive(false);
    }

    public void _onTurnPageRightBtnClicked()
    {
        m_currentPageNum++;
        m_needUpdatePackUI = true;
        m_currentItem = null;
        uiGroupTips.gameObject.SetActive(false);
    }

    protected override void _onCloseBtnClicked()
    {
        m_userPack.releaseEvent(_onItemUpdate, _onItemUpdate);
        base._onCloseBtnClicked();
    }
}
