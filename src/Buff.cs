/*
 * Applies one table-defined buff to a player and reverses it again. On creation, the effects are
 * applied at the current stack count and the buff registers itself with its controller. Minute,
 * day and year ticks advance a timer; they repeat cycle effects and ask the controller to drop the
 * buff once total time or a removal condition is met. Each effect record applied is kept in a
 * list, so that restacking and removal can hand those same records back to the owner. The NoScene
 * and NoAct flags are counters on the owner, so overlapping buffs stack.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class Buff
{
	/// <summary>
	/// When onLoad is true, nothing is applied or registered; BuffController.xml_load fills in the
	/// state and builds its own maps.
	/// </summary>
	public Buff(Player owner,TBL_Buff data,BuffController bc,int count = 1,bool onLoad = false){
		m_owner = owner;
		m_controller = bc;
		m_data = data;
		m_count = count;
		if(!onLoad)
			_onCreate();
	}

	public TBL_Buff	data{
		get{
			return m_data;
		}
	}

	public int		count{
		get{
			return m_count;
		}
	}

	public int		maxCount{
		get{
			return m_data.MaxCount;
		}
	}

	/// <summary>
	/// Reports only the counter matching TotalTimeType: 1 is days, 2 is years, anything else is
	/// minutes. xml_save writes just this one.
	/// </summary>
	public int		timer{
		get{
			if(m_data.TotalTimeType == 1){
				return m_timerDay;
			}else if(m_data.TotalTimeType == 2){
				return m_timerYear;
			}else{
				return m_timerMinute;
			}
		}
	}

	public int		cycleCount{
		get{
			return m_cycleCount;
		}
	}
	
	public void update(float deltaTime){
	}
	
	public void onMinuteUpdate(int addMinute){
		// The second argument is the time type matched against CycleTimeType, TotalTimeType and
		// RemoveTimeType: 0 for minutes, 1 for days, 2 for years.
		_onTimerUpdate(ref m_timerMinute,0,addMinute);}
	public void onDayUpdate(int addDay){
		_onTimerUpdate(ref m_timerDay,1,addDay);
	}
	public void onYearUpdate(int addYear){
		_onTimerUpdate(ref m_timerYear,2,addYear);
	}

	/// <summary>
	/// Count may be negative when the controller removes part of a stack. A MaxCount of 0 pins a
	/// positive add to one stack, and -1 means no cap. With MaxCount 3, a count of 2 plus 2 gives
	/// 4, which is clamped to 3. Every call reapplies the effects and resets all timers.
	/// </summary>
	public void add(int count = 1){
		m_count += count;
		if(m_data.MaxCount == 0 && count > 0){
			m_count = 1;
		}else if(m_data.MaxCount != -1 && m_count > m_data.MaxCount){
			m_count = m_data.MaxCount;
		}
		_onUpgrade();
	}

	public void onRemove(){
		_reactive();
	}

	private void getAttributeDataText(ref string text,Player.AttributeData ad){
		if(ad.index1 > 0){
			text += m_owner.info.getField(ad.index1).Name + " "+ad.value1+"/ ";
		}
		if(ad.index2 > 0){
			text += m_owner.info.getField(ad.index2).Name + " "+ad.value2 + "/ ";
		}
		if(ad.index3 > 0){
			text += m_owner.info.getField(ad.index3).Name + " "+ad.value3 + "/ ";
		}
	}

	/// <summary>
	/// Steps one unit at a time, so no cycle boundary is skipped. With CycleTime 3, a timer at 1
	/// and add 5, the timer passes 3 and 6 and fires two cycles. Cycle effects scale with count but
	/// are not kept in m_buffer. After a removal, the loop breaks so that a removed buff stops
	/// ticking.
	/// </summary>
	private void _onTimerUpdate(ref int timer,int timeType,int add){
		for(int i = 0;i< add;i++){
			timer += 1;
			if(m_data.CycleTime > 0 && m_data.CycleTimeType == timeType){
				if(timer % m_data.CycleTime == 0){
					string buffer = "[" + m_data.BuffId + "] ";
					if(m_data.CycleEffect1 > 0){
						getAttributeDataText(ref buffer,m_owner.AttributeRevise(m_data.CycleEffect1,this.count));
					}
					if(m_data.CycleEffect2 > 0){
						getAttributeDataText(ref buffer,m_owner.AttributeRevise(m_data.CycleEffect2,this.count));
					}
					if(m_data.CycleEffect3 > 0){
						getAttributeDataText(ref buffer,m_owner.AttributeRevise(m_data.CycleEffect3,this.count));
					}
					m_cycleCount += 1;
				}
			}
			if(m_data.TotalTime > 0 && m_data.TotalTimeType == timeType){
				if(timer >= m_data.TotalTime){
					// Goes through the controller, which calls onRemove and unregisters the buff;
					// the controller loops backwards, so this removal during iteration is
					// tolerated.
					_onRemove();
					break;
				}
			}
			if(m_data.RemoveCondition > 0 && m_data.RemoveTimeType == timeType){
				if(m_owner.CheckCondition(data.RemoveCondition,0)){
					_onRemove();
					break;
				}
			}
		}
	}

	private void _onCreate(){
		// Effects are applied before the controller adds the buff and calls onBuffUpdate on the
		// character.
		_active();
		m_controller.onBuffCreate(this);
	}

	private void _onRemove(){
		m_controller.onBuffRemove(this);
	}

	private void _onUpgrade(){
		// Hands back the old records before applying new ones at the new count, so the owner never
		// holds two sets at once.
		_reactive();
		_active(true);
		m_timerMinute = 0;
		m_timerDay = 0;
		m_timerYear = 0;
	}

	/// <summary>
	/// Each applied record is stored so that _reactive and xml_save can use exactly what was
	/// applied.
	/// </summary>
	private void _active(bool isUpdate = false){
		string buffer = (isUpdate?"更新":"创建") + "["+m_data.BuffId + "] ";
		if(m_data.Effect1 > 0){
			m_buffer.Add(m_owner.AttributeRevise(m_data.Effect1,count));
			getAttributeDataText(ref buffer,m_buffer[m_buffer.Count - 1]);
		}
		if(m_data.Effect2 > 0){
			m_buffer.Add( m_owner.AttributeRevise(m_data.Effect2,count));
			getAttributeDataText(ref buffer,m_buffer[m_buffer.Count - 1]);
		}
		if(m_data.Effect3 > 0){
			m_buffer.Add(m_owner.AttributeRevise(m_data.Effect3,count));
			getAttributeDataText(ref buffer,m_buffer[m_buffer.Count - 1]);
		}
		if(Func.IsSomeValueInMask(m_data.State,(int)Player.SpState.NoScene)){
			m_owner.flagData.canNotChangeScene ++;
		}
		if(Func.IsSomeValueInMask(m_data.State,(int)Player.SpState.NoAct)){
			m_owner.flagData.canNotDoAct ++;
			// Only the change from zero to one NoAct buff interrupts the owner, and only when
			// currentEnterGoods is null.
			if(m_owner.flagData.canNotDoAct == 1 ){
				if(m_owner.currentEnterGoods == null){
					m_owner.cancelBook();
					m_owner.idle();
				}
			}
		}
	}

	private void _reactive(){
		string buffer = "移除["+m_data.BuffId + "] ";
		// Each record stored by _active goes back to the owner's AttributeRevise overload before
		// the list is emptied.
		foreach(Player.AttributeData ad in m_buffer)
		{
			m_owner.AttributeRevise(ad);
			getAttributeDataText(ref buffer,ad);
		}
		m_buffer.Clear();
		// Decrements mirror the increments in _active, keeping the shared counters balanced.
		if(Func.IsSomeValueInMask(m_data.State,(int)Player.SpState.NoScene)){
			m_owner.flagData.canNotChangeScene --;
		}
		if(Func.IsSomeValueInMask(m_data.State,(int)Player.SpState.NoAct)){
			m_owner.flagData.canNotDoAct --;
		}
	}
	
	
	
	/// <summary>
	/// Writes a buff element holding one nested valueBuffer element, whose num attribute tells
	/// xml_load how many value elements follow.
	/// </summary>
	public void	xml_save(XmlTextWriter xWriter){
		xWriter.WriteStartElement("buff");
		xWriter.WriteAttributeString("id",m_data.BuffId.ToString());
		xWriter.WriteAttributeString("count",m_count.ToString());
		xWriter.WriteAttributeString("timer",timer.ToString());
		xWriter.WriteAttributeString("cycle",m_cycleCount.ToString());
		xWriter.WriteStartElement("valueBuffer");
		xWriter.WriteAttributeString("num",m_buffer.Count.ToString());
		foreach(Player.AttributeData ad in m_buffer){
			xWriter.WriteStartElement("value");
			xWriter.WriteAttributeString("index1",ad.index1.ToString());
			xWriter.WriteAttributeString("index2",ad.index2.ToString());
			xWriter.WriteAttributeString("index3",ad.index3.ToString());
			xWriter.WriteAttributeString("value1",ad.value1.ToString());
			xWriter.WriteAttributeString("value2",ad.value2.ToString());
			xWriter.WriteAttributeString("value3",ad.value3.ToString());
			xWriter.WriteEndElement();
		}
		xWriter.WriteEndElement();
		xWriter.WriteEndElement();
	}

	/// <summary>
	/// Expects the reader on the buff element. It then reads forward to valueBuffer and its value
	/// children, and leaves the reader on the last value element, or on valueBuffer when num is 0.
	/// Effects are not reapplied; the stored records are only restored.
	/// </summary>
	public bool xml_load(XmlReader xReader){
		m_count = System.Convert.ToInt32(xReader.GetAttribute("count"));
		// The single timer attribute goes back into the counter chosen by TotalTimeType, mirroring
		// the timer getter.
		if(m_data.TotalTimeType == 1){
			m_timerDay = System.Convert.ToInt32(xReader.GetAttribute("timer"));
		}else if(m_data.TotalTimeType == 2){
			m_timerYear= System.Convert.ToInt32(xReader.GetAttribute("timer"));
		}else{
			m_timerMinute = System.Convert.ToInt32(xReader.GetAttribute("timer"));
		}
		m_cycleCount = System.Convert.ToInt32(xReader.GetAttribute("cycle"));
		do{
			xReader.Read();
		}while(xReader.NodeType != XmlNodeType.Element);
		if(xReader.Name != "valueBuffer"){
			Debug.Log("load xml failed! : valueBuffer");
			return false;
		}
		int num =  System.Convert.ToInt32(xReader.GetAttribute("num"));
		for(int i = 0;i < num;i ++){
			do{
				xReader.Read();
			}while(xReader.NodeType != XmlNodeType.Element);
			Player.AttributeData ad = new Player.AttributeData();
			ad.index1 = System.Convert.ToInt32(xReader.GetAttribute("index1"));
			ad.index2 = System.Convert.ToInt32(xReader.GetAttribute("index2"));
			ad.index3 = System.Convert.ToInt32(xReader.GetAttribute("index3"));
			ad.value1 = System.Convert.ToInt32(xReader.GetAttribute("value1"));
			ad.value2 = System.Convert.ToInt32(xReader.GetAttribute("value2"));
			ad.value3 = System.Convert.ToInt32(xReader.GetAttribute("value3"));
			m_buffer.Add(ad);
		}
		
		return true;
	}

	List<Player.AttributeData>	m_buffer = new List<Player.AttributeData>();

	Player						m_owner;
	TBL_Buff					m_data;
	int							m_count;
	int							m_timerMinute;
	int 						m_timerDay;
	int							m_timerYear;
	int							m_cycleCount;

	BuffController				m_controller;
};
