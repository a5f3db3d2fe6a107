/*
 * Generates a maze on mazeGrid with the binary tree method, where 0 is open and 1 is wall. Odd (x,
 * y) cells start open, everything else starts as wall, and carving then opens walls between cells
 * before the optional entrance and exit are added.
 */
using System.Collections.Generic;
using UnityEngine;


public class binaryTree : BaseGenerator
{

    public binaryTree() { }

    public override void generateMaze()
    {
        base.generateMaze();
        addInnerWalls();
        addOuterWalls();
        doMaze();
        if(makeEntrance)
        {
            addEntrance();
        }
        if (makeExit)
        {
            addExit();
        }
    }

    public override void addInnerWalls()
    {
        for (var y = 1; y < mHeight - 1; ++y)
        {
            for (var x = 1; x < mWidth - 1; ++x)
            {
                if (x % 2 == 1 && y % 2 == 1)
                {
                    mazeGrid[x, y] = 0;
                }
                else
                {
                    mazeGrid[x, y] = 1;
                }
            }
        }
    }

    /// <summary>
    /// Each odd cell opens the wall to its east or north at random. x &lt; mWidth - 3 keeps the
    /// neighbour inside the interior: with mWidth 7, cells x = 1 and 3 may go east but x = 5 may
    /// not. The corner cell with neither option is skipped.
    /// </summary>
    public void doMaze()
    {
        var open = new List<string>();

        for (var y = 1; y < mHeight - 1; ++y)
        {
            for (var x = 1; x < mWidth - 1; ++x)
            {
                if (x % 2 == 1 && y % 2 == 1)
                {
                    open.Clear();
                    if (x < mWidth - 3) open.Add("E");
                    if (y < mHeight - 3) open.Add("N");
                    if (open.Count == 0) continue;
                    var dir = open[Random.Range(0, open.Count)];
                    if (dir == "E") mazeGrid[x + 1, y] = 0;
                    if (dir == "N") mazeGrid[x, y + 1] = 0;
                }
            }
        }
    }
}
