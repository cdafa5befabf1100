/*
 * Scene part linking to a gate in another scene; it stores its own id, the target scene name and
 * the target gate id.
 */
using System.IO;
using UnityEngine;

public class Gate : Part
{
    public int gateID;
    public string targetScene;
    public int targetGateID;

    public Gate()
    {
        m_type = Type.GATE;
        partId = -10;
    }

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Read order must match _onSave: gate id, target scene, target gate id.
    /// </summary>
    protected override void _onLoad(BinaryReader reader)
    {
        gateID = reader.ReadInt32();
        targetScene = reader.ReadString();
        targetGateID = reader.ReadInt32();
    }

    protected override void _onSave(BinaryWriter writer)
    {
        writer.Write(gateID);
        writer.Write(targetScene);
        writer.Write(targetGateID);
    }
}
