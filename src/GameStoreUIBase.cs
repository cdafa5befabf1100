/*
 * Serves as a base for store panels: it wires a close button, keeps the canvas scaled to the
 * system UI zoom, and offers helpers that split items into pages of eight, fill a page from a
 * template and set the page number and turn buttons. Awake and Update both compare ui_zoomRate
 * with the last applied zoom and rescale the canvas when it differs; Update then calls _update for
 * subclasses. getItemActDesc builds the text lines for an item's extra action, and closing stops
 * the player's action before the panel destroys itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameStoreUIBase : MonoBehaviour
{
    //every page show max item count
    private const      int onePageItemSpaceNum = 8;

    private CanvasScaler m_canvasScaler;

    /// <summary>
    /// Last zoom applied to the canvas; starting at 1 means a config zoom of 1 needs no rescale.
    /// </summary>
    private float       m_uiZoomRate = 1f;

    public Button uiBtnClose;

    private void Awake()
    {
        //close button
        EventTriggerListener.Get(uiBtnClose.gameObject).onClick += () => { _onCloseBtnClicked(); };
        m_canvasScaler = this.GetComponent<CanvasScaler>();

        GameWorldManager.SystemConfig configs = GameWorldManager.instance.system;
        if (configs != null && m_uiZoomRate != configs.ui_zoomRate)
        {
            m_uiZoomRate = configs.ui_zoomRate;
            // The 1920x1080 reference is divided by the zoom, so a zoom of 2 gives 960x540 and 0.5
            // gives 3840x2160.
            m_canvasScaler.referenceResolution = new Vector2(1920f, 1080f) / m_uiZoomRate;
        }
    }

    private void Update()
    {
        GameWorldManager.SystemConfig configs = GameWorldManager.instance.system;
        if (m_uiZoomRate != configs.ui_zoomRate)
        {
            m_uiZoomRate = configs.ui_zoomRate;
            m_canvasScaler.referenceResolution = new Vector2(1920f, 1080f) / m_uiZoomRate;
        }

        // Subclass per-frame work runs after the zoom check.
        _update();
    }

    virtual protected void _update()
    {
    }

    /// <summary>
    /// Destroy all children of game object
    /// </summary>
    /// <param name="parent"></param>
    protected void _clearChildren(GameObject parent)
    {
        // Destroy takes effect at the end of the frame, so the old children still exist for the
        // rest of this frame.
        foreach (Transform tran in parent.transform)
        {
            if (tran != parent.transform)
            {
                GameObject.Destroy(tran.gameObject);
            }
        }
    }

    protected void _buildSpaceList(int count, ref List<int> result)
    {
        // Fills result with slot counts per page: 19 gives [8, 8, 3], 16 gives [8, 8], and 0
        // leaves it empty.
        result.Clear();

        int pageCount = count / onePageItemSpaceNum;
        int spaceCount = count % onePageItemSpaceNum;
        for (int i = 0; i < pageCount; ++i)
        {
            result.Add(onePageItemSpaceNum);
        }
        if (spaceCount > 0)
        {
            result.Add(spaceCount);
        }
    }

    protected void _buildItemList<T>(List<T> source, ref List<List<T>> result)
    {
        // Splits source into consecutive pages in order, full pages first and then one shorter
        // page: 19 items give pages holding indices 0-7, 8-15 and 16-18. source itself is only
        // read.
        result.Clear();

        int pageCount = source.Count / onePageItemSpaceNum;
        int itemCount = source.Count % onePageItemSpaceNum;

        int count     = 0;
        for (int i = 0; i < pageCount; ++i)
        {
            List<T> items = new List<T>();
            for (int j = 0; j < onePageItemSpaceNum; ++j)
            {
                items.Add(source[count++]);
            }
            result.Add(items);
        }

        if (itemCount > 0)
        {
            List<T> items = new List<T>();
            for (int i = 0; i < itemCount; ++i)
            {
                items.Add(source[count++]);
            }
            result.Add(items);
        }
    }

    /// <summary>
    /// Builds the extra action line with stars for its level, and, when the action's condition is a
    /// buff requirement (MainCon1 BuffLevel), a requirement line that is green if the player meets it
    /// and red if not.
    /// </summary>
    protected List<UITextData> getItemActDesc(TBL_Item item)
    {
        // Stays empty when the item has no action or its id is missing from the action table; a
        // requirement line is added only after the action line.
        List<UITextData> res = new List<UITextData>();

        //append action description
        if (item.ActionId != 0)
        {
            var desc = new UITextData();
            var dic = TableDataManager<TBL_Action>.instance.getTbls(ConstData_Table.LanguageId.Chinese);
            if (dic.ContainsKey(item.ActionId))
            {
                var act = dic[item.ActionId];
                desc.color = Color.blue;
                desc.fontSize = 28;
                String str = String.Empty;
                desc.text = "附加行为:" + act.Name;
                // One star per action level, so level 3 appends three stars.
                for (int i = 1; i <= act.Level; ++i)
                {
                    str += "★";
                }
                desc.text += str;

                res.Add(desc);

                //append condition description
                if (act.ConId != 0)
                {
                    //check id
                    var conDic = TableDataManager<TBL_ConditionFunction>.instance.getTbls(ConstData_Table.LanguageId.Chinese);
                    if (conDic.ContainsKey(act.ConId))
                    {
                        var con = conDic[act.ConId];
                        //check condition data
                        if (con.MainCon1 == (int)CharacterData.MainConditionType.BuffLevel)
                        {
                            //check buff skill
                            var buffDic = TableDataManager<TBL_Buff>.instance.getTbls(ConstData_Table.LanguageId.Chinese);
                            if (buffDic.ContainsKey(con.SubCon1))
                            {
                                var conDesc = new UITextData();
                                var buff = buffDic[con.SubCon1];
                                //check condition
                                if (GameWorldManager.instance.player.CheckCondition(act.ConId, ConstData_Table.LanguageId.Chinese))
                                {
                                    conDesc.color = new Color(0, 0.35f, 0);
                                }
                                else
                                {
                                    conDesc.color = Color.red;
                                }
                                conDesc.fontSize = 28;

                                str = String.Empty;
                                conDesc.text = "需求技能:" + buff.Name;
                                // The star count comes from the condition's MinValue1, so 2
                                // appends two stars.
                                for (int i = 1; i <= con.MinValue1; ++i)
                                {
                                    str += "★";
                                }
                                conDesc.text += str;

                                res.Add(conDesc);
                            }
                        }
                    }
                }
            }
        }

        return res;
    }

    public delegate void onPageUIUpdate(int pageNum, int itemIdx, GameObject uiItem);

    /// <summary>
    /// Adds childrenCount copies of the template under parent without removing existing children;
    /// SetParent with false keeps each copy's local layout. del, when given, receives the page
    /// number and the copy's 0-based index within the page.
    /// </summary>
    protected void _updatePageUI(int pageNum, int childrenCount, GameObject childrenTemplate, GameObject parent, onPageUIUpdate del = null)
    {
        //create child item ui
        for (int i = 0; i < childrenCount; ++i)
        {
            GameObject uiItem = GameObject.Instantiate(childrenTemplate);
            uiItem.transform.SetParent(parent.transform, false);
            
            if (del != null)
            {
                del(pageNum, i, uiItem);
            }
        }
    }

    protected void _updatePageNumUI(int pageNum, int maxPageCount, Text uiTextPageNum, GameObject uiBtnTurnLeft, GameObject uiBtnTurnRight)
    {
        // pageNum is 0-based and shown 1-based; left shows only past the first page, right only
        // while a later page exists: pageNum 1 of 3 shows "2" with both buttons, pageNum 2 hides
        // right.
        uiTextPageNum.text = (pageNum + 1).ToString();

        if (pageNum > 0)
        {
            uiBtnTurnLeft.SetActive(true);
        }
        else
        {
            uiBtnTurnLeft.SetActive(false);
        }

        if (maxPageCount > pageNum + 1)
        {
            uiBtnTurnRight.SetActive(true);
        }
        else
        {
            uiBtnTurnRight.SetActive(false);
        }
    }

    /// <summary>
    /// Virtual so subclasses can change closing. The player's action is force-stopped first; if the
    /// player is inside goods, speed-up is locked and the action UI returns to Goods, or
    /// GoodsAndPack when the goods allow pack actions; then the panel is destroyed.
    /// </summary>
    virtual protected void _onCloseBtnClicked()
    {
        var world = GameWorldManager.instance;
        world.player.actController.stopAction(ActionController.InterruptType.Compel, false);

        var player = world.player;
        if (player.currentEnterGoods != null)
        {
            world.system.speedUpLock = true;

            player.setActionUIState(player.currentEnterGoods.userPackActionEnabled ? Player.ActionUIState.GoodsAndPack : Player.ActionUIState.Goods);
        }

        GameObject.Destroy(this.gameObject);
    }
}
