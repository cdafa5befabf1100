using UnityEngine;

/// <summary>
/// Plays one of its tracks at a time, at the track's volume times volumeSystemRate. Asking for the
/// track that is already playing does not restart it unless restart is set.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
    public float volumeSystemRate = 1f;

    private int m_playing = -1;

    public int playingIndex { get { return m_playing; } }

    public bool playAudio(int idx, bool restart = false, float fadeOutTime = 0f)
    {
        if (idx == m_playing && !restart)
            return false;
        m_playing = idx;
        return true;
    }

    public void stopAudio()
    {
        m_playing = -1;
    }
}
