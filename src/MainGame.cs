/*
 * Acts as the main stage manager. Its init loads the data tables, multiplies every item's Time by
 * 60, measures the camera, and initialises the world manager and the settings panel. Each frame it
 * toggles the settings panel on Cancel, copies the BGM volume across, and ends the game once the
 * player's age reaches 12, or when survival drops to 0 during GameSceneStage. Saving and loading
 * go through `m_tempDatas`, which holds one TempData of named objects per scene. `createNewData`
 * builds these fresh, `xml_saveGameData` writes time, player, NPCs and scenes to data.sav, and
 * `loadGameData` reads the file back and hands each scene its own entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// 主程序
/// </summary>
public class MainGame : StageManager {

	public delegate void onGameDataLoaded();

	private event onGameDataLoaded _onGameDataLoadedEvent;

	/// <summary>
	/// This is set only after `loadGameData` succeeds, and `createNewData` resets it.
	/// </summary>
	private bool m_isLoadSaveData = false;


	/// <summary>
	/// 保存加载时载入的临时数据
	/// </summary>
	public class TempData
	{
		/// <summary>
		/// 视角管理器临时数据
		/// </summary>
		public Dictionary<string,object> datas = new Dictionary<string, object>();
	}

	public enum Language
	{
		Chinese,
		English,
		Null
	}

	/// <summary>
	/// Keyed by scene object name, and filled either by `createNewData` or by the Scene elements of
	/// a save file; `xml_saveGameData` writes out every entry.
	/// </summary>
	private Dictionary<string,TempData> m_tempDatas = new Dictionary<string, TempData>();

	public override string sName {
		get {
			return "MainGame";
		}
	}

	string m_basePath = "Prefabs/Scenes/";

	private static MainGame m_instance;

	private AudioPlayer m_audioPlayer;

	/// <summary>
	/// The main camera.
	/// </summary>
	private Camera m_mainCamera;

	private GameWorldManager m_worldManager;

	public GameAside startupAside;
	public GameAside endAside;
	public GameAside deathAside;
	public bool OnOffTextList;
	public Language language;
	public string versionText;

	private GameSetting m_setting;

	/// <summary>
	/// 取得摄像机大小（单位：米）
	/// </summary>
	private Vector2 m_camSize;

	/// <summary>
	/// The end flag.
	/// </summary>
	private bool m_endFlag = false;

	public Vector2 camSize{
		get{ 
			return m_camSize;
		}
	}

	public AudioPlayer audioPlayer {
		get {
			return m_audioPlayer;
		}
	}

	public void registerOnGameDataLoadedEvent(onGameDataLoaded del) {
		_onGameDataLoadedEvent += del;
	}

	public GameSetting gameSetting{ 
		get {
			return m_setting;
		}
	}

	public static MainGame instance{ 
		get{ 
			if (m_instance == null)
				m_instance = new MainGame ();
			return m_instance;
		}
	}

	public TouchEventManager touchEventManager{
		get{ 
			// Looked up on every access rather than cached.
			return GetComponent<TouchEventManager> ();
		}
	}

	public bool isLoadSaveData{ 
		get {
			return m_isLoadSaveData;
		}
	}

	void Awake() {
		m_instance = this;
		m_audioPlayer = GetComponent<AudioPlayer> ();
	}

	// Use this for initialization
	void Start () {
		init ();
	}
	
	// Update is called once per frame
	void Update () {
		update (Time.deltaTime);
	}

	private bool _initCh() {
		return true;
	}

	private bool _initEn() {
		return true;
	}




	/// <summary>
	/// 设置主干级刺激缩放缩放比例
	/// </summary>
	/// <param name="scale">Scale.</param>
	public void setMainCameraScale(float scale) {
		// `orthographicSize` is half the view height, so `camSize` holds half-extents; for
		// example, scale 1 on a 1920x1080 screen gives y = 5.4 and x = 5.4 * 1.777 ≈ 9.6.
		m_mainCamera.orthographicSize = 5.4f*scale;
		m_camSize.y = m_mainCamera.orthographicSize;
		float d = (float)m_mainCamera.pixelWidth / m_mainCamera.pixelHeight;
		m_camSize.x = m_camSize.y * d;
		GameScene scene = m_worldManager.sceneManager.currentScene;
		// The camera is re-centred only while a scene is active.
		if (scene != null)
			m_mainCamera.transform.position = revisePosWithCamera (m_worldManager.player.transform.position);
	}

	public void setNewGameGuideEnabled(bool enabled) {
		m_setting.uiToggleGameGuide.isOn = enabled;
		m_setting.onGameGuideChanged ();
	}

	/// <summary>
	/// 按摄像机位置修正坐标
	/// </summary>
	/// <param name="p">P.</param>
	public Vector3 revisePosWithCamera(Vector3 p) {
		GameScene scene = m_worldManager.sceneManager.currentScene;
		if (scene == null)
			return Vector3.zero;

		//计算边界坐标
		float maxY = scene.offset.y + scene.size.y*0.5f;
		float minY = scene.offset.y- scene.size.y*0.5f;
		float maxX = scene.offset.x + scene.size.x*0.5f;
		float minX = scene.offset.x- scene.size.x*0.5f;

		//生成当前摄像机坐标
		Vector3 cp = Camera.main.transform.position;
		cp.x = p.x;
		cp.y = p.y;
		// Clamps so that the camera's half-extent stays inside the bounds; if the scene is
		// narrower than the view, the lower-bound check runs second and wins. With minX 0, maxX
		// 20, half-width 9.6 and p.x 15, the camera x becomes 10.4.
		if (cp.x + camSize.x > maxX)
			cp.x = maxX - camSize.x;
		if (cp.x - camSize.x < minX)
			cp.x = minX + camSize.x;
		
		if (cp.y + camSize.y > maxY)
			cp.y = maxY - camSize.y;
		if (cp.y - camSize.y < minY)
			cp.y = minY + camSize.y;
		
		return cp;
	}

	/// <summary>
	/// 初始化
	/// </summary>
	protected override bool _onInit() {
		DataPathManager.init ();

		TableDataManager<TBL_Action>.instance.load(DataPathManager.tbls+"Action.tbl",Language.Null);
		TableDataManager<TBL_AttributeFunction>.instance.load(DataPathManager.tbls+"AttributeFunction.tbl",Language.Null);
		TableDataManager<TBL_ConditionFunction>.instance.load(DataPathManager.tbls+"ConditionFunction.tbl",Language.Null);
		// This file is loaded into the same table type as ConditionFunction.tbl.
		TableDataManager<TBL_ConditionFunction>.instance.load(DataPathManager.tbls+"ConditionFunctionEvent.tbl",Language.Null);
		TableDataManager<TBL_HumanAgeRate>.instance.load(DataPathManager.tbls+"HumanAgeRate.tbl",Language.Null);
		TableDataManager<TBL_Event>.instance.load(DataPathManager.tbls+"Event.tbl",Language.Null);
		TableDataManager<TBL_EventList>.instance.load(DataPathManager.tbls+"EventList.tbl",Language.Null);
		TableDataManager<TBL_Reaction>.instance.load (DataPathManager.tbls + "ReAction.tbl", Language.Null);
		TableDataManager<TBL_Buff>.instance.load (DataPathManager.tbls + "Buff.tbl", Language.Null);
		TableDataManager<TBL_AutoMotion>.instance.load(DataPathManager.tbls + "NpcAi.tbl", Language.Null);
		TableDataManager<TBL_Item>.instance.load(DataPathManager.tbls + "Item.tbl", Language.Null);

		PrefabFactory.instance.load ();

		//物品时间转换为秒
		Dictionary<int,TBL_Item> tbl = new Dictionary<int, TBL_Item> ();
		// Every item's Time is multiplied by 60 and the table in slot 0 is replaced, so Time 5
		// becomes 300; running this again would multiply the stored values again.
		var itemDict = TableDataManager<TBL_Item>.instance.getTbls (0);
		foreach (var n in itemDict.Keys) {
			TBL_Item item = itemDict [n];
			item.Time *= 60;
			tbl [n] = item;
		}
		TableDataManager<TBL_Item>.instance.setTbls (tbl, 0);




		//计算摄像机大小
		m_mainCamera = Camera.main;
		Vector3 h = new Vector3();
		h.x = m_mainCamera.pixelWidth;h.y = m_mainCamera.pixelHeight;
		// Stores the world point of the screen's far pixel corner, which equals the half-extents
		// only when the camera is centred at the origin; `setMainCameraScale` later overwrites it
		// with half-extents directly.
		m_camSize = m_mainCamera.ScreenToWorldPoint (h);

	
		// The world manager must be a child object, and its `init` has to succeed before the
		// settings panel is created.
		m_worldManager = GetComponentInChildren<GameWorldManager> ();
		if (m_worldManager == null) {
			Debug.LogError ("Not found GameWorldManager!!!");
			return false;
		}
		if (!m_worldManager.init ()) {
			return false;
		}

		//创建GameSetting
		m_setting = PrefabFactory.instance.create<GameSetting> (DataPathManager.resPrefabLoadPath + "Modules/GameSetting");
		if (m_setting == null)
			return false;
		m_setting.init ();
		return true;
	}


	/// <summary>
	/// 释放主程序资源
	/// </summary>
	protected override void _onRelease() {


	}

	/// <summary>
	/// 主程序每帧更新
	/// </summary>
	/// <param name="deltaTime">Delta time.</param>
	protected override void _onUpdate(float deltaTime) {
		if (Input.GetButtonDown ("Cancel")) {
			if(m_setting.opened)
				m_setting.close();
			else 
				m_setting.open ();
		}
		// Copies the system BGM volume across every frame, so a change in settings takes effect
		// immediately.
		m_audioPlayer.volumeSystemRate = m_worldManager.system.audio_BgmVolume;

		//玩家寿命>=12岁，游戏通关
		if (m_endFlag == false && m_worldManager.player.info.Age>=12) {
			m_endFlag = true;
			endGame ();
		}else
		//玩家饥饿为0，触发游戏死亡
		if (m_currentStage.sName == "GameSceneStage" && m_endFlag == false && m_worldManager.player.info.Survival<=0) {
			m_endFlag = true;
			endGame (true);
		}
	}

	/// <summary>
	/// 暂停主程序
	/// </summary>
	protected override void _onPause() {


	}

	/// <summary>
	/// 恢复主程序
	/// </summary>
	protected override void _onResume() {


	}

	/// <summary>
	/// 主程序退出
	/// </summary>
	protected override void _onQuit() {


	}

	/// <summary>
	/// 启动游戏
	/// </summary>
	public void startGame(bool isLoad = false) {
		changeStage ("GameSceneStage");
		//播放开始介绍
		if (!isLoad) {
			m_worldManager.player.ontimeUpdater.onDayUpdate (1);
			if (OnOffTextList == true) {
				createAside (startupAside);
			}
		}
		//启动场景管理器
		m_worldManager.onGameStart(!isLoad);
		//预约游戏设定重置
		m_setting.reset ();
	}

	/// <summary>
	/// 结束游戏
	/// </summary>
	public void endGame(bool isDead = false) {
		m_worldManager.closeTimeAside ();
		createAside(isDead?deathAside:endAside);

		// remove save file
		string savePath = DataPathManager.saveData + "data.sav";
		if ( File.Exists( savePath ) ) {
			File.Delete( savePath );
		}

		m_worldManager.onGameEnded ();
		changeStage ("GameStartupStage");
	}

	public void exit()
	{
		// The save happens before `onGameEnded`, while the world state still exists.
		xml_saveGameData ();
		m_worldManager.onGameEnded ();
		changeStage ("GameStartupStage");
	}

	/// <summary>
	/// 创建简介
	/// </summary>
	public void createAside(GameAside.AsideCurtainData[] asideCurtainDatas = null,GameAside.onAsideEndedDelegate del = null) {
		GameAside aside = PrefabFactory.instance.create<GameAside> (DataPathManager.resPrefabLoadPath + "GameElement/GameAside");
		// The prefab's own curtain list is replaced only when data is passed in.
		if(asideCurtainDatas != null) {
			aside.asideCurtainDataList.Clear ();
			aside.asideCurtainDataList.AddRange (asideCurtainDatas);
		}
		if (del != null) {
			aside.registerAsideEvent (del);
		}
		aside.start ();
	}


	public void createAside(GameAside aside) {
		if (aside == null)
			return;
		
		// A copy is instantiated so the template assigned in the inspector stays unchanged.
		GameAside tempAside = GameObject.Instantiate<GameAside>(aside);
		tempAside.start ();
	}

	/// <summary>
	/// 播放背景音乐
	/// </summary>
	/// <param name="idx">Index.</param>
	public bool playAudio(int idx) {
		return m_audioPlayer.playAudio (idx,false,m_worldManager.system.audio_fadeOutTime);
	}

	/// <summary>
	/// 停止播放背景音乐
	/// </summary>
	public void stopAudio() {
		m_audioPlayer.stopAudio ();
	}

	/// <summary>
	/// 新存档数据制作
	/// </summary>
	public void createNewData() {
		m_endFlag = false;

		m_isLoadSaveData = false;

		m_tempDatas.Clear ();
		// Every scene gets a new TempData that it fills itself through `buildTempData`.
		var scenes = m_worldManager.sceneManager.scenes;
		foreach (var scene in scenes.Values) {
			m_tempDatas [scene.name] = new TempData ();
			scene.buildTempData (m_tempDatas [scene.name]);
		}

		Debug.Log ("Create New GameData.");
	}

	public bool loadGameData() {
		if (!xml_loadGameData ()) {
			Debug.Log ("Load GameData Failed!");
			return false;
		}

		var scenes = m_worldManager.sceneManager.scenes;
		foreach (var scene in scenes.Values) {
			// Every scene needs an entry; a missing one returns false, leaving earlier scenes
			// already loaded and `m_isLoadSaveData` unchanged.
			if (m_tempDatas.ContainsKey (scene.name))
				scene.loadTempData (m_tempDatas [scene.name]);
			else {
				Debug.Log ("Bad Gamedata! :" + scene.name);
				return false;
			}

		}
		m_isLoadSaveData = true;
		Debug.Log ("Load GameData.");

		// The world manager is notified only after every scene has its data.
		m_worldManager.onGameDataLoaded ();

		return true;
	}

	/// <summary>
	/// 保存游戏数据
	/// </summary>
	public void xml_saveGameData() {
		// File layout: a GameData root with time attributes, then the player, NPC elements, and
		// Scene elements each holding Object children; `currentScene` must be non-null.
		string xmlPath = DataPathManager.saveData + "data.sav";
		using XmlTextWriter xWrite = new XmlTextWriter(xmlPath, null);
		//设置XmlTextWriter的输出格式
		xWrite.Formatting = Formatting.Indented;
		//开始写入数据文件
		xWrite.WriteStartElement("GameData");

		xWrite.WriteAttributeString("currentScene", m_worldManager.sceneManager.currentScene.name);
		xWrite.WriteAttributeString ("year", m_worldManager.gameTime.year.ToString());
		xWrite.WriteAttributeString("season", m_worldManager.gameTime.season.ToString());
		xWrite.WriteAttributeString("day", m_worldManager.gameTime.day.ToString());
		xWrite.WriteAttributeString("hour", m_worldManager.gameTime.hour.ToString());
		xWrite.WriteAttributeString("minute", m_worldManager.gameTime.minute.ToString());
		xWrite.WriteAttributeString("second", m_worldManager.gameTime.second.ToString());
		m_worldManager.player.xml_save (xWrite);
		foreach (var n in m_worldManager.characterManager.npcList) {
			n.xml_save (xWrite);
		}
		foreach (string skey in m_tempDatas.Keys) {
			//创建scene节点
			TempData td = m_tempDatas [skey];
			xWrite.WriteStartElement ("Scene");
			xWrite.WriteAttributeString ("name", skey);
			GameScene scene = m_worldManager.sceneManager.findSceneByObjName (skey);
			// The scene writes its own data inside its Scene element, before that scene's Object
			// children.
			scene.xml_save (xWrite);
			//信息存储在Object中
			foreach (string okey in td.datas.Keys) {
				xWrite.WriteStartElement ("Object");
				xml_saveObj(xWrite,td.datas[okey],okey);
				xWrite.WriteEndElement ();
			}

			xWrite.WriteEndElement ();
		}

		xWrite.WriteEndElement();
		xWrite.Close();
	}

	public bool xml_loadGameData() {
		string xmlPath = DataPathManager.saveData + "data.sav";
		// A missing or zero-length file returns false without being opened.
		if (!File.Exists (xmlPath))
			return false;
		FileInfo tempInfo = new FileInfo (xmlPath);
		if (tempInfo.Length == 0)
			return false;

		XmlTextReader xReader = new XmlTextReader (xmlPath);
		// The reader prohibits DTDs and has no resolver, so external entities are not fetched.
		xReader.DtdProcessing = DtdProcessing.Prohibit;
		xReader.XmlResolver = null;

		string lastSceneName = string.Empty;
		string lastObjName = string.Empty;
		object lastObj = null;

		try {
			while (xReader.Read ()) {
				//开始节点
				if (xReader.NodeType == XmlNodeType.Element) {
					switch (xReader.Name) {
					case "GameData":
						{ 
							string sname = xReader.GetAttribute ("currentScene");
							int year = Convert.ToInt32 (xReader.GetAttribute ("year"));
							int season = Convert.ToInt32 (xReader.GetAttribute ("season"));
							int day = Convert.ToInt32 (xReader.GetAttribute ("day"));
							int h = Convert.ToInt32 (xReader.GetAttribute ("hour"));
							int m = Convert.ToInt32 (xReader.GetAttribute ("minute"));
							int s = Convert.ToInt32 (xReader.GetAttribute ("second"));
							// Rebuilds total seconds with 4 seasons per year and
							// `ratio_dayToSeason` days per season; for example, ratio 30, year 1,
							// season 2, day 3, 10:20:05 gives 15,848,405.
							m_worldManager.gameTime.reset (year * 24 * 3600 * 4 * m_worldManager.system.ratio_dayToSeason 
								+ season*24*3600*m_worldManager.system.ratio_dayToSeason + day * 24 * 3600 + h * 3600 + m * 60 + s);
							// An unknown scene name leaves the default scene as it was.
							if (m_worldManager.sceneManager.scenes.ContainsKey (sname))
								m_worldManager.sceneManager.defaultScene = sname;
							else
								Debug.Log ("Current Scene is wrong!");
							break;
						}
					case "Player":
						{
							Player pc = m_worldManager.player;
							pc.xml_load (xReader);

							break;
						}
					case "Npc":
						{
							int id = Convert.ToInt32 (xReader.GetAttribute ("id"));
							// An id missing from `npcDict` throws, and the catch below turns that
							// into a false result.
							m_worldManager.characterManager.npcDict [id].xml_load (xReader);
						}
						break;
					case "Scene":
						{	
							//提取场景信息并保存
							lastSceneName = xReader.GetAttribute ("name");
							GameScene scene = m_worldManager.sceneManager.findSceneByObjName (lastSceneName);
							scene.xml_load (xReader);

							//创建新的临时数据并保存
							this.m_tempDatas [lastSceneName] = new TempData ();
						}
						break;
					case "Object":
						xml_loadObj(xReader,out lastObj,out lastObjName);
						//数据暂存
						m_tempDatas[lastSceneName].datas[lastObjName] = lastObj;
						break;
					// Any element name not handled here fails the whole load, so the nested
					// loaders must consume their own child elements.
					default:{
							xReader.Close ();
							return false;
						}
					}
				}
			}

		} catch (Exception e) {
			xReader.Close ();
			Debug.LogException (e);
			return false;
		}

		xReader.Close ();


		return true;
	}

	/// <summary>
	/// 保存obj对象到xml文件中
	/// </summary>
	/// <param name="xWrite">X write.</param>
	/// <param name="obj">Object.</param>
	/// <param name="objName">Object name.</param>
	private void xml_saveObj(XmlTextWriter xWrite,object obj,string objName) {



		xWrite.WriteAttributeString ("name", objName);
		// The type's full name is written so that loading can pick the serializer for it.
		xWrite.WriteAttributeString ("type",obj.GetType ().FullName);
		XmlSerializer xs = new XmlSerializer (obj.GetType ());
		if (xs != null) {
			xs.Serialize (xWrite, obj);
		}

	}

	/// <summary>
	/// 从xml文件中加载Obj
	/// </summary>
	/// <param name="xReader">X reader.</param>
	/// <param name="obj">Object.</param>
	/// <param name="objName">Object name.</param>
	private void xml_loadObj(XmlReader xReader,out object obj,out string objName) {
		obj = null;
		objName = xReader.GetAttribute ("name");
		string typeName = xReader.GetAttribute ("type");
		// `Type.GetType` resolves a bare full name only from the calling assembly or the core
		// library; otherwise it returns null and `obj` stays null.
		Type ty = Type.GetType (typeName);
		if (ty != null) {

			XmlSerializer xs = new XmlSerializer (ty);
			if (xs != null) {
				// Skips ahead to the serializer's root element, which is the first child of
				// Object.
				do {
					xReader.Read ();
				} while (xReader.NodeType != XmlNodeType.Element);
				try {
					obj = xs.Deserialize (xReader);
				} catch (Exception) {
					Debug.Log ("Obj Data is Failed! :" + ty.Name);
				}
			}
		}
	}

	private void xml_saveCharacter(XmlTextWriter xWrite,Player player) {

		xWrite.WriteAttributeString ("name", player.name);
		Transform trans = player.transform;
		// The direction comes from the sign of `localScale.x`.
		xWrite.WriteAttributeString("direction", trans.localScale.x > 0 ? "right" : "left" );
		xWrite.WriteAttributeString("x", (trans.position.x).ToString());
		xWrite.WriteAttributeString("y", (trans.position.y).ToString());
		xWrite.WriteAttributeString("z", (trans.position.z).ToString());
		// serialize character info
		XmlSerializer xs = new XmlSerializer (player.info.GetType ());
		xs.Serialize (xWrite, player.info);

		xs = new XmlSerializer (player.subInfo.GetType ());
		xs.Serialize (xWrite, player.subInfo);

		xWrite.WriteStartElement ("eventCount");
		xWrite.WriteAttributeString ("num", player.flagData.eventCount.Count.ToString());
		foreach (int key in player.flagData.eventCount.Keys) {
			xWrite.WriteStartElement ("event");
			xWrite.WriteAttributeString("id", key.ToString());
			xWrite.WriteAttributeString("count", player.flagData.eventCount[key].ToString());
			xWrite.WriteEndElement ();
		}
		xWrite.WriteEndElement ();
	}

	private void xml_loadCharacter(XmlReader xReader,ref Player player) {
		player.name = xReader.GetAttribute ("name");
		Transform trans = player.transform;
		//scale
		Vector3 pos = trans.localScale;
		// "right" keeps the current scale sign and anything else flips it, so the result depends
		// on the scale before loading.
		pos.x *= (xReader.GetAttribute ("direction") == "right")?1:-1;
		trans.localScale = pos;
		//pos
		pos = new Vector3 ();
		pos.x = Convert.ToSingle(xReader.GetAttribute ("x"));
		pos.y = Convert.ToSingle(xReader.GetAttribute ("y"));
		pos.z = Convert.ToSingle(xReader.GetAttribute ("z"));
		trans.position = pos;
		// deserialize character info
		XmlSerializer xs = new XmlSerializer (player.info.GetType ());
		// Expects the info element, then subInfo, then an eventCount element carrying "num"
		// followed by that many event children.
		do {
			xReader.Read ();
		} while(xReader.NodeType != XmlNodeType.Element);
		player.info = xs.Deserialize (xReader) as CharacterData;

		// deserialize character subinfo
		xs = new XmlSerializer (player.subInfo.GetType ());
		do {
			xReader.Read ();
		} while(xReader.NodeType != XmlNodeType.Element);
		player.subInfo = xs.Deserialize (xReader) as CharacterSubData;
		while (xReader.Read ()) {
			if (xReader.NodeType == XmlNodeType.Element) {
				// A missing "num" attribute converts to 0, so no events are read.
				int numEC = Convert.ToInt32 (xReader.GetAttribute ("num"));
				for (int i = 0; i < numEC; ++i) {
					do {
						xReader.Read ();
					} while(xReader.NodeType != XmlNodeType.Element);
					// Each id's count is overwritten, and entries already in the dictionary that
					// the file does not list are kept.
					player.flagData.eventCount [Convert.ToInt32 (xReader.GetAttribute ("id"))] = Convert.ToInt32 (xReader.GetAttribute("count"));
				}
				break;
			}
		}

	}
}
