/*
 * Drives a character's sprite animation by keeping one child AnimState active at a time and
 * switching between them by name or by State value. Awake collects the AnimState components on
 * direct children, hooks their start and end callbacks, hides them, indexes them by stateName and
 * applies z offsets, then activates the Idle_Front state. Update watches the inspector face fields
 * and swaps head sprites when they change, then mirrors the running animation into the public
 * state field. Delegates added through registerOnAnimEnded receive each ended animation together
 * with the Character found on the parent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CharacterAnimator : MonoBehaviour {

	/// <summary>
	/// Values mirror the stateName strings of child AnimStates; _getState returns Null for any name
	/// it does not recognise.
	/// </summary>
	public enum State {
		Null,
		Idle_Front,
		Idle_Back,
		Run,
		
		Sit_Front,
		Sit_Back,
		Sitting_Front,
		Sitting_Back,

		Sleep,
		Sleeping,
	}

	public enum PoseType {
		Stand,
		Sitting,
		lying,
	}

	public enum StateType {
		Idle,
		Move,
		Act,
	}

	/// <summary>
	/// Decides which head sprite an AnimState receives in _changeFace and which z offsets Awake
	/// applies to it.
	/// </summary>
	public enum FaceType {
		Front,
		Back,
	}

	/// <summary>
	/// Receives the AnimState that ended and the Character taken from the parent transform in
	/// Awake.
	/// </summary>
	public delegate void onAnimEnded( AnimState anim , Character character );
	/// <summary>
	/// Raised only from _onAnimEnded; it stays null until a delegate is registered.
	/// </summary>
	private event onAnimEnded _onAnimEndedEvent = null;
	public void registerOnAnimEnded( onAnimEnded del ){
		_onAnimEndedEvent += del;
	}
	public void releaseOnAnimEnded( onAnimEnded del ){
		_onAnimEndedEvent -= del;
	}

	[System.Serializable]
	public class Pose{
		public List< AnimState > front = new List< AnimState >();	
		public List< AnimState > back = new List< AnimState >();
	}

	//预览用，在inspector上设置即可
	public int faceId;	//用以预览face的Id
	public int faceAgeType;		//用以预览face年龄类型, 0成人face, 1小孩face
	public float offsetZ;	//设置animState的Z偏移值
	public float faceOffsetZ;	//设置头像的z偏移值
	/// <summary>
	/// Update overwrites this every frame from the current animation's name, so editing it does not
	/// switch animations; call play for that.
	/// </summary>
	public State state;

	/// <summary>
	/// Last face values applied successfully. Update compares the public preview fields against
	/// them, and both start at 0, so a nonzero preview value triggers a face load on the first
	/// Update.
	/// </summary>
	private int m_faceId;
	private int m_faceAgeType;		//0成人face, 1小孩face

	private AnimState	m_currentAnim;		//当前的动作状态
	private Character	m_character;		//动作所属角色

	public Pose stand = new Pose();
	public Pose sitting = new Pose();
	public Pose lying = new Pose();

	/// <summary>
	/// Awake appends every AnimState found on a direct child, after any entries already serialized
	/// here.
	/// </summary>
	public List< AnimState > animStateList = new List< AnimState >();
	/// <summary>
	/// Keyed by stateName; if two states share a name, the later one replaces the earlier here but
	/// both stay in animStateList.
	/// </summary>
	private Dictionary< string , AnimState > m_animStateDict = new Dictionary<string, AnimState>();
	private string m_exFacePath = "Face/";		//扩展脸的路径

	/// <summary>
	/// Run counts as Move; the Sit, Sitting, Sleep and Sleeping states count as Act; the Idle
	/// states and Null fall through to Idle.
	/// </summary>
	public StateType currentStateType{
		get{ 
			switch( state ){
				case State.Run:
					return StateType.Move;
				case State.Sit_Front:
				case State.Sit_Back:
				case State.Sitting_Front:
				case State.Sitting_Back:
				case State.Sleep:
				case State.Sleeping:
					return StateType.Act;
				default:
					return StateType.Idle;
			}
		}
	}

	public AnimState currentAnim{
		get{
			return m_currentAnim;
		}
	}	

	/// <summary>
	/// Returns null when no state named Idle_Front was indexed, for example before Awake has run.
	/// </summary>
	public Sprite faceSprite{
		get{ 
			if( m_animStateDict.ContainsKey( "Idle_Front" ) ){
				return m_animStateDict["Idle_Front"].headSprite.sprite; 
			}
			return null;
		}
	}

	void Awake(){
		//设置父层
		m_character = this.transform.parent.GetComponent<Character>();

		//Find all anim name			
		for( int i = 0; i < transform.childCount; i++ ){
			// GetChild looks only one level down, so AnimStates nested deeper are not found.
			var stateObj = transform.GetChild( i ).GetComponent<AnimState>();
			if( stateObj != null ){
				animStateList.Add( stateObj );
				// Each found state reports to _onAnimStart and _onAnimEnded and starts hidden, so
				// only the state chosen later is visible.
				stateObj.registerEvent( _onAnimStart , _onAnimEnded );
				stateObj.gameObject.SetActive( false );
			}
		}
		
		//设置所属头部
		foreach( var anim in animStateList ){					
			m_animStateDict[ anim.stateName ] = anim;				//将animState加载到animStateDict中

			// Front states move the head by +faceOffsetZ and the body by -offsetZ; back states
			// move only the head, by -faceOffsetZ. With faceOffsetZ 0.01, a head at z 0 is set to
			// 0.01 on a front state and to -0.01 on a back state.
			Vector3 animStatePos = anim.transform.position;
			Vector3 pos = anim.headSprite.transform.position;
			if( anim.faceType == FaceType.Front ){
				animStatePos.z -= offsetZ;
				pos.z += faceOffsetZ;

				anim.headSprite.transform.position = pos;	//将头像的z偏移
				anim.transform.position = animStatePos;		//将animState的z偏移
			}else{
				pos.z -= faceOffsetZ;
				anim.headSprite.transform.position = pos;	//将头像的z偏移
			}
		}

		//设置为待机动作
		m_currentAnim = m_animStateDict["Idle_Front"];
		m_currentAnim.gameObject.SetActive( true );
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {		
		// On a failed load, the preview fields go back to the last applied pair, so the same bad
		// id is not tried again every frame.
		if( m_faceId != faceId || faceAgeType != m_faceAgeType ){
			if( !_changeFace( faceId , faceAgeType ) ){
				faceId = m_faceId;
				faceAgeType = m_faceAgeType;
			}
		}

		state = _getState( m_currentAnim.stateName );
	}

	/// <summary>
	/// Converts the enum to its stateName string and returns whatever play(string) returns.
	/// </summary>
	public bool play( State state ){
		return play( _getStateName( state ) );
	}

	/// <summary>
	/// Returns true for any known name, including the one already playing; in that case _play
	/// changes nothing.
	/// </summary>
	public bool play( string animName ){
		if( m_animStateDict.ContainsKey( animName ) == false ){
			Debug.Log( "Not found Anim! Name: " + animName );
			return false;
		}
		_play( m_animStateDict[ animName ] );
		return true;
	}
	
	/// <summary>
	/// Playing the current state returns at once, so a running animation is not restarted. The old
	/// state is stopped and hidden before the new one is shown and started, which keeps two states
	/// from being visible together.
	/// </summary>
	public void _play( AnimState st ){
		if( m_currentAnim == st )
			return;

		m_currentAnim.stop ();
		m_currentAnim.gameObject.SetActive( false );

		m_currentAnim = st;
		m_currentAnim.gameObject.SetActive( true );		
		
		m_currentAnim.start();
	}

	/// <summary>
	/// The path is "face_" + id + ageType, and 0 (front) or 1 (back) is appended to it. For
	/// example, id 12 with ageType 1 loads Prefabs/Sprites/Face/face_1210 and face_1211. Both
	/// prefabs must load; otherwise any instance that was created is destroyed and false is
	/// returned, leaving heads and the applied values unchanged.
	/// </summary>
	private bool _changeFace( int id , int ageType ){
		string path = DataPathManager.resPrefabSprites + m_exFacePath + "face_" + id + ageType;	//“01”表示  0 : 成人;   1 : 12岁;   
		SpriteRenderer faceFr = PrefabFactory.instance.create<SpriteRenderer>( path + 0 );	//0为正面，1为侧面
		SpriteRenderer faceBa = PrefabFactory.instance.create<SpriteRenderer>( path + 1 );
		if( faceFr == null ){
			if( faceBa != null )
				DestroyImmediate( faceBa.gameObject );
			return false;
		}
		if( faceBa == null ){	//如果只有正面，则删除正面的，返回false
			DestroyImmediate( faceFr.gameObject );
			return false;
		}

		this.gameObject.SetActive( true );
		foreach( var ast in animStateList ){
			// Front states get the front sprite, and every other state gets the back sprite.
			ast.changeHead(  ast.faceType == FaceType.Front ?  faceFr.sprite : faceBa.sprite );
		}

		// The applied values are recorded only after success; Update compares against them. The
		// prefab instances served only as sprite sources and are destroyed next.
		m_faceId = id;
		m_faceAgeType = ageType;

		DestroyImmediate( faceFr.gameObject );
		DestroyImmediate( faceBa.gameObject );
		return true;
	}
	
	private void _onAnimStart( AnimState anim ){
		
	}
	
	/// <summary>
	/// Adds the parent Character to the ended animation; nothing happens when no delegate is
	/// registered.
	/// </summary>
	private void _onAnimEnded( AnimState anim ){
		if( _onAnimEndedEvent != null ){
			_onAnimEndedEvent( anim , m_character );
		}
	}
	
	/// <summary>
	/// Exact, case-sensitive match against stateName; this is the inverse of _getStateName.
	/// </summary>
	private State _getState( string stateName ){
		switch( stateName ){
			case "Idle_Front":
				return State.Idle_Front;
			case "Idle_Back":
				return State.Idle_Back;
			case "Run":
				return State.Run;
			case "Sit_Front":
				return State.Sit_Front;
			case "Sit_Back":
				return State.Sit_Back;
			case "Sitting_Front":
				return State.Sitting_Front;
			case "Sitting_Back":
				return State.Sitting_Back;
			case "Sleep":
				return State.Sleep;
			case "Sleeping":
				return State.Sleeping;
			default:
				return State.Null;
		}
	}

	/// <summary>
	/// The strings must match AnimState.stateName exactly, because play looks them up in
	/// m_animStateDict.
	/// </summary>
	private string _getStateName( State state ){
		switch( state ){
			case State.Idle_Front:
				return "Idle_Front";
			case State.Idle_Back:
				return "Idle_Back";
			case State.Run:
				return "Run";
			case State.Sit_Front:
				return "Sit_Front";
			case State.Sit_Back:
				return "Sit_Back";
			case State.Sitting_Front:
				return "Sitting_Front";
			case State.Sitting_Back:
				return "Sitting_Back";
			case State.Sleep:
				return "Sleep";
			case State.Sleeping:
				return "Sleeping";
			default:
				return string.Empty;
		}
	}
}
