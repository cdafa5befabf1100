using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The cell of one item in a store window: name, count, wear, freshness left and, when asked, the
/// price the player would get or pay.
/// </summary>
public class GameStoreUI_Item : MonoBehaviour
{
    public enum ShowCostType
    {
        Null,
        PlayerSell,
        ShopSell,
    }

    public Text uiTextName;
    public Text uiTextInfo;
    public Text uiTextCost;

    public void init(ItemGoods ig, ShowCostType type, float freshKeepingRate)
    {
        GameWorldManager world = GameWorldManager.instance;
        uiTextName.text = ig.itemName + (ig.count > 1 ? " x" + ig.count : string.Empty);
        string info = string.Empty;
        if (ig.itemData.Durability > 0)
            info += (int)ig.durabilityRate + "%";
        if (ig.itemData.Time > 0)
            info += (info == string.Empty ? string.Empty : " ") + world.getTimeRemainingText(freshKeepingRate > 0 ? ig.lifeTime / freshKeepingRate : ig.lifeTime);
        uiTextInfo.text = info;
        switch (type)
        {
            case ShowCostType.PlayerSell:
                uiTextCost.text = world.getItemSellCost(ig) + "G";
                break;
            case ShowCostType.ShopSell:
                uiTextCost.text = world.getItemBuyCost(ig) + "G";
                break;
            default:
                uiTextCost.text = string.Empty;
                break;
        }
    }
}
