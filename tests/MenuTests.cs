using System.IO;
using System.Linq;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The main menu and level select: three worlds of three levels, one page each.
/// </summary>
public class MenuTests : GameTest
{
    static Rewired.Player Input { get { return ReInput.players.GetPlayer(0); } }

    static void Press(string action, ControllerType device = ControllerType.Joystick)
    {
        Input.SetButton(action, true, device);
        Application.Step(1f / 60f);
        Input.SetButton(action, false, device);
        Application.Step(1f / 60f);
    }

    /// <summary>Presses the amulets of the code's digits, one after another.</summary>
    static void Enter(string code, float pause = 0f)
    {
        foreach (char amulet in code)
        {
            Press("Amulet" + amulet);
            Run(pause);
        }
    }

    static bool Played(string sound)
    {
        return FMODUnity.RuntimeManager.CreatedInstances.Any(e => e.path == sound && e.isStarted);
    }

    static LevelButton Level(MainMenuManager menu, int world, int level)
    {
        return menu.pageContainer.GetChild(world - 1).GetComponent<Page>().LevelButtons[level - 1];
    }

    [Fact]
    public void J10_MenuStatesFollowHandlersAndRewiredActionsAndUICancelGoesBack()
    {
        MainMenuManager menu = TestMenu.Build();
        Animator anim = menu.Part<Animator>("anim");
        Run(1f);
        Assert.Equal(menu.Part<Selectable>("mainMenuHighlightButton").gameObject, EventSystem.current.currentSelectedGameObject);

        menu.SwitchMenuState((int)MainMenuManager.MenuStates.SettingsMain);
        Assert.True(anim.GetBool("Settings"));
        Assert.Equal(FontStyles.Underline | FontStyles.Bold, menu.Part<TextMeshProUGUI>("SettingsMainText").fontStyle);
        Press("UITabRight");
        Assert.Equal(MainMenuManager.MenuStates.SettingsGame, menu.MenuState);
        Assert.True(menu.Part<GameObject>("SettingsGameTab").activeSelf);
        Assert.False(menu.Part<GameObject>("SettingsMainTab").activeSelf);
        Assert.Equal(FontStyles.Normal, menu.Part<TextMeshProUGUI>("SettingsMainText").fontStyle);

        Press("UICancel");
        Assert.Equal(MainMenuManager.MenuStates.MainMenu, menu.MenuState);
        Assert.False(anim.GetBool("Settings"));
        Assert.True(Played("event:/SFX/UI/Back"));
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
    public void AWrongOrLateAmuletCodeUnlocksNothing()
    {
        MainMenuManager menu = TestMenu.Build();
        Run(1f);

        Enter("1232");
        Run(1f);
        Enter(TestMenu.LevelsCode, 0.6f);
        Run(1f);

        Assert.True(Played("event:/SFX/UI/Amulet"));
        Assert.False(Played("event:/SFX/UI/Unlock"));
        Assert.True(Level(menu, 1, 2).anim.GetBool("Locked"));
        Assert.False(File.Exists(Path.Combine(dataPath, "SavedProgress.dat")));
    }

    [Fact]
    public void QuitIsRefusedInExhibitorMode()
    {
        MainMenuManager menu = TestMenu.Build(() => BootScene.SetField(GameManager.Instance, "gameMode", GameManager.GameModes.Exhibitor));
        bool quit = false;
        Application.quitting += () => quit = true;

        menu.QuitButtonPressed();

        Assert.False(quit);
    }
}
