using UnityEngine;

/// <summary>
/// One animation of a character, as a child of its CharacterAnimator; it plays from start until
/// it is stopped.
/// </summary>
public class AnimState : MonoBehaviour
{
    public delegate void onAnimDelegate(AnimState anim);
    private event onAnimDelegate _onStartEvent;
    private event onAnimDelegate _onEndEvent;

    public string stateName;
    public SpriteRenderer headSprite;
    public CharacterAnimator.FaceType faceType;

    public void registerEvent(onAnimDelegate onStart, onAnimDelegate onEnd)
    {
        _onStartEvent += onStart;
        _onEndEvent += onEnd;
    }

    public void start()
    {
        if (_onStartEvent != null)
            _onStartEvent(this);
    }

    public void stop()
    {
        if (_onEndEvent != null)
            _onEndEvent(this);
    }

    public void changeHead(Sprite s)
    {
        headSprite.sprite = s;
    }
}
