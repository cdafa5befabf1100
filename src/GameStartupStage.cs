/*
 * Runs the title stage: wires the new-game, continue and confirm buttons, offers continue only
 * when a save file exists, and starts, loads or resets game data when they are clicked. While the
 * title shows it cycles a startup show through Wait, Play and Close: after gameStartShowWaitTime
 * seconds it spawns the show, after gameStartShowPlayTime seconds it asks the show to close, and
 * the show's call to onGameShowClosed returns the cycle to Wait.
 */
using System.IO;
using UnityEngine;

public class GameStartupStage : StageManager.Stage
{
    //display game startup ui timer
    private float m_waitTimer;
    //play global show timer
    private float m_playTimer;

    private GameStartupUI gameUI;

    private GameStartupShow m_startupShow;

    private StartupShowState m_showState;

    /// <summary>
    /// Close does nothing on its own; only onGameShowClosed moves the state out of it.
    /// </summary>
    private enum StartupShowState
    {
        Wait,
        Play,
        Close
    }

    /// <summary>
    /// Seconds: with these defaults the show appears after 12 idle seconds and is told to close
    /// after 100 more.
    /// </summary>
    public float gameStartShowPlayTime   = 100;
    public float gameStartShowWaitTime   = 12;
    public float gameStartShowFadeInOutTime = 0.7f;

    /// <summary>
    /// Stage init fails when no GameStartupUI child exists; otherwise the four button handlers are
    /// subscribed.
    /// </summary>
    protected override bool _onInit()
    {
        gameUI = GetComponentInChildren<GameStartupUI>();
        if (gameUI == null)
        {
            Debug.LogError("Not found GameStartupUI!");
            return false;
        }

        //game start button
        EventTriggerListener uiStartListener = EventTriggerListener.Get(gameUI.uiNewGameBtn.gameObject);
        uiStartListener.onClick += onNewGameClicked;

        //game continue button
        EventTriggerListener uiContinueListener = EventTriggerListener.Get(gameUI.uiOldGameBtn.gameObject);
        uiContinueListener.onClick += onContinueClicked;

        //Yes/No button (new game confirm)
        EventTriggerListener uiConfirmYesListener = EventTriggerListener.Get(gameUI.uiNewGameYesBtn.gameObject);
        uiConfirmYesListener.onClick += onNewGameConfirm;
        EventTriggerListener uiConfirmNoListener = EventTriggerListener.Get(gameUI.uiNewGameNoBtn.gameObject);
        uiConfirmNoListener.onClick += onNewGameCancel;

        return true;
    }

    protected override void _onRelease()
    {
    }

    protected override void _onEnter()
    {
        // Each entry restarts the show cycle from Wait.
        m_showState = StartupShowState.Wait;
        m_playTimer = 0f;
        m_waitTimer = 0f;

        // Continue is shown only when the save file exists; onNewGameClicked later reads that
        // button's state to decide whether to ask for confirmation.
        string filename = DataPathManager.saveData + "data.sav";
        if (!File.Exists(filename))
        {
            gameUI.uiOldGameBtn.gameObject.SetActive(false);
        }
        else
        {
            gameUI.uiOldGameBtn.gameObject.SetActive(true);
        }
    }

    protected override void _onLeave()
    {
    }

    protected override void _onUpdate(float deltaTime)
    {
        // With no show prefab assigned the cycle never runs.
        if (gameUI.startupShow != null)
        {
            switch (m_showState)
            {
                case StartupShowState.Wait:
                    {
                        m_waitTimer += deltaTime;
                        if (m_waitTimer >= gameStartShowWaitTime)
                        {
                            // The copy gets the fade time and a back-reference, so its own
                            // fade-out can report to onGameShowClosed.
                            m_startupShow = MonoBehaviour.Instantiate(gameUI.startupShow);
                            m_startupShow.fadeInOutTime = gameStartShowFadeInOutTime;
                            m_startupShow.startupStage  = this;
                            m_startupShow.transform.SetParent(this.transform);

                            m_showState = StartupShowState.Play;
                            m_waitTimer = 0f;
                        }
                    }
                    break;

                case StartupShowState.Play:
                    {
                        m_playTimer += deltaTime;
                        if (m_playTimer >= gameStartShowPlayTime)
                        {
                            m_playTimer = 0f;

                            // The show fades out by itself; the state waits in Close for its
                            // callback.
                            m_startupShow.close();
                            m_showState = StartupShowState.Close;
                        }
                    }
                    break;

                case StartupShowState.Close:
                    break;
            }

        }

    }

    /// <summary>
    /// Called by the show when its fade-out ends, whether the play timer or a key press closed it;
    /// resets both timers so the wait starts over.
    /// </summary>
    public void onGameShowClosed()
    {
        m_showState = StartupShowState.Wait;
        m_playTimer = 0f;
        m_waitTimer = 0f;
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

    public void onNewGameClicked()
    {
        // An active continue button means a save exists, so starting over asks for confirmation
        // first; otherwise a new game starts at once.
        if (gameUI.uiOldGameBtn.isActiveAndEnabled)
        {
            gameUI.uiNewGameConfirm.gameObject.SetActive(true);
        }
        else
        {
            var world = GameWorldManager.instance;
            world.resetGameData();
            var game = MainGame.instance;
            game.createNewData();
            game.startGame(false);
        }
    }

    public void onContinueClicked()
    {
        GameWorldManager.instance.resetGameData();

        var game  = MainGame.instance;
        bool isOldGame = true;
        // If loading fails, the save file is deleted and the world reset again, so the game starts
        // as new with isOldGame false.
        if (!game.loadGameData())
        {
            //load failed, destroy old data and start from new game
            string filename = DataPathManager.saveData + "data.sav";
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            var world = GameWorldManager.instance;
            world.resetGameData();
            game.createNewData();
            isOldGame = false;
        }
        game.startGame(isOldGame);
    }

    public void onNewGameConfirm()
    {
        var world = GameWorldManager.instance;
        world.resetGameData();
        var game = MainGame.instance;
        game.createNewData();
        game.startGame(false);

        gameUI.uiNewGameConfirm.gameObject.SetActive(false);
    }

    public void onNewGameCancel()
    {
        gameUI.uiNewGameConfirm.gameObject.SetActive(false);
    }
}
