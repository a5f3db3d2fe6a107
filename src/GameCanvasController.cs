/*
 * Fills the end-of-level panel once, when it starts. It shows the collected artefact icons, the
 * star for starRank, this run's time and the stored best time. It then plays the victory or defeat
 * sound. starRank and timePassed must be set before Start runs. Rank 3 counts as a loss and
 * disables the Next button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class GameCanvasController : MonoBehaviour
{
    //TOP PANEL
        public Image[] Artefacts;
        public Text LevelText;
        public Text TimeText;
        public Text BestText;
        public Sprite[] StarRanks;
        public Image Star;
        public int starRank;
        public float timePassed;
        public Image StarEffect;

    //BUTTONS
        public Button NextButton;


	//Sounds
	public AudioSource VictorySound;
	public AudioSource DefeatSound;

	// Use this for initialization
	void Start()
    {
        //TOP PANEL
        for (int i = 0; i < LevelEngine.Artefacts; i++) //Collecteds artefact levels
        {
            // Artefacts needs at least LevelEngine.Artefacts entries, or this index throws.
            Artefacts[i].enabled = true;
        }

        // StarRanks is indexed by starRank, so it needs an entry for every rank up to 3.
        Star.sprite = StarRanks[starRank];
        // A timePassed of 125 seconds shows as 02:05.
        TimeText.text = Mathf.Floor(timePassed/60).ToString("00") + ":" + Mathf.Floor(timePassed%60).ToString("00");
        LevelText.text = "LEVEL " + SceneManager.GetActiveScene().name ;
                    // The best time is stored per stage and level number. A missing key gives 0,
                    // shown as 00:00.
                    BestText.text = "BEST TIME : " + Mathf.Floor(PlayerPrefs.GetInt("BestTime" + MenuLevelsSystem.stage + "-" + LevelEngine.LevelNumber)/60).ToString("00") + ":"
                                                                                + (PlayerPrefs.GetInt("BestTime" + MenuLevelsSystem.stage + "-" + LevelEngine.LevelNumber)%60).ToString("00");
        NextButton.interactable = true;
        // The glow stays visible only for rank 0.
        if (starRank != 0)
        {
            StarEffect.enabled = false;
        }

		if (starRank == 3) {
			NextButton.interactable = false;
			DefeatSound.Play ();
		} else {
			VictorySound.Play ();
		}

        


    }

    // Update is called once per frame
    void Update()
    {
		
    }
}
