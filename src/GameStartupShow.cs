/*
 * Plays a movie full screen with a fade-in, and after close fades picture and audio out, tells the
 * owning startup stage it ended and destroys itself. Start begins the fade-in; close is called by
 * the stage's timer or by any key press while the movie plays.
 */
using UnityEngine;

/// <summary>
/// Game Startup Show 
/// </summary>
public class GameStartupShow : MonoBehaviour
{
    //fade in timer
    private float m_fadeInTimer;
    //fade out timer
    private float m_fadeOutTimer;

    private float m_alpha;

    private AudioSource m_audio;

    public GameStartupStage startupStage;
    public MovieTexture mov;
    public float fadeInOutTime = 0.5f;

    private void Update()
    {
        if (m_fadeInTimer > 0f)
        {
            m_fadeInTimer -= Time.deltaTime;
            if (m_fadeInTimer <= 0f)
            {
                m_fadeInTimer = 0f;
            }
            // Alpha rises as the timer falls: with fadeInOutTime 0.5 and 0.25 left, alpha is 0.5.
            m_alpha = 1f - m_fadeInTimer / fadeInOutTime;
        }
        else if (m_fadeOutTimer > 0f)
        {
            m_fadeOutTimer -= Time.deltaTime;

            if (m_fadeOutTimer <= 0f)
            {
                m_fadeOutTimer = 0f;

                startupStage.onGameShowClosed();
                mov.Stop();
                m_audio.Stop();

                Destroy(this.gameObject);
            }

            m_audio.volume = m_fadeOutTimer / fadeInOutTime;
            // Volume and alpha fall together: halfway through the fade-out both are 0.5.
            m_alpha = m_fadeOutTimer / fadeInOutTime;
        }

        if (mov.isPlaying && Input.anyKeyDown)
        {
            this.close();
        }
    }

    private void Start()
    {
        m_audio = this.GetComponent<AudioSource>();

        m_fadeInTimer = fadeInOutTime;
        mov.Play();
    }


    public void close()
    {
        // Zeroing the fade-in timer lets Update reach the fade-out branch on the next frame.
        m_fadeInTimer = 0f;
        m_fadeOutTimer = fadeInOutTime;
    }

    private void OnGUI()
    {
        GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, m_alpha);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), mov, ScaleMode.StretchToFill);
    }
}
