/*
 * Keeps the world's scenes in a dictionary keyed by GameObject name and tracks which one is
 * current. loadData builds one child object per .scene file with a LightManager and a GameScene,
 * fills it from the file and destroys any characters the file held. loadUnityEditorData instead
 * collects existing GameScene children. changeScene raises the before event, swaps the current
 * scene, then raises the after event. The lifecycle calls (init, onGameStart, onGameTimeUpdate,
 * onGameEnded) are passed on to every scene.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Holds the scenes (its GameScene children, keyed by object name) and which one is current. The
/// game reads them from the .scene files; the editor takes the ones its Unity scene holds.
/// </summary>
public class GameSceneManager : MonoBehaviour
{
    public enum SceneType
    {
        Home = 1,
        School = 2,
        Company = 3,
    }

    public delegate void onSceneEvent();
    private event onSceneEvent _beforeSceneChangeEvent;
    private event onSceneEvent _onSceneChangedEvent;

    public Dictionary<string, GameScene> scenes = new Dictionary<string, GameScene>();

    private GameScene m_currentScene;
    private string m_defaultScene;

    public GameScene currentScene { get { return m_currentScene; } }
    public string defaultScene { get { return m_defaultScene; } set { m_defaultScene = value; } }

    public void registerSceneEvent(onSceneEvent before, onSceneEvent after)
    {
        _beforeSceneChangeEvent += before;
        _onSceneChangedEvent += after;
    }

    public void releaseSceneEvent(onSceneEvent before, onSceneEvent after)
    {
        _beforeSceneChangeEvent -= before;
        _onSceneChangedEvent -= after;
    }

    /// <summary>
    /// Every .scene file in DataPathManager.sceneData becomes a scene; false when there is none.
    /// </summary>
    public bool loadData()
    {
        DirectoryInfo dir = new DirectoryInfo(DataPathManager.sceneData);
        if (!dir.Exists)
            return false;
        FileInfo[] files = dir.GetFiles("*.scene");
        // Sorting by ordinal name gives a fixed load order whatever order the file system lists
        // files in; for example "B.scene" comes before "a.scene" because uppercase sorts first.
        System.Array.Sort(files, (a, b) => string.CompareOrdinal(a.Name, b.Name));
        foreach (FileInfo file in files)
        {
            GameObject go = new GameObject(file.Name);
            go.transform.SetParent(transform, false);
            // LightManager must exist before loading, because GameScene.loadData gets it with
            // GetComponent to fill its light switches.
            go.AddComponent<LightManager>();
            GameScene scene = go.AddComponent<GameScene>();
            using (BinaryReader reader = new BinaryReader(File.OpenRead(file.FullName)))
            {
                foreach (Character c in scene.loadData(reader))
                    DestroyImmediate(c.gameObject);
            }
            scene.init();
            // The key is the name read from the file header, because GameScene.loadData overwrites
            // the object name; a later file with the same name replaces the entry, while its
            // object still stays a child.
            scenes[scene.name] = scene;
        }
        return scenes.Count > 0;
    }

    /// <summary>
    /// The scenes already placed under this object.
    /// </summary>
    public void loadUnityEditorData()
    {
        scenes.Clear();
        foreach (GameScene scene in GetComponentsInChildren<GameScene>())
            scenes[scene.name] = scene;
    }

    public GameScene findScene(int sceneId)
    {
        // Linear search; if scenes share a sceneID, the one the enumeration reaches first is
        // returned.
        foreach (GameScene scene in scenes.Values)
        {
            if (scene.sceneID == sceneId)
                return scene;
        }
        return null;
    }

    public GameScene findScene(SceneType type, Character c)
    {
        switch (type)
        {
            case SceneType.Home:
                return findScene(c.homeId);
            case SceneType.School:
                return findScene(c.schoolId);
            case SceneType.Company:
                return findScene(c.companyId);
            default:
                return null;
        }
    }

    public GameScene findSceneByObjName(string objName)
    {
        GameScene scene;
        if (objName != null && scenes.TryGetValue(objName, out scene))
            return scene;
        return null;
    }

    public bool changeScene(string objName)
    {
        return changeScene(findSceneByObjName(objName));
    }

    public bool changeScene(int sceneId)
    {
        return changeScene(findScene(sceneId));
    }

    public bool changeScene(GameScene scene)
    {
        // A null scene, such as an unknown name or id, returns false and raises neither event.
        if (scene == null)
            return false;
        if (_beforeSceneChangeEvent != null)
            _beforeSceneChangeEvent();
        m_currentScene = scene;
        if (_onSceneChangedEvent != null)
            _onSceneChangedEvent();
        return true;
    }

    /// <summary>
    /// A new game puts every scene back to its file's state.
    /// </summary>
    public void init(bool isNewGame)
    {
        // The current scene is cleared for both new and loaded games, but only a new game resets
        // each scene's goods.
        m_currentScene = null;
        if (!isNewGame)
            return;
        foreach (GameScene scene in scenes.Values)
            scene.resetData();
    }

    public void release()
    {
        m_currentScene = null;
    }

    public void onGameStart(bool isNewGame)
    {
        foreach (GameScene scene in scenes.Values)
            scene.onGameStart(isNewGame);
    }

    public void onGameEnded()
    {
        foreach (GameScene scene in scenes.Values)
            scene.lightManager.onGameEnded();
    }

    public void onGameTimeUpdate(float gameDeltaTime)
    {
        foreach (GameScene scene in scenes.Values)
            scene.updateItems(gameDeltaTime);
    }
}
