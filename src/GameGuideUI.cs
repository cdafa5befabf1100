/*
 * Pauses the game and brings in a guide book whose pages stay locked until the frame's move
 * finishes. Each page turn replays the sound. When the book ends, the game resumes, onEndedEvent
 * is raised and the object destroys itself.
 */
using UnityEngine;

public class GameGuideUI : MonoBehaviour
{
    public UI_Mover uiGuideFrame;
    public UI_Book uiBook;
    public AudioPlayer audioPlayer;

    public delegate void onEnded();
    public event onEnded onEndedEvent;

    private void Start()
    {
        uiBook.onEndedEvent += _onEnded;
        uiBook.onTurnPageEvent += _onTurnPage;
        uiBook.pageLock = true;
        uiGuideFrame.register(_onPlayEnd, 1f, false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void play()
    {
        GameWorldManager.instance.system.pause = true;
        uiGuideFrame.goTo();
        audioPlayer.playAudio(0, false, 0f);
    }

    void _onEnded()
    {
        GameWorldManager.instance.system.pause = false;
        if (onEndedEvent!=null)
        {
            onEndedEvent();
        }
        // Listeners run before the object is destroyed.
        Destroy(gameObject);
    }

    void _onTurnPage(int idx)
    {
        audioPlayer.playAudio(0, false, 0f);
    }

    void _onPlayEnd()
    {
        uiBook.pageLock = false;
    }
}
