using UnityEngine;
using UnityEngine.UI;

public class BaseSettingBox : BaseBox
{
    [SerializeField]
    private Slider musicSlider;
    [SerializeField]
    private Slider soundSlider;

    protected override void OnStart()
    {
        // Sliders start at the current volumes; a change event here writes the same value back.
        musicSlider.value = MusicManager.instance.MusicVolume;
        soundSlider.value = MusicManager.instance.SoundVolume;
    }

    /// <summary>
    /// Check value change from music slider
    /// </summary>
    /// <param name="db"></param>
    public void OnMusicValueChange(float db)
    {
        // Values are decibels. At -20 or below the level snaps to -80 dB, e.g. -25 becomes -80.
        if (db <= -20)
        {
            db = -80f;
        }
        MusicManager.instance.MusicVolume = db;
    }

    /// <summary>
    /// Check value change from sound slider
    /// </summary>
    /// <param name="db"></param>
    public void OnSoundValueChange(float db)
    {
        // Same -20 to -80 dB snap as the music slider.
        if (db <= -20)
        {
            db = -80f;
        }
        MusicManager.instance.SoundVolume = db;
    }

    /// <summary>
    /// Call when click on close button
    /// </summary>
    public override void OnClickCloseButton()
    {
        base.DestroyBox();
    }
}
