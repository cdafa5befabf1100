/*
 * Plays a chain of AsideCurtain panels on a child canvas, one at a time. Curtains come from the
 * hierarchy in Awake, or are rebuilt from asideCurtainDataList when start() runs; each gets its
 * list index and two callbacks. A curtain's leave callback shows the next one, and its destroy
 * callback hides it and calls onClicked on the next; the destroy callback of the last curtain
 * calls end(), which unhooks the curtains, raises the ended event and destroys this object.
 * GameWorldManager's gameAsideCount rises in start() and falls when the last curtain leaves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameAside : MonoBehaviour
{
    public delegate void onAsideEndedDelegate();
    private event onAsideEndedDelegate _onAsideEndedEvent;

    [System.Serializable]
    public struct AsideTextData
    {
        public string text;   // 内容
        public int fontSize;   // 大小
        public Color color;   // 颜色
    }

    [System.Serializable]
    public struct AsideCurtainData
    {
        public Color color;   // 颜色
        public int spacing;   // 垂直间距
        public List<AsideTextData> asideTextList;
    }

    public AsideCurtain prefabAsideCurtain;
    public Text prefabUIText;
    public float autoPlayWaitTime = 1F;
    public float textFadeInTime = 1.5F;
    public float curtainFadeOutTime = 1.5F;
    public List<AsideCurtainData> asideCurtainDataList = new List<AsideCurtainData>();

    private Canvas m_canvas;
    private List<AsideCurtain> m_asideCurtainList = new List<AsideCurtain>();

    public void registerAsideEvent(onAsideEndedDelegate del)
    {
        _onAsideEndedEvent += del;
    }

    public void releaseAsideEvent(onAsideEndedDelegate del)
    {
        _onAsideEndedEvent -= del;
    }

    /// <summary>
    /// Hook run first in start(), before any curtain is built or shown.
    /// </summary>
    protected virtual void _onStart()
    {

    }

    void Awake()
    {
        m_canvas = GetComponentInChildren<Canvas>();
        AsideCurtain[] asideCurtains = GetComponentsInChildren<AsideCurtain>();
        foreach (AsideCurtain asideCurtain in asideCurtains)
        {
            m_asideCurtainList.Add(asideCurtain);

            // Moving each one to first sibling reverses the found order, so curtain 0 ends up last
            // and is drawn above the rest.
            asideCurtain.transform.SetAsFirstSibling();
            asideCurtain.setGameAside(this, m_asideCurtainList.Count - 1);
            asideCurtain.registerEvent(_onCurtainLeave, _onCurtainDestroy);
            asideCurtain.buildAsideText();
            asideCurtain.gameObject.SetActive(false);
        }
    }

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void clear()
    {
        foreach (AsideCurtain asideCurtain in m_asideCurtainList)
        {
            asideCurtain.clear();
            Destroy(asideCurtain.gameObject);
        }
        m_asideCurtainList.Clear();
    }

    public void start()
    {
        _onStart();
        GameWorldManager.instance.gameAsideCount++;
        if (asideCurtainDataList.Count > 0)
        {
            // Curtains built from data replace any found in the hierarchy; entries with no text
            // are skipped, and each curtain gets its place in the list.
            clear();
            for (int i = 0; i < asideCurtainDataList.Count; ++i)
            {
                AsideCurtainData curtainData = asideCurtainDataList[i];
                if (curtainData.asideTextList.Count == 0)
                    continue;

                AsideCurtain asideCurtain = Instantiate<AsideCurtain>(prefabAsideCurtain);
                // The index is the count before Add, so it matches the curtain's list position.
                asideCurtain.setGameAside(this, m_asideCurtainList.Count);
                asideCurtain.registerEvent(_onCurtainLeave, _onCurtainDestroy);
                asideCurtain.color = curtainData.color;
                asideCurtain.GetComponent<VerticalLayoutGroup>().spacing = curtainData.spacing;
                asideCurtain.addAsideText(curtainData.asideTextList.ToArray());
                asideCurtain.gameObject.SetActive(false);
                m_asideCurtainList.Add(asideCurtain);
            }
            // Parenting from last to first also leaves curtain 0 as the last child, on top;
            // passing false keeps the prefab's local layout values.
            for (int i = m_asideCurtainList.Count - 1; i >= 0; i--)
            {
                m_asideCurtainList[i].GetComponent<RectTransform>().SetParent(m_canvas.transform, false);
            }
        }


        // Only the first curtain is activated here; later ones are shown through the callbacks.
        if(m_asideCurtainList.Count > 0)
        {
            m_asideCurtainList[0].gameObject.SetActive(true);
            m_asideCurtainList[0].onClicked();
        }
        
    }

    public void destroy()
    {
        clear();
        Destroy(gameObject);
    }

    public void end()
    {
        foreach(AsideCurtain asideCurtain in m_asideCurtainList)
        {
            // Destroyed curtains compare equal to null in Unity, so they are skipped.
            if(asideCurtain != null)
                asideCurtain.releaseEvent(_onCurtainLeave, _onCurtainDestroy);
        }

        if(_onAsideEndedEvent != null)
        {
            _onAsideEndedEvent();
        }

        Destroy(gameObject);
    }

    public void setText(int curtainNum, int textIdx, string text)
    {
        // Out-of-range curtain numbers are ignored.
        if (curtainNum >= m_asideCurtainList.Count)
            return;

        m_asideCurtainList[curtainNum].setText(textIdx, text);
    }

    private void _onCurtainLeave(int idx)
    {
        if (++idx < m_asideCurtainList.Count)
        {
            m_asideCurtainList[idx].gameObject.SetActive(true);
        }
        else
        {
            GameWorldManager.instance.gameAsideCount--;
        }
    }

    private void _onCurtainDestroy(int idx)
    {
        // Destroying the last curtain ends the whole sequence.
        if(m_asideCurtainList.Count - 1 == idx)
        {
            end();
            return;
        }

        m_asideCurtainList[idx].gameObject.SetActive(false);
        if (++idx < m_asideCurtainList.Count)
        {
            m_asideCurtainList[idx].onClicked();
        }
    }
}
