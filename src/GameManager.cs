/*
 * Drives the level-select menu. On Start it reads saved progress from PlayerPrefs, derives the
 * stage (ten levels each) and fills the three stage panels, reward stars and ball skin, and may
 * open the rate prompt using thresholds from FirebaseDataManager. Button handlers toggle settings,
 * music and sounds, spend or grant artefacts, show Heyzap rewarded ads and start a level.
 * PlayerPrefs is the shared state: "currentLevel", "Artefacts", "Music", "Sounds", "lastRateLevel"
 * and "ADS" are read here, and several are written. Starting a level runs LoadLevel, which plays
 * the loading animation, may show an interstitial and then loads the "Game" scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI.Extensions;
using UnityEngine.Purchasing;
using System;
using Firebase.RemoteConfig;
using Firebase.Analytics;
using UnityEngine.UI.Extensions.ColorPicker;
using Heyzap;

public class GameManager : MonoBehaviour {

    /// <summary>
    /// Static, so its value outlives this component and other classes can read it; SetCurrentStage
    /// sets it to currentLevel / 10, e.g. level 13 gives stage 1.
    /// </summary>
    public static int currentStage;
    public int currentLevel;
    public StageRefs[] stageRefs;
    public Animation loadingScreenAnim;
    public Animation settingsButton;
    public Animation stagesStartAnim;
    public HorizontalScrollSnap snapScrollStage;
    [SerializeField]
    public int artefacts;
    public Sprite artefactSprite;
    public Sprite currLevelDot;
    public Sprite activeStarSprite;
    public Sprite musicOn;
    public Sprite musicOff;
    public Sprite soundsOn;
    public Sprite soundsOff;
    public LivesManager livesSys;

    public GameObject livesWindow;
    public GameObject shopWindow;
    public GameObject rateWindow;
    public GameObject maxLevelWindow;
    public GameObject lifeAnimation;

    public Text artefactsText;
    public Transform rewardsStarsParent;

    public Material ballMat;
    public Image ballImage;
    public Image soundsButton;
    public Image musicButton;
    public Sprite[] ballsSprites;
    public Texture[] ballTextures;

    public int maxLevel;

    private bool settings;
    public AudioSource levelMusic;

    /// <summary>
    /// Static, so it keeps its value across scene loads within one run; once true, the stage intro
    /// animation in Start is not replayed.
    /// </summary>
    public static bool oneTime;
    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        currentLevel = PlayerPrefs.GetInt("currentLevel");
        // SetCurrentStage must run before SetupStages, which reads currentStage.
        SetCurrentStage();
        SetupStages();
        // At or past the last level, the max-level window opens and the scroll view goes to screen
        // index currentStage - 1.
        if (currentLevel >= maxLevel)
        {
            maxLevelWindow.SetActive(true);
            snapScrollStage.GoToScreen(currentStage - 1);
        }
        else if (!oneTime && currentStage == 0)
        {
            // Only the first menu visit of the run at stage 0 plays the overall intro; otherwise
            // the current stage's own animation plays and the scroll snaps to that stage.
            stagesStartAnim.Play();
            oneTime = true;
        }
        else
        {
            stageRefs[currentStage].GetComponentInChildren<Animation>().Play();
            snapScrollStage.GoToScreen(currentStage);
        }
        artefactsText.text = PlayerPrefs.GetInt("Artefacts").ToString();
        SetupRewards();
        StartHeyzap();
        // && binds tighter than ||, so the prompt opens either when the level is a nonzero
        // multiple of the remote repeat interval or when it equals the remote first-time level,
        // and in both cases only if lastRateLevel is below it; e.g. with interval 10, level 20 and
        // lastRateLevel 10 it opens and stores 20, so it will not reopen at level 20.
        if(currentLevel%FirebaseDataManager.instance.GetRateRepeatLevels()==0 && currentLevel!=0 && PlayerPrefs.GetInt("lastRateLevel")<currentLevel || currentLevel== FirebaseDataManager.instance.GetRateFirstTime() && PlayerPrefs.GetInt("lastRateLevel") < currentLevel)
        {
            rateWindow.SetActive(true);
            PlayerPrefs.SetInt("lastRateLevel",currentLevel);
        }
        // Set on every path, so the max-level and later-stage branches also suppress the intro on
        // the next menu load.
        oneTime = true;
        // Music uses 0 for on and 1 for off, the same convention MusicButton writes.
        if (PlayerPrefs.GetInt("Music") == 0)
        {
            levelMusic.Play();
        }
    }
	/// <summary>
	/// Fills three stage panels of ten levels each by comparing panel index i with currentStage.
	/// Example, currentLevel 13 (stage 1): panel 0 gets all ten dots, "Level 10" and a Continue
	/// button; panel 1 gets dots 0 to 2 filled, dot 3 filled and animated, "Level 14" and a Play
	/// button; panel 2 reads "Level 21" and its button is hidden.
	/// </summary>
	public void SetupStages()
    {
        for(int i = 0; i < 3; i++)
        {
            if(currentStage == i)
            {
                // currentLevel - currentStage*10 is the position within the stage (0 to 9); every
                // level before it gets the dot sprite.
                for(int k = 0; k < currentLevel- currentStage*10; k++)
                {
                    stageRefs[i].dotsParent.GetChild(k).GetComponent<Image>().sprite = currLevelDot;
                }
                stageRefs[i].dotsParent.GetChild(currentLevel - currentStage * 10).GetComponent<Image>().sprite = currLevelDot;
                stageRefs[i].dotsParent.GetChild(currentLevel - currentStage * 10).GetComponent<Animation>().Play();
                stageRefs[i].levelText.text = "Level " + (currentLevel+1).ToString();
                stageRefs[i].playButton.onClick.AddListener(() => ClickPlay());
            }
            else if(currentStage>i)
            {
                for (int k = 0; k < 10; k++)
                {
                    stageRefs[i].dotsParent.GetChild(k).GetComponent<Image>().sprite = currLevelDot;
                }
                stageRefs[i].levelText.text = "Level " + (i+1).ToString()+"0";
                stageRefs[i].playButton.GetComponentInChildren<Text>().text = "Continue";
                // The lambda reads the static currentStage when clicked, so Continue scrolls to
                // the stage current at that moment.
                stageRefs[i].playButton.onClick.AddListener(() => snapScrollStage.GoToScreen(currentStage));
            }else if(currentStage < i)
            {
                // This concatenates i and "1" as text, so panel 2 reads "Level 21", the first
                // level of that stage.
                stageRefs[i].levelText.text = "Level " + i + "1";
                stageRefs[i].playButton.gameObject.SetActive(false);
            }
        }
    }

    void SetCurrentStage()
    {
        currentStage = currentLevel / 10;
    }
	/// <summary>
	/// If LivesManager allows play, the level load starts and the visible scroll page is saved as
	/// "currentStage"; a life is taken only when canLooseLife allows it. Otherwise the lives window
	/// opens and the stage panels fade out.
	/// </summary>
	public void ClickPlay()
    {
        if (livesSys.canPlay())
        {
            StartCoroutine(LoadLevel());
            PlayerPrefs.SetInt("currentStage", snapScrollStage.CurrentPage);
            if (livesSys.canLooseLife())
            {
                livesSys.looseOneLife();
            }
        }
        else
        {
            livesWindow.SetActive(true);
            ShowLevels(false);
        }
    }

    /// <summary>
    /// Toggles the settings panel with the SettingsIn and SettingsOut clips; on opening, music or
    /// sound stored as off gets the off sprite.
    /// </summary>
    public void SettingsButton()
    {
        if(settings)
        {
            settingsButton.Play("SettingsOut");
            settings = false;
        }
        else
        {
            settingsButton.Play("SettingsIn");
            settings = true;
            if (PlayerPrefs.GetInt("Music") != 0)
            {
                musicButton.sprite = musicOff;
            }
            if (PlayerPrefs.GetInt("Sounds") != 0)
            {
                soundsButton.sprite = soundsOff;
            }
        }
    }

    /// <summary>
    /// Flips the stored music flag (0 on, 1 off), swapping the sprite and pausing or resuming
    /// levelMusic.
    /// </summary>
    public void MusicButton()
    {
        if (PlayerPrefs.GetInt("Music") == 0)
        {
            PlayerPrefs.SetInt("Music", 1);
            musicButton.sprite = musicOff;
            levelMusic.Pause();
        }
        else
        {
            PlayerPrefs.SetInt("Music", 0);
            musicButton.sprite = musicOn;
            levelMusic.Play();
        }
    }

    /// <summary>
    /// Same 0-means-on convention as music; only the flag and the sprite change here.
    /// </summary>
    public void SoundsButton()
    {
        if (PlayerPrefs.GetInt("Sounds") == 0)
        {
            PlayerPrefs.SetInt("Sounds", 1);
            soundsButton.sprite = soundsOff;
        }
        else
        {
            PlayerPrefs.SetInt("Sounds", 0);
            soundsButton.sprite = soundsOn;
        }
    }
    /// <summary>
    /// Picks a reward tier (effect 0 to 8) from level thresholds 5, 11, 18, 26, 35, 45, 55 and 65.
    /// The tier selects the ball sprite and texture, amount is the number of star slots (5 +
    /// effect, fixed at 10 from tier 4), and starInd is how many levels into the tier the player
    /// is. Example: level 20 gives tier 3, 8 stars shown, the first 2 lit.
    /// </summary>
    public void SetupRewards()
    {
        int effect = 0;
        if (currentLevel >= 5)
        {
            effect = 1;
        }
        if (currentLevel >= 11)
        {
            effect = 2;
        }
        if (currentLevel >= 18)
        {
            effect =3;
        }
        if (currentLevel >= 26)
        {
            effect =4;
        }
        if (currentLevel >= 35)
        {
            effect = 5;
        }
        if (currentLevel >= 45)
        {
            effect = 6;
        }
        if (currentLevel >= 55)
        {
            effect = 7;
        }
        if (currentLevel >= 65)
        {
            effect = 8;
        }
        int amount = 0;
        if(effect<4)
        {
            amount = 5 + effect;
        }else
        {
            amount = 10;
        }

        int starInd = 0;
        if(effect==0)
        {
            starInd = currentLevel;
        }
        if (effect == 1)
        {
            starInd = currentLevel-5;
        }
        if (effect == 2)
        {
            starInd = currentLevel - 11;
        }
        if (effect == 3)
        {
            starInd = currentLevel - 18;
        }
        if (effect == 4)
        {
            starInd = currentLevel - 26;
        }
        if (effect == 5)
        {
            starInd = currentLevel - 35;
        }
        // Tiers above 5 are ten levels wide from level 45; e.g. level 50 gives tier 6 and starInd
        // 50 - 35 - 10 = 5.
        if (effect > 5)
        {
            starInd = currentLevel - 35 - (10*(effect-5));
        }
        // ballsSprites and ballTextures are indexed by tier, so they need nine entries for tiers 0
        // to 8.
        ballImage.sprite = ballsSprites[effect];
        ballMat.mainTexture = ballTextures[effect];
        // Only the first amount children of rewardsStarsParent are activated, and only those with
        // index below starInd are lit.
        for (int i = 0; i<amount;i++)
        {
            rewardsStarsParent.GetChild(i).gameObject.SetActive(true);
            if(i<starInd)
            {
                rewardsStarsParent.GetChild(i).GetComponent<Image>().sprite = activeStarSprite;
            }
        }
    }

    /// <summary>
    /// Adds amount to the stored "Artefacts" count (a negative amount spends) and refreshes the
    /// label from the stored value.
    /// </summary>
    public void AddArtefacts(int amount)
    {
        PlayerPrefs.SetInt("Artefacts", PlayerPrefs.GetInt("Artefacts") + amount);
        artefactsText.text = PlayerPrefs.GetInt("Artefacts").ToString();
    }

    /// <summary>
    /// 500 artefacts refill all lives, close the lives window and fade the stage panels back in;
    /// with fewer, the shop opens.
    /// </summary>
    public void PurchaseLives()
    {
        if(PlayerPrefs.GetInt("Artefacts")>=500)
        {
            PlayerPrefs.SetInt("LivesLeft", 10);
            livesSys.refillAllLives();
            livesWindow.SetActive(false);
            AddArtefacts(-500);
            ShowLevels(true);
        }
        else
        {
            shopWindow.SetActive(true);
        }
    }

    /// <summary>
    /// Replaces the Heyzap display listener on each call and shows a rewarded ad. The reward is
    /// granted only for the state "incentivized_result_complete": type 0 refills one life, type 1
    /// adds 50 artefacts. Every callback then fetches the next ad.
    /// </summary>
    public void ShowIncentivizedAd(int rewardType)
    {
        HZIncentivizedAd.AdDisplayListener listener = delegate (string adState, string adTag)
        {
            if (adState.Equals("incentivized_result_complete"))
            {
                if(rewardType == 0)
                {
                    livesSys.refillOneLife();
                }
                if(rewardType == 1)
                {
                    PlayerPrefs.SetInt("Artefacts", PlayerPrefs.GetInt("Artefacts") + 50);
                    artefactsText.text = PlayerPrefs.GetInt("Artefacts").ToString();
                }
            }
            HZIncentivizedAd.Fetch();
        };

        HZIncentivizedAd.SetDisplayListener(listener);
        HZIncentivizedAd.Show();
    }

    /// <summary>
    /// Both rate answers close the window, grant 100 artefacts and log a "Rate" analytics event
    /// with the level and a Yes or No response; only this one opens the store page.
    /// </summary>
    public void RateButton()
    {
        Application.OpenURL("market://details?id=com.syrilin.redballiv");
        rateWindow.SetActive(false);
        AddArtefacts(100);
        FirebaseAnalytics.LogEvent("Rate", new Parameter[] {
  new Parameter("Level", PlayerPrefs.GetInt("currentLevel"))
,new Parameter("Response_Given", "Yes")
});
    }

    public void RateButtonNo()
    {
        rateWindow.SetActive(false);
        AddArtefacts(100);
        FirebaseAnalytics.LogEvent("Rate", new Parameter[] {
  new Parameter("Level", PlayerPrefs.GetInt("currentLevel"))
,new Parameter("Response_Given", "No")
});
    }

    public void StartHeyzap()
    {
        // Called from Start, so the ad SDK is initialised before any ad button or level load in
        // this scene uses it.
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
    }

    public void ShowSuite()
    {
        HeyzapAds.ShowMediationTestSuite();
    }


    public void ShowLevels(bool show)
    {
        StartCoroutine(ShowHideLevels(show));
    }


    /// <summary>
    /// Fades in from the current alpha at 4 units per second (about 0.25 s from 0) and out at 2 per
    /// second (about 0.5 s); the assignment after each loop pins alpha to exactly 1 or 0, since the
    /// last step overshoots.
    /// </summary>
    IEnumerator ShowHideLevels(bool show)
    {
        CanvasGroup windowAlpha = snapScrollStage.GetComponent<CanvasGroup>();
        if (show)
        {
            float t = windowAlpha.alpha;
            while (t < 1f)
            {
                windowAlpha.alpha = t;
                t += 4 * Time.deltaTime;
                yield return null;
            }
            windowAlpha.alpha = 1;
        }
        else
        {
            float t = windowAlpha.alpha;
            while (t > 0f)
            {
                windowAlpha.alpha = t;
                t -= 2 * Time.deltaTime;
                yield return null;
            }
            windowAlpha.alpha = 0;
        }
    }

    /// <summary>
    /// The waits give the life animation and the LoadingIn clip time to play before the scene
    /// switch.
    /// </summary>
    IEnumerator LoadLevel()
    {
        lifeAnimation.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        loadingScreenAnim.Play("LoadingIn");
        yield return new WaitForSeconds(1f);
       // load next scene
       if(PlayerPrefs.GetInt("ADS") == 0)
        {
            // The interstitial shows only while the "ADS" pref is 0 and the saved level has
            // reached the remote ad start level.
            if (PlayerPrefs.GetInt("currentLevel") >= FirebaseDataManager.instance.GetLevelStartAdsStart())
            {
                HZInterstitialAd.Show();
            }
        }
        SceneManager.LoadScene("Game");
    }
}
