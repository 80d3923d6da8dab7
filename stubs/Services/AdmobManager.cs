// Stand-in for the AdMob interstitial manager: counts requests and shows; there is no ad to show.
using UnityEngine;

public class AdmobManager : MonoBehaviour
{
    public int InterstitialRequests { get; private set; }

    public int InterstitialShows { get; private set; }

    public void RequestInterstitial() => InterstitialRequests++;

    public void ShowInterstitial() => InterstitialShows++;
}
