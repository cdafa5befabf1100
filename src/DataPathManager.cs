/*
 * Collects folder strings in one place. Some are relative to Resources, some are absolute under
 * the data, streaming-assets and persistent-data folders, and one is a save folder relative to the
 * working directory, which init creates.
 */
using UnityEngine;
using System.IO;

public static class DataPathManager {
    /// <summary>
    /// These static fields are computed once, when the class is first used, from Unity's
    /// Application path properties.
    /// </summary>
    public static string sandboxPartsData = Application.persistentDataPath + "/asset/partsData/";

    /// <summary>
    /// No leading data folder, so these strings are relative to the Resources root.
    /// </summary>
    public static string resPrefabSprites = "Prefabs/Sprites/";
    public static string resPrefabLoadPath = "Prefabs/";
    public static string resLoadPath = Application.dataPath + "/Resources/";

    public static string prefabSprites = Application.dataPath + "/Resources/Prefabs/Sprites/";
    public static string prefabPartsData = Application.dataPath + "/Resources/Prefabs/Parts/";
    public static string prefabScenesData = Application.dataPath + "/Resources/Prefabs/Scenes/";
    public static string prefabUIData = Application.dataPath + "/Resources/Prefabs/UI/";
    public static string prefabGameEvent = Application.dataPath + "/Resources/Prefabs/GameEvent/";

    public static string sceneData = Application.streamingAssetsPath + "/Scenes/";
    public static string tbls = Application.streamingAssetsPath + "/Tbls/";

    /// <summary>
    /// A relative path, resolved against the process's current working directory.
    /// </summary>
    public static string saveData {
        get {
            return "./GameData/";
        }
    }

	/// <summary>
	/// Does nothing if the directory already exists; DirectoryInfo.Create also creates missing
	/// parent folders.
	/// </summary>
	public static void tryMakeDirectory( string path ){
		var dirInfo = new DirectoryInfo(path);
		if(  !dirInfo.Exists ){
			dirInfo.Create();
		}
	}

	public static void init(){
		tryMakeDirectory( saveData );
	}
}
