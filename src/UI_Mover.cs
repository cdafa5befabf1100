/*
 * Update moves m_factor between 0 and 1 over the time set for the current direction. It eases the
 * factor with curve_slowFast and adds that share of moveOffset to the home position. Awake records
 * the home position, so a position set before then becomes the home.
 */
using UnityEngine;

/// <summary>
/// Slides a UI element between its start position and start + moveOffset. goTo moves out, goBack
/// moves home; the callbacks registered for that direction run when the move ends.
/// </summary>
public class UI_Mover : MonoBehaviour
{
    public delegate void onMoveEnded();
    private event onMoveEnded _onGoToEndedEvent;
    private event onMoveEnded _onGoBackEndedEvent;

    public Vector3 moveOffset;

    private Vector3 m_origin;
    private float m_goToTime = 0.5f;
    private float m_goBackTime = 0.5f;
    private float m_factor;
    private int m_direction;

    private void Awake()
    {
        m_origin = transform.localPosition;
    }

    /// <summary>
    /// Each call adds a callback but replaces that direction's time, so the last time registered
    /// applies to every callback of that direction.
    /// </summary>
    public void register(onMoveEnded cb, float time, bool onBack)
    {
        if (onBack)
        {
            _onGoBackEndedEvent += cb;
            m_goBackTime = time;
        }
        else
        {
            _onGoToEndedEvent += cb;
            m_goToTime = time;
        }
    }

    /// <summary>
    /// Only the direction changes, so a move resumes from the current factor. For example,
    /// reversing at halfway takes half of the other direction's time.
    /// </summary>
    public void goTo()
    {
        m_direction = 1;
    }

    public void goBack()
    {
        m_direction = -1;
    }

    public void reset()
    {
        m_direction = 0;
        m_factor = 0;
        transform.localPosition = m_origin;
    }

    private void Update()
    {
        if (m_direction == 0)
            return;
        float time = m_direction > 0 ? m_goToTime : m_goBackTime;
        // A time of zero or less finishes in one frame. For example, a time of 0.5 with frames of
        // 0.25 s adds 0.5 per frame and ends on the second frame.
        m_factor += m_direction * (time > 0 ? Time.deltaTime / time : 1f);
        bool ended = m_factor >= 1f || m_factor <= 0f;
        m_factor = Func.getValueInRange(m_factor, 0f, 1f);
        transform.localPosition = m_origin + moveOffset * Func.curve_slowFast(m_factor);
        if (!ended)
            return;
        onMoveEnded cb = m_direction > 0 ? _onGoToEndedEvent : _onGoBackEndedEvent;
        // The direction is cleared before the callback runs, so the callback can call goTo or
        // goBack to start a new move.
        m_direction = 0;
        if (cb != null)
            cb();
    }
}
