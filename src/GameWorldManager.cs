/*
 * Runs the game world as a singleton: in-game clock, world light, background music and season and
 * year notices. The host calls update with real seconds. Unless the game is paused, an aside is
 * open or an event runs, update scales them to game seconds and passes them to onGameTimeUpdate.
 * That method advances GameTime first, then the event, character and scene managers, light and
 * music. GameTime keeps one seconds counter and derives every calendar unit from it. On season
 * changes it calls back into the singleton set in Awake to open the season aside. resetGameData
 * seeds the clock, the player and the NPCs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class GameWorldManager:MonoBehaviour {
	
	
	/// <summary>
	/// Serialized settings read by update and by the time, light and audio code. The durations
	/// below are in seconds of the GameTime clock, e.g. event_CDTime 3600 is one game hour.
	/// </summary>
	[Serializable]
	public class SystemConfig
	{
		public bool pause;
        public bool player_ActLock;
        public bool ui_speedUpBottom;
        /// <summary>
        /// Game seconds per real second at normal speed; update switches to gameSpeedUpUnit once
        /// rate_gameTime exceeds 1.
        /// </summary>
        public float ratio_gameTimeToReal = 60f;
		/// <summary>
		/// Days per season, copied into GameTime on every update; with 1, a year is four days, or
		/// 345600 seconds.
		/// </summary>
		public int ratio_dayToSeason = 1;
		public float rate_gameTime = 1f;
        public float react_actSayChance = 30f;
        public float react_actCycleSayChance = 2f;        
		public float event_CDTime = (60f * 60f);
        public float changeSceneCostTime = (60f * 30f);
        public int character2ndFaceAge = 12;
        public float characterTalkDist = 3f;
        public float characterTalkSpeed = 0.15f;
        public float characterTalkMinTime = 0.5f;       
        public float audio_rangeMin = 4f;
        public float audio_rangeMax = 8f;
        public float audio_fadeOutTime = 0.5f;
        public float audio_BgmVolume = 1f;
        public float audio_SoundEffectVolume = 1f;
        public float ui_zoomRate = 1f;
        public bool ui_newGameGuide = true;
        public float horizon_zoomRate = 1f;
        public float goods_actGroupAngle = 160;
        public float goods_actGroupRadius = 300;
        public float goods_actGroupSpacing = 130;
        /// <summary>
        /// Clock value for resetGameData: 6*3600 + 12*60 = 22320 seconds, which reads as 06:12 on
        /// the first day.
        /// </summary>
        public float gameInitTime = (60f * 60f * 6f + 60f * 12f);
        public float gameSpeedUpUnit = 60f;
        public float gameTimeMinSpeedUp = 10f;
        public float gameTimeMaxSpeedUp = 60f;       
        public uint gameAnimMinSpeedUp = 5;
        public uint gameAnimMaxSpeedUp = 10;
        public float maxLightValue = 0.85f;
        bool _speedUpLock;
        /// <summary>
        /// Turning the lock on also drops rate_gameTime back to 1, so a running speed-up stops at
        /// once.
        /// </summary>
        public bool speedUpLock
        {
            set
            {
                _speedUpLock = value;
                if (_speedUpLock)
                    rate_gameTime = 1.0f;
            }
            get
            {
                return _speedUpLock;
            }
        }        
	}

    [Serializable]
    public class GameTime
    {

        /// <summary>
        /// The single stored time value in seconds; year, season, day, hour, minute and second are
        /// all computed from it.
        /// </summary>
        private double _secTimer;        
        private int _yearBuffer;
        private int _seasonBuffer;
        private int _ratio_dayToSeason = 1;

        public delegate void onMinuteChanged(int addMinute);
        event onMinuteChanged _onMinuteChangedEvent;
        public delegate void onHourChanged(int addHour);
        event onHourChanged _onHourChangedEvent;
        public delegate void onDayChanged(int addDay);
        event onDayChanged _onDayChangedEvent;
        public delegate void onSeasonChanged(int addSeason);
        event onSeasonChanged _onSeasonChangedEvent;
        public delegate void onYearChanged(int addYear);
        event onYearChanged _onYearChangedEvent;
        
        /// <summary>
        /// Listener called when the clock crosses its minuteKey, the minute of the day as
        /// hour*60+minute in 0..1439.
        /// </summary>
        public interface IGameTimeListener
        {
            int minuteKey { get; }
            bool newGameActivate { get; }
            void onTime(int addMinute);
        }
        
        /// <summary>
        /// One bucket per minute of the day; a bucket stays null until addListener first fills it.
        /// </summary>
        List<IGameTimeListener>[] _listeners = new List<IGameTimeListener>[24 * 60];

        public void registerMinuteChangedEvent(onMinuteChanged minute)
        {
            _onMinuteChangedEvent += minute;
        }
        public void registerHourChangedEvent(onHourChanged hour)
        {
            _onHourChangedEvent += hour;
        }
        public void registerDayChangedEvent(onDayChanged day)
        {
            _onDayChangedEvent += day;
        }
        public void registerSeasonChangedEvent(onSeasonChanged season)
        {
            _onSeasonChangedEvent += season;
        }
        public void registerYearChangedEvent(onYearChanged year)
        {
            _onYearChangedEvent += year;
        }

        public void releaseMinuteChangedEvent(onMinuteChanged minute)
        {
            _onMinuteChangedEvent -= minute;
        }
        public void releaseHourChangedEvent(onHourChanged hour)
        {
            _onHourChangedEvent -= hour;
        }
        public void releaseDayChangedEvent(onDayChanged day)
        {
            _onDayChangedEvent -= day;
        }
        public void releaseSeasonChangedEvent(onSeasonChanged season)
        {
            _onSeasonChangedEvent -= season;
        }
        public void releaseYearChangedEvent(onYearChanged year)
        {
            _onYearChangedEvent -= year;
        }

        /// <summary>
        /// minuteKey must be in 0..1439 or the array index throws; a listener added twice is called
        /// twice.
        /// </summary>
        public void addListener(IGameTimeListener lis)
        {
            if (_listeners[lis.minuteKey] == null)
                _listeners[lis.minuteKey] = new List<IGameTimeListener>();
            _listeners[lis.minuteKey].Add(lis);
        }

        public int year
        {
            // Seconds per year are 86400 * days-per-season * 4, so a changed ratio reinterprets
            // the existing counter.
            get { return (int)(_secTimer / (60 * 60 * 24 * _ratio_dayToSeason * 4)); }
            set
            {
                int offset = value - year;
                if (offset == 0) return;
                // The unit setters move the counter by whole units through update, so every change
                // event fires as if that time had passed; e.g. setting hour from 6 to 8 adds 7200
                // seconds.
                update(offset * 60 * 60 * 24 * _ratio_dayToSeason * 4);
            }
        }
        public int season
        {
            get { return (int)(_secTimer / (60 * 60 * 24 * _ratio_dayToSeason)) % 4; }
            set
            {
                int offset = value - season;
                if (offset == 0) return;
                update(offset * 60 * 60 * 24 * _ratio_dayToSeason);
            }
        }

        public int day
        {
            // Day within the current season, 0 to ratio-1; with ratio 1 it is always 0.
            get { return (int)(_secTimer / (60 * 60 * 24)) % _ratio_dayToSeason; }
            set
            {
                int offset = value - day;
                if (offset == 0) return;
                update(offset * 60 * 60 * 24);
            }
        }

        public int hour
        {
            get { return (int)(_secTimer / (60 * 60)) % 24; }
            set
            {
                int offset = value - hour;
                if (offset == 0) return;
                update(offset * 60 * 60);
            }
        }
        public int minute
        {
            get { return (int)(_secTimer / 60) % 60; }
            set
            {
                int offset = value - minute;
                if (offset == 0) return;
                update(offset * 60);
            }
        }
        public int second
        {
            get { return (int)_secTimer % 60; }
            set
            {
                int offset = value - second;
                if (offset == 0) return;
                update(offset);
            }
        }

        /// <summary>
        /// Reads every unit before and after the step, then turns the differences into total
        /// elapsed counts per unit, carrying each larger unit down into the next smaller one.
        /// </summary>
        public void update(float deltaTime)
        {
            int oldYear = year;
            int oldSeason = season;
            int oldDay = day;
            int oldHour = hour;
            int oldMinute = minute;

            int daySum = 0;

            _secTimer += deltaTime;
                        
            bool yearChanged = false;
            bool seasonChanged = false;
            int yDelta = 0;
            int sDelta = 0;
            int dDelta = 0;
            int hDelta = 0;
            int mDelta = 0;

            int newYear = year;
            int newSeason = season;
            int newDay = day;
            int newHour = hour;
            int newMinute = minute;

            if (oldYear != newYear)
            {
                yearChanged = true;
                yDelta = daySum = newYear - oldYear;
                _yearBuffer += yDelta;                
            }         
            // daySum carries the larger unit's total down. Example with ratio 1, from 23:59 to
            // 00:00 of the next season: season 1, day 1*1+0-0 = 1, hour 1*24+0-23 = 1, minute
            // 1*60+0-59 = 1.
            if (daySum > 0 || oldSeason != newSeason)
            {
                seasonChanged = true;
                int sdelta = daySum > 0 ? daySum * 4 + newSeason - oldSeason : newSeason - oldSeason;                
                daySum = sdelta;
                sDelta = sdelta;
                _seasonBuffer += sDelta;
            }  
            if (daySum > 0 || oldDay != newDay)
            {
                int nd = daySum > 0 ? (daySum * _ratio_dayToSeason + newDay - oldDay) : (newDay - oldDay);
                daySum = nd;
                dDelta = nd;                
            }
            if (daySum > 0 || oldHour != newHour)
            {
                int nh = daySum > 0 ? daySum * 24 + newHour - oldHour : newHour - oldHour;
                daySum = nh;
                hDelta = nh;
            }         
            if (daySum > 0 || oldMinute != newMinute)
            {
                int nm = daySum > 0 ? daySum * 60 + newMinute - oldMinute : newMinute - oldMinute;
                daySum = nm;
                mDelta = nm;
            }
                         
            // Per-minute listeners run before the minute event, followed by the hour, day, season
            // and year events in that order.
            if (mDelta != 0)
            {
                _onMinuteChanged(newHour, newMinute, mDelta);

                if (_onMinuteChangedEvent != null)
                    _onMinuteChangedEvent(mDelta);              
            }
            if (hDelta != 0)
            {
                if (_onHourChangedEvent != null)
                    _onHourChangedEvent(hDelta);
            }
            if (dDelta != 0)
            {
                if (_onDayChangedEvent != null)
                    _onDayChangedEvent(dDelta);             
            }
            if (seasonChanged)
            {
                if (_onSeasonChangedEvent != null)
                    _onSeasonChangedEvent(sDelta);

                if(yearChanged)
                {
                    if(_onYearChangedEvent != null)
                        _onYearChangedEvent(yDelta);
                    // Relies on the GameWorldManager singleton existing whenever a season boundary
                    // is crossed.
                    GameWorldManager.instance.onSeasonYearChanged(true);
                }
                else
                {
                    GameWorldManager.instance.onSeasonYearChanged(false);
                }
                
            }
        }

        void _onMinuteChanged(int newHour,int newMinute ,int addMinute)
        {
            // First minute slot after the previous time. Example: at 00:01 after a 3-minute step
            // it is 1-3+1 = -1, wrapped to 1439, and the loop then visits slots 1439, 0 and 1.
            int minNum = newHour * 60 + newMinute -addMinute + 1;

            if(minNum<0)
            {
                int offset = (-minNum) % _listeners.Length;
                minNum = _listeners.Length - offset;
            }            

            for (int i = 0; i < addMinute; ++i)
            {
                int index = minNum + i;
                if (index == _listeners.Length)
                {
                    index = 0;
                    // Rebases the start so the remaining iterations continue from slot 0.
                    minNum = -i;
                }
                    
                List<IGameTimeListener> lst = _listeners[index];
                if (lst != null)
                {
                    foreach (IGameTimeListener lis in lst)
                        lis.onTime(addMinute);
                }
            }
        }

        /// <summary>
        /// Sets the counter directly, so no change events fire.
        /// </summary>
        public void reset(double secTimer = 0)
        {
            _secTimer = secTimer;
        }

        public void setDayToSeasonRatio(int r)
        {
            _ratio_dayToSeason = r;
        }
        public void onGameStart(bool isNewGame)
        {
                        
        }
        /// <summary>
        /// Empties and drops every minute bucket so listeners of the ended game are not called
        /// again.
        /// </summary>
        public void onGameEnded()
        {
            for(int i = 0;i<_listeners.Length;++i)
            {
                if (_listeners[i] != null)
                    _listeners[i].Clear();
                _listeners[i] = null;
                
            }
        }

    }


	/// <summary>
	/// Set in Awake and read through instance, including by GameTime.update.
	/// </summary>
	static GameWorldManager m_instance;

	public SystemConfig system;
	public GameTime gameTime;
    public GameEventManager eventManager = new GameEventManager();
	public GameSceneManager sceneManager;
	public GameCharacterManager characterManager;	
	public Light worldLight;	
	Player m_player;	

    int m_oldYear;
    float m_gameTimeSecTimer;
	float m_gameDeltaTime;
    GameAside m_timeChangeAside;
    bool m_needUpdateTimeChangedAside;
    AudioPlayer m_lightAudio;
    List<TBL_Item> m_allItems = new List<TBL_Item>();

    bool m_sceneMakerMode;

    /// <summary>
    /// Count of open asides; while above zero update leaves the clock frozen, and closeTimeAside
    /// lowers it.
    /// </summary>
    int m_gameAsideCount;
    public int gameAsideCount { get { return m_gameAsideCount; } set { m_gameAsideCount = value; } }



    public float mainLightValue
    {
        get { return sceneManager.currentScene.lightManager.currentMainLightValue; }
    }

    public float worldLightValue
    {
        get { return worldLight.intensity; }
    }

    public List<TBL_Item> allItems
    {
        get { return m_allItems; }
    }

    public bool SceneMakerMode
    {
        get { return m_sceneMakerMode; }
        set { m_sceneMakerMode = value; }
    }

    public static GameWorldManager instance
	{
		get{return m_instance;}
	}

	public Player player
	{
		get{return m_player;}
	}

	public float gameDeltaTime
	{
		get { return m_gameDeltaTime; }
	}

    void Awake()
    {  
        m_instance = this;

        m_lightAudio = transform.FindChild("MainLightAudioPlayer").GetComponent<AudioPlayer>();
    }

    void Start()
    {
        
    }

    void Update()
    {
        // Keeps the light audio in step with the sound effect volume setting every frame.
        m_lightAudio.volumeSystemRate = system.audio_SoundEffectVolume;
    }
    
    /// <summary>
    /// Returns false and skips the remaining setup when scene data fails to load outside
    /// scene-maker mode or no Player component is found.
    /// </summary>
    public bool init()
    {
        if (!m_sceneMakerMode && !sceneManager.loadData())
        {
            Debug.LogError("Not found GameScene Data!!!");
            return false;
        }

        m_player = transform.FindChild("Player").GetComponent<Player>();

        if (m_player == null)
        {
            Debug.LogError("Not found player!!!");
            return false;
        }

        characterManager.init(this,m_player);
        sceneManager.registerSceneEvent(_beforeGameSceneChange, _onGameSceneChanged);
        eventManager.init();
        
        characterManager.setActive(false);

        // The item list leaves out items flagged DisableNpcStore and items with an empty name; it
        // stays empty in scene-maker mode.
        if(!SceneMakerMode)
        {
            Dictionary<int, TBL_Item> items = TableDataManager<TBL_Item>.instance.getTbls((int)TBL_Item.Type.Item);

            foreach (TBL_Item ti in items.Values)
            {
                if (!Func.IsSomeValueInMask(ti.Flag, (int)ITEM_FLAG.DisableNpcStore) && ti.Name != string.Empty)
                    m_allItems.Add(ti);
            }
        }

        return true;
    }

    public void update(float deltaTime)
    {
        // Copied before the pause check, so the ratio stays current even while time is frozen.
        gameTime.setDayToSeasonRatio(system.ratio_dayToSeason);

        if (system.pause || m_gameAsideCount>0 || eventManager.onEvent)
            return;

        float gameTimeRealSec = deltaTime * system.rate_gameTime;
        // Example: a 0.02 s frame at rate 1 with ratio 60 gives 1.2 game seconds; at rate 10 with
        // speed-up unit 60 it gives 0.02*10*60 = 12.
        float gameSec = (gameTimeRealSec * ((system.rate_gameTime > 1)?system.gameSpeedUpUnit:system.ratio_gameTimeToReal));

        // Characters receive speed-scaled real seconds here, and game seconds through
        // onGameTimeUpdate.
        characterManager.update(gameTimeRealSec);      
        onGameTimeUpdate(gameSec);
    }

    public void onGameTimeUpdate(float gameDeltaTime)
    {
        m_gameDeltaTime = gameDeltaTime;

        // The clock goes first so the light, music and scene updates below read the new hour and
        // minute.
        gameTime.update(gameDeltaTime);
        eventManager.update(gameDeltaTime);
        characterManager.onGameTimeUpdate(gameDeltaTime);

        _updateLight();
        _updateBgm();

        sceneManager.currentScene.update(gameDeltaTime);
        sceneManager.onGameTimeUpdate(gameDeltaTime);
    }

    public void onSeasonYearChanged(bool yearChanged)
    {
        m_needUpdateTimeChangedAside = true;
        // Creates a new aside on every season change; closeTimeAside destroys it.
        m_timeChangeAside = PrefabFactory.instance.create<GameAside>(DataPathManager.resPrefabLoadPath + "Aside/TimeUpdateAside");

        string[] asideTitles = new string[]{"春","夏","秋","冬"};
        // Title picked from the four entries by season 0..3.
        m_timeChangeAside.setText(0, 0, asideTitles[gameTime.season]);

        string buffValue = string.Empty;

        // Buff row: names of buffs flagged gameAside, one per line.
        foreach(Buff buff in player.buffController.buffs)
        {
            if (Func.IsSomeValueInMask(buff.data.Flag, (int)BUFF_FLAG.gameAside))
            {
                if (!string.IsNullOrEmpty(buffValue)) buffValue += '\n';
                buffValue += buff.data.Name;
            }                
        }

        m_timeChangeAside.setText(0, 1, buffValue);

        // Rows 2 and 3 are blanked first so a season-only change shows no age text.
        m_timeChangeAside.setText(0, 2, string.Empty);
        m_timeChangeAside.setText(0, 3, string.Empty);

        if (yearChanged)
        {
            m_timeChangeAside.setText(0, 2, "你" + player.info.Age + "岁了");
            Dictionary<int, TBL_HumanAgeRate> ageTBLs = TableDataManager<TBL_HumanAgeRate>.instance.getTbls();
            TBL_HumanAgeRate ageTbl;
            // The age row's second line appears only when the age table has an entry for the
            // truncated age.
            if (ageTBLs.TryGetValue((int)player.info.Age, out ageTbl))
            {
                m_timeChangeAside.setText(0, 3, ageTbl.AsideText);
            }
        }

        m_timeChangeAside.start();

    }

    public void closeTimeAside()
    {
        if(m_timeChangeAside != null)
        {
            m_timeChangeAside.destroy();
            m_timeChangeAside = null;

            --gameAsideCount;
        }
    }

    public void resetGameData()
    {
        system.speedUpLock = false;
        // The speed lock is released first, then the clock restarts at gameInitTime.
        gameTime.reset(system.gameInitTime);
        _resetPlayerInfo();
        _resetNpcInfo();        
    }

    public void _beforeGameSceneChange()
    {
    }

    public void onGameStart(bool isNewGame)
    {
        sceneManager.onGameStart(isNewGame);
        characterManager.onGameStart(isNewGame);
        gameTime.onGameStart(isNewGame);
    }

    public void onGameEnded()
    {
        sceneManager.onGameEnded();
        characterManager.onGameEnded();
        gameTime.onGameEnded();
    }

    void _resetNpcInfo()
    {
        foreach (Npc npc in characterManager.npcList)
        {
            npc.resetInfo();
            npc.info.EI = Func.RandomNumberExclusiveZero(100);
            npc.info.SN = Func.RandomNumberExclusiveZero(100);
            npc.info.FT = Func.RandomNumberExclusiveZero(100);
            npc.info.PJ = Func.RandomNumberExclusiveZero(100);
        }
    }

    void _sexOrientation(float gender)
    {
        // Range(0, 100) yields 0..99: 90% for 0..89, 6% for 90..95, 3% for 96..98 and 1% for 99.
        int rand = UnityEngine.Random.Range(0, 100);
        if (rand < 90)
        {
            if (m_player.info.Gender == 1)
            {
                m_player.info.MaleSex = 0;
                m_player.info.FemaleSex = 1;
            }
            else
            {
                m_player.info.MaleSex = 1;
                m_player.info.FemaleSex = 0;
            }
        }
        else if (rand >= 90 && rand < 96)
        {
            if (m_player.info.Gender == 1)
            {
                m_player.info.MaleSex = 1;
                m_player.info.FemaleSex = 0;
            }
            else
            {
                m_player.info.MaleSex = 0;
                m_player.info.FemaleSex = 1;
            }
        }
        else if (rand >= 96 && rand < 99)
        {
            m_player.info.MaleSex = 1;
            m_player.info.FemaleSex = 1;
        }
        else if (rand == 99)
        {
            m_player.info.MaleSex = 0;
            m_player.info.FemaleSex = 0;
        }
    }

    void _resetPlayerInfo()
    {
        m_player.resetInfo();
        m_player.cId = 1;
        m_player.faceAgeType = 0;
        m_player.info.Gender = Func.RandomNumberExclusiveZero(1);
        m_player.faceId = m_player.info.Gender == 1 ? 101 : 202;
        m_player.info.Age = 3f;
        m_player.info.Money = 0;
        m_player.info.EnergyRate = 100;
        m_player.info.EI = Func.RandomNumberExclusiveZero(100);
        m_player.info.SN = Func.RandomNumberExclusiveZero(100);
        m_player.info.FT = Func.RandomNumberExclusiveZero(100);
        m_player.info.PJ = Func.RandomNumberExclusiveZero(100);
        // zRandRate splits a 2600*zF budget between the two upper limits; e.g. 0.75 and 1.2 allow
        // up to 2340 Constitution and 780 Wisdom.
        float zF = UnityEngine.Random.Range(1f, 1.5f);
        float zRandRate = UnityEngine.Random.Range(0.2f, 1);
        m_player.info.Constitution = UnityEngine.Random.Range(0, 2600f * zRandRate * zF);
        m_player.info.Wisdom = UnityEngine.Random.Range(0, 2600f * (1 - zRandRate) * zF);
        // The integer Range overload excludes its maximum, giving 5000..10999 here and a salary of
        // 1..100 below.
        m_player.info.Charisma = UnityEngine.Random.Range(5000, 11000);

        m_player.info.Survival = Player.MaxSurvival;
        m_player.info.Hunger = 500;
        m_player.info.Sleep = 1000;
        m_player.info.Clean = 1000;
        m_player.info.EnvironmentNeed =1000;

        m_player.info.Happiness = Player.MaxHappiness;
        m_player.info.Amusement = 1000;
        m_player.info.Feeling = 500;
        m_player.info.Sexuality = 1000;

        _sexOrientation(m_player.info.Gender);

        m_player.info.Nutrition = 0;
        m_player.info.Z_Constitution = Func.RandomAptitude();
        m_player.info.Z_Wisdom = Func.RandomAptitude();
        m_player.info.Z_Charisma = Func.RandomAptitude();

        m_player.info.Nutrition = 100;

        m_player.subInfo.salary = UnityEngine.Random.Range(1, 101);

        // Salary bands 1..29, 30..69 and 70..100 each set a home id and add that id to the scene
        // list.
        if (m_player.subInfo.salary < 30)
        {
            m_player.subInfo.homeId = 1001;

            m_player.subInfo.sceneList.Add(1001);
        }
        else if (m_player.subInfo.salary < 70)
        {
            m_player.subInfo.homeId = 1002;

            m_player.subInfo.sceneList.Add(1002);
        }
        else
        {
            m_player.subInfo.homeId = 1003;

            m_player.subInfo.sceneList.Add(1003);
        }

        // Runs after the home id and scene list are filled in, and stores the name of the found
        // Home scene as the default scene.
        sceneManager.defaultScene = sceneManager.findScene(GameSceneManager.SceneType.Home,m_player).name;
    }

    public void _onGameSceneChanged()
    {        
        characterManager.onGameSceneChanged(sceneManager.currentScene);
    }

    public float getItemSellCost(ItemGoods ig)
    {
        // Sell price is 80% of the buy price rounded to one decimal; e.g. a buy price of 10 sells
        // for 8.
        float cost = getItemBuyCost(ig);
        return (float)Math.Round(cost * 0.8f,1);
    }

    /// <summary>
    /// Scales Cost by the remaining durability and lifetime fractions, each floored at 0.1, and
    /// averages them when both differ from 1. E.g. durability 50 of 100, no time limit, Cost 10,
    /// count 2: zDurability 0.5 and zTime 1, so the price is round(5, 1) * 2 = 10.
    /// </summary>
    public float getItemBuyCost(ItemGoods ig)
    {
        float zDurability = 1;
        if (ig.itemData.Durability > 0)
        {
            zDurability = ig.durability / ig.itemData.Durability;
            if (zDurability < 0.1f) zDurability = 0.1f;
        }

        float zTime = 1;
        if (ig.itemData.Time > 0)
        {
            zTime = ig.lifeTime / ig.itemData.Time;
            if (zTime < 0.1f) zTime = 0.1f;
        }

        float currentCost = 0;

        if (zDurability == 1f)
        {
            currentCost = (float)Math.Round(zTime * ig.itemData.Cost, 1) * ig.count;
        }
        else if (zTime == 1f)
        {
            currentCost = (float)Math.Round(zDurability * ig.itemData.Cost, 1) * ig.count;
        }
        else
        {
            currentCost = (float)Math.Round(zDurability * 0.5f * ig.itemData.Cost + zTime * 0.5f * ig.itemData.Cost, 1) * ig.count;
        }

        return currentCost;
    }

    public string getTimeRemainingText(float sec)
    {
        string strRet = string.Empty;
        // Seconds are cut to whole minutes; e.g. 90061 s is 1501 min, giving 1 day, 1 hour and 1
        // minute. Zero parts are left out, and anything under a minute gets the fallback text.
        int totalMin = (int)(sec / 60f);

        int day = totalMin / (24 * 60);
        totalMin = (totalMin % (24 * 60));

        int hour = totalMin / 60;
        totalMin = (totalMin % 60);

        int partMin = totalMin;

        if (day > 0) strRet += day.ToString() + "天";
        if (hour > 0) strRet += hour.ToString() + "时";
        if (partMin > 0) strRet += partMin.ToString() + "分";

        if (strRet == string.Empty) strRet = "<1分";

        return strRet;    
    }

    /// <summary>
    /// Inclusive window that may cross midnight. For 19:00 to 7:00 the end becomes 420+1440 = 1860,
    /// and at 02:00 now becomes 120+1440 = 1560, which lies inside.
    /// </summary>
    public bool inTimeRange(int fromHour,int fromMinute,int toHour,int toMinute)
    {
        int hour = gameTime.hour;
        int minute = gameTime.minute;

        int fromTotalMin = fromHour * 60 + fromMinute;
        int toTotalMin = toHour * 60 + toMinute;

        if (toTotalMin < fromTotalMin)
            toTotalMin += 24 * 60;

        int nowTotalMin = hour * 60 + minute;

        if (nowTotalMin < fromTotalMin)
            nowTotalMin += 24 * 60;

        if (nowTotalMin < fromTotalMin || nowTotalMin > toTotalMin)
            return false;
        else
            return true;
    }

    /// <summary>
    /// True when the clock is in the given hour and the target minute was reached during this step;
    /// e.g. at 10:05 after a 3-minute step, minutes 3, 4 and 5 match.
    /// </summary>
    public bool onTime(int addMinute,int hour,int minute)
    {
        if (gameTime.hour != hour)
            return false;
        else
        {
            if (gameTime.minute == minute)
                return true;
            else if(minute < gameTime.minute && minute > gameTime.minute - addMinute)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Same test as the clock-based overload, against a given hour and minute.
    /// </summary>
    public bool inTimeRange(int fromHour, int fromMinute, int toHour, int toMinute,int hour,int minute)
    {       
        int fromTotalMin = fromHour * 60 + fromMinute;
        int toTotalMin = toHour * 60 + toMinute;

        if (toTotalMin < fromTotalMin)
            toTotalMin += 24 * 60;

        int nowTotalMin = hour * 60 + minute;

        if (nowTotalMin < fromTotalMin)
            nowTotalMin += 24 * 60;

        if (nowTotalMin < fromTotalMin || nowTotalMin > toTotalMin)
            return false;
        else
            return true;
    }

    void _updateBgm()
    {
        // Track 1 from 19:00 to 07:00 inclusive, track 0 otherwise; this runs on every time step.
        if (inTimeRange(19,00,7,00))
        {
            MainGame.instance.playAudio(1);
        }
        else
        {
            MainGame.instance.playAudio(0);
        }
    }

    void _updateLight()
    {
        if(inTimeRange(4,00,21,00))
        {
            worldLight.intensity = _outdoorLightValue(4, 21);
        }
        else
        {
            worldLight.intensity = 0;
        }
    }

    /// <summary>
    /// Half a sine across the window: at 12:30 in 4..21, v = 8.5/17 = 0.5 and the result is the
    /// full maxLightValue, falling to 0 at both ends.
    /// </summary>
    float _outdoorLightValue(float from,float to)
    {        
        float nowMin = gameTime.hour - from + (float)gameTime.minute / 60;
        float allMin = to - from;

        float v = nowMin / allMin;
        return Mathf.Sin(v * Mathf.PI) * system.maxLightValue;
    }

    public void playLightAudio()
    {
        m_lightAudio.playAudio(0);
    }

    public void onGameDataLoaded()
    {
        m_oldYear = gameTime.year;
    }    
}
