using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one page at a time; the next-page button turns the page, and turning past the last page
/// ends the book. Nothing turns while pageLock is set.
/// </summary>
public class UI_Book : MonoBehaviour
{
    public delegate void onBookEnded();
    public event onBookEnded onEndedEvent;
    public delegate void onTurnPage(int idx);
    public event onTurnPage onTurnPageEvent;

    public bool pageLock;
    public List<GameObject> pages = new List<GameObject>();
    public Button uiBtnNextPage;

    private int m_page;

    private void Awake()
    {
        EventTriggerListener.Get(uiBtnNextPage.gameObject).onClick += nextPage;
        for (int i = 0; i < pages.Count; ++i)
            pages[i].SetActive(i == 0);
    }

    public void nextPage()
    {
        if (pageLock)
            return;
        if (m_page + 1 >= pages.Count)
        {
            if (onEndedEvent != null)
                onEndedEvent();
            return;
        }
        pages[m_page].SetActive(false);
        pages[++m_page].SetActive(true);
        if (onTurnPageEvent != null)
            onTurnPageEvent(m_page);
    }
}
