using UnityEngine;

/// <summary>
/// One animation of a character, as a child of its CharacterAnimator. An animation with a play
/// time ends by itself after it; one without loops until it is stopped.
/// </summary>
public class AnimState : MonoBehaviour
{
    public delegate void onAnimDelegate(AnimState anim);
    private event onAnimDelegate _onStartEvent;
    private event onAnimDelegate _onEndEvent;

    public string stateName;
    public SpriteRenderer headSprite;
    public CharacterAnimator.FaceType faceType;
    public float playTime;

    private float m_timer;

    public void registerEvent(onAnimDelegate onStart, onAnimDelegate onEnd)
    {
        _onStartEvent += onStart;
        _onEndEvent += onEnd;
    }

    public void start()
    {
        m_timer = playTime;
        if (_onStartEvent != null)
            _onStartEvent(this);
    }

    public void stop()
    {
        m_timer = 0;
        if (_onEndEvent != null)
            _onEndEvent(this);
    }

    public void changeHead(Sprite s)
    {
        headSprite.sprite = s;
    }

    private void Update()
    {
        if (m_timer > 0 && (m_timer -= Time.deltaTime) <= 0)
            stop();
    }
}
