/*
 * Shows a rewarded video ad behind a loading panel and grants gold when it finishes. OnClickShow
 * shows the panel and starts ShowAds, which polls for about two seconds for the ad service to be
 * initialized and ready. It then either hides the panel and plays the video, or shows an error
 * that WaitToHideLoading clears after three seconds. HandleShowResult gets the outcome: on
 * completion it adds gold, reports the one achievement whose gold tier the new total falls in, and
 * updates the result panel. StartRequestAds is where this class starts initialization.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class UnityAdsRewardVideos : MonoBehaviour
{
    /// <summary>
    /// These ids also serve as PlayerPrefs keys recording whether each achievement's bonus gold has
    /// been paid.
    /// </summary>
    private const string BigCollectorAchievementId = "YOUR_BIG_COLLECTOR_ACHIEVEMENT_ID";
    private const string RichAchievementId = "YOUR_RICH_ACHIEVEMENT_ID";
    private const string MillionaireAchievementId = "YOUR_MILLIONAIRE_ACHIEVEMENT_ID";

    public string gameIdAndroid = "YOUR_ANDROID_GAME_ID";
    public string gameIdIOS = "YOUR_IOS_GAME_ID";
    public GameManager gman;
    public int rewardQty = 250;
    /// <summary>
    /// Its first child holds the Text used for every status message.
    /// </summary>
    public Transform _loadingAdsPanel;

    public void StartRequestAds()
    {
        if (Advertisement.isSupported)
        {
            // The false argument is the test-mode flag of Advertisement.Initialize.
            Advertisement.Initialize(gameIdAndroid, false);
        }
    }

    public void OnClickShow()
    {
        ShowOptions option = new ShowOptions();
        // The outcome arrives later, in HandleShowResult, once the video closes.
        option.resultCallback = HandleShowResult;
        _loadingAdsPanel.GetChild(0).GetComponent<Text>().text = "Loading Ads...";
        _loadingAdsPanel.gameObject.SetActive(true);
        StartCoroutine(ShowAds(gameIdAndroid, option));
    }

    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                _loadingAdsPanel.GetChild(0).GetComponent<Text>().text = "Video completed. You rewarded " + rewardQty * 2 + " gold.";
                _loadingAdsPanel.gameObject.SetActive(true);
                // Removes the Image object under the result panel's Mainboard, found by its child
                // path.
                Destroy(gman.resultPanel.transform.GetChild(0).FindChild("Mainboard").FindChild("Image").gameObject);
                StartCoroutine(WaitToHideLoading());


                // Gold is raised before the tier checks, so the new total picks the achievement;
                // 9,900 plus 250 gives 10,150, which lands in the first tier.
                GameUtils.Gold += rewardQty;

                // The tier ranges don't overlap, so one video reports at most one achievement.
                if (GameUtils.Gold >= 10000 && GameUtils.Gold < 100000)
                {
                    Social.ReportProgress(BigCollectorAchievementId, 100.0f, (bool success) =>
                    {
                        if (success)
                        {
                            // This flag pays the bonus once, though the achievement is reported
                            // again on later videos within the same tier.
                            if (PlayerPrefs.GetInt(BigCollectorAchievementId, 0) == 0)
                            {
                                GameUtils.Gold += 500;
                                PlayerPrefs.SetInt(BigCollectorAchievementId, 1);
                            }
                        }
                    });
                }
                else if (GameUtils.Gold >= 100000 && GameUtils.Gold < 1000000)
                {
                    Social.ReportProgress(RichAchievementId, 100.0f, (bool success) =>
                    {
                        if (success)
                        {
                            if (PlayerPrefs.GetInt(RichAchievementId, 0) == 0)
                            {
                                GameUtils.Gold += 8000;
                                PlayerPrefs.SetInt(RichAchievementId, 1);
                            }
                        }
                    });
                }
                else if (GameUtils.Gold >= 1000000)
                {
                    Social.ReportProgress(MillionaireAchievementId, 100.0f, (bool success) =>
                    {
                        if (success)
                        {
                            if (PlayerPrefs.GetInt(MillionaireAchievementId, 0) == 0)
                            {
                                GameUtils.Gold += 96000;
                                PlayerPrefs.SetInt(MillionaireAchievementId, 1);
                            }
                        }
                    });
                }

                gman.resultPanel.transform.GetChild(0).FindChild("Mainboard").FindChild("Point").GetComponent<Text>().text = "+ " + (gman.goldRewarded*2).ToString();
                Debug.Log("Video completed. User rewarded " + rewardQty + " credits.");
                break;
            // A skipped video closes the panel at once and grants nothing.
            case ShowResult.Skipped:
                _loadingAdsPanel.gameObject.SetActive(false);
                Debug.LogWarning("Video was skipped.");
                break;
            case ShowResult.Failed:
                _loadingAdsPanel.GetChild(0).GetComponent<Text>().text = "Network Error !";
                StartCoroutine(WaitToHideLoading());
                Debug.LogError("Video failed to show.");
                break;
        }
    }

    IEnumerator WaitToHideLoading()
    {
        // Leaves the message readable for three seconds before hiding the panel.
        yield return new WaitForSeconds(3);
        _loadingAdsPanel.gameObject.SetActive(false);
    }

    IEnumerator ShowAds(string _id,ShowOptions _options)
    {
        int _count = 0;

        // Polls for initialization and readiness while fewer than 4 half-second waits have passed,
        // so about 2 s at most.
        while ((!Advertisement.isInitialized || !Advertisement.IsReady()) && _count < 4)
        {
            yield return new WaitForSeconds(0.5f);
            _count++;
        }

        // Checked again because the loop may have ended by using up its attempts rather than by
        // readiness.
        if (Advertisement.IsReady())
        {
            // The panel is hidden first so it does not sit over the video.
            _loadingAdsPanel.gameObject.SetActive(false);
            Advertisement.Show("rewardedVideo", _options);
        }
        else
        {
            _loadingAdsPanel.GetChild(0).GetComponent<Text>().text = "Network Error !";
            StartCoroutine(WaitToHideLoading());
        }
    }
}
