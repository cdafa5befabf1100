/*
 * Fills the cause text with a comma-separated label for each of four player buff types whose count
 * is above zero, in fixed order, and writes the player's age, before the curtains play.
 */
using UnityEngine;
using UnityEngine.UI;


public class GameAsideDeath : GameAside {

    public Text cause;
    public Text age;

    protected override void _onStart()
    {
        cause.text = string.Empty;
        Player player = GameWorldManager.instance.player;
        if(player.buffController.getBuffCount(EffectType.HUNGER) > 0)
        {
            cause.text += "饥饿";
        }
        if (player.buffController.getBuffCount(EffectType.TIRED) > 0)
        {
            // The separator is added only when a label is already present, so hunger and cold
            // alone give two labels joined by one comma.
            if (cause.text != string.Empty)
                cause.text += ", ";

            cause.text += "疲劳";
        }
        if (player.buffController.getBuffCount(EffectType.DIRTY) > 0)
        {
            if (cause.text != string.Empty)
                cause.text += ", ";

            cause.text += "肮脏";
        }
        if (player.buffController.getBuffCount(EffectType.COLD) > 0)
        {
            if (cause.text != string.Empty)
                cause.text += ", ";

            cause.text += "寒冷";
        }

        age.text = player.info.Age.ToString() + " 岁";

    }
}
