using UnityEngine;

/// <summary>
/// Holds the level to play (lvlData) and builds its maze and pieces into the scene being played.
/// It sits on CurrentLevel, under FirebaseDataManager's object, so it outlives scene loads; what
/// it builds is not parented to it.
/// </summary>
public class mazeManager : MonoBehaviour
{
    [System.Serializable]
    public class MazeSetup
    {
        public int mazeWidth;
        public int mazeLength;
        public int seed;
        public int buildMode;
    }

    public LevelData lvlData;
    public MazeSetup mazeSetup;
    public int levelTime;

    //PREFABS
    public GameObject wallObj;
    public GameObject floorObj;
    public GameObject lockObj;
    public GameObject keyObj;
    public GameObject energyObj;
    public GameObject artefactObj;
    public GameObject arrowObj;
    public GameObject obstacleObj;

    GameObject floor;

    /// <summary>
    /// The reverse of LevelEditor.SaveLevelToAllLevels.
    /// </summary>
    public void SetLoadedValues()
    {
        mazeSetup.seed = lvlData.S;
        mazeSetup.mazeWidth = lvlData.SX;
        mazeSetup.mazeLength = lvlData.SZ;
        mazeSetup.buildMode = lvlData.BT;
        levelTime = lvlData.MT;
    }

    /// <summary>
    /// binaryTree is the one generator, so every build type gets it. Rotations are y angles read
    /// from the same index as their position.
    /// </summary>
    public void createMaze(int buildType, bool withFloor)
    {
        BuildMaze(withFloor);
        PlacePieces(lockObj, lvlData.LP, lvlData.LR);
        PlacePieces(keyObj, lvlData.KP, null);
        PlacePieces(energyObj, lvlData.EP, null);
        PlacePieces(artefactObj, lvlData.CP, null);
        PlacePieces(arrowObj, lvlData.AP, lvlData.AR);
        PlacePieces(obstacleObj, lvlData.OP, lvlData.OR);
    }

    /// <summary>
    /// The same maze, with a coin on every cell in place of the level's pieces.
    /// </summary>
    public void CreateBonusLevel()
    {
        BuildMaze(true);
        for (int y = 1; y < mazeSetup.mazeLength - 1; y += 2)
        {
            for (int x = 1; x < mazeSetup.mazeWidth - 1; x += 2)
            {
                Instantiate(artefactObj).transform.position = new Vector3(x, 0, y);
            }
        }
    }

    public void deleteFloor()
    {
        if (floor != null)
        {
            DestroyImmediate(floor);
            floor = null;
        }
    }

    /// <summary>
    /// Seeds Random first, so one seed always gives one maze. Tile (x, y) stands at world (x, 0, y);
    /// the End goes just outside the exit.
    /// </summary>
    void BuildMaze(bool withFloor)
    {
        Random.InitState(mazeSetup.seed);
        binaryTree maze = new binaryTree();
        maze.mWidth = mazeSetup.mazeWidth;
        maze.mHeight = mazeSetup.mazeLength;
        maze.makeEntrance = true;
        maze.makeExit = true;
        maze.generateMaze();

        for (int y = 0; y < maze.mHeight; y++)
        {
            for (int x = 0; x < maze.mWidth; x++)
            {
                if (maze.mazeGrid[x, y] == 1)
                {
                    GameObject wall = Instantiate(wallObj);
                    wall.transform.position = new Vector3(x, 0, y);
                    wall.tag = "mazeElement";
                }
            }
        }

        if (withFloor)
        {
            floor = Instantiate(floorObj);
            floor.transform.position = new Vector3((maze.mWidth - 1) / 2f, -0.5f, (maze.mHeight - 1) / 2f);
            floor.transform.localScale = new Vector3(maze.mWidth, 1, maze.mHeight);
        }

        GameObject end = GameObject.Find("End");
        if (end != null)
        {
            end.transform.position = new Vector3(maze.mWidth - 2, end.transform.position.y, maze.mHeight);
        }

        GameObject engine = GameObject.Find("LevelEngine");
        if (engine != null)
        {
            engine.GetComponent<LevelEngine>().timeLimit = levelTime;
        }
    }

    void PlacePieces(GameObject prefab, Vector3[] positions, int[] rotations)
    {
        for (int i = 0; i < positions.Length; i++)
        {
            GameObject piece = Instantiate(prefab);
            piece.transform.position = positions[i];
            if (rotations != null)
            {
                piece.transform.eulerAngles = new Vector3(0, rotations[i], 0);
            }
        }
    }
}
