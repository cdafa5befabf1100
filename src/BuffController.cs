/*
 * Keeps one player's buffs in three synchronized views: a list for iteration, a map by BuffId
 * holding one buff per id, and a map by ClassId. create either stacks onto an existing id or
 * builds a Buff, which calls back onBuffCreate to be registered. Every full removal passes through
 * _removeBuff, which reverses the buff and clears it from all three views. Time ticks walk the
 * list backwards, because a buff may remove itself mid-loop.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class BuffController{
	public BuffController(Player	character){
		m_character = character;
	}

	public Dictionary<int,List<Buff>> buffClassDict{
		get{
			return m_buffClass;
		}
	}

	public Buff[] buffs{
		get{
			return m_buffList.ToArray();
		}
	}

	public void clear(){
		m_buffList.Clear();
		m_buffDict.Clear();
		m_buffClass.Clear();
	}

	public void update(float deltaTime){
		for(int idx = m_buffList.Count - 1; idx >= 0; idx --){
			m_buffList[idx].update(deltaTime);
		}
	}

	public int getBuffCount(int buffId){
		if(!m_buffDict.ContainsKey(buffId)){
			return 0;
		}
		return m_buffDict[buffId].count;
	}

	public Buff findBuff(string name){
		foreach(Buff b in m_buffList){
			TBL_Buff td = b.data;
			if(td.Name == name){
				return b;
			}
		}
		return null;
	}

	/// <summary>
	/// Fails on an unknown id or a count of zero or less. Within one class, a lower level is
	/// rejected, a higher level first removes every existing buff of that class, and an equal level
	/// sits alongside the others. Example: class 5 holds level 2; creating level 3 removes it, and
	/// creating level 1 returns false.
	/// </summary>
	public bool create(int buffId,int count){
		TBL_Buff table;
		if(!TableDataManager<TBL_Buff>.instance.getTbls(DataTableType.buff).TryGetValue(buffId,out table)
		  || count <= 0){
			return false;
		}
		if(m_buffDict.ContainsKey(buffId)){
			m_buffDict[buffId].add(count);
		}else{
			if(m_buffClass.ContainsKey(table.ClassId)){
				if(table.Level < m_buffClass[table.ClassId][0].data.Level)
				{
					return false;
				}
				if(table.Level > m_buffClass[table.ClassId][0].data.Level){
					// A level cap of 999999 and a count of -1 remove the class's buffs entirely,
					// whatever their stacks.
					removeBuffWithClass(table.ClassId,999999,-1);
				}
				new Buff(m_character,table,this,count);
			}else{
				new Buff(m_character,table,this,count);
			}
		}
		return true;
	}

	/// <summary>
	/// Buffs above the level cap are kept. Returns true only when the class ends up empty.
	/// </summary>
	public bool removeBuffWithClass(int classId,int level,int count){
		if(!m_buffClass.ContainsKey(classId)){
			return false;
		}
		List<Buff> list = m_buffClass[classId];
		for(int i = list.Count - 1; i >= 0;i --){
			if(list[i].data.Level <= level)
				_removeBuff(list[i],count);
		}
		if(list.Count == 0)
			return true;
		else
			return false;
	}

	/// <summary>
	/// A count of 2 on a stack of 5 leaves 3 and returns false; a count of 5 or more, or 0 or less,
	/// removes the buff and returns true.
	/// </summary>
	public bool removeBuff(int buffId,int level,int count){
		if(!m_buffDict.ContainsKey(buffId)){
			return false;
		}
		if(m_buffDict[buffId].data.Level <= level){
			return _removeBuff(m_buffDict[buffId],count);
		}
		else
			return false;
	}

	public void onMinuteUpdate(int addMinute){
		for(int idx = m_buffList.Count - 1; idx >= 0; idx --){
			m_buffList[idx].onMinuteUpdate(addMinute);
		}
	}

	public void onDayUpdate(int addDay){
		for(int idx = m_buffList.Count - 1; idx >= 0; idx --){
			m_buffList[idx].onDayUpdate(addDay);
		}
	}

	public void onYearUpdate(int addYear){
		for(int idx = m_buffList.Count - 1; idx >= 0; idx --){
			m_buffList[idx].onYearUpdate(addYear);
		}
	}

	private void _onBuffClassCreate(int classId){
	}
	
	private void _onBuffClassRemoved(int classId){
	}

	public void onBuffCreate(Buff buff){
		_addBuff(buff);
	}

	public void onBuffRemove(Buff buff){
		_removeBuff(buff,-1);
	}

	private void _addBuff(Buff buff){
		m_buffList.Add(buff);
		m_buffDict[buff.data.BuffId] = buff;
		if(!m_buffClass.ContainsKey(buff.data.ClassId)){
			m_buffClass[buff.data.ClassId] = new List<Buff>();
			_onBuffClassCreate(buff.data.ClassId);
		}
		m_buffClass[buff.data.ClassId].Add(buff);
		m_character.onBuffUpdate();
	}

	private bool _removeBuff(Buff buff,int count = -1){
		// A count of 0 or less means full removal; otherwise the stack is reduced through add,
		// which also resets its timers.
		if(count <= 0 || buff.count - count <= 0){
			// Runs first, so the buff's effects and flags are handed back while it is still
			// registered.
			buff.onRemove();
			m_buffList.Remove(buff);
			m_buffDict.Remove(buff.data.BuffId);
			m_buffClass[buff.data.ClassId].Remove(buff);
			if(m_buffClass[buff.data.ClassId].Count == 0)
			{
				m_buffClass.Remove(buff.data.ClassId);
				_onBuffClassRemoved(buff.data.ClassId);
			}
			m_character.onBuffUpdate();
			return true;
		} else{
			buff.add(-count);
			return false;
		}
	}
	/// <summary>
	/// Groups buffs by class and writes the counts that xml_load uses to know how many elements to
	/// read.
	/// </summary>
	public void	xml_save(XmlTextWriter xWriter){
		xWriter.WriteStartElement("buffClassList");
		xWriter.WriteAttributeString("num",m_buffClass.Count.ToString());
		foreach(int i in m_buffClass.Keys){
			List<Buff> buffs = m_buffClass[i];
			xWriter.WriteStartElement("class");
			xWriter.WriteAttributeString("id",i.ToString());
			xWriter.WriteAttributeString("num",m_buffClass[i].Count.ToString());
			foreach(Buff b in buffs){
				b.xml_save(xWriter);
			}
			xWriter.WriteEndElement();
		}
		xWriter.WriteEndElement();
	}
	
	/// <summary>
	/// Rebuilds the class map first, then fills the list and id map from it; unknown ids are
	/// skipped with their XML, and a class left with no buff is dropped.
	/// </summary>
	public bool xml_load(XmlReader xReader){
		Dictionary<int, TBL_Buff> tbls = TableDataManager<TBL_Buff>.instance.getTbls(DataTableType.buff);
		do{
			xReader.Read();
		}while(xReader.NodeType != XmlNodeType.Element);
		if(xReader.Name != "buffClassList"){
			Debug.Log("load xml failed! :buffClassList");
			return false;
		}
		int buffClassCount =  System.Convert.ToInt32(xReader.GetAttribute("num"));
	
		for(int classIdx = 0; classIdx < buffClassCount;classIdx ++){
			do{
				xReader.Read();
			}while(xReader.NodeType != XmlNodeType.Element);
			if(xReader.Name != "class"){
				Debug.Log("load xml failed! : buffClassList/class");
				return false;
			}
			int classId =  System.Convert.ToInt32(xReader.GetAttribute("id"));
			// Any list already stored under this class id is replaced.
			m_buffClass[classId] = new List<Buff>();
			int buffcount = System.Convert.ToInt32(xReader.GetAttribute("num"));
			for(int buffIdx = 0; buffIdx < buffcount;buffIdx ++){
				do{
					xReader.Read();
				}while(xReader.NodeType != XmlNodeType.Element);
				if(xReader.Name != "buff"){
					return false;
				}
				int id = System.Convert.ToInt32(xReader.GetAttribute("id"));
				TBL_Buff table;
				if(!tbls.TryGetValue(id,out table)){
					// Skips the whole buff element, including its valueBuffer children, so the
					// next read starts at the following buff.
					xReader.ReadSubtree().Close();
					continue;
				}
				// Built with onLoad true, so it is not registered and onBuffUpdate is not called;
				// the loop at the end adds it to the list and id map.
				Buff buff = new Buff(m_character,table,this,1,true);
				buff.xml_load(xReader);
				m_buffClass[classId].Add( buff );
			}
			if(m_buffClass[classId].Count == 0)
				m_buffClass.Remove(classId);
		}

		foreach(int classId in m_buffClass.Keys){
			foreach(Buff buff in m_buffClass[classId]){
				m_buffList.Add(buff);
				m_buffDict[buff.data.BuffId] = buff;
			}
		}
		return true;
	}
	
	private List<Buff>							m_buffList = new List<Buff>();
	/// <summary>
	/// One entry per BuffId; create stacks onto this entry rather than adding a second buff.
	/// </summary>
	private Dictionary<int,Buff>				m_buffDict = new Dictionary<int, Buff> ();
	/// <summary>
	/// A class key exists only while its list has at least one buff.
	/// </summary>
	private Dictionary<int,List<Buff> >			m_buffClass = new Dictionary<int, List<Buff>> ();
	private Player								m_character;
}
