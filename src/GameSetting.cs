/*
 * Connects the settings panel's sliders and toggles to the shared system config on
 * GameWorldManager and keeps them in a "config.ini" file under the save-data path. init must run
 * first: it records the zoom sliders' limits, which set and load clamp against, pushes the current
 * control values into the config, loads the file or applies defaults, and then closes the panel,
 * which writes the file back. Each on...Changed handler copies one control into the config and
 * refreshes its label. open and close pause and unpause the world while the panel is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSetting : MonoBehaviour
{
    //
    // properties
    //

    /// <summary>
    /// Version string
    /// </summary>
    public Text uiTextVersion;

    /// <summary>
    /// Bgm value
    /// </summary>
    public Text uiTextBgm;
    /// <summary>
    /// Sound effect value
    /// </summary>
    public Text uiTextSoundEffect;
    /// <summary>
    /// UI zoom value
    /// </summary>
    public Text uiTextUIZoom;
    /// <summary>
    /// Horizon zoom value
    /// </summary>
    public Text uiTextHorizonZoom;

    public Slider uiSliderBgm;
    public Slider uiSliderSoundEffect;
    public Slider uiSliderUIZoom;
    public Slider uiSliderHorizonZoom;

    public Toggle uiToggleSpeedUpBottom;
    public Toggle uiToggleGameGuide;

    /// <summary>
    /// Zoom limits stay 0 until init copies them from the sliders; set and load clamp zoom values
    /// against them.
    /// </summary>
    private float m_uiZoomMinRate;
    private float m_uiZoomMaxRate;

    private float m_horizonZoomMinRate;
    private float m_horizonZoomMaxRate;

    /// <summary>
    /// Fetched in Awake; open, close and every change handler read and write the system config
    /// through it.
    /// </summary>
    private GameWorldManager m_world;

    private CanvasScaler m_canvasScaler;

    //whether setting menu is opened
    private bool m_opened;

    /// <summary>
    /// Set while a replayed game guide is playing, so another click cannot spawn a second one;
    /// cleared when that guide ends or when the panel opens.
    /// </summary>
    private bool m_reviewGameGuideFlag;

    public bool opened { get { return m_opened; } }


    //
    // interface
    //
    private void Awake()
    {
        m_world = GameWorldManager.instance;
        uiTextVersion.text = MainGame.instance.versionText;
        m_canvasScaler = this.GetComponent<CanvasScaler>();
    }
    private void Start () 
	{
        
	}
	
	private void Update () 
	{
        
	}

    /// <summary>
    /// init game setting
    /// </summary>
    public void init()
    {
        // The limits are read before anything clamps against them, since set and load both pass
        // them to Func.getValueInRange.
        m_uiZoomMinRate = this.uiSliderUIZoom.minValue;
        m_uiZoomMaxRate = this.uiSliderUIZoom.maxValue;

        m_horizonZoomMinRate = uiSliderHorizonZoom.minValue;
        m_horizonZoomMaxRate = uiSliderHorizonZoom.maxValue;

        // Pushes whatever the controls hold now into the system config, so it has values even when
        // no config file exists.
        onSpeedChanged();
        onBgmChanged();
        onSoundEffectChanged();
        onUIZoomChanged();
        onHorizonZoomChanged();
        onSpeedUpBottomChanged();
        onGameGuideChanged();

        // A missing file gives defaults of UI zoom 1, horizon zoom 1, speed-up bottom off and
        // guide on; bgm and sound effect keep their slider values.
        if (!this.load(DataPathManager.saveData + "config.ini"))
        {
            this.set(1f, 1f, false, true);
        }

        // close hides the panel, unpauses the world and saves, so the file exists after init even
        // when it was missing before.
        this.close();
    }

    /// <summary>
    /// reset game setting
    /// </summary>
    public void reset()
    {
        // Reapplies the current control values to the system config without reading or writing the
        // file.
        onSpeedChanged();
        onBgmChanged();
        onSoundEffectChanged();
        onUIZoomChanged();
        onHorizonZoomChanged();
        onSpeedUpBottomChanged();
        onGameGuideChanged();
    }

    public void set(float uiZoom, float horizonZoom, bool speedUpBottom, bool gameGuide)
    {
        // Both zooms are clamped to the slider limits from init, then the four handlers run so
        // config, labels, camera and movers follow; audio is left as it is.
        uiSliderUIZoom.value = Func.getValueInRange(uiZoom, m_uiZoomMinRate, m_uiZoomMaxRate);
        uiSliderHorizonZoom.value = Func.getValueInRange(horizonZoom, m_horizonZoomMinRate, m_horizonZoomMaxRate);

        uiToggleSpeedUpBottom.isOn = speedUpBottom;
        uiToggleGameGuide.isOn = gameGuide;

        onUIZoomChanged();
        onHorizonZoomChanged();
        onSpeedUpBottomChanged();
        onGameGuideChanged();
    }

    /// <summary>
    /// Open game setting ui
    /// </summary>
    public void open()
    {
        // Each open allows the guide to be replayed, even if the flag was left set.
        m_reviewGameGuideFlag = false;

        m_opened = true;

        // The world stays paused while the panel shows, and the game-time rate is set back to 1.
        m_world.system.pause = true;
        m_world.system.rate_gameTime = 1f;

        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// close game setting ui
    /// </summary>
    public void close()
    {
        this.gameObject.SetActive(false);

        m_world.system.pause = false;
        m_opened = false;

        // Every close writes the file, including the one at the end of init.
        this.save(DataPathManager.saveData + "config.ini");
    }

    public void onSpeedChanged()
    {
    }

    public void onBgmChanged()
    {
        // The slider is snapped to a whole step first, and the step is divided by 10: a step of 7
        // gives volume 0.7.
        int val = (int)_reviseSlider(uiSliderBgm);
        m_world.system.audio_BgmVolume = val / 10f;
        uiTextBgm.text = val.ToString();
    }

    public void onSoundEffectChanged()
    {
        // Same mapping as bgm: the snapped step divided by 10, so 3 gives 0.3.
        int val = (int)_reviseSlider(uiSliderSoundEffect);
        m_world.system.audio_SoundEffectVolume = val / 10f;
        uiTextSoundEffect.text = val.ToString();
    }

    public void onUIZoomChanged()
    {
        // The raw slider value goes to the config; only the label is rounded to one decimal, so
        // 1.26 shows as 1.3.
        m_world.system.ui_zoomRate = uiSliderUIZoom.value;
        uiTextUIZoom.text = System.Math.Round(m_world.system.ui_zoomRate, 1).ToString();
    }

    public void onHorizonZoomChanged()
    {
        m_world.system.horizon_zoomRate = uiSliderHorizonZoom.value;
        uiTextHorizonZoom.text = System.Math.Round(m_world.system.horizon_zoomRate, 1).ToString();

        // The camera scale is pushed right away, whereas GameStoreUIBase picks up ui_zoomRate by
        // checking it in its Update.
        MainGame.instance.setMainCameraScale(m_world.system.horizon_zoomRate);
    }

    public void onSpeedUpBottomChanged()
    {
        m_world.system.ui_speedUpBottom = uiToggleSpeedUpBottom.isOn;

        // The movers move only when the game scene is the current stage and the player has a
        // current act; otherwise only the flag changes. Enabling moves bottom before top,
        // disabling returns top before bottom.
        GameSceneStage gameScene = MainGame.instance.currentStage as GameSceneStage;
        if (gameScene != null)
        {
            if (m_world.system.ui_speedUpBottom && m_world.player.actController.currentAct != null)
            {
                gameScene.gameUI.uiSpeedUpMoverBottom.goTo();
                gameScene.gameUI.uiSpeedUpMoverTop.goTo();
            }
            else if (!m_world.system.ui_speedUpBottom && m_world.player.actController.currentAct != null)
            {
                gameScene.gameUI.uiSpeedUpMoverTop.goBack();
                gameScene.gameUI.uiSpeedUpMoverBottom.goBack();
            }
        }
    }

    public void onGameGuideChanged()
    {
        m_world.system.ui_newGameGuide = uiToggleGameGuide.isOn;
    }

    /// <summary>
    /// Play game guide
    /// </summary>
    public void onReviewGameGuide()
    {
        if (m_reviewGameGuideFlag)
        {
            return;
        }

        m_reviewGameGuideFlag = true;

        // A fresh guide prefab is created on each replay; its end event clears the flag again.
        GameGuideUI gameGuideUI = PrefabFactory.instance.create<GameGuideUI>(DataPathManager.resPrefabLoadPath + "UI/GameGuide");
        gameGuideUI.onEndedEvent += _onReviewGameGuideEnded;
        gameGuideUI.play();
    }

    /// <summary>
    /// Runs when the spawned guide reports its end; clearing the flag lets the guide be replayed.
    /// </summary>
    private void _onReviewGameGuideEnded()
    {
        m_reviewGameGuideFlag = false;
        // The guide unpaused on its end; the open settings keep the game held.
        if (m_opened)
            m_world.system.pause = true;
    }

    /// <summary>
    /// Back button clicked
    /// </summary>
    public void onBackButtonClicked()
    {
        this.close();
    }

    /// <summary>
    /// Exit button clicked
    /// </summary>
    public void onExitButtonClicked()
    {
        // Saves here directly because quitting does not go through close.
        this.save(DataPathManager.saveData + "config.ini");
        Application.Quit();
    }

    /// <summary>
    /// Rounds the slider to the nearest whole number, halves going up, and writes it back so the
    /// handle snaps: 6.5 becomes 7, 6.4 becomes 6.
    /// </summary>
    private float _reviseSlider(Slider sl)
    {
        int val = (int)sl.value;
        sl.value = (sl.value - val >= 0.5f ? val + 1 : val);
        return sl.value;
    }

    public void save(string filename)
    {
        System.IO.FileInfo file = new System.IO.FileInfo(filename);
        // OpenOrCreate followed by SetLength(0) empties an existing file before it is rewritten.
        System.IO.FileStream fs = file.Open(System.IO.FileMode.OpenOrCreate);
        fs.SetLength(0);
        System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);

        // This is the format load reads back: a [System] header, then one "key = value" line per
        // setting, with the two toggles written as 1 or 0.
        sw.WriteLine("[System]");
        sw.WriteLine("bgm = " + uiSliderBgm.value);
        sw.WriteLine("soundEffect = " + uiSliderSoundEffect.value);
        sw.WriteLine("uiZoom = " + uiSliderUIZoom.value);
        sw.WriteLine("horizonZoom = " + uiSliderHorizonZoom.value);
        sw.WriteLine("speedUpBottom = " + (m_world.system.ui_speedUpBottom == true ? 1 : 0));
        sw.WriteLine("gameGuide = " + (m_world.system.ui_newGameGuide == true ? 1 : 0));

        sw.Close();
        sw.Dispose();
        fs.Close();
        fs.Dispose();
    }

    /// <summary>
    /// Returns false only when the file does not exist; otherwise applies each recognised key to
    /// its slider or toggle and returns true. It sets the controls only and calls none of the
    /// change handlers.
    /// </summary>
    public bool load(string filename)
    {
        if (!System.IO.File.Exists(filename))
        {
            return false;
        }

        System.IO.FileStream fs = System.IO.File.OpenRead(filename);
        System.IO.StreamReader sr = new System.IO.StreamReader(fs);

        do
        {
            string line = sr.ReadLine();

            // Settings are read only after a [System] line; the inner loop stops at the end of the
            // stream or at a line containing a bracket.
            if (line == "[System]")
            {
                do
                {
                    line = sr.ReadLine();
                    // Keys are matched by substring and tested in this order, so the first key
                    // name a line contains decides which setting it sets.
                    if (line.Contains("bgm") && line.Contains("="))
                    {
                        // Splitting on '=' and spaces with empty parts dropped turns "bgm = 7"
                        // into ["bgm", "7"], so ss[1] holds the value.
                        string[] ss = line.Split(new char[] { '=', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                        if (ss.Length >= 2)
                        {
                            int val = System.Convert.ToInt32(ss[1]);
                            // Audio levels are clamped to 0 to 10, the range the volume handlers
                            // divide by 10.
                            uiSliderBgm.value = Func.getValueInRange(val, 0, 10);
                        }
                    }

                    else if (line.Contains("soundEffect") && line.Contains("="))
                    {
                        string[] ss = line.Split(new char[] { '=', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                        if (ss.Length >= 2)
                        {
                            int val = System.Convert.ToInt32(ss[1]);
                            uiSliderSoundEffect.value = Func.getValueInRange(val, 0, 10);
                        }
                    }

                    else if (line.Contains("uiZoom") && line.Contains("="))
                    {
                        string[] ss = line.Split(new char[] { '=', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                        if (ss.Length >= 2)
                        {
                            // Zoom values are read as floats and clamped to the slider limits
                            // captured in init.
                            float val = System.Convert.ToSingle(ss[1]);
                            uiSliderUIZoom.value = Func.getValueInRange(val, m_uiZoomMinRate, m_uiZoomMaxRate);
                        }
                    }

                    else if (line.Contains("horizonZoom") && line.Contains("="))
                    {
                        string[] ss = line.Split(new char[] { '=', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                        if (ss.Length >= 2)
                        {
                            float val = System.Convert.ToSingle(ss[1]);
                            uiSliderHorizonZoom.value = Func.getValueInRange(val, m_horizonZoomMinRate, m_horizonZoomMaxRate);
                        }
                    }

                    else if (line.Contains("speedUpBottom") && line.Contains("="))
                    {
                        string[] ss = line.Split(new char[] { '=', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                        if (ss.Length >= 2)
                        {
                            // Any nonzero integer turns the toggle on; 0 turns it off.
                            bool val = System.Convert.ToInt32(ss[1]) == 0 ? false : true;
                            uiToggleSpeedUpBottom.isOn = val;
                        }
                    }

                    else if (line.Contains("gameGuide") && line.Contains("="))
                    {
                        string[] ss = line.Split(new char[] { '=', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                        if (ss.Length >= 2)
                        {
                            bool val = System.Convert.ToInt32(ss[1]) == 0 ? false : true;
                            uiToggleGameGuide.isOn = val;
                        }
                    }

                } while (!sr.EndOfStream && !line.Contains("[") && !line.Contains("]"));
            }

        } while (!sr.EndOfStream);

        sr.Close();
        sr.Dispose();
        fs.Close();
        fs.Dispose();

        return true;
    }
}
