/*
 * Shows a GoodsPack as pages of slots: one grid draws the empty space slots and a second grid
 * draws the item buttons, and clicking an item fills a tips box with its name, description and
 * action text. init wires the page buttons, builds the space pages from the pack's capacity and
 * subscribes to the pack's add and remove events. Each event rebuilds the paged item lists and
 * sets a dirty flag, and _update redraws only on a frame where that flag is set. Closing drops the
 * subscription before the window is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's pack, a page of slots at a time; clicking an item shows its details.
/// </summary>
public class GameStoreUI_Pack : GameStoreUIBase
{
    public GameObject objBtnItem;
    public GameObject objBtnItemSpace;
    public Button uiBtnTurnPageLeft;
    public Button uiBtnTurnPageRight;
    public Text uiTextStoreName;
    public Text uiTextPageNum;
    public UI_AdaptiveTextBox uiTextBoxTips;
    public GridLayoutGroup uiGridItem;
    public GridLayoutGroup uiGridItemSpace;
    public RectTransform uiGroupTips;

    private GoodsPack m_pack;
    /// <summary>
    /// Slot count per page; its Count is the page count shown by the page-number UI.
    /// </summary>
    private List<int> m_itemSpaceList = new List<int>();
    /// <summary>
    /// Items per page, indexed [page][slot] when a slot is drawn.
    /// </summary>
    private List<List<ItemGoods>> m_itemList = new List<List<ItemGoods>>();
    private int m_currentPageNum;
    private bool m_needUpdateUI;

    public void init(GoodsPack pack)
    {
        EventTriggerListener.Get(uiBtnTurnPageLeft.gameObject).onClick += () => { _turnPage(-1); };
        EventTriggerListener.Get(uiBtnTurnPageRight.gameObject).onClick += () => { _turnPage(1); };

        m_pack = pack;
        uiTextStoreName.text = pack.packName;
        uiGroupTips.gameObject.SetActive(false);
        _buildSpaceList(m_pack.maxStoreCount, ref m_itemSpaceList);
        // Builds the first item pages and marks the UI dirty before the events are registered, so
        // the first redraw shows what the pack already holds.
        _onItemUpdate(null, 0);
        m_pack.registerEvent(_onItemUpdate, _onItemUpdate);
    }

    protected override void _update()
    {
        if (!m_needUpdateUI)
            return;
        m_needUpdateUI = false;
        _clearChildren(uiGridItemSpace.gameObject);
        // Guards the index when the current page lies past the built pages, for example an empty
        // pack that yields no item pages.
        if (m_itemSpaceList.Count > m_currentPageNum)
            _updatePageUI(m_currentPageNum, m_itemSpaceList[m_currentPageNum], objBtnItemSpace, uiGridItemSpace.gameObject, null);
        _clearChildren(uiGridItem.gameObject);
        if (m_itemList.Count > m_currentPageNum)
            _updatePageUI(m_currentPageNum, m_itemList[m_currentPageNum].Count, objBtnItem, uiGridItem.gameObject, _onPageUIUpdate);
        _updatePageNumUI(m_currentPageNum, m_itemSpaceList.Count, uiTextPageNum, uiBtnTurnPageLeft.gameObject, uiBtnTurnPageRight.gameObject);
    }

    /// <summary>
    /// Both add and remove events come here; the arguments are ignored and the whole paged list is
    /// rebuilt.
    /// </summary>
    void _onItemUpdate(ItemGoods ig, int count)
    {
        _buildItemList(m_pack.itemList, ref m_itemList);
        m_needUpdateUI = true;
    }

    void _onPageUIUpdate(int pageNum, int itemIdx, GameObject uiItem)
    {
        ItemGoods ig = m_itemList[pageNum][itemIdx];
        uiItem.GetComponent<GameStoreUI_Item>().init(ig, GameStoreUI_Item.ShowCostType.Null, m_pack.freshKeepingRate);
        EventTriggerListener.Get(uiItem).onClick += () => { _onItemBtnClicked(ig); };
    }

    void _onItemBtnClicked(ItemGoods item)
    {
        uiGroupTips.gameObject.SetActive(true);
        UITextData name = new UITextData();
        name.fontSize = 40;
        name.align = TextAlignment.Center;
        name.text = item.itemName;
        UITextData desc = new UITextData();
        desc.fontSize = 32;
        desc.text = item.itemData.Desc;
        List<UITextData> tList = new List<UITextData>();
        tList.Add(name);
        tList.Add(desc);
        tList.AddRange(getItemActDesc(item.itemData));
        // The box is laid out to the height its RectTransform already has.
        uiTextBoxTips.setText(tList, uiTextBoxTips.GetComponent<RectTransform>().sizeDelta.y);
    }

    void _turnPage(int delta)
    {
        m_currentPageNum += delta;
        m_needUpdateUI = true;
        // Hides the tips, since the item they describe may not be on the new page.
        uiGroupTips.gameObject.SetActive(false);
    }

    /// <summary>
    /// The release must come before Destroy, or the pack would keep calling this window's handlers
    /// after it is gone.
    /// </summary>
    protected override void _onCloseBtnClicked()
    {
        // Opened from the HUD, not by an action: closing leaves the player's action running.
        m_pack.releaseEvent(_onItemUpdate, _onItemUpdate);
        Destroy(gameObject);
    }
}
