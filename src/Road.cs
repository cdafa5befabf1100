/*
 * A road part that works out its world width and its left and right end points from its
 * BoxCollider2D, offset, rotation and position. This happens once in Awake, so later moves of the
 * transform do not update them. Saving and loading write and read nothing.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// 道路
/// </summary>
[AddComponentMenu("场景/路面")]
public class Road : Part
{
    public float width;                         //宽度            
    private BoxCollider2D bc;                   //碰撞体
    public Vector3 left = new Vector3();
    public Vector3 right = new Vector3();
    public Vector3 offset = new Vector3();
    /// <summary>
    /// 初始化Part
    /// </summary>
    public Road() : base()
    {
        partId = 1000;
        m_type = Type.ROAD;
    }

    private void Awake()
    {
        // The collider must be fetched before _onInit, which reads its size.
        bc = GetComponent<BoxCollider2D>();
        _onInit();
    }

    // Use this for initialization
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {
    }


    /// <summary>
    /// 得到道路的线段
    /// </summary>
    /// <param name="p0">线段左端点</param>
    /// <param name="p1">线段右端点</param>
    public void getLine(ref Vector2 p0,ref Vector2 p1)
    {
    }


    protected override void _onInit()
    {
        // World width is the collider width times the local x scale, e.g. size 2 and scale 3 give
        // 6.
        width = bc.size.x * transform.localScale.x;
        Vector3 delta = new Vector3(width * 0.5f, 0, 0);
        // With width 6 the delta is (3,0,0): each end is offset plus or minus that delta, rotated
        // by the z angle and then moved to the object's position.
        left = Func.vectorRotate(offset - delta, transform.eulerAngles.z) + transform.position;
        right = Func.vectorRotate(offset + delta, transform.eulerAngles.z) + transform.position;
    }

    protected override void _onLoad(BinaryReader reader)
    {

    }

    protected override void _onSave(BinaryWriter writer)
    {
    }
}
