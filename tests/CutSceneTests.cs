/*
 * Checks the cut-scene scenes after a normal boot: the intro's scrub and door, the outro's victory
 * and credits, the win screen's two exits and the gold scene. Part builds each scene's objects
 * when that scene loads and stores them in fields the tests read. Clip events are sent by name
 * with SendMessage, and every scene change is followed by a short Run so the load and fade have
 * happened before the assertions.
 */
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The cut-scenes, each loaded after the game has booted; their clip events are sent on the animated
/// object as the clip would. The scenes' parts: Intro and Outro on their animated roots (the intro's
/// Parallax on a child), Gold, and WinScreen with its two buttons.
/// </summary>
public class CutSceneTests : GameTest
{
    Intro intro;
    Outro outro;
    Gold gold;
    WinScreen winScreen;
    GameObject victorySound;

    /// <summary>
    /// Part is handed to AddScenes before scene 0 loads. After half a second of boot the named
    /// scene is loaded and given half a second more.
    /// </summary>
    void Play(string scene)
    {
        BootScene.AddScenes(Part);
        SceneManager.LoadScene(0);
        Run(0.5f);
        SceneManager.LoadScene(scene);
        Run(0.5f);
    }

    void Part(string scene)
    {
        if (scene == "Intro")
        {
            var root = new GameObject("Intro");
            intro = root.AddComponent<Intro>();
            intro.masterAnimator = root.AddComponent<Animator>();
            BootScene.SetField(intro, "swellSound", "event:/SFX/Intro/Swell");
            BootScene.Child(root, "Parallax").AddComponent<Parallax>().intro = intro;
        }
        else if (scene == "Outro")
        {
            var root = new GameObject("Outro");
            outro = root.AddComponent<Outro>();
            outro.masterAnimator = root.AddComponent<Animator>();
            outro.glowAnimator = BootScene.Child(root, "Glow").AddComponent<Animator>();
            victorySound = BootScene.Child(root, "VictorySound");
            // The victory sound object starts switched off; StartVictory is expected to switch it
            // on.
            victorySound.SetActive(false);
            BootScene.SetField(outro, "victorySound", victorySound);
            BootScene.SetField(outro, "boomSound", "event:/SFX/Outro/Boom");
            BootScene.SetField(outro, "whoa", "event:/SFX/Outro/Whoa");
        }
        else if (scene == "Gold")
            gold = new GameObject("Gold").AddComponent<Gold>();
        else if (scene == "WinScreen")
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            // Created inactive so both buttons are assigned before its start-up code runs. The
            // EventSystem above lets it select a button.
            winScreen = BootScene.Inactive<WinScreen>("WinScreen");
            winScreen.mainMenuButton = BootScene.Child(winScreen.gameObject, "MainMenu").AddComponent<Button>();
            winScreen.continueButton = BootScene.Child(winScreen.gameObject, "Continue").AddComponent<Button>();
            BootScene.Wake(winScreen);
        }
    }

    [Fact]
    public void TheIntroScrubbedToItsEndOpensTheDoorAndItsEventsLoadLevel1_1()
    {
        Play("Intro");
        Rewired.Player input = ReInput.players.GetPlayer(0);
        Animator scene = intro.masterAnimator;

        // Scrolling down advances the intro's time parameter. After 1 s it lies between 0.05 and
        // 0.5, and after 13 s it has stopped at 1, its end.
        input.SetAxis("MouseWheel", -1f, ControllerType.Mouse);
        Run(1f);
        float scrubbed = scene.GetFloat("time");
        Run(12f);
        input.SetAxis("MouseWheel", 0f, ControllerType.Mouse);
        Run(1f);
        Assert.InRange(scrubbed, 0.05f, 0.5f);
        Assert.Equal(1f, scene.GetFloat("time"));

        // Pressing submit at the end opens the door within a single frame.
        input.SetButton("UISubmit", true, ControllerType.Joystick);
        Application.Step(1f / 60f);
        Assert.True(scene.GetBool("Open"));

        // Together these three events must set the fade, start the swell sound and load Level1_1
        // at world 1, level 1, checkpoint 0.
        foreach (string clipEvent in new[] { "ProgressMusic", "ToggleFade", "LoadLevel" })
            intro.gameObject.SendMessage(clipEvent);
        Run(0.1f);
        Assert.True(InputHelper.Instance.FadeAnimator.GetBool("FadeOut"));
        Assert.Contains(FMODUnity.RuntimeManager.CreatedInstances, e => e.path == "event:/SFX/Intro/Swell" && e.isStarted);
        Assert.Equal("Level1_1", ActiveScene);
        Assert.Equal((1, 1, 0), (GameManager.Instance.loadedWorld, GameManager.Instance.loadedLevel, GameManager.Instance.CurrentCheckpoint));
    }

    [Fact]
    public void TheOutrosVictoryUnlocksAchievement9AndItsCreditsLoadTheWinScreenForWorld2()
    {
        Play("Outro");
        outro.gameObject.SendMessage("StartVictory");
        Assert.True(victorySound.activeSelf);
        // Achievement 9 reaches Steam about two seconds after the victory starts: not at 1.9 s,
        // but by 2.1 s.
        Run(1.9f);
        Assert.False(OnSteam("achievement_09"));
        Run(0.2f);
        Assert.True(OnSteam("achievement_09"));

        outro.gameObject.SendMessage("ToggleFade");
        outro.gameObject.SendMessage("LoadCredits");
        Run(0.1f);
        Assert.True(InputHelper.Instance.FadeAnimator.GetBool("FadeOut"));
        Assert.Equal("WinScreen", ActiveScene);
        // The credits put GameManager on world 2, level 1, checkpoint 0 before the win screen
        // shows.
        Assert.Equal((2, 1, 0), (GameManager.Instance.loadedWorld, GameManager.Instance.loadedLevel, GameManager.Instance.CurrentCheckpoint));
    }

    /// <summary>The outro's credits event loads the win screen; world 2 level 1 asks for the given coins.</summary>
    void ToWinScreen(int coinsRequired)
    {
        Play("Outro");
        // Set before LoadCredits so the win screen reads it when it opens.
        LevelManager.Instance.WorldList[1].LevelList[0].coinsRequired = coinsRequired;
        outro.gameObject.SendMessage("LoadCredits");
        Run(0.1f);
    }

    [Fact]
    public void WithoutEnoughCoinsTheWinScreenOffersOnlyTheMainMenu()
    {
        // A requirement of 1 hides Continue and selects Main Menu. LoadMenu then returns to the
        // LevelManager scene within 1.1 s.
        ToWinScreen(1);
        Assert.True(winScreen.mainMenuButton.gameObject.activeSelf);
        Assert.False(winScreen.continueButton.gameObject.activeSelf);
        Assert.Equal(winScreen.mainMenuButton.gameObject, EventSystem.current.currentSelectedGameObject);

        winScreen.LoadMenu();
        Run(1.1f);
        Assert.Equal("LevelManager", ActiveScene);
    }

    [Fact]
    public void WithEnoughCoinsTheWinScreensContinueStartsWorld2Level1FromItsFirstCheckpoint()
    {
        ToWinScreen(0);
        // World 2 level 1 was played to its second checkpoint before.
        LevelManager.Instance.WorldList[1].LevelList[0].CheckpointReached = 2;
        Assert.False(winScreen.mainMenuButton.gameObject.activeSelf);
        Assert.True(winScreen.continueButton.gameObject.activeSelf);

        // Continue loads Level2_1 and saves world 2, level 1 as the last opened. It also resets
        // that level's checkpoint from 2 to 0, which the restart below reads back.
        winScreen.LoadBonusContent();
        Run(1.1f);
        Assert.Equal("Level2_1", ActiveScene);

        Restart();
        BootScene.Managers();
        Assert.Equal((2, 1), (LevelManager.Instance.LastWorldOpened, LevelManager.Instance.LastLevelOpened));
        Assert.Equal(0, LevelManager.Instance.WorldList[1].LevelList[0].CheckpointReached);
    }

    [Fact]
    public void FindingTheGoldUnlocksAchievement11AndItsFadeReturnsToSceneOne()
    {
        Play("Gold");
        // FoundGold grants achievement 11. The fade event then returns to the LevelManager scene
        // within 1.6 s, with GameManager on world 1, level 1, checkpoint 0.
        gold.gameObject.SendMessage("FoundGold");
        gold.gameObject.SendMessage("ToggleFade");
        Run(1.6f);

        Assert.True(OnSteam("achievement_11"));
        Assert.Equal("LevelManager", ActiveScene);
        Assert.Equal((1, 1, 0), (GameManager.Instance.loadedWorld, GameManager.Instance.loadedLevel, GameManager.Instance.CurrentCheckpoint));
    }
}
