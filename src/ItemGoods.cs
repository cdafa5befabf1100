using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// An Item.tbl item held in a pack, as an inactive child of the pack's owner. It wears down
/// (durability) and goes off (lifeTime, in game seconds).
/// </summary>
public class ItemGoods : Goods
{
    public int itemId;
    /// <summary>Number of the item in its pack, for the command line.</summary>
    public int goodsId;
    public int count = 1;
    public TBL_Item itemData;
    public string itemName = string.Empty;
    public float lifeTime;
    public GoodsPack ownerPack;

    public ItemGoods()
    {
        m_type = Type.ITEM;
    }

    /// <summary>Durability as a percentage of the item's table durability.</summary>
    public float durabilityRate
    {
        get { return itemData.Durability > 0 ? durability / itemData.Durability * 100f : 100f; }
    }

    /// <summary>Worn out, or gone off.</summary>
    public bool isDamaged
    {
        get { return (itemData.Durability > 0 && durability <= 0) || (itemData.Time > 0 && lifeTime <= 0); }
    }

    public static ItemGoods create(int itemId, TBL_Item data, Transform parent)
    {
        GameObject go = new GameObject(data.Name);
        go.SetActive(false);
        if (parent != null)
            go.transform.SetParent(parent, false);
        ItemGoods ig = go.AddComponent<ItemGoods>();
        ig.itemId = itemId;
        ig.itemData = data;
        ig.itemName = data.Name;
        ig.partName = data.Name;
        ig.durability = data.Durability;
        ig.lifeTime = data.Time;
        var tbl = TableDataManager<TBL_Action>.instance.getTbls(0);
        if (data.ActionId != 0 && tbl.ContainsKey(data.ActionId))
            ig.actionDict[data.ActionId] = new Action(tbl[data.ActionId], ig, ig);
        return ig;
    }

    /// <summary>
    /// Freshness runs out with game time, scaled by the keeping rate of the pack the item is in.
    /// </summary>
    public void onGameTimeUpdate(float gameDeltaTime)
    {
        if (itemData.Time > 0 && lifeTime > 0)
            lifeTime -= gameDeltaTime * (ownerPack == null ? 1f : ownerPack.freshKeepingRate);
    }

    public void xml_save(XmlTextWriter xWriter)
    {
        xWriter.WriteStartElement("item");
        xWriter.WriteAttributeString("id", itemId.ToString());
        xWriter.WriteAttributeString("count", count.ToString());
        xWriter.WriteAttributeString("durability", durability.ToString(CultureInfo.InvariantCulture));
        xWriter.WriteAttributeString("lifeTime", lifeTime.ToString(CultureInfo.InvariantCulture));
        xWriter.WriteEndElement();
    }

    public void xml_load(XmlReader xReader)
    {
        count = System.Convert.ToInt32(xReader.GetAttribute("count"));
        durability = System.Convert.ToSingle(xReader.GetAttribute("durability"), CultureInfo.InvariantCulture);
        lifeTime = System.Convert.ToSingle(xReader.GetAttribute("lifeTime"), CultureInfo.InvariantCulture);
    }
}
