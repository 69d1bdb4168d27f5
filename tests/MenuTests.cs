/*
 * Drives the main menu and level select through a MainMenuManager built by TestMenu, pressing
 * named input actions and stepping frames. It checks menu states, animator flags, the selected
 * object, sounds and the scenes that load. SaveProgress writes a save and restarts, so tests that
 * call it build the menu from saved data. GateWorldThree is handed to TestMenu.Build as its setup
 * callback. Enter types amulet codes one action per digit, and dataPath holds the save files some
 * tests read or check for.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The main menu and level select: three worlds of four levels, one page each.
/// </summary>
public class MenuTests : GameTest
{
    /// <summary>Presses the amulets of the code's digits, one after another.</summary>
    static void Enter(string code, float pause = 0f)
    {
        // Each character becomes an action name, so "1232" presses Amulet1, Amulet2, Amulet3 and
        // Amulet2; pause runs between presses, and the late-code test shows a 0.6 s pause is too
        // slow.
        foreach (char amulet in code)
        {
            Press("Amulet" + amulet);
            Run(pause);
        }
    }

    static bool Played(string sound)
    {
        return TestLevel.Played(sound) > 0;
    }

    static LevelButton Level(MainMenuManager menu, int world, int level)
    {
        // world and level are 1-based: world 2 level 2 is page child 1, button 1.
        return menu.pageContainer.GetChild(world - 1).GetComponent<Page>().LevelButtons[level - 1];
    }

    /// <summary>A first run that saves progress: world 1 complete with one coin, world 2 level 1
    /// complete and level 2 at checkpoint 2 with its best time and moves, last opened.</summary>
    void SaveProgress()
    {
        // The managers are brought up directly so progress can be set without a menu.
        BootScene.Managers();
        LevelManager levelManager = LevelManager.Instance;
        foreach (LevelManager.Level done in levelManager.WorldList[0].LevelList)
            done.complete = true;
        levelManager.WorldList[0].LevelList[0].collectablesFound[0] = true;
        levelManager.WorldList[1].LevelList[0].complete = true;
        LevelManager.Level level = levelManager.WorldList[1].LevelList[1];
        level.CheckpointReached = 2;
        level.bestTime[0] = 65f;
        level.bestMoveCount[0] = 12;
        levelManager.LastWorldOpened = 2;
        levelManager.LastLevelOpened = 2;
        // SaveData writes the progress and Restart begins a fresh run, so the next menu reads it
        // back from the save.
        levelManager.SaveData();
        Restart();
    }

    /// <summary>World 3's first level opens with two coins (a field of the boot scene's LevelManager).</summary>
    static void GateWorldThree()
    {
        // The indexes are 0-based here, so this is world 3's first level.
        LevelManager.Level gated = LevelManager.Instance.WorldList[2].LevelList[0];
        gated.requiresCoins = true;
        gated.coinsRequired = 2;
    }

    [Fact]
    public void MenuStatesFollowHandlersAndRewiredActionsAndUICancelGoesBack()
    {
        MainMenuManager menu = TestMenu.Build();
        Animator anim = menu.Part<Animator>("anim");
        Run(1f);
        // After a second, the main menu's highlight button is the selected object.
        Assert.Equal(menu.Part<Selectable>("mainMenuHighlightButton").gameObject, EventSystem.current.currentSelectedGameObject);

        menu.SwitchMenuState((int)MainMenuManager.MenuStates.SettingsMain);
        Assert.True(anim.GetBool("Settings"));
        Assert.Equal(FontStyles.Underline | FontStyles.Bold, menu.Part<TextMeshProUGUI>("SettingsMainText").fontStyle);
        // UITabRight moves from the main settings tab to the game tab, and the tab objects and the
        // underline-bold style follow.
        Press("UITabRight");
        Assert.Equal(MainMenuManager.MenuStates.SettingsGame, menu.MenuState);
        Assert.True(menu.Part<GameObject>("SettingsGameTab").activeSelf);
        Assert.False(menu.Part<GameObject>("SettingsMainTab").activeSelf);
        Assert.Equal(FontStyles.Normal, menu.Part<TextMeshProUGUI>("SettingsMainText").fontStyle);

        Press("UICancel");
        Assert.Equal(MainMenuManager.MenuStates.MainMenu, menu.MenuState);
        Assert.False(anim.GetBool("Settings"));
        Assert.True(Played("event:/SFX/UI/Back"));
        // 1.1 s after going back, the selection returns to the settings button.
        Run(1.1f);
        Assert.Equal(menu.Part<Button>("settingsButton").gameObject, EventSystem.current.currentSelectedGameObject);

        menu.SwitchMenuState((int)MainMenuManager.MenuStates.LevelSelect);
        Assert.True(anim.GetBool("Levels"));
        Press("UICancel");
        Assert.False(anim.GetBool("Levels"));

        Press("Quit");
        Assert.Equal(MainMenuManager.MenuStates.Quit, menu.MenuState);
        Assert.True(anim.GetBool("Quit"));
        bool quit = false;
        Application.quitting += () => quit = true;
        menu.QuitButtonPressed();
        Assert.True(quit);
    }

    [Fact]
    public void TheMenuShowsSavedProgressAndAChosenLevelLoadsItsScene()
    {
        SaveProgress();
        MainMenuManager menu = TestMenu.Build();

        Assert.Equal(3, menu.pageContainer.childCount);
        // LastWorldOpened 2 makes page 2 (child 1) current, with both arrows shown and level 2
        // selected.
        Assert.Equal(menu.pageContainer.GetChild(1).GetComponent<Page>(), menu.currentPage);
        Assert.True(menu.Part<GameObject>("LeftArrow").activeSelf);
        Assert.True(menu.Part<GameObject>("RightArrow").activeSelf);
        LevelButton last = Level(menu, 2, 2);
        Assert.Equal(last, menu.currentPage.selectedButton);
        Assert.True(last.anim.GetBool("Selected"));
        // The 65 s best time shows as minutes and seconds, 01:05, and the 12 moves show as they
        // are.
        Assert.Equal("01:05", menu.Part<TextMeshProUGUI>("BestTime").text);
        Assert.Equal("12", menu.Part<TextMeshProUGUI>("BestMoveCount").text);
        Assert.False(last.anim.GetBool("Locked"));
        Assert.True(Level(menu, 2, 3).anim.GetBool("Locked"));
        Assert.False(Level(menu, 3, 1).anim.GetBool("Locked"));
        Assert.True(Level(menu, 3, 2).anim.GetBool("Locked"));

        menu.SwitchMenuState((int)MainMenuManager.MenuStates.LevelSelect);
        // On page 1 the left arrow hides, and on page 3 the right arrow does.
        Press("UITabLeft");
        Assert.Equal(menu.pageContainer.GetChild(0).GetComponent<Page>(), menu.currentPage);
        Assert.False(menu.Part<GameObject>("LeftArrow").activeSelf);
        menu.Part<Transform>("pageButtonContainer").GetChild(2).GetComponent<PageButton>().SwitchPage();
        Assert.Equal(menu.pageContainer.GetChild(2).GetComponent<Page>(), menu.currentPage);
        Assert.False(menu.Part<GameObject>("RightArrow").activeSelf);

        // Selecting world 3 level 1 records it as loaded and last opened and fades out; the
        // LevelManager scene is still active at 0.5 s, and Level3_1 has loaded by 0.7 s.
        Level(menu, 3, 1).LevelSelected();
        Assert.Equal(3, GameManager.Instance.loadedWorld);
        Assert.Equal(1, GameManager.Instance.loadedLevel);
        Assert.Equal(0, GameManager.Instance.CurrentCheckpoint);
        Assert.Equal(3, LevelManager.Instance.LastWorldOpened);
        Assert.Equal(1, LevelManager.Instance.LastLevelOpened);
        Assert.True(InputHelper.Instance.FadeAnimator.GetBool("FadeOutQuick"));
        Run(0.5f);
        Assert.Equal("LevelManager", ActiveScene);
        Run(0.2f);
        Assert.Equal("Level3_1", ActiveScene);
    }

    [Fact]
    public void ALevelWithProgressOffersItsCheckpointsAndContinuesFromTheChosenOne()
    {
        SaveProgress();
        MainMenuManager menu = TestMenu.Build();
        menu.SwitchMenuState((int)MainMenuManager.MenuStates.LevelSelect);
        LevelButton level = Level(menu, 2, 2);

        // A level with a checkpoint reached offers Continue instead of loading. Button 1 stands
        // for checkpoint 2, so it is selected and interactable, while button 2 is not.
        level.LevelSelected();
        Assert.Equal(MainMenuManager.MenuStates.LevelSelected, menu.MenuState);
        Assert.True(level.anim.GetBool("Continue"));
        Button[] checkpoints = level.Part<Button[]>("checkpointButtons");
        Assert.Equal(checkpoints[1].gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.True(checkpoints[1].interactable);
        Assert.False(checkpoints[2].interactable);

        checkpoints[1].GetComponent<LevelCheckpointButton>().LoadLevelFromCheckpoint();
        Assert.Equal(2, GameManager.Instance.CurrentCheckpoint);
        Run(0.7f);
        Assert.Equal("Level2_2", ActiveScene);
    }

    [Fact]
    public void ACoinGatedLevelStaysLockedWithoutEnoughCoins()
    {
        SaveProgress();
        // With world 1's one coin found, "1/2" shows one of the two coins needed.
        MainMenuManager menu = TestMenu.Build(GateWorldThree);
        LevelButton level = Level(menu, 3, 1);
        Assert.True(level.anim.GetBool("NeedCoins"));
        Assert.Equal("1/2", level.CoinsText.text);

        menu.SwitchMenuState((int)MainMenuManager.MenuStates.LevelSelect);
        // Selecting the level plays the locked sound, keeps level select open and loads no scene.
        level.LevelSelected();
        Assert.True(Played("event:/SFX/UI/Locked"));
        Run(1f);
        Assert.Equal(MainMenuManager.MenuStates.LevelSelect, menu.MenuState);
        Assert.Equal("LevelManager", ActiveScene);
    }

    [Fact]
    public void PlayingWorldOneFromItsStartLoadsTheIntro()
    {
        MainMenuManager menu = TestMenu.Build();
        // Playing world 1 from level 1, checkpoint 0, loads the Intro scene rather than the level.
        menu.PlayButtonPressed(1);
        Assert.Equal(1, GameManager.Instance.loadedWorld);
        Assert.Equal(1, GameManager.Instance.loadedLevel);
        Assert.Equal(0, GameManager.Instance.CurrentCheckpoint);
        Run(0.7f);
        Assert.Equal("Intro", ActiveScene);
    }

    [Fact]
    public void AnAmuletCodeUnlocksAllLevelsOrAllCoinsAndSavesThem()
    {
        MainMenuManager menu = TestMenu.Build(GateWorldThree);
        Run(1f);
        Assert.True(Level(menu, 1, 2).anim.GetBool("Locked"));
        Assert.True(Level(menu, 3, 1).anim.GetBool("NeedCoins"));

        // LevelsCode clears the Locked flags and CoinsCode the NeedCoins flags as soon as they are
        // entered; the unlock sound follows within 0.6 s.
        Enter(TestMenu.LevelsCode);
        Assert.False(Level(menu, 1, 2).anim.GetBool("Locked"));
        Enter(TestMenu.CoinsCode);
        Assert.False(Level(menu, 3, 1).anim.GetBool("NeedCoins"));
        Run(0.6f);
        Assert.True(Played("event:/SFX/UI/Unlock"));

        // The next menu load counts the coins found
        menu = TestMenu.Load();
        // 12 matches the first coin of each of the twelve levels, which the saved data checked
        // after the restart confirms.
        Assert.Equal(12, LevelManager.Instance.CollectablesFound);
        Assert.False(Level(menu, 3, 1).anim.GetBool("NeedCoins"));

        // After a restart, the saved data shows world 1 complete and every level's first coin
        // found.
        Restart();
        BootScene.Managers();
        Assert.True(LevelManager.Instance.WorldList[0].Complete);
        Assert.True(LevelManager.Instance.WorldList.All(w => w.LevelList.All(l => l.collectablesFound[0])));
    }

    [Fact]
    public void AWrongOrLateAmuletCodeUnlocksNothing()
    {
        MainMenuManager menu = TestMenu.Build();
        Run(1f);

        // A wrong code, then the right code with 0.6 s between amulets.
        Enter("1232");
        Run(1f);
        Enter(TestMenu.LevelsCode, 0.6f);
        Run(1f);

        Assert.True(Played("event:/SFX/UI/Amulet"));
        Assert.False(Played("event:/SFX/UI/Unlock"));
        Assert.True(Level(menu, 1, 2).anim.GetBool("Locked"));
        // Nothing was saved: the progress file was never written.
        Assert.False(File.Exists(Path.Combine(dataPath, "SavedProgress.dat")));
    }

    [Fact]
    public void QuitIsRefusedInExhibitorMode()
    {
        // Exhibitor mode is set on GameManager through SetField before the menu is built.
        MainMenuManager menu = TestMenu.Build(() => BootScene.SetField(GameManager.Instance, "gameMode", GameManager.GameModes.Exhibitor));
        bool quit = false;
        Application.quitting += () => quit = true;

        menu.QuitButtonPressed();

        Assert.False(quit);
    }
}
