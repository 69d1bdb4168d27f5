using UnityEngine;
using Xunit;

/// <summary>Saved progress: SavedProgress.dat written in play and read back by LevelManager on the next run.</summary>
public class ProgressTests : GameTest
{
    static LevelManager.Level Level1_1 { get { return LevelManager.Instance.WorldList[0].LevelList[0]; } }

    /// <summary>The save of an earlier run: level 1-1 complete, with its coin found and checkpoint 2 reached;
    /// level 2-3 opened last.</summary>
    void SaveOfAnEarlierRun()
    {
        BootScene.Managers();
        Level1_1.complete = true;
        Level1_1.collectablesFound[0] = true;
        Level1_1.CheckpointReached = 2;
        LevelManager.Instance.LastWorldOpened = 2;
        LevelManager.Instance.LastLevelOpened = 3;
        LevelManager.Instance.SaveData();
        Restart();
    }

    /// <summary>Level 1-1 in play; its level panel's animation event is sent the way the clip would.</summary>
    static void PlayLevelUntilPanelEvent(string panelEvent)
    {
        TestLevel.LoadLevelScene(1, 1, built => { });
        Run(1f);
        TestLevel.PanelEvent(panelEvent);
        Run(0.1f);
    }

    [Fact]
    public void ALevelCompletedInPlayIsSavedAndReadBackOnTheNextRun()
    {
        PlayLevelUntilPanelEvent("LoadNextLevel");
        Assert.Equal("Level1_2", ActiveScene);

        Restart();
        BootScene.Managers();
        Assert.True(Level1_1.complete);
        Assert.False(LevelManager.Instance.WorldList[0].LevelList[1].complete);
        Assert.Equal(2, LevelManager.Instance.LastLevelOpened);
        Assert.Equal(2, LevelManager.Instance.UnlockedLevelInt);
    }

    [Fact]
    public void AResetClearsTheProgressAndItsCoinCountSavesItAndLoadsTheMenu()
    {
        SaveOfAnEarlierRun();
        BootScene.AddScenes();
        BootScene.Managers();
        Assert.Equal(1, LevelManager.Instance.CollectablesFound);

        // The target of the settings' reset-confirm button
        LevelManager.Instance.ResetProgress();
        Run(0.1f);
        Assert.Equal("LevelManager", ActiveScene);
        Assert.Equal(0, LevelManager.Instance.CollectablesFound);

        Restart();
        BootScene.Managers();
        Assert.False(Level1_1.complete || Level1_1.collectablesFound[0]);
        Assert.Equal(0, Level1_1.CheckpointReached);
        Assert.Equal((1, 1), (LevelManager.Instance.LastWorldOpened, LevelManager.Instance.LastLevelOpened));
    }

    [Fact]
    public void ExhibitorModeStartsFromEmptyProgressThoughASaveExists()
    {
        SaveOfAnEarlierRun();
        BootScene.Managers(GameManager.GameModes.Exhibitor);

        Assert.False(Level1_1.complete || Level1_1.collectablesFound[0]);
        Assert.Equal(0, LevelManager.Instance.CollectablesFound);
    }

    [Fact]
    public void TheCheckpointReachedOnlyRises()
    {
        // Loaded 2 over the scene's 0; back to the menu from checkpoint 1 keeps 2
        SaveOfAnEarlierRun();
        PlayLevelUntilPanelEvent("LoadMainMenu");

        Assert.Equal(1, GameManager.Instance.CurrentCheckpoint);
        Assert.Equal(2, LevelManager.Instance.CurrentLevel.CheckpointReached);
    }
}
