/*
 * Applies time-driven changes to one Player. init loads the HumanRealTimeUpdater table and sorts
 * its rows by CheckFrequency into minute, hour, day and year lists. Each matching on...Update call
 * runs those rows through _onUpdaterActive, which checks the row's condition and may add a buff,
 * revise attributes and push one event chosen from candidate lists. update drains needs every
 * frame at per-age rates from the HumanAgeRate table. onDayUpdate also adjusts Constitution,
 * Charisma and Wisdom from age rates and nutrition before zeroing the daily totals. init must run
 * before the periodic calls, otherwise the lists are empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterOntimeUpdater {
	Player m_character;				//所属角色, 由角色创建(new)


	/// <summary>
	/// Filled only by init. Each call to init appends every row again, so after two calls each row
	/// would fire twice per period.
	/// </summary>
	List< TBL_HumanRealTimeUpdater >	m_minuteUpdaterList = new List< TBL_HumanRealTimeUpdater >();
	List< TBL_HumanRealTimeUpdater >	m_hourUpdaterList = new List< TBL_HumanRealTimeUpdater >();
	List< TBL_HumanRealTimeUpdater >	m_dayUpdaterList = new List< TBL_HumanRealTimeUpdater >();
	List< TBL_HumanRealTimeUpdater >	m_yearUpdaterList = new List< TBL_HumanRealTimeUpdater >();

	public CharacterOntimeUpdater( Player character ){
		m_character = character;
	}

	public void init(){//初始化
		// The table is loaded and read back under the same MainGame.Language.Null key.
		TableDataManager<TBL_HumanRealTimeUpdater>.instance.load(DataPathManager.tbls + "HumanRealTimeUpdater.tbl", MainGame.Language.Null);
		var updaters = TableDataManager<TBL_HumanRealTimeUpdater>.instance.getTbls(MainGame.Language.Null);
		foreach( var updater in updaters.Values ){
			// CheckFrequency 0 is minutes, 1 hours, 2 days and 3 years. Any other value is
			// dropped, and no value feeds onSeasonUpdate.
			switch( updater.CheckFrequency ){
			case 0:
				m_minuteUpdaterList.Add( updater );
				break;
			case 1:
				m_hourUpdaterList.Add( updater );
				break;
			case 2:
				m_dayUpdaterList.Add( updater );
				break;
			case 3:
				m_yearUpdaterList.Add( updater );
				break;
			default:
				break;
			}
		}
	}
	public void update( float deltaTime ){	//游戏调用
		_onTimeChangePlayerNeed( deltaTime );
	}	

	/// <summary>
	/// Each row runs once per call, whatever addMinute is; the same holds for hours, days and
	/// years.
	/// </summary>
	public void onMinuteUpdate( int addMinute ){
		foreach( var updater in m_minuteUpdaterList ){
			_onUpdaterActive( updater );
		}
	}

	public void onHourUpdate( int addHour ){
		foreach( var updater in m_hourUpdaterList ){
			_onUpdaterActive( updater );
		}
	}

	public void onDayUpdate( int addDay ){
		foreach( var updater in m_dayUpdaterList ){
			_onUpdaterActive( updater );
		}
		
		//营养值
		float NutritionRate;
		
		if( ( m_character.info.Nutrition - m_character.info.Exercise ) <= 100 ){	//根据营养值得出基础体质，智慧，美貌数值
			NutritionRate = 100.0f;
		}else{
			NutritionRate = m_character.info.Nutrition - m_character.info.Exercise;
		}
		// Nutrition 80 to 120 gives 100; above 120 up to 200 gives 220 - Nutrition (150 gives 70,
		// 200 gives 20); below 80 gives Nutrition itself; above 200 gives 20.
		if( m_character.info.Nutrition >= 80 && m_character.info.Nutrition <= 120 ){
			NutritionRate = 100.0f;
		}else if( m_character.info.Nutrition > 120 && m_character.info.Nutrition <= 200 ){
			NutritionRate = -m_character.info.Nutrition + 200 + 20;
		}else if( m_character.info.Nutrition < 80 ){
			NutritionRate = m_character.info.Nutrition;
		}else{
			NutritionRate = 20.0f;
		}
		
		//年龄对属性的影响倍率
		float ConstitutionRate = 0.0f;    //体质年龄影响倍率
		float WisdomRate = 0.0f;    //智力年龄影响倍率
		float CharismaRate = 0.0f;    //魅力年龄影响倍率
		// Rows are keyed by whole years, so Age 12.9 reads row 12. Any age without its own row
		// uses row 100, which must exist or the lookup throws.
		var map = TableDataManager<TBL_HumanAgeRate>.instance.getTbls();
		if( map.ContainsKey( (int)m_character.info.Age ) ){
			ConstitutionRate = map[(int)m_character.info.Age].ConstitutionRate; //体质年龄影响倍率
			WisdomRate = map[(int)m_character.info.Age].WisdomRate; //智力年龄影响倍率
			CharismaRate = map[(int)m_character.info.Age].CharismaRate; //魅力年龄影响倍率
		}else{
			ConstitutionRate = map[100].ConstitutionRate; //体质年龄影响倍率
			WisdomRate = map[100].WisdomRate; //智力年龄影响倍率
			CharismaRate = map[100].CharismaRate; //魅力年龄影响倍率
		}
		
		//年龄影响，根据营养值，对体质，智慧，美貌进行修正
		m_character.info.Constitution += AptitudeRevise( m_character.info.Constitution , m_character.info.Z_Constitution , ConstitutionRate , NutritionRate );// 根据年龄和营养对体质，智慧，美貌进行修正
		m_character.info.Charisma += AptitudeRevise( m_character.info.Charisma , m_character.info.Z_Charisma , CharismaRate , NutritionRate );
		// Wisdom passes a fixed nutrition of 100. That makes NutritionRate return the age rate
		// unchanged, so food never affects Wisdom.
		m_character.info.Wisdom += AptitudeRevise( m_character.info.Wisdom , m_character.info.Z_Wisdom , WisdomRate , 100.0f );

		// Cleared after use, so the next day's totals start from 0.
		m_character.info.Nutrition = 0.0f;//每日清除营养值
		m_character.info.Exercise = 0.0f;//每日清除运动值
	}

	//根据营养计算对应的系数
	private float NutritionRate( float rate , float nutrition )
	{
		// Computes rate·(1 − rate·(1 − nutrition/100)). At nutrition 100 it returns rate, and
		// lower nutrition shrinks it. Example: rate 0.5 with nutrition 20 gives 0.5 − 0.25 +
		// 0.2·0.25 = 0.3.
		return rate-Mathf.Pow( rate , 2 )+ nutrition / 100 * Mathf.Pow( rate,2 );
	}
	//天赋潜力修正，因为养育对天赋潜力的修正，需要的年龄，当前潜力值,年龄影响指数，营养值
	private float AptitudeRevise( float NowValue , float nowAptitude , float AgeRate , float NowNutrition )
	{
		// With a positive age rate, growth scales with the potential: rate 0.5, nutrition 100 and
		// potential 8 give 0.5·8·10/4 = 10. With a negative rate, the loss scales with the current
		// value and grows as nutrition falls: value 40 with rate −0.1 gives −1 at nutrition 100
		// and −1.8 at nutrition 20. A zero rate changes nothing.
		if( AgeRate > 0 ){
			return NutritionRate( AgeRate , NowNutrition ) * nowAptitude * 10 / 4;
		}else if( AgeRate < 0 ){
			return NowValue * AgeRate * ( 200-NowNutrition ) / 100 / 4;
		}else{
			return 0;
		}
	}

	public void onSeasonUpdate( int addSeason ){

	}

	public void onYearUpdate( int addYear ){
		foreach( var updater in m_yearUpdaterList ){
			_onUpdaterActive( updater );
		}
		// Runs on every year update once Age is 12 or more, so setFaceAgeType(1) is called again
		// each year.
		if( m_character.info.Age >= 12 ){
			m_character.setFaceAgeType( 1 );
		}
	}
	
	private void _onUpdaterActive( TBL_HumanRealTimeUpdater updater ){
		// Nothing in the row applies unless the Player's CheckCondition passes for its ConId.
		if( m_character.CheckCondition( updater.ConId , 0 ) ){   //检查是否符合增益条件
			if( updater.BuffId > 0 ){    //如果触发状态，就是状态>0
				// A BuffCount of 0 is treated as 1, so a row with a BuffId always adds at least
				// one stack.
				int count = updater.BuffCount;
				
				if (count == 0)
					count = 1;
				
				m_character.addBuff( updater.BuffId, count);  //给角色添加状态
			}
			
			if( updater.Effect > 0 ){//属性修改，如果IdEffect等于0，就不生效
				m_character.AttributeRevise( updater.Effect, 1 );	//按照表格数据修改属性
			}
			
			// The event block is entered only if EventChance plus the five certain ids sum above
			// zero. A row with only chance events and EventChance 0 therefore tries nothing.
			if( updater.EventChance + updater.CertainEvent1 + updater.CertainEvent2 + updater.CertainEvent3 + updater.CertainEvent4 + updater.CertainEvent5 > 0 ){    //检查是否激活事件，挑选事件

				GameEventManager eventManager = GameWorldManager.instance.eventManager;

				List< int > idList = new List<int>();
				int idTemp = 0;
				
				// The roll out of 100 decides whether the five chance lists contribute. The
				// certain lists below always contribute.
				if( Func.ChancePass( updater.EventChance , 100 ) ){             //判断是否触发概率事件，如果触发，则按照权值筛选一个事件
					if( updater.ChanceEvent1 != 0 ){
						eventManager.AddEventListDataToList( idList , updater.ChanceEvent1 );
					}
					if( updater.ChanceEvent2 != 0 ){
						eventManager.AddEventListDataToList( idList , updater.ChanceEvent2 );
					}
					if( updater.ChanceEvent3 != 0 ){
						eventManager.AddEventListDataToList( idList , updater.ChanceEvent3 );
					}
					if( updater.ChanceEvent4 != 0 ){
						eventManager.AddEventListDataToList( idList , updater.ChanceEvent4 );
					}
					if( updater.ChanceEvent5 != 0 ){
						eventManager.AddEventListDataToList( idList , updater.ChanceEvent5 );
					}
				}
				
				if( updater.CertainEvent1 != 0 ){
					eventManager.AddEventListDataToList( idList , updater.CertainEvent1 );
				}
				if( updater.CertainEvent2 != 0 ){
					eventManager.AddEventListDataToList( idList , updater.CertainEvent2 );
				}
				if( updater.CertainEvent3 != 0 ){
					eventManager.AddEventListDataToList( idList , updater.CertainEvent3 );
				}
				if( updater.CertainEvent4 != 0 ){
					eventManager.AddEventListDataToList( idList , updater.CertainEvent4 );
				}
				if( updater.CertainEvent5 != 0 ){
					eventManager.AddEventListDataToList( idList , updater.CertainEvent5 );
				}
				
				// Pipeline: remove zeros, drop events whose conditions this character fails, drop
				// those blocked by trigger time, keep the top priority, then make one weighted
				// pick. Once the list is empty the later steps are skipped, idTemp stays 0 and
				// nothing is pushed.
				if( idList.Count > 0 )
					idList = Func.RemoveAllZeroFromIntList( idList );
				if( idList.Count > 0 )
					idList = eventManager.FilterCondition( idList , m_character );		//筛选角色是否满足事件表里的条件
				if( idList.Count > 0 )
					idList = eventManager.FilterTriggerTime( idList , m_character );	//避开事件触发器
				if( idList.Count > 0 )
					idList = eventManager.FilterPriority( idList );					//筛选优先级
				if( idList.Count > 0 )
					idTemp = eventManager.FilterProportion( idList );				//在剩余的几个事件中，按照事件表中的权重筛选
				if( idTemp != 0 ){
					GameWorldManager.instance.eventManager.pushEvent( idTemp , m_character , false );		//发布事件
				}
			}
		}
	}

	/// <summary>
	/// Each rate from the age row is per 60 units of gameDeltaTime. A Hunger rate of 30 with
	/// gameDeltaTime 2 passes 30/60·2 = 1 to Func.ControlValueEqualOrGreaterThanZero along with the
	/// current value.
	/// </summary>
	void _onTimeChangePlayerNeed( float gameDeltaTime ){
		var map = TableDataManager<TBL_HumanAgeRate>.instance.getTbls();
		int index = 0;
		if( map.ContainsKey( (int)m_character.info.Age ) ){
			index = (int)m_character.info.Age;
		}else{
			index = 100;
		}
		m_character.info.Hunger = Func.ControlValueEqualOrGreaterThanZero(m_character.info.Hunger , map[index].Hunger/60.0f * gameDeltaTime );
		m_character.info.Sleep = Func.ControlValueEqualOrGreaterThanZero(m_character.info.Sleep , map[index].Sleep/60.0f * gameDeltaTime);
		m_character.info.Clean = Func.ControlValueEqualOrGreaterThanZero(m_character.info.Clean , map[index].Clean/60.0f * gameDeltaTime);
		m_character.info.Amusement = Func.ControlValueEqualOrGreaterThanZero(m_character.info.Amusement , map[index].Amusement/60.0f * gameDeltaTime );
		
		// The sign of the Feeling change flips at 500. At or below 500 the scaled rate is negated;
		// above 500 it is passed as is.
		if(m_character.info.Feeling<=500)
		{
			m_character.info.Feeling = Func.ControlValueEqualOrGreaterThanZero(m_character.info.Feeling , -(map[index].Feeling / 60.0f * gameDeltaTime));
		}
		else if(m_character.info.Feeling>500)
		{
			m_character.info.Feeling = Func.ControlValueEqualOrGreaterThanZero(m_character.info.Feeling , (map[index].Feeling) / 60.0f * gameDeltaTime);
		}
		m_character.info.Sexuality = Func.ControlValueEqualOrGreaterThanZero(m_character.info.Sexuality , map[index].BodyNeed / 60.0f * gameDeltaTime );
		
		// An age row with a zero rate pins that need, overriding the change just made: Amusement
		// and Sexuality to 1000, Feeling to 500. ControlPlayerMaxValue runs last so its limits
		// apply after every change.
		if(map[index].Amusement==0) m_character.info.Amusement = 1000.0f;
		if(map[index].Feeling==0) m_character.info.Feeling = 500.0f;
		if(map[index].BodyNeed==0) m_character.info.Sexuality = 1000.0f;
		m_character.ControlPlayerMaxValue();
	}

}
