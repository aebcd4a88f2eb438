using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance = null;

    public AudioSource source;
    /// <summary>Indexed by (int)SoundName.</summary>
    public AudioClip[] clips;

    [SerializeField]
    private MusicManager m_music;
    public static MusicManager music;

    private void Awake()
    {
        CreateSingleton();
        music = m_music;
    }

    private void CreateSingleton()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Skips the sound while the source is playing unless ignorePlaying is set.
    /// </summary>
    public static void PlaySFX(SoundName sound, bool ignorePlaying)
    {
        if (!instance.source.isPlaying || ignorePlaying)
            instance.source.PlayOneShot(instance.clips[(int)sound]);
    }

    public static void PlayGame()
    {
        music.PlayGame();
    }
}
