/*
 * A lazily created singleton that loads prefabs from Unity's Resources folder and instantiates
 * them. load() scans Prefabs/Parts/ for Part components and maps each partId to its folder and
 * asset name; createPart and getPartInfo rely on that map, so they find nothing before load has
 * run. Loaded prefab templates are cached by asset name and shared by createUI, createPart and
 * getPartInfo until releaseAssets clears the cache. create<T> skips the cache and loads by full
 * resource path.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 预制件工厂
/// </summary>
public class PrefabFactory
{
    private static PrefabFactory m_instance;
    /// <summary>
    /// partId to {folder, asset name}: index 0 is the folder and index 1 the name. If two parts
    /// share an id, the one loaded last wins.
    /// </summary>
    private Dictionary<int, string[]> m_partNameList = new Dictionary<int, string[]>();
    /// <summary>
    /// Keyed by asset name alone, so a UI prefab and a part prefab with the same name share one
    /// entry.
    /// </summary>
    private Dictionary<string, GameObject> m_gameObjList = new Dictionary<string, GameObject>();
    private string m_exUIPath = @"Prefabs/UI/";
    private string m_exPartPath = @"Prefabs/Parts/";
    private string m_baseResPath = Application.dataPath + @"/Resources/";
    private PrefabFactory() { }

    /// <summary>
    /// 实例
    /// </summary>
    public static PrefabFactory instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new PrefabFactory();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// 加载Part名称列表
    /// </summary>
    public void load()
    {
        _loadPartNameList(m_exPartPath);
        // The scan keeps only ids and names, so the scanned assets can be freed here.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    public void releaseAssets()
    {
        m_gameObjList.Clear();
        Resources.UnloadUnusedAssets();
    }

    #region 创建Part

    public GameObject createUI(string prefabName)
    {
        if(m_gameObjList.ContainsKey( prefabName) == false)
            m_gameObjList[prefabName] = _loadAsset(m_exUIPath, prefabName) as GameObject;
        return GameObject.Instantiate( m_gameObjList[prefabName]);
    }

    public Part createPart(int partId)
    {
        string[] pathAndName;
        // An unknown part id gives null rather than an exception.
        if (m_partNameList.TryGetValue(partId, out pathAndName) == false) return null;
        if (m_gameObjList.ContainsKey(pathAndName[1]) == false)
            m_gameObjList[pathAndName[1]] = _loadAsset(pathAndName[0],pathAndName[1]) as GameObject;
        return GameObject.Instantiate( m_gameObjList[pathAndName[1]]).GetComponent<Part>();
    }

    public void getPartInfo(int partId, out string name, out Type tempDataType)
    {
        // Outputs are set first so that an unknown id returns an empty name and a null type.
        name = string.Empty;
        tempDataType = null;
        string[] pathAndName;
        if (m_partNameList.TryGetValue(partId, out pathAndName) == false) return;
        if (m_gameObjList.ContainsKey(pathAndName[1]) == false)
            m_gameObjList[pathAndName[1]] = _loadAsset(pathAndName[0], pathAndName[1]) as GameObject;
        // Reads the component from the cached template without instantiating it.
        var part = m_gameObjList[pathAndName[1]].GetComponent<Part>();
        name = part.name;
        tempDataType = part.tempDataType;
    }

    #endregion

    public T create<T>(string resFilename) where T : UnityEngine.Object
    {
        // Resources.Load returns null when nothing matches; a warning is then logged and null
        // returned.
        T temp = Resources.Load<T>(resFilename);
        if (temp == null)
        {
            Debug.LogWarning("Create Prefab failed! :" + resFilename);
            return null;
        }
        return GameObject.Instantiate(temp);
    }
    
    /// <summary>
    /// 载名称列表
    /// </summary>
    private void _loadPartNameList(string exResPath)
    {
        var parts = Resources.LoadAll<Part>(exResPath);
        foreach(var part in parts)
        {
            // Each entry stores the scan folder with the prefab name; _loadAsset later joins the
            // two into one resource path.
            m_partNameList[part.partId] = new string[] { exResPath, part.name };
        }
        Debug.LogFormat("Load [{0}] parts.", m_partNameList.Count);
    }

    private UnityEngine.Object _loadAsset(string path, string name)
    {
        // The path prefixes end in '/', so plain concatenation gives e.g. "Prefabs/Parts/" + name.
        return Resources.Load(path + name);
    }
}
