/*
 * Builds the object tree each scene's scripts expect and registers one builder per scene name with
 * Engine, Home first so it takes index 0. Every builder begins by clearing Build.prefabs, so the
 * place command only sees the pieces of the scene built last; Home and the level editor refill it
 * through MazePrefabs. Public references are assigned directly and private serialized ones through
 * Build.Field, and each button gets its listeners in the order they should run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static Build;

/// <summary>
/// Builds each scene the scripts expect, in build order: Home (0), Game (1), the level scene
/// "1-1" (2), the edit-mode level editor (3), the stage menus Home0..Home2 and the remote-config
/// readout.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Registration order is build order: Home 0, Game 1, 1-1 2, LevelEditor 3, Home0 to Home2 at 4
    /// to 6 and RemoteData at 7. The three stage menus share one builder, so they come out alike.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene("Home", Home);
        Engine.AddScene("Game", Game);
        Engine.AddScene("1-1", LevelResult);
        Engine.AddScene("LevelEditor", LevelEditorScene);
        for (int stage = 0; stage < 3; stage++) Engine.AddScene("Home" + stage, StageMenu);
        Engine.AddScene("RemoteData", RemoteData);
    }

    static void Home()
    {
        prefabs.Clear();
        FirebaseDataManager data = Add<FirebaseDataManager>("FirebaseDataManager");
        // When the environment variable is set it replaces the connection check address; otherwise
        // the component keeps its own default.
        data.connectionCheckUri = Environment.GetEnvironmentVariable("MAZE_CONNECTION_CHECK_URL") ?? data.connectionCheckUri;
        data.DebugText = Text("DebugText");
        data.DebugText2 = Text("DebugText2");
        data.DebugText3 = Text("DebugText3");
        data.loadingScreen = Add<Animation>("LoadingScreen");
        // CurrentLevel is parented to the data manager's object, the tie mazeManager relies on to
        // carry the level across scene loads.
        data.levelReference = Add<mazeManager>("CurrentLevel", data);
        MazePrefabs(data.levelReference);

        GameManager gm = Add<GameManager>("GameManager");
        gm.enabled = false;
        data.gm = gm;
        gm.livesSys = gm.gameObject.AddComponent<LivesManager>();
        gm.loadingScreenAnim = data.loadingScreen;
        gm.settingsButton = Add<Animation>("SettingsPanel");
        gm.stagesStartAnim = Add<Animation>("StagesStart");
        gm.snapScrollStage = Add<HorizontalScrollSnap>("StagePages");
        gm.snapScrollStage.gameObject.AddComponent<CanvasGroup>();
        // Three stage pages, each with ten level dots named by stage and index (Dot1-4 is stage
        // 1's fifth dot), so click and show can tell them apart across pages.
        gm.stageRefs = new StageRefs[3];
        for (int i = 0; i < 3; i++)
        {
            StageRefs page = Add<StageRefs>("Stage" + i, gm.snapScrollStage);
            page.gameObject.AddComponent<Animation>();
            page.dotsParent = Obj("Dots" + i, page).transform;
            for (int k = 0; k < 10; k++)
            {
                Image dot = Add<Image>("Dot" + i + "-" + k, page.dotsParent);
                dot.sprite = Sprite("levelDot");
                dot.gameObject.AddComponent<Animation>();
            }
            page.levelText = Text("LevelText" + i, page);
            page.playButton = Button("PlayButton" + i, page);
            Text("PlayText" + i, page.playButton, "Play");
            gm.stageRefs[i] = page;
        }
        gm.artefactSprite = Sprite("artefact");
        gm.currLevelDot = Sprite("currLevelDot");
        gm.activeStarSprite = Sprite("activeStar");
        gm.musicOn = Sprite("musicOn");
        gm.musicOff = Sprite("musicOff");
        gm.soundsOn = Sprite("soundsOn");
        gm.soundsOff = Sprite("soundsOff");
        gm.artefactsText = Text("CoinsText");
        gm.rewardsStarsParent = Obj("RewardStars").transform;
        // Ten reward stars, each inactive until a script shows it.
        for (int i = 0; i < 10; i++) Add<Image>("Star" + i, gm.rewardsStarsParent, false).sprite = Sprite("star");
        gm.ballMat = new Material { name = "BallMaterial" };
        gm.ballImage = Add<Image>("BallImage");
        // Nine ball sprites and nine ball textures, named ball0..ball8 and
        // ballTexture0..ballTexture8, so the two arrays have the same length.
        gm.ballsSprites = Sprites("ball", 9);
        gm.ballTextures = new Texture[9];
        for (int i = 0; i < 9; i++) gm.ballTextures[i] = new Texture { name = "ballTexture" + i };
        gm.maxLevel = 30;
        gm.levelMusic = Sound("Music");

        // Every popup window starts inactive, so show lists it only once a script or button opens
        // it.
        gm.livesWindow = Obj("LivesWindow", null, false);
        gm.shopWindow = Obj("ShopWindow", null, false);
        gm.rateWindow = Obj("RateWindow", null, false);
        gm.maxLevelWindow = Obj("MaxLevelWindow", null, false);
        gm.lifeAnimation = Obj("LifeAnimation", null, false);
        // SettingsButton hangs at the root, while the music and sound switches live under the
        // SettingsPanel animation object.
        Button("SettingsButton", null, gm.SettingsButton);
        gm.musicButton = ImageButton("MusicButton", gm.settingsButton, "musicOn", gm.MusicButton);
        gm.soundsButton = ImageButton("SoundsButton", gm.settingsButton, "soundsOn", gm.SoundsButton);
        Button("CoinsVideoButton", null, () => gm.ShowIncentivizedAd(1));
        Button("BuyLivesButton", gm.livesWindow, gm.PurchaseLives);
        Button("LifeVideoButton", gm.livesWindow, () => gm.ShowIncentivizedAd(0));
        // Two listeners, run in order: the lives window closes before the level list is shown
        // again.
        Button("CloseLivesButton", gm.livesWindow, () => gm.livesWindow.SetActive(false), () => gm.ShowLevels(true));
        Button("CloseShopButton", gm.shopWindow, () => gm.shopWindow.SetActive(false));
        Button("RateYesButton", gm.rateWindow, gm.RateButton);
        Button("RateNoButton", gm.rateWindow, gm.RateButtonNo);
        Button("CloseMaxLevelButton", gm.maxLevelWindow, () => gm.maxLevelWindow.SetActive(false));
    }

    static void Game()
    {
        prefabs.Clear();
        LevelEngine engine = Add<LevelEngine>("LevelEngine");
        engine.gameObject.AddComponent<LivesManager>();
        engine.keysText = Text("KeysText");
        // Private serialized fields of LevelEngine go in through Build.Field by name; a misspelt
        // name finds no field and throws when the scene is built.
        Field(engine, "artefactsText", Text("CoinsText"));
        Field(engine, "timerText", Text("TimerText"));
        engine.timerBar = Add<Scrollbar>("TimerBar");
        // The level intro, get-ready window and level-done panel start inactive; their texts and
        // the countdown are built as children, so they appear along with them.
        engine.levelIntro = Add<Animation>("LevelIntro", null, false);
        Field(engine, "levelIntroTitle", Text("IntroTitle", engine.levelIntro));
        Field(engine, "levelIntroMessage", Text("IntroMessage", engine.levelIntro));
        engine.getReadyWindow = Add<Animation>("GetReadyWindow", null, false);
        engine.getReadyWindow.gameObject.AddComponent<CanvasGroup>();
        Text countdown = Text("CountdownText", engine.getReadyWindow);
        countdown.gameObject.AddComponent<Animation>();
        Field(engine, "getReadyCountdown", countdown);
        engine.topBarAnim = Add<Animation>("TopBar");
        engine.lvlDoneAnim = Add<Animation>("LevelDonePanel", null, false);
        Field(engine, "artefactsTextLevelEnd", Text("LevelEndCoinsText", engine.lvlDoneAnim));
        engine.fadeText = Add<Animation>("TapText", engine.lvlDoneAnim, false);
        engine.loadingScreen = Add<Animation>("LoadingScreen");

        engine.continueWindow = Obj("ContinueWindow", null, false);
        engine.failedWindow = Obj("FailedWindow", null, false);
        engine.shopWindow = Obj("ShopWindow", null, false);
        engine.tutorialOneWindow = Obj("TutorialOneWindow", null, false);
        engine.tutorialTwoWindow = Obj("TutorialTwoWindow", null, false);
        engine.tutorialTwoWindow.AddComponent<Animation>();
        engine.tutPhone = Add<Image>("TutorialPhone", engine.tutorialOneWindow);
        engine.tutSprites = Sprites("tutorial", 3);
        GameObject pauseWindow = Obj("PauseWindow", null, false);
        engine.musicOn = Sprite("musicOn");
        engine.musicOff = Sprite("musicOff");
        engine.soundsOn = Sprite("soundsOn");
        engine.soundsOff = Sprite("soundsOff");
        engine.defeatSound = Sound("DefeatSound");
        engine.levelMusic = Sound("Music");
        // One mesh and one material per stage, three of each, named by stage index.
        engine.stageMesh = new Mesh[3];
        engine.stageMaterial = new Material[3];
        for (int i = 0; i < 3; i++)
        {
            engine.stageMesh[i] = new Mesh { name = "stageMesh" + i };
            engine.stageMaterial[i] = new Material { name = "stageMaterial" + i };
        }

        // The start tiles stand before the maze's entrance at (1, 0, 0); the End goes past its exit.
        engine.startObject = Tiles(Obj("StartTiles"), new Vector3(1, 0, -1));
        // The End needs a trigger collider and this exact name, since mazeManager finds it by the
        // name End to place it; the ball's movement also gets it as EndObject.
        GameObject end = Obj("End");
        end.AddComponent<Collider>().isTrigger = true;
        engine.endObject = Tiles(end, Vector3.zero);

        GameObject camera = Obj("MainCamera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        engine.camAnim = camera.AddComponent<Animation>();

        GameObject ball = Obj("Ball");
        // Same position as the start tiles, so the ball begins on them.
        ball.transform.position = new Vector3(1, 0, -1);
        MouseMove2D movement = ball.AddComponent<MouseMove2D>();
        movement.tiltSpeed = 4;
        movement.EndObject = end.transform;
        // The mesh animator hangs under BallRotation, a child of the ball, while Effect is a
        // separate root object with its own Animator.
        movement.RotationObject = Obj("BallRotation", ball).transform;
        movement.MeshAnimator = Add<Animator>("BallMesh", movement.RotationObject);
        movement.Effect = Obj("Effect").transform;
        movement.Effect.gameObject.AddComponent<Animator>();
        engine.playerMovement = movement;
        // Collisions lives on the ball beside the movement and reports to the level engine; its
        // sounds are children of the ball.
        Collisions collisions = ball.AddComponent<Collisions>();
        collisions.LvlEngine = engine;
        collisions.HeartAnim = Obj("HeartAnim", ball, false);
        collisions.arrowOn = Sprite("arrowOn");
        collisions.CoinSound = Sound("CoinSound", ball);
        collisions.energySound = Sound("EnergySound", ball);
        collisions.unlockSound = Sound("UnlockSound", ball);
        collisions.arrowSound = Sound("ArrowSound", ball);
        collisions.keySound = Sound("KeySound", ball);
        collisions.victorySound = Sound("VictorySound", ball);
        collisions.GlassFinalParent = Obj("GlassFinal").transform;

        // Pause stops time; every way out of the pause window starts it again.
        Button("PauseButton", null, () => engine.PauseGame(true), () => engine.ChangeTimeScale(0), () => pauseWindow.SetActive(true));
        // Resume undoes Pause in reverse order: the time scale goes back to 1 before the pause
        // flag is cleared and the window hidden.
        Button("ResumeButton", pauseWindow, () => engine.ChangeTimeScale(1), () => engine.PauseGame(false), () => pauseWindow.SetActive(false));
        engine.musicButton = ImageButton("MusicButton", pauseWindow, "musicOn", engine.MusicButton);
        engine.soundsButton = ImageButton("SoundsButton", pauseWindow, "soundsOn", engine.SoundsButton);
        Button("RestartButton", pauseWindow, () => engine.ChangeTimeScale(1), engine.RestartLevel);
        Button("ExitButton", pauseWindow, () => engine.ChangeTimeScale(1), engine.ExitLevel);
        Button("FailedRestartButton", engine.failedWindow, engine.RestartLevel);
        Button("FailedExitButton", engine.failedWindow, engine.ExitLevel);
        Button("ContinueButton", engine.continueWindow, engine.ContinueGame);
        Button("CoinsVideoButton", engine.continueWindow, () => engine.ShowIncentivizedAd(1));
        Button("CloseShopButton", engine.shopWindow, () => engine.shopWindow.SetActive(false));
        // Tutorial one's button hides its own window after ContinueTutorial(0); tutorial two's
        // button only calls ContinueTutorial(1).
        Button("TutorialOneButton", engine.tutorialOneWindow, () => engine.ContinueTutorial(0), () => engine.tutorialOneWindow.SetActive(false));
        Button("TutorialTwoButton", engine.tutorialTwoWindow, () => engine.ContinueTutorial(1));
        Button("TapButton", null, engine.LoadHome);
        Button("ResetTiltButton", null, movement.ResetTilt);
    }

    /// <summary>Eleven stage tiles under a parent, each with a mesh and a material.</summary>
    static Transform Tiles(GameObject parent, Vector3 position)
    {
        // The parent is placed first, and the eleven tiles are named after it: StartTilesTile0 to
        // StartTilesTile10, and EndTile0 to EndTile10.
        parent.transform.position = position;
        for (int i = 0; i < 11; i++)
        {
            GameObject tile = Obj(parent.name + "Tile" + i, parent.transform);
            // Each tile gets a mesh filter and a renderer, with no mesh or material assigned here.
            tile.AddComponent<MeshFilter>();
            tile.AddComponent<MeshRenderer>();
        }
        return parent.transform;
    }

    static void StageMenu()
    {
        prefabs.Clear();
        MenuLevelsSystem menu = Add<MenuLevelsSystem>("MenuLevelsSystem");
        // The details panel starts inactive and holds the level text, best time, three time texts,
        // three coin icons, the stars image and the play button.
        menu.LevelDetails = Obj("LevelDetails", null, false);
        menu.LevelText = Text("LevelText", menu.LevelDetails);
        menu.BestTime = Text("BestTimeText", menu.LevelDetails);
        menu.TimesText = new[] { Text("TimeText0", menu.LevelDetails), Text("TimeText1", menu.LevelDetails), Text("TimeText2", menu.LevelDetails) };
        menu.Artefacts = new[] { Add<Image>("CoinIcon0", menu.LevelDetails), Add<Image>("CoinIcon1", menu.LevelDetails), Add<Image>("CoinIcon2", menu.LevelDetails) };
        menu.LevelStars = Add<Image>("LevelStars", menu.LevelDetails);
        menu.PlayButton = Button("PlayButton", menu.LevelDetails);
        menu.LevelStatus = Sprites("levelStatus", 2);
        menu.StarsTypes = Sprites("stars", 3);
        menu.LevelsContainer = Obj("LevelsContainer").transform;
        for (int i = 0; i < 10; i++)
        {
            // Ten level buttons, all tagged Level, all showing levelLocked at first and all
            // calling LoadLevel(2) whatever their index.
            Image level = ImageButton("Level" + i, menu.LevelsContainer, "levelLocked", () => menu.LoadLevel(2));
            level.tag = "Level";
            level.gameObject.AddComponent<Animation>();
        }
        menu.rateWindow = Obj("RateWindow", null, false);
        Button("RateButton", menu.rateWindow, menu.RateButton);
        for (int stage = 0; stage < 3; stage++)
        {
            // The copy is needed because a for-loop variable is one variable shared by every
            // lambda; without it each button would call LoadStage(3), the value left after the
            // loop ends.
            int number = stage;
            Button("Stage" + stage + "Button", null, () => menu.LoadStage(number));
        }
        Button("FetchInterstitialButton", null, menu.FetchInterstitial);
        Button("ShowInterstitialButton", null, menu.ShowInterstitial);
        Button("TestSuiteButton", null, menu.ShowMediationTestSuite);
        Button("FetchRewardedButton", null, menu.FetchRewarded);
        Button("ShowRewardedButton", null, menu.ShowRewarded);
    }

    /// <summary>The level result canvas, starRank and timePassed as the inspector sets them.</summary>
    static void LevelResult()
    {
        prefabs.Clear();
        GameCanvasController canvas = Add<GameCanvasController>("GameCanvas");
        canvas.Artefacts = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            canvas.Artefacts[i] = Add<Image>("CoinIcon" + i, canvas);
            // The coin icons start disabled, so show lists them with "(hidden)" until a script
            // enables them.
            canvas.Artefacts[i].enabled = false;
        }
        canvas.LevelText = Text("LevelText", canvas);
        canvas.TimeText = Text("TimeText", canvas);
        canvas.BestText = Text("BestText", canvas);
        canvas.StarRanks = Sprites("starRank", 4);
        canvas.Star = Add<Image>("Star", canvas);
        canvas.StarEffect = Add<Image>("StarEffect", canvas);
        canvas.starRank = 1;
        canvas.timePassed = 125;
        canvas.NextButton = Button("NextButton", canvas);
        canvas.VictorySound = Sound("VictorySound");
        canvas.DefeatSound = Sound("DefeatSound");
    }

    static void RemoteData()
    {
        prefabs.Clear();
        // The remote-config readout is one component writing to one text, RemoteText.
        Add<FirebaseRemoteData>("RemoteData").DebugText = Text("RemoteText");
    }

    /// <summary>An edit-mode scene: only [ExecuteInEditMode] scripts run; the editor's buttons are calls.</summary>
    static void LevelEditorScene()
    {
        // isPlaying is cleared before anything is built, so the scene's scripts see edit mode from
        // their first call.
        Application.isPlaying = false;
        prefabs.Clear();
        GameObject editor = Obj("Editor");
        LevelEditor levelEditor = editor.AddComponent<LevelEditor>();
        levelEditor.versionNumber = 1;
        FirebaseDataManager data = editor.AddComponent<FirebaseDataManager>();
        data.levelReference = editor.AddComponent<mazeManager>();
        // The editor object carries LevelEditor, a data manager and its own mazeManager, whose
        // prefabs are built with editor set, so each piece gets an EditorModeScript.
        MazePrefabs(data.levelReference, true);

        GameObject builder = Obj("LevelController");
        LevelController controller = builder.AddComponent<LevelController>();
        mazeManager builderMaze = builder.AddComponent<mazeManager>();
        // The LevelController's own mazeManager and the controller reuse the editor's prefab
        // objects, so both build from one set of pieces.
        builderMaze.wallObj = data.levelReference.wallObj;
        builderMaze.floorObj = data.levelReference.floorObj;
        controller.lockObj = data.levelReference.lockObj;
        controller.keyObj = data.levelReference.keyObj;
        controller.energyObj = data.levelReference.energyObj;
        controller.artefactObj = data.levelReference.artefactObj;
        controller.arrowObj = data.levelReference.arrowObj;
        controller.obstacleObj = data.levelReference.obstacleObj;
        // A small test level: one lock at (3, 0, 3) turned 90, one key, one coin, and no energy,
        // arrows or obstacles. Each rotation array matches its position array in length, since
        // mazeManager reads a piece's rotation at its position's index.
        controller.lvlData = new LevelData
        {
            LP = new[] { new Vector3(3, 0, 3) }, LR = new[] { 90 }, KP = new[] { new Vector3(1, 0, 1) }, EP = new Vector3[0],
            CP = new[] { new Vector3(5, 0, 5) }, AP = new Vector3[0], AR = new int[0], OP = new Vector3[0], OR = new int[0]
        };
        controller.sizeX = 9;
        controller.sizeZ = 11;
        controller.seed = 7;
        LevelControllerHelper helper = builder.AddComponent<LevelControllerHelper>();
        helper.lvlController = controller;
        helper.jsonTest = data;
        // A bare LevelEngine object is enough for mazeManager, which finds it by the name
        // LevelEngine to set its time limit.
        Obj("LevelEngine").AddComponent<LevelEngine>();
    }
}
