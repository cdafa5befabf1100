/// <summary>
/// Runs one action of a character at a time. doAction tells the owning goods first, then makes the
/// action current; stopAction ends it, tells the goods and, unless told otherwise, leaves them.
/// </summary>
public abstract class ActionController
{
    public enum InterruptType
    {
        ActEnd,
        Compel,
        System,
    }

    public delegate void onActionStart(Action act);
    private event onActionStart _onActionStartEvent;
    public delegate void onActionEnded(Action act, InterruptType type);
    private event onActionEnded _onActionEndedEvent;

    protected Action m_currentAct;
    private bool m_locked;
    /// <summary>Game seconds per action cycle.</summary>
    protected float actFrequency = 60f;

    protected abstract Character character { get; }
    protected abstract void _onUpdate(float gameDeltaTime);
    protected abstract void _onStart();
    protected abstract void _onEnd(InterruptType type);
    protected abstract void _onClear();

    public Action currentAct { get { return m_currentAct; } }

    /// <summary>While locked (a scene change) no action starts and none is updated.</summary>
    public bool locked { get { return m_locked; } set { m_locked = value; } }

    public void registerActionStartEvent(onActionStart del) { _onActionStartEvent += del; }
    public void registerActionEndedEvent(onActionEnded del) { _onActionEndedEvent += del; }

    public bool doAction(Action act)
    {
        if (locked || act == null)
            return false;
        if (m_currentAct != null)
            stopAction(InterruptType.Compel, false);
        // The goods hear of the action before it is current, so a stop they ask for at once
        // finds nothing to stop.
        Goods owner = act.ownerPart as Goods;
        if (owner != null)
            owner.onActionStart(act, character);
        m_currentAct = act;
        _onClear();
        _onStart();
        if (m_currentAct != null && _onActionStartEvent != null)
            _onActionStartEvent(act);
        return true;
    }

    public void stopAction(InterruptType type, bool leaveGoods = true)
    {
        if (m_currentAct == null)
            return;
        Action act = m_currentAct;
        _onEnd(type);
        Goods owner = act.ownerPart as Goods;
        if (owner != null)
            owner.onActionStop(act, character, type);
        if (_onActionEndedEvent != null)
            _onActionEndedEvent(act, type);
        m_currentAct = null;
        _onClear();
        if (leaveGoods && character.currentEnterGoods != null)
            character.leaveGoods();
    }

    public void update(float gameDeltaTime)
    {
        if (locked || m_currentAct == null)
            return;
        _onUpdate(gameDeltaTime);
    }
}
