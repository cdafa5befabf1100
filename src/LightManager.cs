/*
 * Gathers the child lights into groups by their group number when a game starts, switches every
 * one of them off, then links each configured switch to its group and registers it with the game
 * clock. A registered switch sets its whole group on or off when its minute key comes up.
 * Per-frame game time is forwarded to every light. The lit groups can be read or restored as a
 * comma-separated list of group numbers. `init` must run first, because it creates the main light,
 * and `onGameEnded` empties the groups so the next `onGameStart` does not add each light a second
 * time.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// 路灯光源管理
/// </summary>
public class LightManager : MonoBehaviour {
	/// <summary>
	/// 主光源
	/// </summary>
	private LightController m_mainLight;

	private GameScene m_scene;
	/// <summary>
	/// 主灯光光照强度
	/// </summary>
	public float mainLightValue = 0.7f;
	public List<LightSwitch> lightSwitches = new List<LightSwitch> ();
	/// <summary>
	/// 分组光源字典
	/// </summary>
	private Dictionary<int,List<LightController>> m_lightDict = new Dictionary<int, List<LightController>> ();
	/// <summary>
	/// 所有光源列表
	/// </summary>
	private List<LightController> m_lightList = new List<LightController> ();
	/// <summary>
	/// 获取当前主光源的亮度
	/// </summary>
	/// <value>The current main light value.</value>
	public float currentMainLightValue {
		get{
			// Gives 0 while the main light is disabled, whatever intensity it holds; it needs
			// `init` to have assigned `m_mainLight`.
			return m_mainLight.gameLight.enabled ? m_mainLight.gameLight.intensity : 0;
		}
	}

	/// <summary>
	/// 当前可见光源数据，数据格式：分组序号x,分组序号x,...
	/// </summary>
	/// <value>The power on light data.</value>
	public string powerOnLightData{
		get{ 
			string temp = string.Empty;
			// Only the first light of each group is checked, because switches and the setter
			// always change a whole group together; with groups 1 and 3 lit the result is "1,3,"
			// with a trailing comma, in dictionary order.
			foreach (int akey in m_lightDict.Keys) {
				if (m_lightDict[akey][0].gameLight.enabled)
					temp += akey + ",";
			}
			return temp;
		}
		set{ 
			if (value == null ||value == string.Empty) {
				return;
			}
			// RemoveEmptyEntries drops the trailing comma, so "1,3," gives "1" and "3"; a
			// non-numeric entry makes `Convert.ToInt32` throw.
			string[] temps = value.Split(new char[]{ ',' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (var item in temps) {
				int idx = Convert.ToInt32 (item);
				// Unknown group numbers are ignored, and groups that are not listed keep their
				// current state, since this only turns groups on.
				if (m_lightDict.ContainsKey (idx)) {
					foreach (var light in m_lightDict[idx]) {
						light.gameLight.enabled = true;
					}
				}

			}
		}
	}

	/// <summary>
	/// 初始化管理器
	/// </summary>
	public bool init() {
		// The GameScene on the same object supplies the scene id that each switch is given.
		m_scene = GetComponent<GameScene> ();

		//创建主光源
		m_mainLight = PrefabFactory.instance.create<LightController>(DataPathManager.resPrefabLoadPath+"GameElement/MainLight");
		m_mainLight.transform.SetParent(transform);
		m_mainLight.lightValue = mainLightValue;

		return true;
	}

	public void onGameStart() {
		//找到所有有关光源并分类
		GameWorldManager.GameTime gt = GameWorldManager.instance.gameTime;
		// The main light from `init` is parented under this transform, so it is gathered here too
		// when it is active.
		var lights = GetComponentsInChildren<LightController> ();
		foreach (var light in lights) {
			// Groups are created on first use, so every list holds at least one light; the getter
			// relies on this when it reads index 0.
			if (!m_lightDict.ContainsKey (light.groupId)) {
				m_lightDict [light.groupId] = new List<LightController> ();
			}
			// Every light starts off, and only a switch or the `powerOnLightData` setter turns it
			// back on.
			light.gameLight.enabled = false;
			m_lightDict [light.groupId].Add (light);
			m_lightList.Add (light);
		}
		foreach (var ls in lightSwitches) {
			// A switch whose group has no light is never initialised or registered, so it never
			// fires.
			if (!m_lightDict.ContainsKey (ls.groupId))
				continue;
			ls.init (m_lightDict [ls.groupId]);
			// The scene id is set so that `onTime` plays a sound only when this scene is the one
			// being shown.
			ls.sceneId = m_scene.sceneID;
			gt.addListener (ls);
		}
	}
	/// <summary>
	/// 游戏结束调用
	/// </summary>
	public void onGameEnded() {
		// `onGameStart` appends without clearing, so this must run between games.
		m_lightDict.Clear ();
		m_lightList.Clear ();
	}

	public void onGameTimeUpdate(float gameDeltaTime) {
		foreach (var light in m_lightList) {
			light.onGameTimeUpdate (gameDeltaTime);
		}
	}

	public void onMinuteChanged(int addMinute) {

	}

	[Serializable]
	public class LightSwitch:GameWorldManager.GameTime.IGameTimeListener{
		/// <summary>
		/// 光源组序号
		/// </summary>
		public int groupId;

		/// <summary>
		/// 触发时间小时
		/// </summary>
		public int hour;

		/// <summary>
		/// 出发时间分钟
		/// </summary>
		public int minute;

		/// <summary>
		/// 开关
		/// </summary>
		public bool turnOn;

		/// <summary>
		/// 场景编号
		/// </summary>
		[HideInInspector]
		public int sceneId;

		/// <summary>
		/// 对应的光源数组
		/// </summary>
		[HideInInspector]
		public List<LightController> lightList;

		/// <summary>
		/// 检查时间点，通过小时和分钟计算而得
		/// </summary>
		private int m_minuteKey;

		/// <summary>
		/// 初始化控制器
		/// </summary>
		/// <param name="lights">Lights.</param>
		public void init(List<LightController> lights) {
			this.lightList = lights;
			// The trigger time is stored as minutes since midnight: hour 18 and minute 30 give
			// 1110.
			m_minuteKey = this.hour * 60 + this.minute;
		}

		#region 实现IGameTimeListener接口
		/// <summary>
		/// Gets the minute key.
		/// </summary>
		/// <value>The minute key.</value>
		public int minuteKey {
			get { 
				return m_minuteKey;
			}
		}

		public bool newGameActivate{
			get { 
				return false;
			}
		}

		public void onTime(int addMinute) {
			// A switch does nothing until `init` has bound it to a non-empty group.
			if (lightList == null || lightList.Count == 0)
				return;
			GameWorldManager gw = GameWorldManager.instance;
			if (gw.sceneManager.currentScene.sceneID == sceneId) {
				// The sound plays only in the current scene, and only when the group's state
				// actually changes, with the first light standing for the whole group.
				if (lightList [0].gameLight.enabled != turnOn)
					gw.playLightAudio ();
			}
			foreach (var item in lightList) {
				item.gameLight.enabled = turnOn;
			}
		}


		#endregion
	}
}
