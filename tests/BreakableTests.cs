/*
 * Checks breakable pots: one tap smashes the pot, records collectable 0 for the current level,
 * shows it on the in-game UI, grants achievements and saves the result. StartLevel builds a fresh
 * level and places the pot; tests that need earlier save data write it and restart before calling
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// A breakable pot holding the level's collectable, standing beyond tiles x 0..4, z 0..1 (characters
/// on (0,1), (2,1) and (4,1)).
/// </summary>
public class BreakableTests : GameTest
{
    TestLevel level;
    Breakable pot;

    void StartLevel()
    {
        level = TestLevel.Build(TestLevel.Rows(2), (0, 1), (2, 1), (4, 1));
        pot = TestLevel.NewBreakable(new Vector3(6f, 0.5f, 1f), 0);
        Run(1f);
    }

    [Fact]
    public void ATapBreaksItCountsAndSavesItsCollectableAndShowsItOnTheUI()
    {
        StartLevel();
        level.Click(pot);

        Assert.True(pot.smashedObject.activeSelf);
        Assert.False(pot.normalObject.activeSelf);
        // With the collider off the pot can no longer be tapped, which is why the second click in
        // the last test changes nothing.
        Assert.False(pot.GetComponent<Collider>().enabled);
        Assert.True(LevelManager.Instance.CurrentLevel.collectablesFound[0]);
        Assert.Equal(1, LevelManager.Instance.CollectablesFound);
        Animator shown = CameraUI.Instance.inGameCollectables[0].GetComponent<Animator>();
        Assert.True(shown.GetBool("Collected"));
        Assert.True(shown.GetBool("Visible"));
        Assert.True(AchievementManager.Instance.AchievementUnlocked((int)AchievementTypes.NearSighted));
        Assert.False(AchievementManager.Instance.AchievementUnlocked((int)AchievementTypes.APPRENTICE_ARTIST));

        Restart();
        BootScene.Managers();
        // After a restart, the found flag and the total are read back from saved level data.
        Assert.True(LevelManager.Instance.WorldList[0].LevelList[0].collectablesFound[0]);
        Assert.Equal(1, LevelManager.Instance.CollectablesFound);
    }

    [Fact]
    public void TheLastCollectableUnlocksApprenticeArtist()
    {
        // An earlier run found the collectables of every other level
        BootScene.Managers();
        foreach (LevelManager.World world in LevelManager.Instance.WorldList)
        {
            // This is true for every level except world 0's first, which is the one StartLevel
            // plays, so breaking this pot finds the last missing collectable.
            foreach (LevelManager.Level other in world.LevelList)
                other.collectablesFound[0] = other != world.LevelList[0] || world != LevelManager.Instance.WorldList[0];
        }
        // The data is saved and the game restarted, so the level is played with this progress
        // loaded from disk.
        LevelManager.Instance.SaveData();
        Restart();
        StartLevel();

        level.Click(pot);
        Run(1.5f);

        Assert.True(AchievementManager.Instance.AchievementUnlocked((int)AchievementTypes.APPRENTICE_ARTIST));
    }

    [Fact]
    public void ABrokenOneCannotBeBrokenAgain()
    {
        StartLevel();
        level.Click(pot);
        level.Click(pot);

        // Only one smash sound and one collectable are recorded, so the second tap had no effect.
        Assert.Equal(1, TestLevel.Played("event:/SFX/InGame/Smash"));
        Assert.Equal(1, LevelManager.Instance.CollectablesFound);
    }
}
