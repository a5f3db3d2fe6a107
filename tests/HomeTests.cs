/// <summary>Jobs 1 to 10: the Home scene, started as the README starts the game.</summary>
public class HomeTests
{
    /// <summary>
    /// One level entry in the shape of the level JSON, used as the only level in the database and
    /// in the save.
    /// </summary>
    const string Level = "{\"LP\":[],\"KP\":[],\"EP\":[],\"CP\":[],\"AP\":[],\"OP\":[],\"LR\":[],\"AR\":[],\"OR\":[],\"BT\":0,\"MT\":9,\"SX\":7,\"SZ\":7,\"S\":4}";

    [Fact]
    public void OfflineStartLoadsTheBundledLevelsSavesThemAndEnablesHome()
    {
        // There is no save and no database, and the connection check fails, so the bundled levels
        // are chosen and stored as savedVersion 1.
        string output = new Player().Play("wait 2.5", "show", "prefs");
        Assert.Contains("text DebugText: V: 1 , Json loaded from : Resources", output);
        Assert.Contains("text DebugText2: Not Connected", output);
        // The online test shows two of these replaced by remote config while RateRpt keeps 8.
        Assert.Contains("text DebugText3: BonusLev:2 RateSta:3 RateRpt:8 AdsStart:2 AdsEnd:4", output);
        Assert.Contains("anim LoadingScreen: default", output);
        Assert.Contains("text LevelText0: Level 1", output);
        Assert.Contains("savedVersion = 1", output);
    }

    [Fact]
    public void OnlineStartTakesTheNewerFirebaseLevelsWithoutTheirVersionEntry()
    {
        Player player = new Player();
        // Version 12 beats the bundled 1. The stored savedJson keeps allLevels but not the version
        // entry.
        player.Database = player.File("db.json", "{\"V0\":{\"allLevels\":[" + Level + "],\"version\":12}}");
        // bonus_level is a string and rate_first_time a number, and both end up in DebugText3 as 7
        // and 5.
        player.RemoteConfig = player.File("config.json", "{\"bonus_level\":\"7\",\"rate_first_time\":5}");
        // The page must stay open for the whole run, because the host makes the check while it is
        // running. using closes it when the test ends.
        using var page = Player.OnlinePage(player);
        string output = player.Play("wait 2.5", "show", "prefs");
        Assert.Contains("text DebugText: V: 12 , Json loaded from : Firebase", output);
        Assert.Contains("text DebugText3: BonusLev:7 RateSta:5 RateRpt:8", output);
        Assert.Contains("savedVersion = 12", output);
        Assert.Contains("savedJson = {\"allLevels\":[" + Level + "]}", output);
    }

    [Fact]
    public void StartUpPicksTheSourceWithTheHighestVersion()
    {
        // A tie between the bundled levels and the save goes to the save.
        string saved = "{\"savedVersion\":1,\"savedJson\":\"{\\\"allLevels\\\":[" + Level.Replace("\"", "\\\"") + "]}\"}";
        // savedJson is a JSON string inside prefs.json, so the level's quotes are escaped once
        // more.
        Assert.Contains("Json loaded from : Save", new Player().Saved(saved).Play("wait 2.5", "show"));

        // Online, a database with no version never answers: after 5 s the bundled levels win.
        Player player = new Player();
        player.Database = player.File("db.json", "{\"V1\":{}}");
        using var page = Player.OnlinePage(player);
        string output = player.Play("wait 4", "show", "wait 4", "show");
        // Cuts the output at the echo of the second 'wait 4', found after the first scene dump, so
        // no source may be chosen in the first 4 s. By 8 s the output must name Resources.
        Assert.DoesNotContain("Json loaded", output.Substring(0, output.IndexOf("> waited 4 s", output.IndexOf("> scene"))));
        Assert.Contains("V: 1 , Json loaded from : Resources", output);

        // A page that is not the expected one (a login portal) counts as no connection.
        Player portal = new Player();
        using var login = Player.OnlinePage(portal, "<html><head><title>Sign in</title></head></html>");
        // With the check failed, the run goes on offline and reaches a level, whose map is printed
        // as x 0..6, z 7..-1.
        Assert.Contains("map x 0..6, z 7..-1", portal.Play("wait 2.5", "click PlayButton0", "wait 2", "map"));
    }

    [Fact]
    public void BackToHomeThePreparedLevelIsTheNewCurrentOne()
    {
        // currentLevel 4 is won as in the game tests, where 9.5 s covers loading and the intro and
        // touch 7 9 reaches the exit. The tap goes Home, and the next Play loads the following
        // level.
        string output = new Player().Saved("{\"currentLevel\":4}").Play("wait 2.5", "click PlayButton0", "wait 9.5",
            "touch 7 9", "wait 8", "click TapButton", "wait 1", "show", "click PlayButton0", "wait 2", "map");
        Assert.Contains("> scene Home\n", output);
        Assert.Contains("anim LoadingScreen: default", output);
        // currentLevel is now 5, shown as Level 6, since the shown number is one above the stored
        // index.
        Assert.Contains("text LevelText0: Level 6", output);
        // The next level spans 9 columns and 13 rows.
        Assert.Contains("map x 0..8, z 11..-1", output);
    }

    [Fact]
    public void HomeScreenShowsTheStagesAroundTheCurrentLevel()
    {
        // With currentLevel 13, the call reads the CurrentPage getter of the HorizontalScrollSnap
        // on StagePages, which must give page 1.
        string output = new Player().Saved("{\"currentLevel\":13,\"Artefacts\":40}").Play("wait 2.1", "show", "call StagePages.HorizontalScrollSnap.get_CurrentPage");
        Assert.Contains("text LevelText0: Level 10\nbutton PlayButton0: on\ntext PlayText0: Continue", output);
        Assert.Contains("image Dot1-2: currLevelDot\nimage Dot1-3: currLevelDot\nimage Dot1-4: levelDot", output);
        Assert.Contains("text LevelText1: Level 14\nbutton PlayButton1: on\ntext PlayText1: Play", output);
        Assert.Contains("text LevelText2: Level 21\n", output);
        // The third stage shows its first level but has no play button.
        Assert.DoesNotContain("PlayButton2", output);
        Assert.Contains("anim Stage1: default", output);
        Assert.Contains("get_CurrentPage: 1", output);
        Assert.Contains("text CoinsText: 40", output);
        Assert.Contains("sound Music: playing", output);

        // currentLevel 30 opens MaxLevelWindow on the last page. Music 1 is the off state the
        // settings test saves, so no Music line appears.
        string last = new Player().Saved("{\"currentLevel\":30,\"Music\":1}").Play("wait 2.1", "show", "call StagePages.HorizontalScrollSnap.get_CurrentPage");
        Assert.Contains("window MaxLevelWindow", last);
        Assert.Contains("get_CurrentPage: 2", last);
        Assert.DoesNotContain("sound Music", last);
    }

    [Fact]
    public void RewardsFollowTheLevelTier()
    {
        string output = new Player().Saved("{\"currentLevel\":20}").Play("wait 2.1", "show");
        Assert.Contains("image BallImage: ball3", output);
        Assert.Contains("image Star1: activeStar\nimage Star2: star", output);
        // Star7 is followed directly by BallImage, so seven stars are listed, and only Star1 is
        // active at level 20.
        Assert.Contains("image Star7: star\nimage BallImage", output);
    }

    [Fact]
    public void RatePromptShowsOncePerLevelAndPaysForEitherAnswer()
    {
        // One Player keeps one save folder, so the answer from the first run is kept and the
        // second run shows no prompt.
        Player player = new Player().Saved("{\"currentLevel\":3}");
        string yes = player.Play("wait 2.1", "show", "click RateYesButton", "show");
        Assert.Contains("window RateWindow", yes);
        Assert.Contains("OpenURL market://details?id=com.syrilin.redballiv", yes);
        Assert.Contains("Analytics: Rate Level=3, Response_Given=Yes", yes);
        // The answer pays 100 coins to a save that had none.
        Assert.Contains("text CoinsText: 100", yes);
        Assert.DoesNotContain("window RateWindow", player.Play("wait 2.1", "show"));

        // currentLevel 16 prompts too, and No pays the same 100 coins.
        string no = new Player().Saved("{\"currentLevel\":16}").Play("wait 2.1", "show", "click RateNoButton", "show");
        Assert.Contains("window RateWindow", no);
        Assert.Contains("Analytics: Rate Level=16, Response_Given=No", no);
        Assert.Contains("text CoinsText: 100", no);
    }

    [Fact]
    public void PlaySpendsALifeAndLoadsTheGameOrOpensTheLivesWindow()
    {
        // The output must show the loading animation, the interstitial call and the Game scene,
        // with one life spent from the starting 10.
        string output = new Player().Saved("{\"currentLevel\":5}").Play("wait 2.1", "click PlayButton0", "wait 1.4", "show", "wait 0.2", "show", "prefs");
        Assert.Contains("anim LoadingScreen: LoadingIn", output);
        Assert.Contains("Heyzap: interstitial Show", output);
        Assert.Contains("> scene Game", output);
        Assert.Contains("LivesLeft = 9", output);

        // With no lives, Play opens LivesWindow and Game is never loaded.
        string none = new Player().Saved("{\"LivesLeft\":0}").Play("wait 2.1", "click PlayButton0", "wait 1", "show");
        Assert.Contains("window LivesWindow", none);
        Assert.DoesNotContain("scene Game", none);
    }

    [Fact]
    public void BuyingLivesCosts500CoinsElseOpensTheShop()
    {
        // 600 - 500 leaves 100 coins, and the lives are back at 10.
        string output = new Player().Saved("{\"LivesLeft\":0,\"Artefacts\":600}").Play("wait 2.1", "click PlayButton0", "click BuyLivesButton", "show", "prefs");
        Assert.DoesNotContain("window LivesWindow", output);
        Assert.Contains("LivesLeft = 10", output);
        Assert.Contains("Artefacts = 100", output);

        // 499 is one short of 500, so the shop opens.
        string poor = new Player().Saved("{\"LivesLeft\":0,\"Artefacts\":499}").Play("wait 2.1", "click PlayButton0", "click BuyLivesButton", "show");
        Assert.Contains("window ShopWindow", poor);
    }

    [Fact]
    public void RewardedVideosGiveOneLifeOr50Coins()
    {
        // From 0 lives the life video gives 1, and the coins video gives 50 to an empty balance.
        string output = new Player().Saved("{\"LivesLeft\":0}").Play("wait 2.1", "click PlayButton0", "click LifeVideoButton", "click CoinsVideoButton", "prefs");
        Assert.Contains("LivesLeft = 1\n", output);
        Assert.Contains("Artefacts = 50", output);

        // On full lives ShowIncentivizedAd with 0 leaves 10, not 11.
        string full = new Player().Play("wait 2.1", "call GameManager.GameManager.ShowIncentivizedAd 0", "prefs");
        Assert.Contains("LivesLeft = 10", full);
    }

    [Fact]
    public void SettingsSwitchMusicAndSoundsOffAndOn()
    {
        // Music off is saved as Music = 1 and sounds off as Sounds = 1. The second Music click
        // turns the button and the music back on.
        string output = new Player().Play("wait 2.1", "click SettingsButton", "click MusicButton", "click SoundsButton", "show", "prefs", "click MusicButton", "show");
        Assert.Contains("anim SettingsPanel: SettingsIn", output);
        Assert.Contains("image MusicButton: musicOff", output);
        Assert.Contains("image SoundsButton: soundsOff", output);
        Assert.Contains("sound Music: paused", output);
        Assert.Contains("Music = 1\n", output);
        Assert.Contains("Sounds = 1", output);
        Assert.Contains("image MusicButton: musicOn", output);
        Assert.Contains("sound Music: playing", output.Substring(output.LastIndexOf("> scene")));
    }

    [Fact]
    public void LivesAreKeptBetweenRuns()
    {
        // Both runs share one save folder, so the second starts from the first run's 9 lives and
        // spends another.
        Player player = new Player();
        player.Play("wait 2.1", "click PlayButton0", "wait 2");
        Assert.Contains("LivesLeft = 8", player.Play("wait 2.1", "click PlayButton0", "wait 2", "prefs"));
    }
}
