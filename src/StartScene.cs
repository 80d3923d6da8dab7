/*
 * Title screen. Start initializes Context and plays the main theme. Buttons open the main menu
 * behind the waiting overlay, the settings box, and the platform achievement and leaderboard UIs.
 * Back asks a yes/no question before quitting.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartScene : BaseUIMenuScene {

    [SerializeField]
    private AudioClip mainTheme;

    void Start()
    {
        Context.Init();
        MusicManager.instance.PlayMusic(mainTheme);
    }


    public void OnClickPlayButton()
    {
        Context.Waiting.ShowWaiting();
        SceneManager.LoadSceneAsync("MainMenu");
    }

    public void OnClickSettingBox(bool isOn)
    {
        // These toggle callbacks act only when switched on, so switching off does nothing.
        if (isOn)
        {
            MapSettingBox.Setup();
        }
    }

    public void OnClickAchivement(bool isOn)
    {
        if (isOn)
        {
            Social.ShowAchievementsUI();
        }
        
    }

    public void OnClickLeaderboard(bool isOn)
    {
        if (isOn)
        {
            Social.ShowLeaderboardUI();
        }
        
    }

    public override void OnClickBackButton()
    {
        Context.Confirm.AddMessageYesNo("Do you want to quit?", QuitGame, null, null, null, "Yes", "No", false);
    }

    private void QuitGame(object obj)
    {
        Application.Quit();
    }

    public void OnMoreGameButtonClick()
    {
    }
}
