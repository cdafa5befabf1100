/*
 * A clickable page of an aside, driven by a four-state machine that clicks and Update move
 * forward. Idle waits for a click. TextFadeIn brings each text to full alpha, one per
 * textFadeInTime seconds. Wait counts down autoPlayWaitTime. FadeOut lowers every text's alpha
 * over curtainFadeOutTime, then destroys the curtain. The prefab and all timings come from the
 * GameAside given in setGameAside, so that call must come before addAsideText, a click or a state
 * change. Listeners hear the leave and destroy moments through the registered events, each given
 * this curtain's index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One page of an aside. A click starts it: its lines fade in one after another (a click shows
/// them all at once); once they are shown it waits, then a click or the end of the wait makes it
/// leave: the next curtain is shown behind it while it fades out and is destroyed.
/// </summary>
public class AsideCurtain : MonoBehaviour
{
    /// <summary>
    /// Both events pass m_idx, so one handler can serve every curtain of an aside and tell them
    /// apart.
    /// </summary>
    public delegate void onCurtainDelegate(int idx);
    private event onCurtainDelegate _onLeaveEvent;
    private event onCurtainDelegate _onDestroyEvent;

    public List<GameAside.AsideTextData> asideTextList = new List<GameAside.AsideTextData>();
    public Image background;

    private enum State
    {
        Idle,
        TextFadeIn,
        Wait,
        FadeOut,
    }

    private GameAside m_aside;
    private int m_idx;
    private State m_state;
    private float m_timer;
    private int m_shownText;
    private List<Text> m_texts = new List<Text>();

    public Color color
    {
        set { background.color = value; }
    }

    private void Awake()
    {
        EventTriggerListener.Get(gameObject).onClick += onClicked;
    }

    public void setGameAside(GameAside aside, int idx)
    {
        m_aside = aside;
        m_idx = idx;
    }

    public void registerEvent(onCurtainDelegate onLeave, onCurtainDelegate onDestroy)
    {
        _onLeaveEvent += onLeave;
        _onDestroyEvent += onDestroy;
    }

    public void releaseEvent(onCurtainDelegate onLeave, onCurtainDelegate onDestroy)
    {
        _onLeaveEvent -= onLeave;
        _onDestroyEvent -= onDestroy;
    }

    public void buildAsideText()
    {
        addAsideText(asideTextList.ToArray());
    }

    public void addAsideText(GameAside.AsideTextData[] texts)
    {
        foreach (GameAside.AsideTextData data in texts)
        {
            Text t = Instantiate(m_aside.prefabUIText);
            t.transform.SetParent(transform, false);
            t.text = data.text;
            t.fontSize = data.fontSize;
            // Each text keeps its colour but starts at alpha 0, so the fade-in only has to raise
            // alpha.
            t.color = _alpha(data.color, 0);
            t.gameObject.SetActive(true);
            m_texts.Add(t);
        }
    }

    public void setText(int textIdx, string text)
    {
        // An index at or past the count of created texts is ignored.
        if (textIdx < m_texts.Count)
            m_texts[textIdx].text = text;
    }

    public void clear()
    {
        foreach (Text t in m_texts)
            Destroy(t.gameObject);
        m_texts.Clear();
    }

    public void onClicked()
    {
        switch (m_state)
        {
            case State.Idle:
                // Resetting the counter and timer here makes the first text start from alpha 0.
                m_state = State.TextFadeIn;
                m_shownText = 0;
                m_timer = 0;
                break;
            case State.TextFadeIn:
                // A click during the fade-in shows every text at full alpha. The curtain then
                // moves to Wait with the whole autoPlayWaitTime still to run.
                foreach (Text t in m_texts)
                    t.color = _alpha(t.color, 1);
                m_state = State.Wait;
                m_timer = m_aside.autoPlayWaitTime;
                break;
            // There is no FadeOut case, so a click while the curtain fades does nothing.
            case State.Wait:
                _leave();
                break;
        }
    }

    private void _leave()
    {
        // State and timer are set before the event fires, so handlers already see the curtain
        // fading.
        m_state = State.FadeOut;
        m_timer = m_aside.curtainFadeOutTime;
        if (_onLeaveEvent != null)
            _onLeaveEvent(m_idx);
    }

    private void Update()
    {
        switch (m_state)
        {
            case State.TextFadeIn:
                m_timer += Time.deltaTime;
                float fade = m_aside.textFadeInTime;
                // The loop lets one long frame finish several texts. With textFadeInTime 0.5 and
                // the timer at 1.2, two texts reach alpha 1 (the timer goes 1.2 to 0.7 to 0.2).
                // The third text is then set to 0.2/0.5 = 0.4. When the fade time is 0, every text
                // shows in one frame.
                while (m_shownText < m_texts.Count && m_timer >= fade)
                {
                    m_texts[m_shownText].color = _alpha(m_texts[m_shownText].color, 1);
                    m_timer -= fade;
                    ++m_shownText;
                }
                if (m_shownText < m_texts.Count)
                {
                    m_texts[m_shownText].color = _alpha(m_texts[m_shownText].color, fade > 0 ? m_timer / fade : 1);
                }
                else
                {
                    // With no texts at all, the curtain goes straight to Wait.
                    m_state = State.Wait;
                    m_timer = m_aside.autoPlayWaitTime;
                }
                break;
            case State.Wait:
                // A wait that reaches 0 leaves the same way a click in Wait does.
                if ((m_timer -= Time.deltaTime) <= 0)
                    _leave();
                break;
            case State.FadeOut:
                m_timer -= Time.deltaTime;
                // Alpha falls linearly: 0.25 s left of a 1 s fade gives 0.25. A fade time of 0 or
                // less drops the texts to alpha 0 at once.
                float a = m_aside.curtainFadeOutTime > 0 ? m_timer / m_aside.curtainFadeOutTime : 0;
                foreach (Text t in m_texts)
                    t.color = _alpha(t.color, a);
                if (m_timer <= 0)
                {
                    // Unity's Destroy takes effect at the end of the frame, so destroy handlers
                    // still run on a live object.
                    m_state = State.Idle;
                    Destroy(gameObject);
                    if (_onDestroyEvent != null)
                        _onDestroyEvent(m_idx);
                }
                break;
        }
    }

    private static Color _alpha(Color c, float a)
    {
        // Color is a struct, so only this copy changes and callers use the returned value.
        c.a = a;
        return c;
    }
}
