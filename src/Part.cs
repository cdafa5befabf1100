using System.IO;
using UnityEngine;

/// <summary>
/// Anything placed in a scene. A scene stream holds per part: partId, the transform, then the
/// part's own _onSave payload.
/// </summary>
public abstract class Part : MonoBehaviour
{
    public enum Type
    {
        GATE,
        ROAD,
        DOOR,
        GATEWAY,
        GOODS,
        ITEM,
        CHARACTER,
    }

    public delegate void onTouchDelegate(Part part, Vector3 touchPos);
    private event onTouchDelegate _onTouchDownEvent;
    private event onTouchDelegate _onTouchUpEvent;
    private event onTouchDelegate _onTouchDragEvent;

    protected Type m_type;
    public int partId;
    /// <summary>
    /// Name shown in the UI; the GameObject name is the prefab name.
    /// </summary>
    public string partName = string.Empty;

    public Type type { get { return m_type; } }

    /// <summary>
    /// Type of the per-object record kept in the save's temp data; null when the part keeps none.
    /// </summary>
    public virtual System.Type tempDataType { get { return null; } }

    /// <summary>
    /// Whether a touch on the part is taken by the part instead of the screen.
    /// </summary>
    public virtual bool touchable { get { return _onTouchDownEvent != null; } }

    public void registerTouchEventDown(onTouchDelegate del) { _onTouchDownEvent += del; }
    public void registerTouchEventUp(onTouchDelegate del) { _onTouchUpEvent += del; }
    public void registerTouchEventDrag(onTouchDelegate del) { _onTouchDragEvent += del; }
    public void releaseTouchEventDown(onTouchDelegate del) { _onTouchDownEvent -= del; }
    public void releaseTouchEventUp(onTouchDelegate del) { _onTouchUpEvent -= del; }
    public void releaseTouchEventDrag(onTouchDelegate del) { _onTouchDragEvent -= del; }

    /// <summary>
    /// Raises the touch event; in the game (not while making scenes) the part reacts too.
    /// </summary>
    public void touchDown(Vector3 pos)
    {
        if (_onTouchDownEvent != null)
            _onTouchDownEvent(this, pos);
        GameWorldManager world = GameWorldManager.instance;
        if (world != null && !world.SceneMakerMode)
            _onMouseDown(pos);
    }

    public void touchUp(Vector3 pos)
    {
        if (_onTouchUpEvent != null)
            _onTouchUpEvent(this, pos);
    }

    public void touchDrag(Vector3 pos)
    {
        if (_onTouchDragEvent != null)
            _onTouchDragEvent(this, pos);
    }

    /// <summary>
    /// Whether a world point lies on the part: inside its BoxCollider2D, or within half a unit of
    /// its position when it has none.
    /// </summary>
    public bool contains(Vector3 worldPos)
    {
        Vector2 half = new Vector2(0.5f, 0.5f);
        BoxCollider2D bc = GetComponent<BoxCollider2D>();
        if (bc != null)
        {
            Vector3 scale = transform.lossyScale;
            half = new Vector2(Mathf.Abs(bc.size.x * scale.x) * 0.5f, Mathf.Abs(bc.size.y * scale.y) * 0.5f);
        }
        Vector3 p = transform.position;
        return Mathf.Abs(worldPos.x - p.x) <= half.x && Mathf.Abs(worldPos.y - p.y) <= half.y;
    }

    protected virtual void _onMouseDown(Vector3 pos)
    {
    }

    protected virtual void _onInit()
    {
    }

    protected abstract void _onLoad(BinaryReader reader);

    protected abstract void _onSave(BinaryWriter writer);

    /// <summary>
    /// Reads what save wrote after the partId.
    /// </summary>
    public void load(BinaryReader reader)
    {
        transform.position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        transform.localEulerAngles = new Vector3(0, 0, reader.ReadSingle());
        transform.localScale = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        _onLoad(reader);
        _onInit();
    }

    public void save(BinaryWriter writer)
    {
        writer.Write(partId);
        Vector3 p = transform.position;
        writer.Write(p.x); writer.Write(p.y); writer.Write(p.z);
        writer.Write(transform.eulerAngles.z);
        Vector3 s = transform.localScale;
        writer.Write(s.x); writer.Write(s.y); writer.Write(s.z);
        _onSave(writer);
    }
}
