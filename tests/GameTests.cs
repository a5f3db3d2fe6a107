/// <summary>Jobs 11 to 19: a level of the Game scene, entered from Home as a player does.</summary>
public class GameTests
{
    /// <summary>Home, Play, and the Game scene loaded; its intro and countdown take 7.5 s more.</summary>
    static string Level(int level, string saved, params string[] commands) =>
        new Player().Saved("{\"currentLevel\":" + level + saved + "}").Play(new[] { "wait 2.1", "click PlayButton0", "wait 2" }.Concat(commands).ToArray());

    /// <summary>
    /// The map of level 3 as the map command prints it. Rows run from z 9 at the top to z -1 at the
    /// bottom, and columns run from x 0 to 8. So the '@' in the last row is at x 1, z -1, and the
    /// 'K' in the row '#K.E#...#' is at x 1, z 1.
    /// </summary>
    const string Level3 =
        ".......X.\n#######.#\n#.......#\n###.#.#.#\n#L.A#.#.#\n#.###.#.#\n#L#C..#.#\n###.###.#\n#K.E#...#\n#.#######\n.@.......";

    [Fact]
    public void LevelBuildsItsMazePiecesAndTimeFromTheCurrentLevel()
    {
        // The save holds currentLevel 3, so the map and the 38 s limit come from that level, and
        // the timer has not started during the intro.
        string output = Level(3, "", "map", "show");
        Assert.Contains("map x 0..8, z 9..-1\n" + Level3 + "\n", output);
        Assert.Contains("timer 0.0 of 38 stopped", output);

        string bonus = Level(2, "", "map", "show");
        // Cuts the text from the map command's echo up to the next scene dump, so the coin count
        // and the missing 'A' are checked on the map alone.
        string map = bonus.Substring(bonus.IndexOf("> map"), bonus.IndexOf("> scene") - bonus.IndexOf("> map"));
        Assert.Equal(12, map.Count(c => c == 'C'));
        Assert.DoesNotContain("A", map);
        Assert.Contains("text IntroTitle: BONUS LEVEL\ntext IntroMessage: Get all the coins!", bonus);
    }

    [Fact]
    public void LevelStartsWithItsIntroThenCountsDownToGo()
    {
        // The four shows fall at 0, 3.2, 6.5 and 7.5 s into the intro and countdown, so between
        // them they catch the intro text, a countdown number and GO!.
        string output = Level(5, "", "show", "wait 3.2", "show", "wait 3.3", "show", "wait 1", "show");
        Assert.Contains("text KeysText: x 0", output);
        Assert.Contains("text IntroTitle: Level 6\ntext IntroMessage: Find the exit!", output);
        Assert.Contains("text CountdownText: 3", output);
        Assert.Contains("text CountdownText: GO!", output);
        // Only the text after the last scene line is searched, so 'running' must come from the
        // final show.
        Assert.Contains("running", output.Substring(output.LastIndexOf("> scene")));
        Assert.Contains("sound Music: playing", output);
    }

    [Fact]
    public void FirstLevelTeachesSteeringInTwoTutorialWindows()
    {
        string output = Level(0, "", "wait 7.5", "show", "click TutorialOneButton", "wait 2", "show", "wait 3", "show", "click TutorialTwoButton", "wait 1", "show");
        // Each show prints a scene line, so splitting on it gives one string per show, and Skip(1)
        // drops what came before the first one.
        string[] screens = output.Split("> scene").Skip(1).ToArray();
        Assert.Contains("window TutorialOneWindow\nimage TutorialPhone: tutorial", screens[0]);
        Assert.Contains("stopped", screens[0]);
        Assert.Contains("running", screens[1]);
        Assert.Contains("window TutorialTwoWindow", screens[2]);
        Assert.Contains("stopped", screens[2]);
        Assert.DoesNotContain("window ", screens[3]);
        Assert.Contains("running", screens[3]);
    }

    [Fact]
    public void BallFollowsTheTouchOrTheTiltAndReturnsToStart()
    {
        // The ball is moved by a touch, then by tilt after the tiltControls field is set on the
        // Ball's MouseMove2D component, then the tilt is reset, and at the end goToStart is set
        // with tilt off.
        string output = Level(5, "", "wait 7.5", "touch 1 3", "wait 1", "release", "show",
            "set Ball.MouseMove2D.tiltControls true", "tilt 0.3 -0.6", "wait 1", "show",
            "tilt 0.3 -0.4", "click ResetTiltButton", "wait 1", "show",
            "set Ball.MouseMove2D.tiltControls false", "set Ball.MouseMove2D.goToStart true", "wait 2", "show");
        string[] balls = output.Split('\n').Where(l => l.StartsWith("ball ")).ToArray();
        // The first three positions must match exactly, and the reset leaves the ball where the
        // tilt put it. The fourth is checked only by prefixes near x 1, z -1, which is this
        // level's start as the pause test shows.
        Assert.Equal(new[] { "ball (1.00, 0.00, 2.00)", "ball (5.00, 0.00, 2.00)", "ball (5.00, 0.00, 2.00)" }, balls.Take(3));
        Assert.Contains("ball (1.0", balls[3]);
        Assert.Contains("0.00, -0.9", balls[3]);
    }

    [Fact]
    public void PickupsCountKeysOpenOneLockAKeyGiveTimeCoinsAndArrows()
    {
        // The ball is sent from the start toward x 1, z 6, then on along two more touches, with a
        // show after each part.
        string output = Level(3, "", "wait 7.5", "touch 1 6", "wait 3", "show", "touch 3 6", "wait 1", "touch 3 0", "wait 2", "show", "map");
        string[] screens = output.Split("> scene").Skip(1).ToArray();
        Assert.Contains("sound KeySound: playing", screens[0]);
        Assert.Contains("sound UnlockSound: playing", screens[0]);
        // Assert.Single demands exactly one Lock clone playing its out animation, so one key opens
        // one lock and KeysText drops back to 0.
        Assert.Single(screens[0].Split('\n'), l => l.StartsWith("anim Lock(Clone): LockOutAnim"));
        Assert.Contains("text KeysText: 0", screens[0]);
        Assert.Contains("sound ArrowSound: playing", screens[1]);
        Assert.Contains("sound CoinSound: playing", screens[1]);
        Assert.Contains("anim EnergyMesh: EnergyOut", screens[1]);
        Assert.Matches("timer [0-4]\\.[0-9] of 38 running, keys 0, coins 1", screens[1]);
        // The key's row '#K.E#...#' in Level3 now reads '#..E#...#', so the key at x 1, z 1 was
        // taken from the map.
        Assert.Contains("#..E#...#", output);

        // Sounds 1 in the save mutes the effects, so no 'Sound: playing' line may appear.
        string muted = Level(3, ",\"Sounds\":1", "wait 7.5", "touch 1 6", "wait 3", "show");
        Assert.DoesNotContain("Sound: playing", muted);
    }

    [Fact]
    public void TimeOutOffersOneContinueThenFailsWithTheDefeatSound()
    {
        // The 7.5 s intro plus the 6 s limit end 13.5 s into the 14 s wait, so the first screen
        // shows the offer. The second screen, 10 s after Continue, shows the failure.
        string output = Level(5, ",\"Artefacts\":300", "set LevelEngine.LevelEngine.timeLimit 6", "wait 14", "show", "click ContinueButton", "wait 10", "show");
        string[] screens = output.Split("> scene").Skip(1).ToArray();
        Assert.Contains("window ContinueWindow", screens[0]);
        Assert.Contains("text TimerText: 0", screens[0]);
        Assert.DoesNotContain("FailedWindow", screens[0]);
        Assert.Contains("window FailedWindow", screens[1]);
        Assert.Contains("sound DefeatSound: playing", screens[1]);
        // Level=5 is the stored index, while the player sees it as Level 6.
        Assert.Contains("Analytics: Level_Failed Level=5", output);
    }

    [Fact]
    public void ContinueCosts300CoinsForFiveSecondsElseOpensTheShop()
    {
        // 300 saved coins pay exactly for the continue, leaving 0, and the timer runs again.
        string output = Level(5, ",\"Artefacts\":300", "set LevelEngine.LevelEngine.timeLimit 6", "wait 14", "click ContinueButton", "wait 4.1", "show", "prefs");
        Assert.Contains("text TimerText: 5", output);
        Assert.Contains("timer 1.1 of 6 running", output);
        Assert.Contains("Artefacts = 0", output);

        // 299 coins is one short, so Continue opens the shop. The coins video adds 50 (299 + 50 =
        // 349), and ShowIncentivizedAd with 0 brings the lives back to 10 from the 9 left after
        // Play.
        string poor = Level(5, ",\"Artefacts\":299", "set LevelEngine.LevelEngine.timeLimit 6", "wait 14", "click ContinueButton", "show",
            "click CoinsVideoButton", "call LevelEngine.LevelEngine.ShowIncentivizedAd 0", "prefs");
        Assert.Contains("window ShopWindow", poor);
        Assert.Contains("Analytics: Rewarded_Video_Ingame Level=5, Reward=Cins_50", poor);
        Assert.Contains("Artefacts = 349", poor);
        Assert.Contains("LivesLeft = 10", poor);
    }

    [Fact]
    public void ReachingTheExitAdvancesTheLevelAddsTheCoinsAndGoesHomeOnATap()
    {
        // Level 4 with 40 coins is played to x 7, z 9. The win screen appears, 5 s later the coins
        // earned show, and the last tap goes Home.
        string output = Level(4, ",\"Artefacts\":40", "wait 7.5", "touch 7 7", "wait 3", "touch 7 9", "wait 1", "click TapButton", "show",
            "wait 5", "show", "prefs", "click TapButton", "wait 1", "show");
        string[] screens = output.Split("> scene").Skip(1).ToArray();
        Assert.Contains("Analytics: Level_Done Level=4", output);
        // The dump puts a space after '> scene', hence ' Game' and ' Home'.
        Assert.StartsWith(" Game", screens[0]);
        Assert.Contains("sound VictorySound: playing", screens[0]);
        Assert.Contains("ball (7.00, 0.00, 9.00)", screens[0]);
        Assert.Contains("text LevelEndCoinsText: 1", screens[1]);
        Assert.Contains("currentLevel = 5", output);
        // 40 saved plus the 1 coin earned gives 41.
        Assert.Contains("Artefacts = 41", output);
        Assert.StartsWith(" Home", screens[2]);
    }

    [Fact]
    public void PauseStopsTimeRestartSpendsALifeAndExitGoesHome()
    {
        // With the time scale at 0, the touch at x 9, z 9 leaves the ball at the start, while the
        // timer still reads 1.0 after 1 s. It stays at that value for the 2 s of pause and reads
        // 2.0 after 1 s resumed.
        string output = Level(5, "", "wait 7.5", "call LevelEngine.LevelEngine.ChangeTimeScale 0", "touch 9 9", "wait 1", "release",
            "click PauseButton", "wait 2", "show", "click ResumeButton", "wait 1", "show",
            "click PauseButton", "click RestartButton", "wait 1", "show", "prefs");
        string[] screens = output.Split("> scene").Skip(1).ToArray();
        Assert.Contains("window PauseWindow", screens[0]);
        Assert.Contains("timer 1.0 of 40 stopped", screens[0]);
        Assert.Contains("ball (1.00, 0.00, -1.00)", screens[0]);
        Assert.Contains("timer 2.0 of 40 running", screens[1]);
        Assert.Contains("Analytics: Level_Reload Level=5", output);
        Assert.Contains("text IntroTitle: Level 6", screens[2]);
        // Lives go from 10 to 9 for the helper's Play and from 9 to 8 for the restart.
        Assert.Contains("LivesLeft = 8", output);

        string exit = Level(5, "", "wait 7.5", "click PauseButton", "click ExitButton", "wait 1", "show");
        Assert.Contains("Analytics: Level_Exit Level=5", exit);
        Assert.Contains("> scene Home", exit);

        // With one life saved, Play spends it, so the restart finds none and goes Home instead of
        // reloading the level.
        string noLives = Level(5, ",\"LivesLeft\":1", "wait 7.5", "click PauseButton", "click RestartButton", "wait 1", "show");
        Assert.Contains("> scene Home", noLives);
    }
}
