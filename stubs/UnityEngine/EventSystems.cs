// Stand-in for the Unity engine (headless), written from the game's callers; not Unity's code.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems;

public class EventSystem : MonoBehaviour
{
    static EventSystem s_current;

    protected EventSystem() { }

    // A plain instance made on first use; it belongs to no GameObject.
    public static EventSystem current => s_current ??= new EventSystem();

    public bool IsPointerOverGameObject() => EngineHost.pointerOverUI;
}

public class BaseEventData
{
    internal BaseEventData() { }
}

public class PointerEventData : BaseEventData
{
    internal PointerEventData() { }
}

public enum EventTriggerType { PointerClick = 4 }

public class EventTrigger : MonoBehaviour
{
    internal List<Entry> m_triggers;

    protected EventTrigger() { }

    public List<Entry> triggers => m_triggers ??= new List<Entry>();

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        foreach (Entry e in triggers.ToArray())
            if (e.eventID == EventTriggerType.PointerClick) e.callback?.Invoke(eventData);
    }

    /// <summary>
    /// Empty in this stub, as are the other pointer and selection handlers below. Unity's
    /// EventTrigger runs the entries registered for the matching event type, but here only
    /// PointerClick entries are ever invoked.
    /// </summary>
    public virtual void OnPointerDown(PointerEventData eventData) { }

    public virtual void OnPointerEnter(PointerEventData eventData) { }

    public virtual void OnPointerExit(PointerEventData eventData) { }

    public virtual void OnPointerUp(PointerEventData eventData) { }

    public virtual void OnSelect(BaseEventData eventData) { }

    public virtual void OnUpdateSelected(BaseEventData eventData) { }

    public class Entry
    {
        public EventTriggerType eventID = EventTriggerType.PointerClick;
        public TriggerEvent callback = new TriggerEvent();
    }

    public class TriggerEvent : UnityEvent<BaseEventData>
    {
        internal TriggerEvent() { }
    }

    internal override void CopyFrom(Component src)
    {
        base.CopyFrom(src);
        var t = (EventTrigger)src;
        if (t.m_triggers is null) { m_triggers = null; return; }
        m_triggers = new List<Entry>();
        foreach (Entry e in t.m_triggers)
        {
            var n = new Entry { eventID = e.eventID };
            if (e.callback is not null) n.callback.CopyFrom(e.callback);
            m_triggers.Add(n);
        }
    }
}
