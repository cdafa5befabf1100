/*
 * Queues requests for events aimed at the local player, picks one per update by priority and then
 * by weighted chance, builds its prefab and ending results from table data, and tears it down when
 * the ending frame is clicked. pushEvent fills an ID pool and a per-ID cooldown flag. update
 * resolves them through FilterPriority and FilterProportion, and _triggerEvent then runs
 * _createEvent, _reviseAttributeAndSetEndingText and _onEventEnter in that order. locked blocks
 * new triggers until _onEndingFrameClicked calls _onEventLeave. The public list helpers merge
 * candidate ID lists and filter them against a Player's conditions and trigger counts.
 */
using System.Collections.Generic;
using System;

public class GameEventManager
{
    /// <summary>
    /// Set when an event is entered and cleared when it is left; while true, _triggerEvent refuses,
    /// so an active event is never replaced by another.
    /// </summary>
    public bool locked;
    public GameEvent m_currentEvent;
    /// <summary>
    /// Seconds of cooldown left, counted down in update and clamped at 0; only a positive value
    /// makes pushEvent refuse requests that honour the cooldown.
    /// </summary>
    float m_cdTimer;
    Player m_currentTarget;
    bool m_onEvent;
    /// <summary>
    /// Filled by init with the TBL_Event rows for which Func.IsSomeValueInMask(ShowType, 1) holds.
    /// </summary>
    List<TBL_Event> m_randomEventList = new List<TBL_Event>();
    /// <summary>
    /// IDs pushed since the last update. Duplicates are kept, and each entry's Proportion is summed
    /// in FilterProportion, so an ID pushed twice gets double weight.
    /// </summary>
    List<int> m_eventPool = new List<int>();
    /// <summary>
    /// Keyed by event ID, so a later push of the same ID overwrites its flag. Only the flag of the
    /// chosen ID decides whether triggering restarts the cooldown.
    /// </summary>
    Dictionary<int,bool> m_eventCDPool = new Dictionary<int,bool>();

    public GameEventManager()
    {

    }

    public bool onEvent { get { return m_onEvent; } }

    public void init()
    {
        var dic = TableDataManager<TBL_Event>.instance.getTbls(0);
        if (dic != null)
        {
            foreach(var v in dic.Values)
            {
                if (Func.IsSomeValueInMask(v.ShowType, 1))
                {
                    m_randomEventList.Add(v);
                }
            }
        }
    }

    public void update(float gameDeltaTime)
    {
        if (m_eventPool.Count > 0)
        {
            // The whole batch collapses to one event. Both pools are then cleared, so every other
            // request is dropped, and so is the chosen one if _triggerEvent refuses it.
            var eventIds = FilterPriority(m_eventPool);
            var id = FilterProportion(eventIds);
            _triggerEvent(TableDataManager<TBL_Event>.instance.getTbls(0)[id], GameWorldManager.instance.player, m_eventCDPool[id]);
            m_eventPool.Clear();
            m_eventCDPool.Clear();
        }
        // The cooldown runs on game delta time, so it only advances when the caller passes a
        // nonzero delta.
        if(m_cdTimer > 0)
        {
            m_cdTimer -= gameDeltaTime;
            if(m_cdTimer <= 0)
            {
                m_cdTimer = 0;
            }
        }
    }

    /// <summary>
    /// Returning true only means the ID was queued; the trigger happens on the next update. Passing
    /// cd = false skips the cooldown check and, if this ID is picked, leaves the timer unchanged.
    /// </summary>
    public bool pushEvent(int idx,Player target,bool cd = true)
    {
        if (cd && m_cdTimer > 0)
        {
            return false;
        }
        if(target != GameWorldManager.instance.player)
        {
            return false;
        }
        var dic = TableDataManager<TBL_Event>.instance.getTbls(0);
        if(!dic.ContainsKey(idx))
        {
            UnityEngine.Debug.LogFormat("Not found EventData! ID:{0}.",idx);
            return false;
        }
        m_eventPool.Add(idx);
        m_eventCDPool[idx] = cd;
        return true;
    }

    /// <summary>
    /// The flags are set after onEnter. A non-empty Icon is passed to the target's think with 0f.
    /// </summary>
    void _onEventEnter(Player target)
    {
        m_currentTarget = target;
        m_currentEvent.onEnter(target);
        m_onEvent = true;
        locked = true;
        if (m_currentEvent.data.Icon != string.Empty)
        {
            m_currentTarget.think(m_currentEvent.data.Icon, 0f);
        }
    }

    /// <summary>
    /// Assets are released through PrefabFactory before the references are cleared. After this,
    /// _triggerEvent accepts new events again.
    /// </summary>
    void _onEventLeave()
    {
        locked = false;
        m_onEvent = false;
        PrefabFactory.instance.releaseAssets();
        m_currentEvent = null;
        m_currentTarget = null;
    }

    /// <summary>
    /// The steps run in this order: create the prefab, start the cooldown, attach the row, add the
    /// results, then enter. The cooldown starts only after creation succeeds. data must be set
    /// before _onEventEnter, which reads data.Icon.
    /// </summary>
    bool _triggerEvent(TBL_Event ed, Player target, bool cd)
    {
        if(locked)
        {
            return false;
        }

        if(!_createEvent(ed))
        {
            return false;
        }

        if(cd)
        {
            m_cdTimer = GameWorldManager.instance.system.event_CDTime;
        }
        m_currentEvent.data = ed;

        _reviseAttributeAndSetEndingText(ed, target);

        _onEventEnter(target);
        return true;
    }

    bool _createEvent(TBL_Event ed)
    {
        m_currentEvent = PrefabFactory.instance.create<GameEvent>(DataPathManager.resPrefabLoadPath + "GameElement/GameEvent");
        if(m_currentEvent == null)
        {
            return false;
        }
        // The SpriteRenderer prefab is instantiated only to copy its sprite, and its object is
        // destroyed once the sprite is taken. If it is missing, the event object is destroyed and
        // m_currentEvent is left null.
        var img = PrefabFactory.instance.create<UnityEngine.SpriteRenderer>(DataPathManager.resPrefabLoadPath + "Sprites/Event/" + ed.ImageName);
        if(img == null)
        {
            UnityEngine.Object.DestroyImmediate(m_currentEvent.gameObject);
            m_currentEvent = null;
            return false;
        }
        m_currentEvent.mainImage = img.sprite;
        m_currentEvent.mainTitle = ed.Name;
        m_currentEvent.mainText = ed.MainText;
        // An empty Author leaves the prefab's own value in place.
        if(ed.Author != string.Empty)
        {
            m_currentEvent.Author = ed.Author;
        }
        // Clicks are wired on both UI groups; clicking the ending group is what closes the event.
        var e = m_currentEvent.uiMainGroup.GetComponent<UnityEngine.EventSystems.EventTrigger>();
        Func.addListenerToEventTrigger(e, _onMainFrameClicked, UnityEngine.EventSystems.EventTriggerType.PointerClick);
        e = m_currentEvent.uiEndingGroup.GetComponent<UnityEngine.EventSystems.EventTrigger>();
        Func.addListenerToEventTrigger(e, _onEndingFrameClicked, UnityEngine.EventSystems.EventTriggerType.PointerClick);
        UnityEngine.Object.DestroyImmediate(img.gameObject);
        return true;
    }

    void _onMainFrameClicked(UnityEngine.EventSystems.BaseEventData data)
    {

    }

    /// <summary>
    /// The event is told about the click first, then its object is destroyed, and only then does
    /// _onEventLeave release assets and clear locked.
    /// </summary>
    void _onEndingFrameClicked(UnityEngine.EventSystems.BaseEventData data)
    {
        m_currentEvent.onEndingTextClicked();
        UnityEngine.Object.DestroyImmediate(m_currentEvent.gameObject);
        _onEventLeave();
    }

	/// <summary>
	/// Appends the non-zero entries among EventId0 to EventId14 of the TBL_EventList row to
	/// BaseEventList, in field order, and returns that same list object. An ID of 0 returns it
	/// unchanged, and an ID with no row throws KeyNotFoundException from the dictionary indexer.
	/// </summary>
	public List<int>	AddEventListDataToList(List<int> BaseEventList, int EventListDataMainId)
	{
		if(EventListDataMainId == 0)
		{
			return BaseEventList;
		}
		Dictionary<int, TBL_EventList> EventList = TableDataManager<TBL_EventList>.instance.getTbls(0);
		List<int> EventIdList_Temp = new List<int>
		{
			EventList[EventListDataMainId].EventId0,
			EventList[EventListDataMainId].EventId1,
			EventList[EventListDataMainId].EventId2,
			EventList[EventListDataMainId].EventId3,
			EventList[EventListDataMainId].EventId4, 
			EventList[EventListDataMainId].EventId5,
			EventList[EventListDataMainId].EventId6, 
			EventList[EventListDataMainId].EventId7,
			EventList[EventListDataMainId].EventId8, 
			EventList[EventListDataMainId].EventId9,
            EventList[EventListDataMainId].EventId10,
            EventList[EventListDataMainId].EventId11,
            EventList[EventListDataMainId].EventId12,
            EventList[EventListDataMainId].EventId13,
            EventList[EventListDataMainId].EventId14,
        };
		EventIdList_Temp = Func.RemoveAllZeroFromIntList(EventIdList_Temp);
		for(int i = 0; i < EventIdList_Temp.Count; i++)
		{
			BaseEventList.Add(EventIdList_Temp[i]);
		}
		return BaseEventList;
	}

	/// <summary>
	/// An ID is kept if its ConId is empty or if any one of its ';'-separated condition IDs passes
	/// CheckCondition(id, 1). For example, "12;;40" yields [12, 40] and passes if either check
	/// passes. IDs missing from the table are logged and dropped.
	/// </summary>
	public List<int> FilterCondition(List<int> EventId, Player character)
	{
		List<int> FilteredEventId = new List<int>();
		Dictionary<int, TBL_Event> EventList = TableDataManager<TBL_Event>.instance.getTbls(0);
		for(int i = 0; i < EventId.Count; i++)
		{
			if(!EventList.ContainsKey(EventId[i]))
			{
				UnityEngine.Debug.LogWarning("Not Found TBL_Event! ID:" + EventId[i]);
				continue;
			}
			string EventCon = EventList[EventId[i]].ConId;
			if(EventCon == string.Empty)
			{
				FilteredEventId.Add(EventId[i]);
				continue;
			}
			string[] FilterConId = EventCon.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			List<int> FilterConIdList = new List<int>();
			if(FilterConId != null)
			{
				foreach(string st in FilterConId)
				{
					// Convert.ToInt32 throws on a non-numeric piece, which aborts the whole
					// filter.
					FilterConIdList.Add(Convert.ToInt32(st));
				}
			}
			for(int j = 0; j < FilterConIdList.Count; j++)
			{
				if(character.CheckCondition(FilterConIdList[j], 1))
				{
					FilteredEventId.Add(EventId[i]);
					break;
				}
			}
		}
		return FilteredEventId;
	}

    /// <summary>
    /// A TriggerTime of 0 means no limit. Otherwise an ID is kept while its recorded count is below
    /// TriggerTime: with TriggerTime 2, counts 0 and 1 keep it and 2 drops it. The count is looked
    /// up by the row's EventId field, which is also the key _reviseAttributeAndSetEndingText
    /// increments.
    /// </summary>
    public List<int> FilterTriggerTime(List<int> EventId, Player character)
    {
        List<int> FilteredEventId = new List<int>();
        Dictionary<int, TBL_Event> EventList = TableDataManager<TBL_Event>.instance.getTbls(0);
        for (int i = 0; i < EventId.Count; i++)
        {
            if (EventList[EventId[i]].TriggerTime == 0)
            {
                FilteredEventId.Add(EventId[i]);
                continue;
            }
            if (character.flagData.eventCount.ContainsKey(EventList[EventId[i]].EventId))
            {
                if(character.flagData.eventCount[EventList[EventId[i]].EventId] >= EventList[EventId[i]].TriggerTime)
                {
                    continue;
                }
            }
            FilteredEventId.Add(EventId[i]);
        }
        return FilteredEventId;
    }

	/// <summary>
	/// Keeps every ID whose Priority equals the highest one, in input order; priorities [3, 5, 5]
	/// keep the two 5s. The maximum starts at 0, so if all priorities are 0, every ID is kept.
	/// </summary>
	public List<int> FilterPriority(List<int> EventId)
	{
		List<int> FilteredEventId = new List<int>();
		Dictionary<int, TBL_Event> EventList = TableDataManager<TBL_Event>.instance.getTbls(0);
		int temp = 0;
		for(int i = 0; i < EventId.Count; i++)
		{
			if(EventList[EventId[i]].Priority > temp)
			{
				temp = EventList[EventId[i]].Priority;
			}
		}
		for(int i = 0; i < EventId.Count; i++)
		{
			if(EventList[EventId[i]].Priority == temp)
			{
				FilteredEventId.Add(EventId[i]);
			}
		}
		return FilteredEventId;
	}

	/// <summary>
	/// Performs a weighted pick. With proportions [2, 3] the total is 5 and Random.Range gives 0 to
	/// 4, since its int upper bound is exclusive. Seeds 0 and 1 pick the first ID. Seed 3 passes
	/// the first (3 - 2 = 1) and stops at the second, because 1 &lt; 3.
	/// </summary>
	public int FilterProportion(List<int> EventId)
	{
		int TotalProportion = 0;
		Dictionary<int, TBL_Event> EventList = TableDataManager<TBL_Event>.instance.getTbls(0);
		for(int i = 0; i < EventId.Count; i++)
		{
			TotalProportion += EventList[EventId[i]].Proportion;
		}
		int Seed = UnityEngine.Random.Range(0, TotalProportion);
		int j = 0;
		while((j < EventId.Count) && (Seed >= EventList[EventId[j]].Proportion))
		{
			Seed -= EventList[EventId[j]].Proportion;
			j++;
		}
		return EventId[j];
	}

    void _reviseAttributeAndSetEndingText(TBL_Event ed, Player target)
    {
        // The trigger count is raised before the results are built, so FilterTriggerTime already
        // counts this trigger.
        if (!target.flagData.eventCount.ContainsKey(ed.EventId))
        {
            target.flagData.eventCount[ed.EventId] = 1;
        }
        else
        {
            target.flagData.eventCount[ed.EventId]++;
        }

        bool showFirstEnd = false;
        bool showSecondEnd = false;
        bool showThirdEnd = false;
        bool multiFirstEnd = false;
        bool multiSecondEnd = false;
        bool multiThirdEnd = false;
        string firstText = string.Empty;
        string secondText = string.Empty;
        string thirdText = string.Empty;
        // An ending exists only when its name is non-empty. Its up to three condition IDs, with
        // zeros removed, decide whether it is met and produce its requirement text.
        if (ed.EndName1 != string.Empty)
        {
            showFirstEnd = true;
            multiFirstEnd = _CheckPlayerEventCondition(target, Func.RemoveAllZeroFromIntList(new List<int> { ed.EndCon1_1, ed.EndCon1_2, ed.EndCon1_3 }), out firstText);
        }
        if (ed.EndName2 != string.Empty)
        {
            showSecondEnd = true;
            multiSecondEnd = _CheckPlayerEventCondition(target, Func.RemoveAllZeroFromIntList(new List<int> { ed.EndCon2_1, ed.EndCon2_2, ed.EndCon2_3 }), out secondText);
        }
        if (ed.EndName3 != string.Empty)
        {
            showThirdEnd = true;
            multiThirdEnd = _CheckPlayerEventCondition(target, Func.RemoveAllZeroFromIntList(new List<int> { ed.EndCon3_1, ed.EndCon3_2, ed.EndCon3_3 }), out thirdText);
        }

        // Cases 0 and 3 list every existing ending with its met flag, and case 3 adds ending 3
        // unconditionally only when neither 1 nor 2 is met. Case 1 picks one met ending at random.
        // Case 2 shows the first met ending among 1 and 2, otherwise ending 3. Any other ShowType
        // adds nothing.
        switch (ed.ShowType)
        {
            case 0:
                if (showFirstEnd)
                {
                    m_currentEvent.addResult(multiFirstEnd, ed.EndName1, ed.EndText1, firstText, ed.EndReAction1,
                        Func.RemoveAllZeroFromIntList(new List<int> { ed.EndEffect1_1, ed.EndEffect1_2, ed.EndEffect1_3 }));
                }
                if (showSecondEnd)
                {
                    m_currentEvent.addResult(multiSecondEnd, ed.EndName2, ed.EndText2, secondText, ed.EndReAction2
                        , Func.RemoveAllZeroFromIntList(new List<int> { ed.EndEffect2_1, ed.EndEffect2_2, ed.EndEffect2_3 }));
                }
                if (showThirdEnd)
                {
                    m_currentEvent.addResult(multiThirdEnd, ed.EndName3, ed.EndText3, thirdText, ed.EndReAction3
                        , Func.RemoveAllZeroFromIntList(new List<int> { ed.EndEffect3_1, ed.EndEffect3_2, ed.EndEffect3_3 }));
                }
                break;
            case 1:
                var list = new List<int>();
                if(showFirstEnd && multiFirstEnd)
                {
                    list.Add(1);
                }
                if (showSecondEnd && multiSecondEnd)
                {
                    list.Add(2);
                }
                if (showThirdEnd && multiThirdEnd)
                {
                    list.Add(3);
                }
                // Func.Random draws one ending number from those met. The chosen result is marked
                // met and carries a fixed label instead of the condition text.
                switch (Func.Random<int>(list.ToArray()))
                {
                    case 1:
                        m_currentEvent.addResult(true, ed.EndName1, ed.EndText1, "随机结果", ed.EndReAction1
                            , Func.RemoveAllZeroFromIntList(new List<int> { ed.EndEffect1_1, ed.EndEffect1_2, ed.EndEffect1_3 }));
                        break;
                    case 2:
                        m_currentEvent.addResult(true, ed.EndName2, ed.EndText2, "随机结果", ed.EndReAction2
                            , Func.RemoveAllZeroFromIntList(new List<int> { ed.EndEffect2_1, ed.EndEffect2_2, ed.EndEffect2_3 }));
                        break;
                    case 3:
                        m_currentEvent.addResult(true, ed.EndName3, ed.EndText3, "随机结果", ed.EndReAction3
                            , Func.RemoveAllZeroFromIntList(new List<int> { ed.EndEffect3_1, ed.EndEffect3_2, ed.EndEffect3_3 }));
                        break;
                }
                break;
            case 2:
                if (multiFirstEnd)
                {
                    m_currentEvent.addResult(true, ed.EndName1, ed.EndText1, firstText, ed.EndReAction1
                        , Func.RemoveAllZeroFromIntList(new List<int> { ed.EndEffect1_1, ed.EndEffect1_2, ed.EndEffect1_3 }));
                }
                else if (multiSecondEnd)
                {
                    m_currentEvent.addResult(true, ed.EndName2, ed.EndText2, secondText, ed.EndReAction2,
                        Func.RemoveAllZeroFromIntList(new List<int> { ed.EndEffect2_1, ed.EndEffect2_2, ed.EndEffect2_3 }));
                }
                else
                {
                    // This fallback ignores whether ending 3 has a name or whether its conditions
                    // are met.
                    m_currentEvent.addResult(true, ed.EndName3, ed.EndText3, "无条件", ed.EndReAction3
                        , Func.RemoveAllZeroFromIntList(new List<int> { ed.EndEffect3_1, ed.EndEffect3_2, ed.EndEffect3_3 }));
                }
                break;
            case 3:
                if (showFirstEnd)
                {
                    m_currentEvent.addResult(multiFirstEnd, ed.EndName1, ed.EndText1, firstText, ed.EndReAction1
                        , Func.RemoveAllZeroFromIntList(new List<int> { ed.EndEffect1_1, ed.EndEffect1_2, ed.EndEffect1_3 }));
                }
                if (showSecondEnd)
                {
                    m_currentEvent.addResult(multiSecondEnd, ed.EndName2, ed.EndText2, secondText, ed.EndReAction2
                        , Func.RemoveAllZeroFromIntList(new List<int> { ed.EndEffect2_1, ed.EndEffect2_2, ed.EndEffect2_3 }));
                }
                if (!multiFirstEnd && !multiSecondEnd)
                {
                    m_currentEvent.addResult(true, ed.EndName3, ed.EndText3, "无条件", ed.EndReAction3
                        , Func.RemoveAllZeroFromIntList(new List<int> { ed.EndEffect3_1, ed.EndEffect3_2, ed.EndEffect3_3 }));
                }
                break;
        }
    }

    /// <summary>
    /// Returns true only when every condition passes, so an empty list gives true. Met names are
    /// joined by four spaces, and unmet ones are wrapped in a red color rich-text tag. An unknown
    /// ID logs an error and returns false at once, leaving the text as built so far. This method
    /// reads table 1, while the others read table 0.
    /// </summary>
    bool _CheckPlayerEventCondition(Player Target, List<int> EventCondition, out string ResultText)
    {
        var conditionDic = TableDataManager<TBL_ConditionFunction>.instance.getTbls(1);
        bool result = true;
        ResultText = string.Empty;
        for (int i = 0; i < EventCondition.Count; i++)
        {
            if (conditionDic.ContainsKey(EventCondition[i]) == false)
            {
                UnityEngine.Debug.LogError("检测到表格中不存在的条件ID,配置错误");
                return false;
            }

            if (i > 0)
            {
                ResultText = ResultText + "    ";
            }
            if (Target.CheckCondition(EventCondition[i], 1))
            {
                ResultText = ResultText + conditionDic[EventCondition[i]].Name;
            }
            else
            {
                ResultText = ResultText + "<color=red>" + conditionDic[EventCondition[i]].Name + "</color>";
                result = false;
            }
        }
        // An empty list gets a fixed label; any other text gets a fixed prefix.
        if (ResultText == string.Empty)
        {
            ResultText = "无条件";
        }
        else
        {
            ResultText = "需要:" + ResultText;
        }
        return result;
    }

}
