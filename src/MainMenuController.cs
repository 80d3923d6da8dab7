/*
 * Drives the level-select menu. Awake restores normal time and subscribes to messages that load a
 * level, update the star counter and zoom the map. It also records the camera's starting size,
 * fades the vignette effect out and starts the menu music. Loading a level fades the vignette back
 * in, then picks the game scene from GameManager.Level. The other buttons load their scenes
 * asynchronously behind a waiting indicator.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Frictionless;
using UnityStandardAssets.ImageEffects;
using UnityEngine.SceneManagement;

public class MainMenuController : BaseUIMenuScene
{
    [SerializeField]
    private Text starText;
    [SerializeField]
    private VignetteAndChromaticAberration aberration;
    [SerializeField]
    private AudioClip mainTheme;

    private float _baseZoomSize;

    protected override void Awake()
    {
        base.Awake();
        Time.timeScale = 1f;
        ServiceFactory.Instance.Resolve<MessageRouter>().AddHandler<LoadLevelMessage>(HandleLoadLevelMessage);
        ServiceFactory.Instance.Resolve<MessageRouter>().AddHandler<UpdateStarMessage>(HandleUpdateStarMessage);
        ServiceFactory.Instance.Resolve<MessageRouter>().AddHandler<ZoomMapMessage>(HandleZoomMapMessage);

        _baseZoomSize = Camera.main.orthographicSize;
        DoFadeAnimation(1f, 0f, 2f, 0.5f);

        MusicManager.instance.PlayMusic(mainTheme);

        // Resets the shop's currentLevel to -1 each time this menu wakes.
        UpgradeShopController.currentLevel = -1;
    }

    public override void OnClickBackButton()
    {
        Context.Waiting.ShowWaiting();
        SceneManager.LoadSceneAsync("Start");
    }

    public void OnClickLevel()
    {
        DoFadeAnimation(0f, 1f, 0.5f).OnComplete(() =>
        {
            // Scenes by level: up to 14 loads MainGame, 15 to 24 Desert, 25 to 38 Hell, and
            // anything higher Forest; level 20 loads MainGame_Desert.
            if (GameManager.Level <= 14)
            {
                LoadingScene.LoadScene("MainGame");
            }
            else if ((GameManager.Level > 14) && (GameManager.Level <= 24))
            {
                LoadingScene.LoadScene("MainGame_Desert");
            }
            else if ((GameManager.Level > 24) && (GameManager.Level <= 38))
            {
                LoadingScene.LoadScene("MainGame_Hell");
            }
            else
            {
                LoadingScene.LoadScene("MainGame_Forest");
            }
        });
    }

    public void OnClickSettingBox()
    {
        MapSettingBox.Setup();
    }

    /// <summary>
    /// Each flag lets its button start only one scene load, so repeated clicks during the async
    /// load do nothing.
    /// </summary>
    bool flagUpgradeShop = true;
    public void OnClickUpgradeShop()
    {
        if (flagUpgradeShop)
        {
            flagUpgradeShop = false;
            Context.Waiting.ShowWaiting();
            SceneManager.LoadSceneAsync("UpgradeShop");
        }
    }

    bool flagCategory = true;
    public void OnClickCategory()
    {
        if (flagCategory)
        {
            flagCategory = false;
            Context.Waiting.ShowWaiting();
            SceneManager.LoadSceneAsync("Category");
        }
    }

    protected Tween DoFadeAnimation(float start, float end, float duration = 2f, float delay = 0f)
    {
        // The start value is applied at once so the tween begins from it rather than from the
        // current intensity; the delay holds only the tween.
        aberration.intensity = start;
        return DOTween.To(() => aberration.intensity, (x) => aberration.intensity = x, end, duration).SetDelay(delay);
    }

    protected void HandleLoadLevelMessage(LoadLevelMessage message)
    {
        GameManager.Level = message.Level;
        OnClickLevel();
    }

    protected void HandleUpdateStarMessage(UpdateStarMessage message)
    {
        // Shows the counter as earned over total, for example 12/45.
        starText.text = string.Format("{0}/{1}", message.Star, message.TotalStar);
    }

    protected void HandleZoomMapMessage(ZoomMapMessage message)
    {
        // Zoom is relative to the size saved in Awake, so messages do not compound: a base of 5
        // with ZoomSize 0.5 gives 2.5.
        Camera.main.orthographicSize = _baseZoomSize * message.ZoomSize;
    }
}
