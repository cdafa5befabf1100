/*
 * Runs the player's current action from frame time. _onUpdate hands game time to
 * _updateActAndReact, which first checks the action's condition id and force-stops the action when
 * it fails. Otherwise it adds the time to m_updateTimer and runs one cycle per whole actFrequency
 * that has passed. A cycle checks up to three break conditions, applies the cycle effects, makes a
 * speech roll and tries to push an event, and any of these may end the action part way through.
 * Start and natural end apply the action's start and end effects and reactions, and _onClear
 * resets the timer and the speech flag.
 */
using System;
using UnityEngine;

/// <summary>
/// 玩家行动控制器
/// </summary>
public class PlayerActionController : ActionController
{
    private Player m_character;         //角色
    /// <summary>
    /// Game time not yet spent on whole cycles; after each batch of cycles only the remainder below
    /// actFrequency is kept.
    /// </summary>
    private float m_updateTimer;
    /// <summary>
    /// Becomes true once a cycle speech reaction returns true, after which the cycle speech chance
    /// passed is 0; only _onClear sets it back to false.
    /// </summary>
    private bool m_isSaid;
    public PlayerActionController(Player character)
    {
        m_character = character;
    }
    /// <summary>
    /// Gives the base controller the player as its Character.
    /// </summary>
    protected override Character character
    {
        get
        {
            return m_character;
        }
    }

    protected override void _onUpdate(float gameDeltaTime)
    {
        _updateActAndReact(gameDeltaTime);
    }

    protected override void _onStart()
    {
        var tempData = m_currentAct.data;
        m_character.AttributeRevise( m_currentAct.data.StartEffect, 1);
        m_character.reaction(tempData.StartReAction, GameWorldManager.instance.system.react_actSayChance);
    }

    protected override void _onEnd(InterruptType type)
    {
        // Only a natural end (ActEnd) applies the end effect and reaction; a Compel stop, as used
        // for failed or break conditions here, skips both.
        if (type == InterruptType.ActEnd)
        {
            m_character.AttributeRevise(m_currentAct.data.EndEffect, 1);
            m_character.reaction(m_currentAct.data.EndReAction, GameWorldManager.instance.system.react_actSayChance);
        }
    }

    protected override void _onClear()
    {
        // Clears the per-action state so the next action starts with no stored time and may speak
        // again.
        m_updateTimer = 0f;
        m_isSaid = false;
    }

    /// <summary>
    /// 更新玩家上一次开始的行动
    /// </summary>
    /// <param name="gameDeltaTime">游戏中经过的时间</param>
    /// <remarks>这个函数要每帧调用!</remarks>
    private bool _updateActAndReact(float gameDeltaTime)
    {
        // Returns false when no action runs or the action was stopped or ended during this call,
        // and true otherwise.
        if (m_currentAct == null) { return false; }
        
        // ConId is checked every frame, not only once per cycle, so a failing condition stops the
        // action before any further cycle runs.
        if (!m_character.CheckCondition(m_currentAct.data.ConId))
        {
            stopAction(InterruptType.Compel, true); 
            return false;
        }

        var gmWM = GameWorldManager.instance;
        
        m_updateTimer += gameDeltaTime;
        if (m_updateTimer >= actFrequency)
        {
            // Several cycles can run in one frame: with actFrequency 1 and a timer of 2.5, count
            // is 2 and 0.5 is left afterwards.
            int count = (int)(m_updateTimer / actFrequency);
            for(int ii = 0; ii < count; ++ii)
            {
                // An id of 0 means the slot is unused. Slots are tried in order 1, 2, 3 and the
                // first condition that passes wins: its reaction is run with chance 100, then its
                // effect is applied, then the action is force-stopped.
                if(m_currentAct.data.BreakConId1 != 0)
                {
                    if(m_character.CheckCondition( m_currentAct.data.BreakConId1) == true)
                    {
                        m_character.reaction( m_currentAct.data.BreakReAction1, 100f);
                        m_character.AttributeRevise( m_currentAct.data.BreakEffect1, 1);
                        stopAction(InterruptType.Compel, true);
                        return false;
                    }
                }
                if (m_currentAct.data.BreakConId2 != 0)
                {
                    if (m_character.CheckCondition(m_currentAct.data.BreakConId2) == true)
                    {
                        m_character.reaction( m_currentAct.data.BreakReAction2, 100f);
                        m_character.AttributeRevise( m_currentAct.data.BreakEffect2, 1);
                        stopAction(InterruptType.Compel, true);
                        return false;
                    }
                }
                if (m_currentAct.data.BreakConId3 != 0)
                {
                    if (m_character.CheckCondition(m_currentAct.data.BreakConId3) == true)
                    {
                        m_character.reaction(m_currentAct.data.BreakReAction3, 100f);
                        m_character.AttributeRevise(m_currentAct.data.BreakEffect3, 1);
                        stopAction(InterruptType.Compel, true);
                        return false;
                    }
                }
                // _onAct or _tryTriggerEvent may end the current action, so both are followed by a
                // null check that leaves the loop; on those early returns the timer subtraction
                // below is skipped.
                _onAct(m_currentAct);
                if(m_currentAct == null)
                {
                    return false;
                }
                //说话
                if(m_character.reaction( m_currentAct.data.MBTIEffect, m_isSaid?0: gmWM.system.react_actCycleSayChance))
                {
                    m_isSaid = true;
                }
                //触发事件
                _tryTriggerEvent( m_currentAct);
                if (m_currentAct == null)
                {
                    return false;
                }

            }
            // Removes only the time used by whole cycles, so the fraction carries into later
            // frames.
            m_updateTimer -= count * actFrequency;
        }
        return true;
    }

    /// <summary>
    /// 结算行动
    /// </summary>
    /// <param name="act">当前的Action</param>
    private void _onAct(Action act)
    {
        // Both cycle effect slots go to AttributeRevise with no zero check, unlike the break and
        // event slots.
        int[] effectIdArr = { act.data.CycleEffect1, act.data.CycleEffect2 };
        foreach (int effectId in effectIdArr)
        {
            m_character.AttributeRevise(effectId, 1);
        }
    }

    /// <summary>
    /// 触发事件
    /// </summary>
    /// <param name="act">当前的Action</param>
    private bool _tryTriggerEvent(Action act)
    {
        // Five chance slots and five certain slots; 0 marks an empty slot.
        int[] eventArr = {
            act.data.ChanceEvent1, act.data.ChanceEvent2, act.data.ChanceEvent3,act.data.ChanceEvent4,act.data.ChanceEvent5,
            act.data.CertainEvent1, act.data.CertainEvent2, act.data.CertainEvent3,act.data.CertainEvent4,act.data.CertainEvent5
        };
        int notNullCount = 0;
        for (int ii = 0; ii < eventArr.Length; ++ii)
        {
            if (eventArr[ii] != 0) { notNullCount++; }
        }
        // With all ten slots empty, the event manager is never touched.
        if (notNullCount == 0) { return false; }

        var gmEm = GameWorldManager.instance.eventManager;
        // Candidates from AddEventListDataToList. The list is then narrowed by zero removal,
        // condition, trigger time and priority, each step skipped once it is empty, and
        // FilterProportion picks one id; pushEvWithChanceId stays 0 if nothing is left.
        var eventIdList = new System.Collections.Generic.List<int>();

        //随机事件
        int pushEvWithChanceId = 0;
        // A single Func.ChancePass roll with EventChance and 100 decides whether all five chance
        // slots are gathered; the certain slots below are gathered whatever the roll.
        if (Func.ChancePass(act.data.EventChance, 100f))
        {
            if (act.data.ChanceEvent1 != 0)
                gmEm.AddEventListDataToList(eventIdList, act.data.ChanceEvent1);
            if (act.data.ChanceEvent2 != 0)
                gmEm.AddEventListDataToList(eventIdList, act.data.ChanceEvent2);
            if (act.data.ChanceEvent3 != 0)
                gmEm.AddEventListDataToList(eventIdList, act.data.ChanceEvent3);
            if (act.data.ChanceEvent4 != 0)
                gmEm.AddEventListDataToList(eventIdList, act.data.ChanceEvent4);
            if (act.data.ChanceEvent5 != 0)
                gmEm.AddEventListDataToList(eventIdList, act.data.ChanceEvent5);
        }

        //必定事件
        if (act.data.CertainEvent1 != 0)
            gmEm.AddEventListDataToList(eventIdList, act.data.CertainEvent1);
        if (act.data.CertainEvent2 != 0)
            gmEm.AddEventListDataToList(eventIdList, act.data.CertainEvent2);
        if (act.data.CertainEvent3 != 0)
            gmEm.AddEventListDataToList(eventIdList, act.data.CertainEvent3);
        if (act.data.CertainEvent4 != 0)
            gmEm.AddEventListDataToList(eventIdList, act.data.CertainEvent4);
        if (act.data.CertainEvent5 != 0)
            gmEm.AddEventListDataToList(eventIdList, act.data.CertainEvent5);

        //移除事件为0
        if (eventIdList.Count > 0)
            eventIdList = Func.RemoveAllZeroFromIntList(eventIdList);

        //过滤事件可行
        if (eventIdList.Count > 0)
            eventIdList = gmEm.FilterCondition(eventIdList, m_character);

        //过滤事件触发时机
        if (eventIdList.Count > 0)
            eventIdList = gmEm.FilterTriggerTime(eventIdList, m_character);

        //判断事件优先级
        if (eventIdList.Count > 0)
            eventIdList = gmEm.FilterPriority(eventIdList);

        //判断事件的比例
        if (eventIdList.Count > 0)
            pushEvWithChanceId = gmEm.FilterProportion(eventIdList);

        // At most one event is pushed per cycle: the one FilterProportion picks from the list
        // after filtering.
        if (pushEvWithChanceId != 0 && GameWorldManager.instance.eventManager.pushEvent(pushEvWithChanceId, m_character, true))
        {
            // True only when the event manager accepts the push.
            return true;
        }

        return false;
        
    }
}
