// Stand-in for the Heyzap ad SDK: no ads are shown; each call is logged, and a rewarded video
// tells its listener that it was watched to the end.
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;
        public static void Start(string publisherId, int options) => Debug.Log("Heyzap: Start");
        public static void ShowMediationTestSuite() => Debug.Log("Heyzap: ShowMediationTestSuite");
    }

    public static class HZInterstitialAd
    {
        public static void Fetch() => Debug.Log("Heyzap: interstitial Fetch");
        public static void Show() => Debug.Log("Heyzap: interstitial Show");
    }

    public static class HZVideoAd
    {
        public static void Fetch() => Debug.Log("Heyzap: video Fetch");
        public static void Show() => Debug.Log("Heyzap: video Show");
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static AdDisplayListener listener;

        public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;
        public static void Fetch() => Debug.Log("Heyzap: incentivized Fetch");

        public static void Show()
        {
            Debug.Log("Heyzap: incentivized Show");
            listener?.Invoke("incentivized_result_complete", "default");
        }
    }
}
