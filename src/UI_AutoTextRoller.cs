using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A rolling list of notification lines; each line stays lineTime seconds, and the oldest goes when
/// more than maxLines are shown.
/// </summary>
public class UI_AutoTextRoller : MonoBehaviour
{
    public Text prefabLine;
    public float lineTime = 3f;
    public int maxLines = 5;

    private List<Text> m_lines = new List<Text>();
    private List<float> m_timers = new List<float>();

    public void push(string richText)
    {
        Text t = Instantiate(prefabLine);
        t.transform.SetParent(transform, false);
        t.text = richText;
        t.gameObject.SetActive(true);
        m_lines.Add(t);
        m_timers.Add(lineTime);
        if (m_lines.Count > maxLines)
            _remove(0);
    }

    public void clear()
    {
        while (m_lines.Count > 0)
            _remove(0);
    }

    private void _remove(int idx)
    {
        Destroy(m_lines[idx].gameObject);
        m_lines.RemoveAt(idx);
        m_timers.RemoveAt(idx);
    }

    private void Update()
    {
        for (int i = m_timers.Count - 1; i >= 0; --i)
        {
            m_timers[i] -= Time.deltaTime;
            if (m_timers[i] <= 0)
                _remove(i);
        }
    }
}
