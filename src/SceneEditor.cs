/*
 * The root of the scene editor scene: it stores itself as the static instance in Awake, runs init
 * in Start and passes Time.deltaTime to update every frame. _onInit sets up the data paths and the
 * prefab factory's part list, then requires a Player and a GameSceneManager among its children.
 * Init fails if either is missing, and on success it loads the scene manager's editor data.
 */
using UnityEngine;

public class SceneEditor : StageManager
{
    private static SceneEditor m_instance;            //实例
    private Vector2 m_camSize;                          //屏幕大小
    private Player m_player;                            //玩家
    private GameSceneManager m_sceneManager;            //场景管理
    public override string sName
    {
        get { return "SceneEditor"; }
    }

    public Player player
    {
        get
        {
            return m_player;
        }
    }

    public Vector2 camSize
    {
        get
        {
            return m_camSize;
        }
    }

    public GameSceneManager sceneManager
    {
        get
        {
            return m_sceneManager;
        }
    }

    public static SceneEditor instance
    {
        get
        {
            return m_instance;
        }
    }

    private void Awake()
    {
        // The static instance is whichever SceneEditor ran Awake last.
        m_instance = this;
    }
    // Use this for initialization
    private void Start()
    {
        init();
    }

    // Update is called once per frame
    private void Update()
    {
        update(Time.deltaTime);
    }

    protected override bool _onInit()
    {
        DataPathManager.init();
        // Loads the part list before any part creation relies on it.
        PrefabFactory.instance.load();
        m_player = GetComponentInChildren<Player>();
        if (m_player == null)
        {
            Debug.LogError("Not found player!!!");
            return false;
        }
        m_camSize = new Vector2();
        var cam = Camera.main;
        m_camSize.x = Screen.width;
        m_camSize.y = Screen.height;
        // camSize holds the world position of the screen's top-right corner, built from the screen
        // size in pixels with z 0.
        m_camSize = cam.ScreenToWorldPoint(m_camSize);
        m_sceneManager = GetComponentInChildren<GameSceneManager>();
        if (m_sceneManager == null)
        {
            Debug.LogError("Not found GameSceneManager!!!");
            return false;
        }
        m_sceneManager.loadUnityEditorData();
        return true;
    }

    protected override void _onRelease()
    {
    }




    protected override void _onUpdate(float deltaTime)
    {

    }
    protected override void _onPause()
    {

    }

    protected override void _onResume()
    {

    }

    protected override void _onQuit()
    {
    }
}
