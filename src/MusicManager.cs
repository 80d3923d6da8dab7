using UnityEngine;

/// <summary>
/// Plays the music and the sounds. A scene object of the Start scene, kept across scenes.
/// </summary>
public class MusicManager : MonoBehaviour
{
    public static MusicManager instance;

    [SerializeField] private AudioSource musicSource;
    [SerializeField] private AudioSource soundSource;

    /// <summary>
    /// The last clip given to PlayMusic, which PlayContinueMusic plays again.
    /// </summary>
    private AudioClip _continueMusic;

    /// <summary>
    /// Music volume in decibels, 0 by default; -80 is near silent.
    /// </summary>
    public float MusicVolume
    {
        get
        {
            return PlayerPrefs.GetFloat("MusicVolume", 0f);
        }
        set
        {
            PlayerPrefs.SetFloat("MusicVolume", value);
            musicSource.volume = ToLinear(value);
        }
    }

    /// <summary>
    /// Sound volume in decibels, 0 by default; -80 is near silent.
    /// </summary>
    public float SoundVolume
    {
        get
        {
            return PlayerPrefs.GetFloat("SoundVolume", 0f);
        }
        set
        {
            PlayerPrefs.SetFloat("SoundVolume", value);
            soundSource.volume = ToLinear(value);
        }
    }

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
        musicSource.volume = ToLinear(MusicVolume);
        soundSource.volume = ToLinear(SoundVolume);
    }

    /// <summary>
    /// Loops the clip; a clip that is already playing goes on undisturbed.
    /// </summary>
    public void PlayMusic(AudioClip clip)
    {
        _continueMusic = clip;
        if (musicSource.clip == clip && musicSource.isPlaying)
        {
            return;
        }

        musicSource.clip = clip;
        musicSource.loop = true;
        musicSource.Play();
    }

    public void StopMusic()
    {
        musicSource.Stop();
    }

    /// <summary>
    /// Plays the menu music again after a battle stopped it.
    /// </summary>
    public void PlayContinueMusic()
    {
        PlayMusic(_continueMusic);
    }

    public void PlayOneShot(AudioClip clip)
    {
        soundSource.PlayOneShot(clip);
    }

    private static float ToLinear(float db)
    {
        return Mathf.Pow(10f, db / 20f);
    }
}
