/*
 * A Part that blocks pathfinding. Every frame it copies isClosed onto the obstructed flag of its
 * left and right map nodes, so a closed door blocks them and opening with the matching keyId
 * clears them. On Awake it derives its width and a vertical offset from its BoxCollider2D and
 * world scale.
 */
using System;
using System.IO;
using UnityEngine;

namespace MainGameParts
{
    [AddComponentMenu("场景/门")]
    public class Door : Part
    {
        public int keyId;
        public float width;
        public Map.Node leftNode;
        public Map.Node rightNode;
        public Vector2 posOffset;
        // 门被锁关闭为真,
        public bool isClosed = true;

        public Door()
        {
            m_type = Part.Type.DOOR;
            partId = 3000;
        }

        void Awake()
        {
            _onInit();
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            // Either node may be unset. The copy runs every frame, so node state follows open and
            // close within one frame.
            if (this.leftNode != null)
            {
                this.leftNode.obstructed = this.isClosed;
            }

            if (this.rightNode != null)
            {
                this.rightNode.obstructed = this.isClosed;
            }
        }

        protected override void _onInit()
        {
            // Needs a BoxCollider2D on the same object. Example: size (2, 4) with lossyScale (1,
            // 0.5) gives posOffset.y 1 and width 2.
            BoxCollider2D bc2d = this.GetComponent<BoxCollider2D>();
            this.posOffset.x = 0;
            // Offset is half the collider height; width is the collider width at the X scale.
            this.posOffset.y = bc2d.size.y * this.transform.lossyScale.y * 0.5f;
            this.width = bc2d.size.x * this.transform.lossyScale.x;
        }

        // 关闭此门!
        public void close()
        {
            this.isClosed = true;
        }

        // 使用钥匙试图开门
        public bool open(int keyId)
        {
            // The parameter shadows the field, so the comparison reads this.keyId. A wrong key
            // leaves the door as it was, and a right key on an open door simply returns true.
            if (keyId == this.keyId)
            {
                this.isClosed = false;
                return true;
            }
            return false;
        }

        protected override void _onLoad(BinaryReader reader)
        {

        }

        protected override void _onSave(BinaryWriter writer)
        {

        }
    }

}
