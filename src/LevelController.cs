/*
 * Builds one level at Awake from lvlData. It places lock, key, energy, artefact, arrow and
 * obstacle prefabs at the stored positions and turns locks, arrows and obstacles about Y. It then
 * sizes and generates the maze through mazeManager and passes maxTime to LevelEngine as its time
 * limit. The maze size, seed and build type come from this component's own fields, not from
 * lvlData.
 */
using UnityEngine;
using System;

public class LevelController : MonoBehaviour
{

    public LevelData lvlData;

    public int currentLevel;
    public int buildType;
    public int seed;
    public int sizeX;
    public int sizeZ;

    public GameObject lockObj;
    [HideInInspector]
    public objClass[] locksData;

    public GameObject keyObj;
    [HideInInspector]
    public objClass[] keyData;

    public GameObject energyObj;
    [HideInInspector]
    public objClass[] energyData;

    public GameObject artefactObj;
    [HideInInspector]
    public objClass[] artefactData;

    public GameObject arrowObj;
    public objClass[] arrowData;

    public GameObject obstacleObj;
    [HideInInspector]
    public objClass[] obstacleData;


    public Material[] stage2Materials;

    /// <summary>
    /// Position and whole-degree Y rotation of one placed object, as written by
    /// LevelControllerHelper.
    /// </summary>
    [Serializable]
    public class objClass
    {

        public int orientation;

        public Vector3 position;
    }

    public int maxTime = 20;

    void Awake()
    {

        
        mazeManager mm = GetComponent<mazeManager>();
        // lvlData must be set before Awake. LR, AR and OR are read at the same index as LP, AP and
        // OP, so each must be at least as long as its position array.
        for (int i = 0; i < lvlData.LP.Length; i++)
        {
            GameObject newLock = Instantiate(lockObj);
            newLock.transform.position = lvlData.LP[i];
            newLock.transform.eulerAngles = new Vector3(0, lvlData.LR[i], 0);
        }

        for (int i = 0; i < lvlData.KP.Length; i++)
        {
            GameObject newKey = Instantiate(keyObj);
            newKey.transform.position = lvlData.KP[i];

        }

        for (int i = 0; i < lvlData.EP.Length; i++)
        {
            GameObject newEnergy = Instantiate(energyObj);
            newEnergy.transform.position = lvlData.EP[i];

        }

        for (int i = 0; i < lvlData.CP.Length; i++)
        {
            GameObject newArtefact = Instantiate(artefactObj);
            newArtefact.transform.position = lvlData.CP[i];

        }

        for (int i = 0; i < lvlData.AP.Length; i++)
        {
            GameObject newArrow = Instantiate(arrowObj);
            newArrow.transform.position = lvlData.AP[i];
            newArrow.transform.eulerAngles = new Vector3(0, lvlData.AR[i], 0);

        }

        for (int i = 0; i < lvlData.OP.Length; i++)
        {
            GameObject newObstacle = Instantiate(obstacleObj);
            newObstacle.transform.position = lvlData.OP[i];
            newObstacle.transform.eulerAngles = new Vector3(0, lvlData.OR[i], 0);

        }

        mm.mazeSetup.mazeWidth = sizeX;
        mm.mazeSetup.mazeLength = sizeZ;
        mm.mazeSetup.seed = seed;

        mm.createMaze(buildType, true);
        // LevelEngine is found by GameObject name, so a scene without an object of that name makes
        // this line throw.
        GameObject.Find("LevelEngine").GetComponent<LevelEngine>().timeLimit = maxTime;
    }

    public void BuildLevel()
    {
        // Running Awake again adds a new set of objects and a new maze on top of any that exist.
        // LevelControllerHelper.Clear removes the old ones.
        Awake();
    }
}
