/*
 * Runs the upgrade shop screen: at start it fills the cannon and supporter views from the model
 * and, if a static flag is set, opens the upgrade tutorial. The back button returns to the main
 * menu or to the game scene matching the saved level. Tutorial messages raised through the
 * MessageRouter reach this view, which presses the unlock-and-upgrade button or goes back.
 */
using UnityEngine;
using Frictionless;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(UpgradeShopModel))]
public class UpgradeShopView : BaseUIMenuScene
{
    [Header("Shop View")]
    public UpgradeShopModel model;
    public CanonView canonView;
    public SupporterView supporterView;

    /// <summary>
    /// Static, so it keeps its value across scene loads; Start clears it after opening the
    /// tutorial, so each time it is set yields one tutorial.
    /// </summary>
    public static bool isShowTutorial = false;

    protected override void Awake()
    {
        base.Awake();
        ServiceFactory.Instance.Resolve<MessageRouter>().AddHandler<UpgradeTutorialMessage>(HandleUpgradeTutorialMessage);
        ServiceFactory.Instance.Resolve<MessageRouter>().AddHandler<BackTutorialMessage>(HandleBackTutorialMessage);
    }

    protected void Start()
    {
        canonView.SetData(model.canonModelList);
        supporterView.SetData(model.supporterModelList);
        if(isShowTutorial)
        {
            UpgradeTutorialBox.Setup();
            isShowTutorial = false;
        }
    }

    public override void OnClickBackButton()
    {
        // A negative level means no level to return to, so the main menu loads instead.
        if (UpgradeShopController.currentLevel < 0)
        {
            Context.Waiting.ShowWaiting();
            SceneManager.LoadSceneAsync("MainMenu");
        }
        else
        {
            GameManager.Level = UpgradeShopController.currentLevel;

            // Level ranges pick the scene: up to 14 plain, 15–24 desert, 25–38 hell, above 38
            // forest; level 20 loads MainGame_Desert.
            if (GameManager.Level <= 14)
            {
                LoadingScene.LoadScene("MainGame");
            }
            else if (GameManager.Level > 14 && GameManager.Level <= 24)
            {
                LoadingScene.LoadScene("MainGame_Desert");
            }
            else if (GameManager.Level > 24 && GameManager.Level <= 38)
            {
                LoadingScene.LoadScene("MainGame_Hell");
            }
            else
            {
                LoadingScene.LoadScene("MainGame_Forest");
            }
        }
    }

    protected void HandleUpgradeTutorialMessage(UpgradeTutorialMessage message)
    {
        canonView.OnClickUnlockAndUpgradeButton();
    }

    protected void HandleBackTutorialMessage(BackTutorialMessage message)
    {
        OnClickBackButton();
    }
}
