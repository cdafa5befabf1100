using UnityEngine;

/// <summary>
/// One line of an adaptive text box.
/// </summary>
public class UITextData
{
    public string text = string.Empty;
    public int fontSize;
    public Color color = Color.black;
    public TextAlignment align;
}
