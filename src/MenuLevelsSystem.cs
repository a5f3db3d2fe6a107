/*
 * Runs a stage's level-select menu. Start reads the stage number from the scene name into the
 * static stage, which LevelEngine uses in its record keys, then seeds best times, starts the ad
 * SDK and highlights one level button. The other public methods are button handlers that fetch or
 * show ads and load scenes.
 */
using Heyzap;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuLevelsSystem : MonoBehaviour
{
    public GameObject LevelDetails;
    public Text LevelText;
    public Text[] TimesText;
    public Image[] Artefacts;
    public Text BestTime;
    public Transform LevelsContainer;
    public Sprite[] LevelStatus;
    private int actualLevel;
    public static int stage;
    public Button PlayButton;
    public Image LevelStars;
    public Sprite[] StarsTypes;

    public GameObject rateWindow;

    void Start()
    {
        Application.targetFrameRate = 30;
        // The stage is the fifth character of the scene name, so "Home2" gives 2. A shorter name
        // or a non-digit character makes this throw.
        stage = int.Parse(SceneManager.GetActiveScene().name.Substring(4, 1));
        // On every Start, level 0's best time for stages 0 to 2 is set to 10, overwriting any
        // saved value.
        PlayerPrefs.SetInt("BestTime0-0", 10);
        PlayerPrefs.SetInt("BestTime1-0", 10);
        PlayerPrefs.SetInt("BestTime2-0", 10);
        StartHeyzap();

        // Only a child tagged Level gets the status sprite and animation.
        if (LevelsContainer.GetChild(actualLevel).tag == "Level")
        {
            LevelsContainer.GetChild(actualLevel).GetComponent<Image>().sprite = LevelStatus[0];
            LevelsContainer.GetChild(actualLevel).GetComponent<Animation>().Play();
        }

        if (actualLevel == 3 || actualLevel == 8)
        {
            rateWindow.SetActive(true);
        }
    }

    //HEYZAPS
    public void StartHeyzap()
    {
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
    }

    public void FetchInterstitial()
    {
        HZInterstitialAd.Fetch();
    }

    public void ShowInterstitial()
    {
        HZInterstitialAd.Show();
    }

    public void ShowMediationTestSuite()
    {
        HeyzapAds.ShowMediationTestSuite();
    }

    public void FetchRewarded()
    {
        HZIncentivizedAd.Fetch();
    }

    public void ShowRewarded()
    {
        HZIncentivizedAd.Show();
    }
    
    public void LoadLevel(int levelint)
    {
        // Only build indices above 1, other than 3, load a scene; any other value does nothing.
        if (levelint > 1 && levelint != 3) {
            SceneManager.LoadScene(levelint);
        }
    }

    public void LoadStage(int stageNumber)
    {
        HZVideoAd.Fetch();
        HZVideoAd.Show();
        SceneManager.LoadScene("Home" + stageNumber);
    }

    //RATE BUTTON
    public void RateButton()
    {
        Application.OpenURL("market://details?id=com.syrilin.redballiv");
    }
}
