using UnityEngine;

/// <summary>
/// Plays one of its tracks at a time on its AudioSource, at volumeSystemRate; a track asked for
/// with a fadeOutTime waits while the old one fades out. Asking for the track that is already
/// playing does not restart it unless restart is set.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
    public float volumeSystemRate = 1f;

    private AudioSource m_audio;
    private int m_playing = -1;
    private float m_fadeOutTime;
    private float m_fadeOutTimer;

    public int playingIndex { get { return m_playing; } }

    private void Awake()
    {
        m_audio = GetComponent<AudioSource>();
    }

    private void Update()
    {
        float fade = 1f;
        if (m_fadeOutTimer > 0)
        {
            m_fadeOutTimer -= Time.deltaTime;
            fade = m_fadeOutTimer > 0 ? m_fadeOutTimer / m_fadeOutTime : 0f;
        }
        m_audio.volume = m_playing < 0 ? 0f : volumeSystemRate * fade;
    }

    public bool playAudio(int idx, bool restart = false, float fadeOutTime = 0f)
    {
        if (idx == m_playing && !restart)
            return false;
        if (m_playing >= 0 && fadeOutTime > 0)
        {
            m_fadeOutTime = fadeOutTime;
            m_fadeOutTimer = fadeOutTime;
        }
        m_playing = idx;
        return true;
    }

    public void stopAudio()
    {
        m_playing = -1;
    }
}
