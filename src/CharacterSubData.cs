/*
 * Plain holders for per-character ids, counts and visited scenes, plus flag counters and a
 * per-event count map.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class CharacterSubData{
	public int homeId;
	public int schoolId;
	public int companyId;
	public int schoolLevel;
	public int salary;
	public int interestClassCount;
	public List< int > sceneList = new List< int >();
}

public class CharacterFlagData{
	public int canNotChangeScene;
	public int canNotDoAct;
	public Dictionary< int , int > eventCount = new Dictionary< int , int >();
}
