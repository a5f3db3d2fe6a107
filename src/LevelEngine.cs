/*
 * Runs one maze level. Awake builds a regular or bonus maze from the saved level index. Start
 * resets the static counters and shows the intro, and the LevelIntro and GetReady coroutines then
 * count down before turning on the timer and player movement. Update drains the timer, offers one
 * paid continue when it first runs out, and shows the failed window the second time. Progress,
 * coin totals and audio settings live in PlayerPrefs, while the static LevelEnded flag is shared
 * with MouseMove2D, which sets it when the exit is hit and stops steering input while it is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Heyzap;
using Firebase;
using Firebase.Analytics;


public class LevelEngine : MonoBehaviour
{
    public float timePassed;
    public float timeLimit;
    public bool timerOn;
    public bool isBonusLevel;
    public int currentLevel;
    /// <summary>
    /// Static, so it keeps its value across scene loads; Start sets it back to zero for each level.
    /// </summary>
    public static int keys;
    /// <summary>
    /// Set by LevelDone and by MouseMove2D.OnHitEndColl, and cleared by Start and HomeLoader; while
    /// true, Update stops counting time and MouseMove2D ignores input.
    /// </summary>
    public static bool LevelEnded;
    /// <summary>
    /// Coins collected in this level only. LevelDone adds them to the saved "Artefacts" total, and
    /// StartLevelDone keeps the best count per level.
    /// </summary>
    public static int Artefacts;
    /// <summary>
    /// Marks that the continue offer has already been shown, so the next time-out goes straight to
    /// the failed window.
    /// </summary>
    public bool addedSeconds;
    /// <summary>
    /// Gate for LoadHome. It is set when the end-of-level coin count-up finishes, or in
    /// RestartLevel when no lives remain.
    /// </summary>
    bool canLoadHome;

    //TEXTS
    public Text keysText;
    [SerializeField]
    private Text artefactsText;
    [SerializeField]
    private Text artefactsTextLevelEnd;
    [SerializeField]
    private Text getReadyCountdown;
    [SerializeField]
    private Text timerText;
    [SerializeField]
    private Text levelIntroTitle;
    [SerializeField]
    private Text levelIntroMessage;

    //PLAYER STUFF
    public MouseMove2D playerMovement;
    public Scrollbar timerBar;
    /// <summary>
    /// Holds the level index read in Awake, so record keys still name the played level after
    /// LevelDone advances the saved "currentLevel".
    /// </summary>
    public static int LevelNumber;

    //WINDOWS
    public GameObject continueWindow;
    public GameObject failedWindow;
    public GameObject shopWindow;
    public GameObject tutorialOneWindow;
    public GameObject tutorialTwoWindow;

    //BUTTONS

    public Image musicButton;
    public Image soundsButton;
    public Image tutPhone;

    //SPRITES TO CHANGE
    public Sprite musicOn;
    public Sprite musicOff;
    public Sprite soundsOn;
    public Sprite soundsOff;

    //ANIMATIONS
    public Animation topBarAnim;
    public Animation lvlDoneAnim;
    public Animation camAnim;
    public Animation fadeText;
    public Animation loadingScreen;
    public Animation getReadyWindow;
    public Animation levelIntro;

    //IMAGES
    public Sprite[] tutSprites;

    //SFX
    public AudioSource defeatSound;
    public AudioSource levelMusic;

    //TEMPLATES
    public Transform startObject;
    public Transform endObject;
    public Mesh[] stageMesh;
    public Material[] stageMaterial;

    /// <summary>
    /// Runs before Start, so the maze exists before the tiles are restyled and the intro is shown.
    /// A level is the bonus level when its index equals the bonus value modulo 10; for example, a
    /// bonus value of 14 makes level 4 the bonus level.
    /// </summary>
    private void Awake()
    {
        //LOAD THE CURRENT LEVEL AND INITIALIZE IT
        currentLevel = PlayerPrefs.GetInt("currentLevel");
        LevelNumber = currentLevel;
        if (currentLevel != (FirebaseDataManager.instance.GetLevelBonusLevel()%10))
        {
            GameObject.Find("CurrentLevel").GetComponent<mazeManager>().createMaze(0, true);
        }
        else
        {
            GameObject.Find("CurrentLevel").GetComponent<mazeManager>().CreateBonusLevel();
            isBonusLevel = true;
        }
    }

    /// <summary>
    /// Resets the per-level statics, which would otherwise carry over from the last play because
    /// statics outlive scene loads. Movement stays off until GetReady turns it on.
    /// </summary>
    void Start()
    {
        //SETS COINS AND KEYS
        keys = 0;
        Artefacts = 0;
        LevelEnded = false;
        keysText.text = "x " + keys;

        //disable movement on start
        playerMovement.enabled = false;
        timePassed = 0;

        //set no stand by mode
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // timePassed was just zeroed, so the label shows the full limit rounded; for example, a
        // limit of 60.4 shows 60.
        timerText.text = Mathf.RoundToInt(timeLimit - timePassed).ToString();
        // Shows the saved coin total, not this level's count.
        artefactsText.text = PlayerPrefs.GetInt("Artefacts").ToString();

        SwitchStartTiles();

        //LEVEL INTRO
        StartCoroutine(LevelIntro());

        //ANALYTICS EVENT
        FirebaseAnalytics.LogEvent("Level_Started",
        new Parameter("Level", PlayerPrefs.GetInt("currentLevel"))
        );

        //START MUSIC
        if (PlayerPrefs.GetInt("Music") == 0)
        {
            // The Music pref uses 0 for on and 1 for off, as MusicButton writes it.
            levelMusic.Play();
        }
        //HEYZAP
        HZIncentivizedAd.Fetch();
    }

    /// <summary>
    /// LevelDone runs first and increments the saved currentLevel, which is why the keys use
    /// LevelNumber. A key joins stage and level, so stage 1, level 4 gives "BestTime1-4".
    /// </summary>
    public void StartLevelDone()
    {
        //LEVELS DONE
        LevelDone();

        //BEST TIMES
        if (PlayerPrefs.GetInt("BestTime" + MenuLevelsSystem.stage + "-" + LevelNumber) > timePassed || PlayerPrefs.GetInt("BestTime" + MenuLevelsSystem.stage + "-" + LevelNumber) == 0)
        {
            // A stored 0 means no time yet, so the first clear always writes. The check compares
            // the unrounded time: with a stored 30, a time of 29.6 passes and writes 30 again.
            PlayerPrefs.SetInt("BestTime" + MenuLevelsSystem.stage + "-" + LevelNumber, Mathf.RoundToInt(timePassed));
        }

        //ARTIFACTS
        if (PlayerPrefs.GetInt("Artefacts" + MenuLevelsSystem.stage + "-" + LevelNumber) < Artefacts)
        {
            // Only raises the per-level coin record, never lowers it.
            PlayerPrefs.SetInt("Artefacts" + MenuLevelsSystem.stage + "-" + LevelNumber, Artefacts);
        }
    }

    /// <summary>
    /// Time counts only while LevelEnded is false and timerOn is true. Pause, the countdown and the
    /// tutorials freeze the clock by clearing timerOn.
    /// </summary>
    void Update()
    {
        //Checks if time has ended or not and activates the continue screen accordingly
        if (!LevelEnded)
        {

            if (timerOn)
            {
                timePassed += Time.deltaTime;
                // The bar shrinks from 1 to 0; for example, 15 of 60 seconds gives 0.75.
                timerBar.size = 1 - (timePassed / timeLimit);
                timerText.text = Mathf.RoundToInt(timeLimit - timePassed).ToString();
                // Clamping timePassed and clearing timerOn keep this branch from running again on
                // later frames.
                if (timePassed >= timeLimit)
                {
                    // First time-out: the continue window is shown once, and addedSeconds makes
                    // the next time-out final.
                    if (!addedSeconds)
                    {
                        timerOn = false;
                        timePassed = timeLimit;
                        continueWindow.SetActive(true);
                        playerMovement.enabled = false;
                        addedSeconds = true;
                    }
                    else
                    {
                        timerOn = false;
                        timePassed = timeLimit;
                        // Second time-out ends the attempt. The defeat sound respects the Sounds
                        // pref, where 0 means on.
                        failedWindow.SetActive(true);
                        playerMovement.enabled = false;
                        if (PlayerPrefs.GetInt("Sounds") == 0)
                        {
                            defeatSound.Play();
                        }
                        ////FIREBASE
                        FirebaseAnalytics.LogEvent("Level_Failed",
                        new Parameter("Level", PlayerPrefs.GetInt("currentLevel"))
                        );
                    }
                }
            }
        }
    }
    
    //Does the functions and animations of a Level Done
    public void LevelDone()
    {
        // Stopping the timer first keeps Update from counting during the end animations.
        timerOn = false;
        StartCoroutine(DoAnimations());
        ////FIREBASE
        FirebaseAnalytics.LogEvent("Level_Done",
            new Parameter("Level", PlayerPrefs.GetInt("currentLevel")),
            new Parameter("Time_Left", Mathf.RoundToInt(timeLimit - timePassed)),
            new Parameter("Collected_Coins", Artefacts)
        );
        // Advances the saved level so the next load of the Game scene builds the next maze. The
        // log call above still reports the level before this step.
        PlayerPrefs.SetInt("currentLevel", PlayerPrefs.GetInt("currentLevel") + 1);
        LevelEnded = true;
        // Banks this level's coins into the saved total.
        PlayerPrefs.SetInt("Artefacts", PlayerPrefs.GetInt("Artefacts") + Artefacts);
    }

    //Functions for the pause button
    public void PauseGame(bool pause)
    {
        // Pausing clears timerOn and turns off movement, and resuming turns both back on. While
        // paused, each icon is set to its off sprite when its pref is not 0, which means muted.
        if (pause == true)
        {

            timerOn = false;
            playerMovement.enabled = false;
            if (PlayerPrefs.GetInt("Music") != 0)
            {
                musicButton.sprite = musicOff;
            }
            if (PlayerPrefs.GetInt("Sounds") != 0)
            {
                soundsButton.sprite = soundsOff;
            }
        }
        else
        {
            timerOn = true;
            playerMovement.enabled = true;
        }
    }

    //SOUND BUTTONS
    public void MusicButton()
    {
        // Toggles the Music pref between 0 (on) and 1 (off), and pauses or plays levelMusic to
        // match.
        if (PlayerPrefs.GetInt("Music") == 0)
        {
            PlayerPrefs.SetInt("Music", 1);
            levelMusic.Pause();
            musicButton.sprite = musicOff;
        }
        else
        {
            PlayerPrefs.SetInt("Music", 0);
            musicButton.sprite = musicOn;
            levelMusic.Play();
        }
    }

    public void SoundsButton()
    {
        // Stores only the flag and the icon. Sounds are gated where they play, as with the defeat
        // sound in Update.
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

    //OTHERS
    IEnumerator LevelIntro()
    {
        if (!isBonusLevel)
        {
            // The saved index is zero-based, so index 0 reads "Level 1".
            levelIntroTitle.text = "Level " + (PlayerPrefs.GetInt("currentLevel") + 1).ToString();
            levelIntroMessage.text = "Find the exit!";
        }
        else
        {
            levelIntroTitle.text = "BONUS LEVEL";
            levelIntroMessage.text = "Get all the coins!";
        }
        levelIntro.gameObject.SetActive(true);
        // The intro stays up for 3 seconds of scaled time, then hands off to the countdown.
        yield return new WaitForSeconds(3);
        levelIntro.gameObject.SetActive(false);
        StartCoroutine(GetReady());
    }

    IEnumerator DoAnimations()
    {
        // Timed end sequence: the camera tilt and top bar play, then the level-done panel appears,
        // then the coin count-up runs.
        yield return new WaitForSeconds(0.5f);
        camAnim.Play("CamLookUp");
        topBarAnim.Play();

        yield return new WaitForSeconds(0.3f);
        lvlDoneAnim.gameObject.SetActive(true);
        yield return new WaitForSeconds(2.5f);

        //The counter for the coins in the level
        for (int i = 0; i <= Artefacts; i++)
        {
            // Counts from 0 through Artefacts inclusive, one step every 0.1 s; 12 coins gives 13
            // steps, or about 1.3 s.
            yield return new WaitForSeconds(0.1f);
            artefactsTextLevelEnd.text = i.ToString();
        }

        fadeText.gameObject.SetActive(true);
        // Only now can LoadHome leave, so a tap during the animation is ignored.
        canLoadHome = true;

    }

    //The animations and functions for the start of the level
    IEnumerator GetReady()
    {
        // Used both at level start and after ContinueGame, so it restores the window's alpha,
        // which the exit animation may have changed, and hides the continue window.
        getReadyWindow.GetComponent<CanvasGroup>().alpha = 1.0f;
        continueWindow.SetActive(false);

        getReadyWindow.gameObject.SetActive(true);
        getReadyCountdown.text = "3";
        getReadyCountdown.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(1f);
        getReadyCountdown.text = "2";
        getReadyCountdown.GetComponent<Animation>().Play();

        yield return new WaitForSeconds(1f);
        getReadyCountdown.text = "1";
        getReadyCountdown.GetComponent<Animation>().Play();

        yield return new WaitForSeconds(1f);
        getReadyCountdown.text = "GO!";
        getReadyCountdown.GetComponent<Animation>().Play();

        yield return new WaitForSeconds(.5f);
        // Plays the window's exit animation; the object is turned off 0.5 s later.
        getReadyWindow.Play();

        yield return new WaitForSeconds(0.5f);
        // Saved level 0 hands over to the tutorial, which keeps the timer and movement off. Any
        // other level starts play here.
        if (PlayerPrefs.GetInt("currentLevel") == 0)
        {
            StartCoroutine(TutorialOne());
            getReadyWindow.gameObject.SetActive(false);
        }
        else
        {
            timerOn = true;
            playerMovement.enabled = true;
            getReadyWindow.gameObject.SetActive(false);
        }
    }

    //Used to restart or exit level.
    public void RestartLevel()
    {
        // When play is allowed, the level reloads and costs a life only if canLooseLife says so.
        // Otherwise the player is sent home, and canLoadHome is set along the way.
        if (GetComponent<LivesManager>().canPlay() == true)
        {
            if (GetComponent<LivesManager>().canLooseLife() == false)
            {
                StartCoroutine(ReloadLevel());
            } else
            {
                GetComponent<LivesManager>().looseOneLife();
                StartCoroutine(ReloadLevel());
            }
            
        }
        else
        {
            canLoadHome = true;
            StartCoroutine(HomeLoader());
        }
    }

    public void ContinueGame()
    {
        //Starts the level again with 5 seconds on timer and charges the cost
        if (PlayerPrefs.GetInt("Artefacts") >= 300)
        {
            // Sets the clock 5 s short of the limit instead of resetting it, so a 60 s limit
            // leaves timePassed at 55. addedSeconds stays true, so the next time-out fails.
            timePassed = timeLimit - 5;
            PlayerPrefs.SetInt("Artefacts", PlayerPrefs.GetInt("Artefacts") - 300);
            artefactsText.text = PlayerPrefs.GetInt("Artefacts").ToString();
            StartCoroutine(GetReady());
        }
        else
        {
            // Without enough coins the shop opens, and the continue window stays up.
            shopWindow.SetActive(true);
        }
        
    }

    //Functions for the exit button in level.
    public void ExitLevel()
    {
        FirebaseAnalytics.LogEvent("Level_Exit",
        new Parameter("Level", PlayerPrefs.GetInt("currentLevel")));
        StartCoroutine(HomeLoader());
    }

    public void ChangeTimeScale(float scale)
    {
        // Also scales the WaitForSeconds delays in these coroutines; a scale of 0 stalls them.
        Time.timeScale = scale;
    }

    public void LoadHome()
    {
       
        if (canLoadHome)
        {
            StartCoroutine(HomeLoader());
        }
    }

    //Animations of the loading and functions to load each scene
    IEnumerator HomeLoader()
    {
        // Clears the static flag before leaving, because statics persist across scene loads.
        LevelEnded = false;
        loadingScreen.Play("LoadingIn");
        // An interstitial shows only when the ADS pref is 0, the saved level is at least the
        // FirebaseDataManager threshold, and the level is even. With a threshold of 4, it shows at
        // levels 4, 6 and 8.
        if (PlayerPrefs.GetInt("ADS") == 0 && PlayerPrefs.GetInt("currentLevel") >= FirebaseDataManager.instance.GetLevelStartAdsEnd() && PlayerPrefs.GetInt("currentLevel")%2 == 0)
        {
            HZInterstitialAd.Show();
        }
        // The half-second wait lets LoadingIn play before the scene is replaced.
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadScene("Home");
    }
    IEnumerator ReloadLevel()
    {
        ////FIREBASE
        FirebaseAnalytics.LogEvent("Level_Reload",
            new Parameter("Level", PlayerPrefs.GetInt("currentLevel"))
        );
        loadingScreen.Play("LoadingIn");
        // Reloads use a different rule: any level strictly above the start threshold qualifies,
        // with no even check.
        if (PlayerPrefs.GetInt("ADS") == 0 && PlayerPrefs.GetInt("currentLevel") > FirebaseDataManager.instance.GetLevelStartAdsStart())
        {
            HZInterstitialAd.Show();
        }
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadScene("Game");
    }

    /// <summary>
    /// rewardType 0 refills one life and 1 adds 50 coins to the saved total; any other value gives
    /// nothing. The listener captures rewardType, so the reward matches the button that opened the
    /// ad.
    /// </summary>
    public void ShowIncentivizedAd(int rewardType)
    {
        // Define a listener to receive the callbacks that describe what happened to the ad
        HZIncentivizedAd.AdDisplayListener listener = delegate (string adState, string adTag)
        {
            // The reward is granted only for a completed view. Every callback state still fetches
            // the next ad.
            if (adState.Equals("incentivized_result_complete"))
            {
                //The user has watched the entire video and should be given a reward.
                if (rewardType == 0)
                {
                    GetComponent<LivesManager>().refillOneLife();

                    ////FIREBASE
                    FirebaseAnalytics.LogEvent("Rewarded_Video_Ingame",
                    new Parameter("Level", PlayerPrefs.GetInt("currentLevel")),
                    new Parameter("Reward", "Life")
                    );
                }

                if (rewardType == 1)
                {
                    PlayerPrefs.SetInt("Artefacts", PlayerPrefs.GetInt("Artefacts") + 50);
                    artefactsText.text = PlayerPrefs.GetInt("Artefacts").ToString();

                    ////FIREBASE
                    FirebaseAnalytics.LogEvent("Rewarded_Video_Ingame",
                    new Parameter("Level", PlayerPrefs.GetInt("currentLevel")),
                    new Parameter("Reward", "Cins_50")
                    );
                }
            }
            // Fetch a new ad here or you can do that after every show as well.
            // Keep in mind that this will fetch a new ad and will replace an
            // ad if you have one ready but did not show it yet.
            HZIncentivizedAd.Fetch();
        };
        // Set the listener to the SDK
        HZIncentivizedAd.SetDisplayListener(listener);
        HZIncentivizedAd.Show();
    }

    //TUTORIALS
    IEnumerator TutorialOne()
    {
        // Started by GetReady on level 0. It polls once a second until timePassed reaches 4, which
        // advances only after ContinueTutorial(0) and the close of the first window let the timer
        // run. It then shows the second window and freezes play again.
        timerOn = false;
        playerMovement.enabled = false;
        tutorialOneWindow.SetActive(true);
        StartCoroutine(SwitchTutSprites());
        while(timePassed < 4)
        {
            yield return new WaitForSeconds(1);
        }
        tutorialTwoWindow.SetActive(true);
        timerOn = false;
        playerMovement.enabled = false;
    }

    /// <summary>
    /// 0 resumes play at once; any other value first plays the second window's closing animation.
    /// </summary>
    public void ContinueTutorial(int tut)
    {
        if(tut == 0)
        {
            timerOn = true;
            playerMovement.enabled = true;
        }
        else
        {
            StartCoroutine(ContinueTut());
        }
    }

    IEnumerator ContinueTut()
    {
        tutorialTwoWindow.GetComponent<Animation>().Play();
        // Waits 0.8 s so the close animation can finish before the window is hidden and play
        // resumes.
        yield return new WaitForSeconds(0.8f);
        tutorialTwoWindow.SetActive(false);
        timerOn = true;
        playerMovement.enabled = true;
    }

    /// <summary>
    /// Swaps the phone sprite every 0.5 s while the first tutorial window is active, wrapping to
    /// the first sprite after the last. It holds timerOn false each pass and sets it true once the
    /// window closes.
    /// </summary>
    IEnumerator SwitchTutSprites()
    {
        int currSprite = 0;
        while (tutorialOneWindow.activeInHierarchy)
        {
            yield return new WaitForSeconds(0.5f);
            tutPhone.sprite = tutSprites[currSprite];
            currSprite++;
            if(currSprite >= tutSprites.Length)
            {
                currSprite = 0;
            }
            timerOn = false;
        }
        timerOn = true;
    }

    void SwitchStartTiles()
    {
        // Ten levels share one stage look: the index is the level divided by 10, so level 23 uses
        // mesh and material 2.
        int index = PlayerPrefs.GetInt("currentLevel") / 10;
        // Each of startObject and endObject needs at least 11 children, or GetChild throws.
        for (int i = 0; i < 11; i++)
        {
            //END OBJECT
            endObject.GetChild(i).GetComponent<MeshFilter>().mesh = stageMesh[index];
            endObject.GetChild(i).GetComponent<MeshRenderer>().material = stageMaterial[index];

            //START OBJECT
            startObject.GetChild(i).GetComponent<MeshFilter>().mesh = stageMesh[index];
            startObject.GetChild(i).GetComponent<MeshRenderer>().material = stageMaterial[index];
        }
    }
}
