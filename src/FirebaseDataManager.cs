/*
 * Loads the level list once per app run and hands the saved current level to the maze manager. It
 * then reads tuning numbers from Remote Config and starts the game. One instance survives scene
 * loads, and a later copy only makes it prepare the level again. Start probes the network and
 * picks the newest level JSON among the bundled Resources, the PlayerPrefs save and the Realtime
 * Database. It stores newer JSON in PlayerPrefs and parses it into allData. Each call to
 * PrepareCurrentLevel here follows a parse into allData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase;
using Firebase.Database;
using System.IO;
using System;
using System.Net;
using System.Threading.Tasks;
using UnityEngine.UI;
using Firebase.RemoteConfig;
using UnityEngine.SceneManagement;

public class FirebaseDataManager : MonoBehaviour
{

    int onlineVersion = -1; //Version number, -1 when not connected

    public string connectionCheckUri = "http://www.google.com"; //Page that answers when online

    public int levelToModify;
    public AllLevels allData;
    public mazeManager levelReference;
    public Text DebugText;
    public Text DebugText2;
    public Text DebugText3;

    public static FirebaseDataManager instance;   

    [System.Serializable]
    public class AllLevels
    {
        public LevelData[] allLevels;
    }
    
    /// <summary>
    /// Remote Config values, filled near the end of Start. Until then they are 0, and so are the
    /// getters below.
    /// </summary>
    int rate_first_time, rate_repeating_levels, level_start_ads_start, level_start_ads_end, bonus_level;

    private void Awake()
    {
        // The first copy becomes the shared instance and is kept across scene loads. A later copy,
        // made when a scene loads again, has the kept instance prepare the level from data already
        // loaded. It then starts its own loadingScreen and gm and destroys itself.
        if (instance ==  null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            instance.PrepareCurrentLevel();
            loadingScreen.Play();
            gm.enabled = true;
            Destroy(this.gameObject);
        }



    }

    IEnumerator Start()
    {       

		// Connected to internet ? GetHtmlFromUlr will return empty
        string HtmlText = GetHtmlFromUri(connectionCheckUri);


		//IF not
        if (HtmlText == string.Empty)
        {
            Debug.Log("NoConnection");
            if (DebugText2 != null) DebugText2.text = "Not Connected";

            //If Resource Version is the Highest
            if (GetVersionFromResources() > GetVersionFromSave())
            {
                Debug.Log("Levels loaded from Resources");
                if (DebugText != null) DebugText.text = "V: " + GetVersionFromResources() + " , Json loaded from : Resources";

                string newJson = GetJsonFromResources();

                // Saving first makes the next start find this version in PlayerPrefs, and from
                // then on the equal Resources copy no longer wins.
                SaveJson(newJson, GetVersionFromResources());
                SetAllLevelsFromJson(newJson);
                PrepareCurrentLevel();
            }

            //If Saved version is the highest
            else
            {
                Debug.Log("Levels loaded from Save");
                if (DebugText != null) DebugText.text = "V: " + GetVersionFromSave() + " , Json loaded from : Save";
                SetAllLevelsFromJson(GetJsonFromSave());
                PrepareCurrentLevel();
            }

        }

        //If there is a problem with internet ( return some HTML but not from google) 
		//This should never happen (?)
        else if (!HtmlText.Contains("schema.org/WebPage"))
        {
            if (DebugText != null) DebugText.text = "WTF HAPPENED";
            Debug.Log("Levels failed");
            // Such a page (a login portal, say) is no connection: the newer of Resources and the save
            // is used.
            SetAllLevelsFromJson(GetVersionFromResources() > GetVersionFromSave() ? GetJsonFromResources() : GetJsonFromSave());
            // The page was served but lacked the expected marker, so the network is not trusted
            // and the local copies are used.
            PrepareCurrentLevel();
        }

        //IF connected to internet
		else
        {
            if (DebugText2 != null) DebugText2.text = "Connected";
           
            //Check the version of the json from the FIrebase
			SetVersionFromFirebase ();

			//Wait for the request
			while (onlineVersion < 0)
            {
                yield return null;
            }

            //If the version from Firebase is the highest -> Loaded from the Firebase
			if (onlineVersion > GetVersionFromSave() && onlineVersion >= GetVersionFromResources())
            {
				if (DebugText != null) DebugText.text = "V: " + onlineVersion + " , Json loaded from : Firebase";
				// Returns at once. The level is parsed and prepared later in the database
				// callback, so the Remote Config code below may run first.
				SetAllLevelsFromFirebase();
			}
            //If the version from Ressources is higher than form firebase and the Saved levels -> Loaded from Resources 
            else if (GetVersionFromResources() > GetVersionFromSave())
            {
				Debug.Log("Levels loaded from Resources");
				if (DebugText != null) DebugText.text = "V: " + GetVersionFromResources() + " , Json loaded from : Resources";

				string newJson = GetJsonFromResources();

				SaveJson(newJson, GetVersionFromResources());
				SetAllLevelsFromJson(newJson);
				PrepareCurrentLevel();
			}

			//If none of them need update, it is Loaded from the Save
			else
			{
				Debug.Log("Levels loaded from Save");
				if (DebugText != null) DebugText.text = "V: " + GetVersionFromSave() + " , Json loaded from : Save";
				SetAllLevelsFromJson(GetJsonFromSave());
				PrepareCurrentLevel();

			}
        }

        

        // The defaults cover any key the fetch did not bring. Values are read as strings and
        // parsed, so a remote value that is not an integer makes int.Parse throw.
        Dictionary<string, object> defaults = new Dictionary<string, object>{
            {"level_start_ads_start", 2 },
            {"rate_first_time", 3 },
            {"rate_repeating_levels", 8 },
            {"level_start_ads_end", 4 },
            {"bonus_level", 2}
        };
        FirebaseRemoteConfig.SetDefaults(defaults);

        // The fetch is not awaited. Start waits a fixed 2 seconds and then activates whatever has
        // arrived. TimeSpan.Zero asks for fresh values instead of cached ones.
        FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
        yield return new WaitForSeconds(2.0f);
        FirebaseRemoteConfig.ActivateFetched();


        rate_first_time = int.Parse(FirebaseRemoteConfig.GetValue("rate_first_time").StringValue);
        rate_repeating_levels = int.Parse(FirebaseRemoteConfig.GetValue("rate_repeating_levels").StringValue);
        level_start_ads_start = int.Parse(FirebaseRemoteConfig.GetValue("level_start_ads_start").StringValue);
        level_start_ads_end = int.Parse(FirebaseRemoteConfig.GetValue("level_start_ads_end").StringValue);
        bonus_level = int.Parse(FirebaseRemoteConfig.GetValue("bonus_level").StringValue);
        // DebugText3 is used without the null check the other debug labels get, so it must be
        // assigned.
        DebugText3.text = "BonusLev:" + GetLevelBonusLevel() + " RateSta:" + GetRateFirstTime() + " RateRpt:" + GetRateRepeatLevels()
            + " AdsStart:" + GetLevelStartAdsStart() + " AdsEnd:" + GetLevelStartAdsEnd();


        // The loading animation and GameManager start only after the level source is chosen and
        // the Remote Config wait is over.
        loadingScreen.Play();
        gm.enabled = true;



    }

    void SaveJson(string newJson, int version)
    {
     
        // The version and the JSON are stored as a pair and read back by GetVersionFromSave and
        // GetJsonFromSave. The version reads as 0 when nothing was saved.
        PlayerPrefs.SetInt("savedVersion", version);
        Debug.Log("Saved Json:" + newJson);
        PlayerPrefs.SetString("savedJson", newJson);
    }

    #region VERSION
    int GetVersionFromSave()
    {
        return PlayerPrefs.GetInt("savedVersion");
    }

    string GetJsonFromSave()
    {
        return PlayerPrefs.GetString("savedJson");
    }

	 int GetVersionFromResources()
	 {
		
		// The version and LevelsRes text assets ship with the build, and TextAsset.ToString
		// returns their text. A non-number in version makes int.Parse throw.
		return int.Parse (Resources.Load ("version").ToString());
	 }

	 string GetJsonFromResources()
	 {
		return Resources.Load ("LevelsRes").ToString();
	 }


    void SetVersionFromFirebase()
    {


        Firebase.Unity.Editor.FirebaseEditorExtensions.SetEditorDatabaseUrl(Firebase.FirebaseApp.DefaultInstance, "https://your-project-id.firebaseio.com/"); //PRODUCTION ENVIROMENT

        // The timer starts before the request, so the wait loop in Start ends even if the database
        // never answers.
        StartCoroutine(ReturnZeroVersion());
        //Get the version - If it fails -> onlineVersion = 0
        FirebaseDatabase.DefaultInstance.GetReference("V0/version").GetValueAsync().ContinueWith(task =>
		{
			// This continuation has no scheduler, so it may run off Unity's main thread. It only
			// writes the int that Start polls. A fault or a cancel stores 0.
			if (task.IsCompleted && !task.IsFaulted && !task.IsCanceled)
			{
				DataSnapshot snapshot = task.Result;
				onlineVersion = int.Parse(snapshot.Value.ToString());
			}
			else
			{
				onlineVersion = 0;
			}

		});

    }


    IEnumerator ReturnZeroVersion()
    {
        yield return new WaitForSeconds(5);
        // The check keeps a version that has already arrived from being replaced by 0.
        if (onlineVersion < 0) onlineVersion = 0;
    }
    #endregion

    public void SetAllLevelsFromJson(string theJson)
    {
        // JsonUtility fills the wrapper's allLevels array from a top-level allLevels field. Fields
        // the JSON lacks keep their defaults.
        allData = JsonUtility.FromJson<AllLevels>(theJson);
    }



    #region CHECK CONNECTION

    public string GetHtmlFromUri(string resource)
    {
        string html = string.Empty;
        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(resource);
        try
        {
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            {
                // Only statuses 200 to 298 count as success, and any other status returns the
                // empty string. Any exception, such as having no network, is caught below and
                // gives the same result.
                bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
                if (isSuccess)
                {
                    using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
                    {
                        //We will read data via the response stream
                        char[] cs = new char[80];
                        // A single Read of at most 80 characters. Unfilled slots stay '\0' and are
                        // still appended, so a successful result is always 80 characters long.
                        // Start's marker check sees only this prefix.
                        reader.Read(cs, 0, cs.Length);
                        foreach (char ch in cs)
                        {
                            html += ch;
                        }
                    }
                }
            }
        }
        catch
        {
            return string.Empty;
        }

        return html;

    }

    #endregion

    #region LOADING JSONS

    void SetAllLevelsFromFirebase()
    {
        string file = string.Empty;

        Firebase.Unity.Editor.FirebaseEditorExtensions.SetEditorDatabaseUrl(Firebase.FirebaseApp.DefaultInstance, "https://your-project-id.firebaseio.com/"); //PRODUCTION ENVIROMENT

        //Get all levels; the continuation saves and prepares them, so it runs on the main thread
        FirebaseDatabase.DefaultInstance.GetReference("V0").GetValueAsync().ContinueWith(task =>
        {
            if (task.IsFaulted)
            {
                Debug.Log("failed");
                SetAllLevelsFromJson(GetVersionFromResources() > GetVersionFromSave() ? GetJsonFromResources() : GetJsonFromSave());
                PrepareCurrentLevel();
            }
            else if (task.IsCompleted)
            {
                DataSnapshot snapshot = task.Result;
                Debug.Log(snapshot.GetRawJsonValue());

                file = snapshot.GetRawJsonValue();

                Debug.Log("lol");

                // Cuts 12 characters plus the digit count of onlineVersion from the end, then puts
                // back the closing brace. With onlineVersion 7, the last 13 characters go. This
                // assumes the snapshot text ends with the version entry.
                file = file.Substring(0, file.Length - 12 - onlineVersion.ToString().Length) + "}"; //Clean Different Version from his own level

                Debug.Log(file.Substring(file.Length - 12));
                Debug.Log("lolll");


                SetAllLevelsFromJson(file); //Save it in our json data.
                Debug.Log("lolll");

                SaveJson(file, onlineVersion); //Save all levels in a file
                Debug.Log("lolll");

              

                Debug.Log("Loaded and saved from Firebase");
                PrepareCurrentLevel(); //Getting the current level in JSON

            }

                
        }, TaskScheduler.FromCurrentSynchronizationContext());



    }
	#endregion

	#region preparing Level
	public void PrepareCurrentLevel()
    {
        // currentLevel is 0 when unset. An index past the end of allLevels throws here.
        int levelIndex = PlayerPrefs.GetInt("currentLevel");
        Debug.Log(levelIndex);
        LevelData currentLevel = allData.allLevels[levelIndex];
        Debug.Log(currentLevel.S);

        // The level is assigned before SetLoadedValues runs, so that call sees the new data.
        levelReference.lvlData = currentLevel;
        levelReference.SetLoadedValues();
        
    }

    #endregion

    #region Getting firebasevalues

    public int GetRateFirstTime()
    {
        return rate_first_time;
    }

    public int GetRateRepeatLevels()
    {
        return rate_repeating_levels;
    }

    public int GetLevelStartAdsStart()
    {
        return level_start_ads_start;
    }

    public int GetLevelStartAdsEnd()
    {
        return level_start_ads_end;
    }

    public int GetLevelBonusLevel()
    {
        return bonus_level;
    }

    /// <summary>
    /// Played once level loading and the Remote Config wait are done, either by Start or by a later
    /// copy in Awake.
    /// </summary>
    public Animation loadingScreen;

    #endregion

    public GameManager gm;
}
