using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The items a character or goods holds. Add and remove events carry the number of pieces moved,
/// 0 meaning the whole item.
/// </summary>
[System.Serializable]
public class GoodsPack
{
    public delegate void onItemDelegate(ItemGoods ig, int count);
    private event onItemDelegate _onAddEvent;
    private event onItemDelegate _onRemoveEvent;

    public string packName = "背包";
    public int maxStoreCount = 16;
    /// <summary>
    /// How fast freshness runs out here: 1 normal, 0.5 half as fast.
    /// </summary>
    public float freshKeepingRate = 1f;
    /// <summary>
    /// Item classes this pack takes from others; empty takes every class.
    /// </summary>
    public List<int> classList = new List<int>();
    public List<ItemGoods> itemList = new List<ItemGoods>();
    public Part owner;

    private int m_nextGoodsId = 1;

    public bool haveEmptySpace { get { return itemList.Count < maxStoreCount; } }

    public void registerEvent(onItemDelegate onAdd, onItemDelegate onRemove)
    {
        _onAddEvent += onAdd;
        _onRemoveEvent += onRemove;
    }

    public void releaseEvent(onItemDelegate onAdd, onItemDelegate onRemove)
    {
        _onAddEvent -= onAdd;
        _onRemoveEvent -= onRemove;
    }

    public bool checkGoodsClass(int classId)
    {
        return classList.Count == 0 || classList.Contains(classId);
    }

    public ItemGoods findItemGoods(int goodsId)
    {
        return itemList.Find(ig => ig.goodsId == goodsId);
    }

    /// <summary>
    /// A piece of the item, joining a stack of it that has room unless joinStack is false.
    /// </summary>
    public ItemGoods createItem(int itemId, bool joinStack = true)
    {
        TBL_Item data;
        if (!TableDataManager<TBL_Item>.instance.getTbls((int)TBL_Item.Type.Item).TryGetValue(itemId, out data))
            return null;
        if (joinStack && data.StackNum > 0)
        {
            ItemGoods stack = itemList.Find(ig => ig.itemId == itemId && ig.count < data.StackNum);
            if (stack != null)
            {
                stack.count++;
                if (_onAddEvent != null)
                    _onAddEvent(stack, 1);
                return stack;
            }
        }
        if (!haveEmptySpace)
            return null;
        ItemGoods item = ItemGoods.create(itemId, data, owner == null ? null : owner.transform);
        _add(item);
        return item;
    }

    /// <summary>
    /// Takes count pieces off the item, the whole item when count is 0 or covers it; true when the
    /// item left the pack and was destroyed.
    /// </summary>
    public bool destroyItem(ItemGoods ig, int count)
    {
        if (!itemList.Contains(ig))
            return false;
        if (count > 0 && ig.count > count)
        {
            ig.count -= count;
            if (_onRemoveEvent != null)
                _onRemoveEvent(ig, count);
            return false;
        }
        _remove(ig);
        Object.Destroy(ig.gameObject);
        return true;
    }

    /// <summary>
    /// Moves the whole item to the target pack; false when the target is full.
    /// </summary>
    public bool swap(ItemGoods item, GoodsPack target)
    {
        if (item == null || !itemList.Contains(item) || !target.haveEmptySpace)
            return false;
        _remove(item);
        if (target.owner != null)
            item.transform.SetParent(target.owner.transform, false);
        target._add(item);
        return true;
    }

    public void clear()
    {
        foreach (ItemGoods ig in itemList.ToArray())
            destroyItem(ig, 0);
    }

    private void _add(ItemGoods item)
    {
        item.ownerPack = this;
        item.goodsId = m_nextGoodsId++;
        itemList.Add(item);
        if (_onAddEvent != null)
            _onAddEvent(item, 0);
    }

    private void _remove(ItemGoods item)
    {
        itemList.Remove(item);
        if (_onRemoveEvent != null)
            _onRemoveEvent(item, 0);
    }
}
