using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game Startup Ui
/// </summary>
public class GameStartupUI : MonoBehaviour
{
    public Button uiNewGameBtn;
    public Button uiOldGameBtn;

    public Button uiNewGameYesBtn;
    public Button uiNewGameNoBtn;
    /// <summary>
    /// Confirmation panel shown before a new game replaces an existing save.
    /// </summary>
    public RectTransform uiNewGameConfirm;

    /// global show ui
    public GameStartupShow startupShow;
}
