using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The scene editor with its editing tools: one of the held scenes is edited at a time (the one
/// sceneName names), saved to and loaded from .scene files, with the camera kept inside it.
/// </summary>
public class SceneEditorEx : SceneEditor
{
    public PathsViewer pathsViewer;
    public TouchEventManager touchEventManager;

    private GameScene m_editScene;
    private Vector3 m_cameraFrom;
    private Vector3 m_cameraTo;
    private float m_cameraTime;
    private float m_cameraTimer;

    /// <summary>
    /// The edited scene's parts, and the player.
    /// </summary>
    public List<Part> parts
    {
        get
        {
            List<Part> list = m_editScene.parts;
            list.Add(player);
            return list;
        }
    }

    /// <summary>
    /// Naming a held scene edits it; any other name renames the edited scene.
    /// </summary>
    public string sceneName
    {
        get { return m_editScene.name; }
        set
        {
            GameScene scene = sceneManager.findSceneByObjName(value);
            if (scene != null)
            {
                _edit(scene);
            }
            else
            {
                sceneManager.scenes.Remove(m_editScene.name);
                m_editScene.name = value;
                sceneManager.scenes[value] = m_editScene;
            }
        }
    }

    protected override bool _onInit()
    {
        if (!base._onInit())
            return false;
        foreach (GameScene scene in sceneManager.scenes.Values)
        {
            _edit(scene);
            return true;
        }
        Debug.LogError("Not found GameScene!!!");
        return false;
    }

    /// <summary>
    /// The player and the camera go to the scene.
    /// </summary>
    private void _edit(GameScene scene)
    {
        m_editScene = scene;
        sceneManager.changeScene(scene);
        Vector3 p = player.transform.position;
        player.transform.position = new Vector3(scene.offset.x, p.y, p.z);
        Camera.main.transform.position = revisePosWithCamera(player.transform.position);
        Debug.Log("Edit scene: " + scene.name + " (" + scene.parts.Count + " parts)");
    }

    protected override void _onUpdate(float deltaTime)
    {
        if (m_cameraTimer <= 0)
            return;
        m_cameraTimer -= deltaTime;
        float f = m_cameraTimer <= 0 ? 1f : 1f - m_cameraTimer / m_cameraTime;
        Vector3 p = m_cameraFrom + (m_cameraTo - m_cameraFrom) * Func.curve_slowFast(f);
        Camera.main.transform.position = p;
    }

    public void saveData(string dir)
    {
        DataPathManager.tryMakeDirectory(dir);
        using (BinaryWriter writer = new BinaryWriter(File.Create(dir + sceneName + ".scene")))
            m_editScene.saveData(writer, parts);
        Debug.Log("Save scene: " + sceneName);
    }

    /// <summary>
    /// Reads the file into the edited scene; the player takes the place the file gives it.
    /// </summary>
    public void loadData(string dir, string name)
    {
        sceneManager.scenes.Remove(m_editScene.name);
        using (BinaryReader reader = new BinaryReader(File.OpenRead(dir + name + ".scene")))
        {
            foreach (Character c in m_editScene.loadData(reader))
            {
                if (c is Player)
                    player.transform.position = c.transform.position;
                DestroyImmediate(c.gameObject);
            }
        }
        GameScene held = sceneManager.findSceneByObjName(m_editScene.name);
        if (held != null)
            DestroyImmediate(held.gameObject);
        sceneManager.scenes[m_editScene.name] = m_editScene;
        Debug.Log("Load scene: " + name);
    }

    public void clearData()
    {
        foreach (Part part in m_editScene.parts)
            DestroyImmediate(part.gameObject);
    }

    public void removePart(Part part)
    {
        Destroy(part.gameObject);
    }

    public void updateMapData()
    {
        pathsViewer.map = Map.build(m_editScene.parts);
    }

    /// <summary>
    /// The camera position nearest to p that keeps the view inside the edited scene.
    /// </summary>
    public Vector3 revisePosWithCamera(Vector3 p)
    {
        Vector3 cp = Camera.main.transform.position;
        cp.x = _clamp(p.x, m_editScene.offset.x, m_editScene.size.x * 0.5f - camSize.x);
        cp.y = _clamp(p.y, m_editScene.offset.y, m_editScene.size.y * 0.5f - camSize.y);
        return cp;
    }

    public void moveCamera(Vector3 target, float time)
    {
        m_cameraFrom = Camera.main.transform.position;
        m_cameraTo = target;
        m_cameraTime = time;
        m_cameraTimer = time;
    }

    private static float _clamp(float v, float centre, float room)
    {
        if (room < 0)
            return centre;
        return Func.getValueInRange(v, centre - room, centre + room);
    }
}
