using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A box that lays out one Text per line of data, top to bottom, and grows to fit them.
/// </summary>
public class UI_AdaptiveTextBox : MonoBehaviour
{
    public Text prefabText;
    public float marginSpacing;
    public float textSpacing;

    private float m_width = 300f;
    private List<Text> m_texts = new List<Text>();

    public void setWidth(float width)
    {
        m_width = width;
    }

    /// <summary>
    /// The height is the lines' font sizes plus the spacings, never under minHeight.
    /// </summary>
    public void setText(List<UITextData> texts, float minHeight)
    {
        foreach (Text t in m_texts)
            Destroy(t.gameObject);
        m_texts.Clear();

        float height = marginSpacing;
        foreach (UITextData data in texts)
        {
            Text t = Instantiate(prefabText);
            t.transform.SetParent(transform, false);
            t.text = data.text;
            t.fontSize = data.fontSize;
            t.color = data.color;
            t.gameObject.SetActive(true);
            t.rectTransform.localPosition = new Vector3(0, -height, 0);
            height += data.fontSize * data.text.Split('\n').Length + textSpacing;
            m_texts.Add(t);
        }
        height += marginSpacing - textSpacing;
        GetComponent<RectTransform>().sizeDelta = new Vector2(m_width, height < minHeight ? minHeight : height);
    }
}
