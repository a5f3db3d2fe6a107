/*
 * Editor tooling for the level set held in FirebaseDataManager.allData. It captures the current
 * scene's tagged objects and maze settings into one LevelData entry, loads an entry back into the
 * maze, and writes or reads the whole set as JSON files under Application.persistentDataPath.
 * editorLevel picks the entry, and versionNumber is part of each file name. Two files are written:
 * a plain one that LoadLevelsFromJson reads back and a wrapped one for Firebase. The clearing
 * methods remove the tagged objects so a level can be rebuilt or captured again.
 */
using UnityEngine;
using System.IO;

public class LevelEditor : MonoBehaviour {

    public int editorLevel;
    public int versionNumber;
    //LOAD JSON LEVEL DATA
    public void LoadLevelsFromJson()
    {
        // Reads the plain LevelsRes file written by SaveForResources; File.ReadAllText throws if
        // that file does not exist.
        string data = File.ReadAllText(Application.persistentDataPath+"/LevelsRes"+versionNumber+".json");
        GetComponent<FirebaseDataManager>().SetAllLevelsFromJson(data);

    }
    //SAVE JSON LEVEL DATA
    public void SaveLevelsToJson()
    {
        // Both files come from this one JsonUtility serialisation of allData.
        string toSave = JsonUtility.ToJson(GetComponent<FirebaseDataManager>().allData);

        SaveForFirebase(toSave);
        SaveForResources(toSave);
        
    }
    void SaveForFirebase(string json)
    {
        // Drops the closing brace so a version field can sit inside the serialised object.
        // Example, versionNumber 3: {"allLevels":[...]} becomes
        // {"V0":{"allLevels":[...],"version":3}}, with the trailing "}}" closing the inner and
        // outer objects.
        json = json.Substring(0, json.Length - 1);
        File.WriteAllText(Application.persistentDataPath + "/LevelsFirebase" + versionNumber + ".json", "{\"V0\":" + json + ",\"version\":" + versionNumber + "}}");
    }
    void SaveForResources(string json)
    {
        File.WriteAllText(Application.persistentDataPath + "/LevelsRes" + versionNumber + ".json", json);
    }
    /// <summary>
    /// editorLevel must be a valid index into allLevels; lvlData is assigned before SetLoadedValues
    /// and createMaze are called on the same reference.
    /// </summary>
    public void LoadLevelFromAllLevels()
    {
        LevelData toLoad = GetComponent<FirebaseDataManager>().allData.allLevels[editorLevel];
        GetComponent<FirebaseDataManager>().levelReference.lvlData = toLoad;
        GetComponent<FirebaseDataManager>().levelReference.SetLoadedValues();
        Debug.Log(editorLevel);
        GetComponent<FirebaseDataManager>().levelReference.createMaze(0, true);
    }
    /// <summary>
    /// Builds a new LevelData from what is in the scene now, storing positions by tag. Locks,
    /// arrows and obstacles also store their Y rotation cast to int, which truncates (89.99 becomes
    /// 89). FindGameObjectsWithTag returns only active objects, so inactive ones are not saved.
    /// </summary>
    public void SaveLevelToAllLevels()
    {
        LevelData lvlToSave = new LevelData();
        GameObject[] toSaveLocks = GameObject.FindGameObjectsWithTag("Lock");
        lvlToSave.LP = new Vector3[toSaveLocks.Length];
        lvlToSave.LR = new int[toSaveLocks.Length];
        for (int i=0; i< toSaveLocks.Length; i++)
        {
            lvlToSave.LP[i] = toSaveLocks[i].transform.position;
            lvlToSave.LR[i] = (int)toSaveLocks[i].transform.eulerAngles.y;
        }
        
        GameObject[] toSaveKeys = GameObject.FindGameObjectsWithTag("Key");
        lvlToSave.KP = new Vector3[toSaveKeys.Length];
        for (int j = 0; j < toSaveKeys.Length; j++)
        {
            lvlToSave.KP[j] = toSaveKeys[j].transform.position;
        }
        //ENERGIES
        GameObject[] toSaveEnergies = GameObject.FindGameObjectsWithTag("Energy");
        lvlToSave.EP = new Vector3[toSaveEnergies.Length];
        for (int j = 0; j < toSaveEnergies.Length; j++)
        {
            lvlToSave.EP[j] = toSaveEnergies[j].transform.position;
        }

        GameObject[] toSaveStars = GameObject.FindGameObjectsWithTag("Artefact");
        lvlToSave.CP = new Vector3[toSaveStars.Length];
        for (int j = 0; j < toSaveStars.Length; j++)
        {
            lvlToSave.CP[j] = toSaveStars[j].transform.position;
        }

        GameObject[] toSaveArrows = GameObject.FindGameObjectsWithTag("GroundArrow");
        lvlToSave.AP = new Vector3[toSaveArrows.Length];
        lvlToSave.AR = new int[toSaveArrows.Length];
        for (int k = 0; k < toSaveArrows.Length; k++)
        {
            lvlToSave.AP[k] = toSaveArrows[k].transform.position;
            lvlToSave.AR[k] =(int)toSaveArrows[k].transform.eulerAngles.y;
        }

        GameObject[] toSaveObstac = GameObject.FindGameObjectsWithTag("Obstacle");
        lvlToSave.OP = new Vector3[toSaveObstac.Length];
        lvlToSave.OR = new int[toSaveObstac.Length];
        for (int k = 0; k < toSaveObstac.Length; k++)
        {
            lvlToSave.OP[k] = toSaveObstac[k].transform.position;
            lvlToSave.OR[k] = (int)toSaveObstac[k].transform.eulerAngles.y;
        }

        // Seed, size, build mode and level time come from the mazeManager on this same GameObject.
        lvlToSave.S = GetComponent<mazeManager>().mazeSetup.seed;
        lvlToSave.SX = GetComponent<mazeManager>().mazeSetup.mazeWidth;
        lvlToSave.SZ = GetComponent<mazeManager>().mazeSetup.mazeLength;
        lvlToSave.BT = GetComponent<mazeManager>().mazeSetup.buildMode;
        lvlToSave.MT = GetComponent<mazeManager>().levelTime;
        // This overwrites the entry in memory only; the files change only when SaveLevelsToJson
        // runs.
        GetComponent<FirebaseDataManager>().allData.allLevels[editorLevel]=lvlToSave;
        GetComponent<mazeManager>().lvlData = lvlToSave;
    }
    /// <summary>
    /// Removes every object carrying the six placed-object tags, plus those tagged mazeElement, and
    /// then deletes the floor; ClearObjects does the same without the maze parts. DestroyImmediate
    /// removes objects at once and also works in edit mode, where Destroy cannot be used.
    /// </summary>
    public void ClearScene()
    {
        GameObject[] toDelete = GameObject.FindGameObjectsWithTag("Lock");
        for (int i = 0; i < toDelete.Length; i++)
        {
            DestroyImmediate(toDelete[i]);
        }
        GameObject[] toDeleteK = GameObject.FindGameObjectsWithTag("Key");
        for (int i = 0; i < toDeleteK.Length; i++)
        {
            DestroyImmediate(toDeleteK[i]);
        }
        GameObject[] toDeleteE = GameObject.FindGameObjectsWithTag("Energy");
        for (int i = 0; i < toDeleteE.Length; i++)
        {
            DestroyImmediate(toDeleteE[i]);
        }
        GameObject[] toDeleteC = GameObject.FindGameObjectsWithTag("Artefact");
        for (int i = 0; i < toDeleteC.Length; i++)
        {
            DestroyImmediate(toDeleteC[i]);
        }
        GameObject[] toDeleteA = GameObject.FindGameObjectsWithTag("GroundArrow");
        for (int i = 0; i < toDeleteA.Length; i++)
        {
            DestroyImmediate(toDeleteA[i]);
        }
        GameObject[] toDeleteO = GameObject.FindGameObjectsWithTag("Obstacle");
        for (int i = 0; i < toDeleteO.Length; i++)
        {
            DestroyImmediate(toDeleteO[i]);
        }
        GameObject[] toClean = GameObject.FindGameObjectsWithTag("mazeElement");
        foreach(GameObject cleaning in toClean)
        {
            DestroyImmediate(cleaning);
        }
        GetComponent<mazeManager>().deleteFloor();
    }

    public void ClearObjects()
    {
        GameObject[] toDelete = GameObject.FindGameObjectsWithTag("Lock");
        for (int i = 0; i < toDelete.Length; i++)
        {
            DestroyImmediate(toDelete[i]);
        }
        GameObject[] toDeleteK = GameObject.FindGameObjectsWithTag("Key");
        for (int i = 0; i < toDeleteK.Length; i++)
        {
            DestroyImmediate(toDeleteK[i]);
        }
        GameObject[] toDeleteE = GameObject.FindGameObjectsWithTag("Energy");
        for (int i = 0; i < toDeleteE.Length; i++)
        {
            DestroyImmediate(toDeleteE[i]);
        }
        GameObject[] toDeleteC = GameObject.FindGameObjectsWithTag("Artefact");
        for (int i = 0; i < toDeleteC.Length; i++)
        {
            DestroyImmediate(toDeleteC[i]);
        }
        GameObject[] toDeleteA = GameObject.FindGameObjectsWithTag("GroundArrow");
        for (int i = 0; i < toDeleteA.Length; i++)
        {
            DestroyImmediate(toDeleteA[i]);
        }
        GameObject[] toDeleteO = GameObject.FindGameObjectsWithTag("Obstacle");
        for (int i = 0; i < toDeleteO.Length; i++)
        {
            DestroyImmediate(toDeleteO[i]);
        }
    }

    /// <summary>
    /// Replaces allData with an empty AllLevels and deletes every PlayerPrefs key, including the
    /// progress, artefacts and audio settings GameManager reads.
    /// </summary>
    public void ResetAllLevels()
    {
        GetComponent<FirebaseDataManager>().allData = new FirebaseDataManager.AllLevels();
        PlayerPrefs.DeleteAll();
    }
}
