/*
 * Scene-level tests for the stage menus, the result panel, the remote-config readout and the level
 * editor. Most of them run a Player script and split its output on the "> scene" or "> map"
 * markers, so each piece holds what one step showed. The last test bypasses the Player: it points
 * the data folder at a fresh Player's folder, registers and loads the scene, and steps the engine
 * by hand before it reads objects and controller fields.
 */
using System.Text.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Jobs 20 to 25: the stage menus, the result panel, the remote-config readout and the level editor.</summary>
public class SceneTests
{
    [Fact]
    public void StageMenuTakesItsStageFromTheSceneNameAndLoadsLevelsAndStages()
    {
        // Playing level 4 makes it the level whose best time the result panel reads.
        string output = new Player().Saved("{\"currentLevel\":4,\"BestTime2-4\":75}").Play("wait 2.1", "click PlayButton0", "wait 2",
            "scene Home2", "frames 1", "show", "call MenuLevelsSystem.MenuLevelsSystem.LoadLevel 1", "call MenuLevelsSystem.MenuLevelsSystem.LoadLevel 3",
            "frames 1", "show", "click Level0", "frames 2", "show", "scene Home2", "click Stage1Button", "frames 2", "show", "click ShowRewardedButton", "call MenuLevelsSystem.MenuLevelsSystem.RateButton", "prefs");
        // Skip(1) drops the text before the first scene load, so each entry starts with the name
        // of a loaded scene.
        string[] screens = output.Split("> scene").Skip(1).ToArray();
        Assert.Contains("image Level0: levelStatus0\n", screens[1]);
        Assert.Contains("anim Level0: default", screens[1]);
        Assert.StartsWith(" Home2", screens[2]);
        // The stored best time of 75 seconds for stage 2, level 4 is shown as minutes and seconds,
        // 01:15.
        Assert.Contains("text BestText: BEST TIME : 01:15", screens[3]);
        Assert.Contains("Heyzap: video Show", output);
        Assert.StartsWith(" Home1", screens[5]);
        Assert.Contains("Heyzap: incentivized Show", output);
        Assert.Contains("OpenURL market://", output);
        Assert.Contains("BestTime1-0 = 10", output);
    }

    [Fact]
    public void ResultPanelShowsTheRunAndLocksNextAtRankThree()
    {
        string output = new Player().Play("scene 1-1", "frames 1", "show");
        Assert.Contains("text LevelText: LEVEL 1-1\ntext TimeText: 02:05\ntext BestText: BEST TIME : 00:00", output);
        Assert.Contains("image Star: starRank1\nimage StarEffect:  (hidden)\nbutton NextButton: on", output);
        Assert.Contains("sound VictorySound: playing", output);

        // Setting starRank to 3 turns the run into a defeat: Next is locked, and only the defeat
        // sound plays.
        string failed = new Player().Play("scene 1-1", "set GameCanvas.GameCanvasController.starRank 3", "frames 1", "show");
        Assert.Contains("button NextButton: off", failed);
        Assert.Contains("sound DefeatSound: playing", failed);
        Assert.DoesNotContain("VictorySound", failed);
    }

    [Fact]
    public void RemoteReadoutShowsTheFetchedRateFirstTimeOrTheDefault()
    {
        Player player = new Player();
        // Assigning the result of File points the fetch at that file. The rate is stored as a JSON
        // string and still shows as plain 5.
        player.RemoteConfig = player.File("config.json", "{\"rate_first_time\":\"5\"}");
        Assert.Contains("text RemoteText: 5", player.Play("scene RemoteData", "frames 2", "show"));

        // A failed fetch leaves the default.
        player.RemoteConfig = "";
        // The trailing newline makes the match exact, so a readout such as 10 would not pass.
        Assert.Contains("text RemoteText: 1\n", player.Play("scene RemoteData", "frames 2", "show"));
    }

    [Fact]
    public void LevelEditorLoadsEditsSavesAndClearsLevels()
    {
        Player player = new Player();
        // The bundled levels file is copied into the player's data folder under the name that
        // LoadLevelsFromJson reads.
        player.File("LevelsRes1.json", System.IO.File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "LevelsRes.json")));
        string output = player.Play("scene LevelEditor", "call Editor.LevelEditor.LoadLevelsFromJson", "set Editor.LevelEditor.editorLevel 3",
            "call Editor.LevelEditor.LoadLevelFromAllLevels", "place Key 5.3 0 4.8", "place Obstacle 7.2 0 6.9", "frames 1", "call Editor.LevelEditor.SaveLevelToAllLevels",
            "set Editor.LevelEditor.versionNumber 2", "call Editor.LevelEditor.SaveLevelsToJson", "call Editor.LevelEditor.ClearObjects", "map",
            "call Editor.LevelEditor.ClearScene", "map", "call Editor.LevelEditor.ResetAllLevels", "prefs",
            "call Editor.LevelEditor.LoadLevelsFromJson", "call Editor.LevelEditor.LoadLevelFromAllLevels", "map", "call Editor.LevelEditor.ClearScene", "map");
        // Maps come in order: after ClearObjects the walls remain, after ClearScene nothing
        // remains, and after the reload the saved key and obstacle are back in level 3.
        string[] maps = output.Split("> map").Skip(1).ToArray();
        Assert.Contains("#...#.#.#", maps[0]);
        Assert.Contains("#.......#", maps[0]);
        Assert.Contains("empty", maps[1]);
        Assert.Contains("#L.A#K#.#", maps[2]);
        Assert.Contains("#......O#", maps[2]);
        Assert.Contains("empty", maps[3]);
        // After ResetAllLevels the prefs dump prints nothing before the next call.
        Assert.Contains("> prefs\n\n> called", output);

        // versionNumber 2 chooses both the file name and the version field it writes. Level 3's KP
        // array holds the two keys.
        string firebase = System.IO.File.ReadAllText(Path.Combine(player.Data, "LevelsFirebase2.json"));
        JsonElement levels = JsonDocument.Parse(firebase).RootElement.GetProperty("V0");
        Assert.Equal(2, levels.GetProperty("version").GetInt32());
        Assert.Equal(2, levels.GetProperty("allLevels")[3].GetProperty("KP").GetArrayLength());
    }

    [Fact]
    public void LevelBuilderSpawnsItsLevelRecordsPlacedPiecesAndClears()
    {
        // The scene reads its data folder from this variable, so each run starts from a fresh
        // Player's empty folder.
        Environment.SetEnvironmentVariable("MAZE_DATA_DIR", new Player().Data);
        Scenes.Register();
        SceneManager.LoadScene("LevelEditor");
        // One frame must pass before the LevelController and its components can be found.
        Engine.Step();
        GameObject builder = GameObject.Find("LevelController");
        LevelControllerHelper helper = builder.GetComponent<LevelControllerHelper>();
        LevelController controller = builder.GetComponent<LevelController>();
        PlayerPrefs.SetInt("currentLevel", 4);
        // Recreate rebuilds the level and keeps currentLevel at 4.
        Engine.Run(helper.Recreate);
        Assert.Equal(4, PlayerPrefs.GetInt("currentLevel"));
        Assert.Contains(GameObject.FindGameObjectsWithTag("mazeElement"), o => o.transform.position == new Vector3(8, 0, 10));
        Assert.Equal(new Vector3(3, 0, 3), GameObject.FindGameObjectsWithTag("Lock").Single().transform.position);
        Assert.Equal(20, GameObject.Find("LevelEngine").GetComponent<LevelEngine>().timeLimit);

        // The key placed at (7.2, 0, 6.9) is recorded as (7, 0, 7) after UpdateAll, next to the
        // level's own key at (1, 0, 1).
        Engine.Run(() => UnityEngine.Object.Instantiate(controller.keyObj).transform.position = new Vector3(7.2f, 0, 6.9f));
        Engine.Run(() => UnityEngine.Object.Instantiate(controller.obstacleObj).transform.position = new Vector3(3.4f, 0, 6.6f));
        // A frame runs between placing the pieces and UpdateAll.
        Engine.Step();
        Engine.Run(helper.UpdateAll);
        Assert.Equal(90, controller.locksData.Single().orientation);
        Assert.Equal(new[] { new Vector3(1, 0, 1), new Vector3(7, 0, 7) }, controller.keyData.Select(k => k.position));
        Assert.Single(controller.artefactData);

        // Clear removes every tagged maze piece, key and obstacle, and the cloned floor as well.
        Engine.Run(helper.Clear);
        Assert.Empty(GameObject.FindGameObjectsWithTag("mazeElement"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Key"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Obstacle"));
        Assert.Null(GameObject.Find("Floor(Clone)"));
    }
}
