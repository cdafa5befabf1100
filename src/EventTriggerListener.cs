/*
 * Turns Unity EventSystem pointer and selection callbacks on a GameObject into parameterless
 * delegates. Get returns the object's existing listener or adds one. Callers then assign handlers
 * such as onClick, and each override invokes its delegate when one is set. release clears all
 * seven handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerListener : EventTrigger {
    /// <summary>
    /// Handlers receive no event data, so they cannot tell which button or position caused the
    /// call.
    /// </summary>
    public delegate void voidDelegate();
    public voidDelegate onClick;                   //点击
    public voidDelegate onDown;                    //按下左键
    public voidDelegate onEnter;                   //鼠标放上触发，当鼠标碰到UI时，会自动调用这个方法
    public voidDelegate onExit;                    //鼠标从物体上离开
    public voidDelegate onUp;                      //释放左键
    public voidDelegate onSelect;                  //选择
    public voidDelegate onUpdateSelect;            //选中后更新

    /// <summary>
    /// Reusing an existing component keeps one listener per object through Get. Assigning with =
    /// replaces any earlier handler, while += chains onto it.
    /// </summary>
    static public EventTriggerListener Get(GameObject go) {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null) listener = go.AddComponent<EventTriggerListener>();
        return listener;
    }
    /// <summary>
    /// Same as the GameObject overload, reached through the transform.
    /// </summary>
    static public EventTriggerListener Get(Transform transform) {
        EventTriggerListener listener = transform.GetComponent<EventTriggerListener>();
        if (listener == null) listener = transform.gameObject.AddComponent<EventTriggerListener>();
        return listener;
    }

    public void release() {
        this.onClick = null;
        this.onDown = null;
        this.onEnter = null;
        this.onExit = null;
        this.onUp = null;
        this.onSelect = null;
        this.onUpdateSelect = null;
    }

    /// <summary>
    /// Unity calls these overrides only when an EventSystem routes the event to this object. Each
    /// override is a no-op while its delegate is null.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData) {
        if (onClick != null) onClick();
    }
    public override void OnPointerDown(PointerEventData eventData) {
        if (onDown != null) onDown();
    }
    public override void OnPointerEnter(PointerEventData eventData) {
        if (onEnter != null) onEnter();
    }
    public override void OnPointerExit(PointerEventData eventData) {
        if (onExit != null) onExit();
    }
    public override void OnPointerUp(PointerEventData eventData) {
        if (onUp != null) onUp();
    }
    public override void OnSelect(BaseEventData eventData) {
        if (onSelect != null) onSelect();
    }

    public override void OnUpdateSelected(BaseEventData eventData) {
        if (onUpdateSelect != null) onUpdateSelect();
    }
}
