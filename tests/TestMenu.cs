using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The main menu (scene 1) built in code the way its scene would hold it: the boot scene's managers
/// with InputHelper, each world's level-button prefab, and, whenever scene 1 loads through the scene
/// list, its ResetManager, EventSystem and MainMenuManager with every part its handlers use.
/// </summary>
public static class TestMenu
{
    public const string LevelsCode = "1231", CoinsCode = "3213";
    static MainMenuManager loaded;

    /// <summary>Boot managers, then scene 1; setup may set the managers' scene fields first.</summary>
    public static MainMenuManager Build(Action setup = null)
    {
        BootScene.AddScenes(scene => { if (scene == "LevelManager") loaded = Scene(); });
        BootScene.Managers();
        UnityEngine.Object.Instantiate(BootScene.InputManagerPrefab());
        // Prefabs are assets: they outlive every scene
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(prefabs);
        GameObject levelButton = LevelButtonPrefab(prefabs.transform);
        foreach (LevelManager.World world in LevelManager.Instance.WorldList)
            world.levelButton = levelButton;
        setup?.Invoke();
        return Load();
    }

    /// <summary>Loads scene 1 (at the end of a frame) and runs its first frame.</summary>
    public static MainMenuManager Load()
    {
        SceneManager.LoadScene(1);
        Application.Step(1f / 60f);
        Application.Step(1f / 60f);
        return loaded;
    }

    static MainMenuManager Scene()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        ResetManager resetManager = BootScene.Inactive<ResetManager>("ResetManager");
        BootScene.SetField(resetManager, "gameState", GameManager.GameStates.MainMenu);
        resetManager.InputManager = BootScene.InputManagerPrefab();
        BootScene.Wake(resetManager);

        MainMenuManager menu = BootScene.Inactive<MainMenuManager>("MainMenu");
        var prefabs = BootScene.Child(menu.gameObject, "Prefabs");
        prefabs.SetActive(false);
        Page page = UI(prefabs, "Page").AddComponent<Page>();
        TestLevel.Wire(page);
        PageButton pageButton = UI(prefabs, "PageButton").AddComponent<PageButton>();
        TestLevel.Wire(pageButton);
        BootScene.SetField(pageButton, "filledSprite", new Sprite());
        BootScene.SetField(pageButton, "emptySprite", new Sprite());
        BootScene.SetField(menu, "pagePrefab", page.gameObject);
        BootScene.SetField(menu, "pageButtonPrefab", pageButton.gameObject);
        TestLevel.Wire(menu);

        foreach (string field in new[] { "resolutionDropdown", "qualityDropdown", "languageDropdown" })
        {
            // Label, arrow, template and caption: a fifth child means the list is open
            TMP_Dropdown dropdown = menu.Part<TMP_Dropdown>(field);
            foreach (string child in new[] { "Label", "Arrow", "Template", "Caption" })
                BootScene.Child(dropdown.gameObject, child);
        }
        menu.Part<TMP_Dropdown>("qualityDropdown").options.AddRange(new[] { "Low", "Medium", "High", "Ultra" });
        menu.Part<TextMeshProUGUI>("playText").gameObject.AddComponent<StringReplace>().key = "Play";
        menu.Part<TextMeshProUGUI>("winterText").gameObject.AddComponent<StringReplace>().key = "Winter";

        var glows = new AmuletGlow[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject amulet = BootScene.Child(menu.gameObject, "Amulet" + (i + 1));
            amulet.AddComponent<Animator>();
            glows[i] = amulet.AddComponent<AmuletGlow>();
            BootScene.SetField(glows[i], "mainMenuManager", menu);
            BootScene.SetField(glows[i], "Player", i + 1);
        }
        BootScene.SetField(menu, "amuletGlows", glows);
        BootScene.SetField(menu, "unlockAllLevels", LevelsCode);
        BootScene.SetField(menu, "unlockAllCoins", CoinsCode);
        BootScene.SetField(menu, "switchDemoLevel", "2222");
        BootScene.SetField(menu, "amuletPressedSound", "event:/SFX/UI/Amulet");
        BootScene.SetField(menu, "unlockSound", "event:/SFX/UI/Unlock");
        BootScene.SetField(menu, "pageTurnSoundEffect", "event:/SFX/UI/Page Turn");
        BootScene.SetField(menu, "noPagesLeftSoundEffect", "event:/SFX/UI/No Pages");
        BootScene.Wake(menu);
        return menu;
    }

    /// <summary>A level button: its Animator and Button, level number, picture, coin text and image,
    /// and a checkpoint button per checkpoint.</summary>
    static GameObject LevelButtonPrefab(Transform holder)
    {
        GameObject prefab = UI(holder.gameObject, "LevelButton");
        LevelButton levelButton = prefab.AddComponent<LevelButton>();
        levelButton.anim = prefab.AddComponent<Animator>();
        levelButton.button = prefab.AddComponent<Button>();
        levelButton.LevelText = UI(prefab, "Number").AddComponent<TextMeshProUGUI>();
        levelButton.LevelImage = UI(prefab, "Picture").AddComponent<Image>();
        levelButton.CoinsText = UI(prefab, "Coins").AddComponent<TextMeshProUGUI>();
        levelButton.collectableFound = new Sprite();
        levelButton.collectableNotFound = new Sprite();
        levelButton.doorButton = new Sprite();
        BootScene.SetField(levelButton, "collectables", new[] { UI(prefab, "Coin").AddComponent<Image>() });
        BootScene.SetField(levelButton, "lockedSound", "event:/SFX/UI/Locked");
        var checkpoints = new Button[BootScene.Checkpoints];
        for (int i = 0; i < checkpoints.Length; i++)
        {
            GameObject checkpoint = UI(prefab, "Checkpoint" + (i + 1));
            checkpoint.AddComponent<Image>();
            checkpoints[i] = checkpoint.AddComponent<Button>();
            LevelCheckpointButton checkpointButton = checkpoint.AddComponent<LevelCheckpointButton>();
            BootScene.SetField(checkpointButton, "checkpoint", i + 1);
            BootScene.SetField(checkpointButton, "levelButton", levelButton);
        }
        BootScene.SetField(levelButton, "checkpointButtons", checkpoints);
        return prefab;
    }

    /// <summary>A UI object: a child with a RectTransform.</summary>
    static GameObject UI(GameObject parent, string name)
    {
        GameObject go = BootScene.Child(parent, name);
        go.AddComponent<RectTransform>();
        return go;
    }

    /// <summary>A part the builder gave one of a script's serialized fields, read back by its name.</summary>
    public static T Part<T>(this Component script, string field)
    {
        return (T)script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(script);
    }
}
