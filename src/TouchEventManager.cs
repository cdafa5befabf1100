/*
 * Each frame Update reads the left mouse button. A press gives the touch either to a part or to
 * the screen. Moves while the button is held and the release go to that same owner, and the
 * release clears it. Listeners are multicast delegates added and removed in sets of four, so a
 * release must pass the same delegates that were registered.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the mouse into touches in world coordinates: on a touchable part they go to that part,
/// elsewhere to the screen listeners (down, up, drag, and a second down within doubleTouchTime).
/// Touches over the UI are ignored.
/// </summary>
public class TouchEventManager : MonoBehaviour
{
    public delegate void onScreenTouchDelegate(Vector3 touchPos);
    private event onScreenTouchDelegate _onDownEvent;
    private event onScreenTouchDelegate _onUpEvent;
    private event onScreenTouchDelegate _onDragEvent;
    private event onScreenTouchDelegate _onDoubleTouchEvent;

    /// <summary>
    /// This is the allowed gap, in seconds, between two screen presses, measured on m_time. A gap
    /// of exactly this length still counts as a double touch.
    /// </summary>
    public float doubleTouchTime = 0.3f;

    private Part m_touchedPart;
    private bool m_screenTouched;
    private Vector3 m_lastMousePos;
    /// <summary>
    /// The value -1 means there has been no screen press yet, so a first press never fires a double
    /// touch.
    /// </summary>
    private float m_lastDownTime = -1f;
    private float m_time;

    public void registerScreenTouchEvent(onScreenTouchDelegate down, onScreenTouchDelegate up, onScreenTouchDelegate drag, onScreenTouchDelegate doubleTouch)
    {
        _onDownEvent += down;
        _onUpEvent += up;
        _onDragEvent += drag;
        _onDoubleTouchEvent += doubleTouch;
    }

    public void releaseScreenTouchEvent(onScreenTouchDelegate down, onScreenTouchDelegate up, onScreenTouchDelegate drag, onScreenTouchDelegate doubleTouch)
    {
        _onDownEvent -= down;
        _onUpEvent -= up;
        _onDragEvent -= drag;
        _onDoubleTouchEvent -= doubleTouch;
    }

    /// <summary>
    /// Whether the mouse is over a touchable part right now.
    /// </summary>
    public bool IsPointerOverGamePart
    {
        // This is false when there is no main camera, because no world position can be computed.
        get { return Camera.main != null && _findPart(_worldMousePos()) != null; }
    }

    private void Update()
    {
        m_time += Time.deltaTime;
        Vector3 pos = _worldMousePos();
        // A press over UI starts no touch at all, so the drag and release that follow it are
        // dropped too.
        if (Input.GetMouseButtonDown(0) && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            m_touchedPart = _findPart(pos);
            if (m_touchedPart != null)
            {
                m_touchedPart.touchDown(pos);
            }
            else
            {
                m_screenTouched = true;
                if (_onDownEvent != null)
                    _onDownEvent(pos);
                // The double touch fires after the down event, and the time is then reset to this
                // press, so three quick presses give two double touches. Presses on a part never
                // change m_lastDownTime.
                if (m_lastDownTime >= 0 && m_time - m_lastDownTime <= doubleTouchTime && _onDoubleTouchEvent != null)
                    _onDoubleTouchEvent(pos);
                m_lastDownTime = m_time;
            }
        }
        else if (Input.GetMouseButton(0) && (Input.mousePosition.x != m_lastMousePos.x || Input.mousePosition.y != m_lastMousePos.y))
        {
            // A drag is reported only when the x or y screen position changed since the last
            // frame. The press frame itself is never a drag.
            if (m_touchedPart != null)
                m_touchedPart.touchDrag(pos);
            else if (m_screenTouched && _onDragEvent != null)
                _onDragEvent(pos);
        }
        // This is checked apart from the press, so a press and release in the same frame deliver
        // both down and up.
        if (Input.GetMouseButtonUp(0))
        {
            if (m_touchedPart != null)
                m_touchedPart.touchUp(pos);
            else if (m_screenTouched && _onUpEvent != null)
                _onUpEvent(pos);
            m_touchedPart = null;
            m_screenTouched = false;
        }
        m_lastMousePos = Input.mousePosition;
    }

    private Vector3 _worldMousePos()
    {
        Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        p.z = 0;
        return p;
    }

    /// <summary>
    /// The touchable part under the point, the nearest to the camera (lowest z) first.
    /// </summary>
    private Part _findPart(Vector3 pos)
    {
        Part found = null;
        // Each call scans every Part in the scene. When two parts have the same z, the one found
        // first is kept.
        foreach (Part part in FindObjectsOfType<Part>())
        {
            if (part.touchable && part.contains(pos) && (found == null || part.transform.position.z < found.transform.position.z))
                found = part;
        }
        return found;
    }
}
