using UnityEngine;

/// <summary>
/// Base of the maze generators: mazeGrid is mWidth x mHeight tiles, 1 a wall and 0 open. The
/// entrance is the border tile (1, 0) and the exit the border tile (mWidth - 2, mHeight - 1).
/// </summary>
public class BaseGenerator
{
    public int[,] mazeGrid;
    public int mWidth;
    public int mHeight;
    public bool makeEntrance;
    public bool makeExit;

    public virtual void generateMaze()
    {
        mazeGrid = new int[mWidth, mHeight];
    }

    public virtual void addInnerWalls()
    {
    }

    public void addOuterWalls()
    {
        for (var x = 0; x < mWidth; ++x)
        {
            mazeGrid[x, 0] = 1;
            mazeGrid[x, mHeight - 1] = 1;
        }
        for (var y = 0; y < mHeight; ++y)
        {
            mazeGrid[0, y] = 1;
            mazeGrid[mWidth - 1, y] = 1;
        }
    }

    public void addEntrance()
    {
        mazeGrid[1, 0] = 0;
    }

    public void addExit()
    {
        mazeGrid[mWidth - 2, mHeight - 1] = 0;
    }
}
