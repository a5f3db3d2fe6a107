/*
 * Tests of the game rules: that the maze generator joins every cell to an entrance and an exit,
 * that a finished level keeps the lower best time, and that spending the last life stops play. The
 * maze test calls the generator directly through the Maze helper. The other two drive a Player
 * from saved preferences through a script of waits, clicks and touches, then search its text
 * output.
 */
using UnityEngine;

/// <summary>The rules the jobs rest on: the maze, the lives and the best time.</summary>
public class RulesTests
{
    [Theory]
    [InlineData(7, 7, 1000)]
    [InlineData(9, 13, 5)]
    [InlineData(21, 21, 2110)]
    public void BinaryTreeMazeJoinsEveryCellToTheEntranceAndTheExitAndTheSeedFixesIt(int width, int height, int seed)
    {
        // Both grids come from the same seed, so they can only be equal if Maze fixes the random
        // state before it generates.
        int[,] first = Maze(width, height, seed);
        Assert.Equal(first, Maze(width, height, seed));

        bool[,] reached = new bool[width, height];
        // The flood fill starts at the entrance, (1,0) on the top border, and treats 1 in the grid
        // as wall.
        Queue<(int x, int y)> open = new Queue<(int, int)>(new[] { (1, 0) });
        while (open.Count > 0)
        {
            var (x, y) = open.Dequeue();
            // Neighbours are queued without checks, so the bounds, wall and visited tests all
            // happen here when a cell is dequeued.
            if (x < 0 || y < 0 || x >= width || y >= height || first[x, y] == 1 || reached[x, y]) continue;
            reached[x, y] = true;
            foreach (var (dx, dy) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) }) open.Enqueue((x + dx, y + dy));
        }
        // Cells sit at odd coordinates. A 7 by 7 grid has cells at 1, 3 and 5 on each axis, which
        // makes nine cells to check.
        for (int x = 1; x < width - 1; x += 2)
        {
            for (int y = 1; y < height - 1; y += 2) Assert.True(reached[x, y], "cell " + x + "," + y);
        }
        // The exit is at (width-2, height-1) on the bottom border, which is (5,6) for a 7 by 7
        // grid.
        Assert.True(reached[width - 2, height - 1]);
        // This counts the columns that are open on the top or bottom border row, so a count of two
        // allows only the entrance and the exit.
        Assert.Equal(2, Enumerable.Range(0, width).Count(x => first[x, 0] == 0 || first[x, height - 1] == 0));
    }

    static int[,] Maze(int width, int height, int seed)
    {
        // The seed must be set before generateMaze runs, or the grid would change from run to run.
        UnityEngine.Random.InitState(seed);
        binaryTree maze = new binaryTree { mWidth = width, mHeight = height, makeEntrance = true, makeExit = true };
        maze.generateMaze();
        return maze.mazeGrid;
    }

    [Fact]
    public void FinishingALevelKeepsTheLowerBestTimeUnderThatLevelsKey()
    {
        string[] finish = { "wait 2.1", "click PlayButton0", "wait 9.5", "touch 7 9", "wait 5", "prefs" };
        // A stored 100 is replaced by the run's 5, while a stored 3 is kept because it is lower.
        // Either way the key combines 0 with currentLevel 4.
        Assert.Contains("BestTime0-4 = 5\n", new Player().Saved("{\"currentLevel\":4,\"BestTime0-4\":100}").Play(finish));
        Assert.Contains("BestTime0-4 = 3\n", new Player().Saved("{\"currentLevel\":4,\"BestTime0-4\":3}").Play(finish));
    }

    [Fact]
    public void TheLastLifeCanBeSpentThenPlayStops()
    {
        // Starting with one life, playing spends it and leaves LivesLeft at 0. After exiting, a
        // second Play attempt returns to Home and shows the LivesWindow instead of starting a
        // level.
        string output = new Player().Saved("{\"LivesLeft\":1}").Play("wait 2.1", "click PlayButton0", "wait 2", "prefs",
            "wait 7", "click PauseButton", "click ExitButton", "wait 3", "click PlayButton0", "show");
        Assert.Contains("LivesLeft = 0", output);
        Assert.Contains("> scene Home", output);
        Assert.Contains("window LivesWindow", output);
    }
}
