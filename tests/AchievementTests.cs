/*
 * Checks the achievement flow end to end: a tile or level progress flags an entry in
 * AchievementManager, which later reaches Steam and Achievements.dat, and a fresh boot rebuilds
 * the set from that file and from Steam. Each test drives the game with scene loads and timed Run
 * steps, then reads the state back. Restart followed by BootScene.Managers or Boot acts as
 * quitting and starting again, so any assertion after it proves that something was saved, not just
 * held in memory.
 */
using System.IO;
using System.Linq;
using Rewired;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Achievements: unlocked in play, given to Steam, saved to Achievements.dat and reconciled at boot.</summary>
public class AchievementTests : GameTest
{
    static bool Unlocked(int id) { return AchievementManager.Instance.Achievements[id].Unlocked; }

    /// <summary>
    /// Registers the game's scenes, loads scene 0 and lets half a second pass, so the caller can
    /// assert on the booted managers right away.
    /// </summary>
    static void Boot()
    {
        BootScene.AddScenes();
        SceneManager.LoadScene(0);
        Run(0.5f);
    }

    [Fact]
    public void ASecretTileUnlocksItsAchievementAfterItsDelayWithPopupSoundSteamAndFile()
    {
        // Character 2 (active) on (1,0) steps onto the secret tile (1,1), which it claims as it sets off
        TestLevel level = TestLevel.Build(new[] { (0, 0), (1, 0), (2, 0), (1, 1) }, (0, 0), (1, 0), (2, 0));
        WaypointGlobals secret = level.tiles[(1, 1)].globals;
        BootScene.SetField(secret, "triggersAchievement", true);
        BootScene.SetField(secret, "achievement", (AchievementTypes)12);
        BootScene.SetField(secret, "collectionDelay", 1f);
        Run(1f);
        InputHelper.Instance.mouse.screenPosition = level.ScreenPoint(secret.transform.position);
        ReInput.players.GetPlayer(0).SetButton("MouseLeftButton", true, ControllerType.Mouse);
        Run(0.5f);

        // Half a second after the click, the character has claimed the tile and the entry is
        // flagged unlocked. Steam still lacks it, because the one-second collectionDelay has not
        // run out.
        Assert.Equal(2, secret.PlayerUsing);
        Assert.True(Unlocked(12));
        Assert.False(OnSteam("achievement_12"));
        Run(1f);

        // By 1.5 s the delay has passed, so the achievement is on Steam and written to the file.
        Assert.True(OnSteam("achievement_12"));
        // The expected file lists one flag per achievement and is true only at index 12. With a
        // count of 15 it would read false twelve times, then true, then false twice.
        string unlocked = string.Join(",", Enumerable.Range(0, BootScene.Achievements).Select(i => i == 12 ? "true" : "false"));
        Assert.Equal("{\"Unlocked\":[" + unlocked + "],\"WeightedPlatformsUsed\":0}", File.ReadAllText(Path.Combine(dataPath, "Achievements.dat")));
        Assert.Contains(FMODUnity.RuntimeManager.CreatedInstances, e => e.path == "event:/SFX/UI/Achievement" && e.isStarted);
        // The popup is taken as InputHelper's second child. Its Show flag, icon sprite and
        // localisation key must all match entry 12.
        Transform popup = InputHelper.Instance.transform.GetChild(1);
        Assert.True(popup.GetComponent<Animator>().GetBool("Show"));
        Assert.Same(AchievementManager.Instance.Achievements[12].Sprite, popup.GetChild(0).GetComponent<Image>().sprite);
        Assert.Equal("achievement_12_name", popup.GetChild(1).GetComponent<StringReplace>().key);

        // After a restart the manager reloads from Achievements.dat, and exactly one entry must
        // come back, so nothing else was written as unlocked.
        Restart();
        BootScene.Managers();
        Assert.True(Unlocked(12));
        Assert.Equal(1, AchievementManager.Instance.Achievements.Count(a => a.Unlocked));
    }

    [Fact]
    public void TwelveLevelsCompletedWithoutUndoUnlockAchievement7AtALevelStart()
    {
        // Every scene whose name starts with Level1_ is built as a two-row level, which is what
        // StartLevel(1, 2) and StartLevel(1, 3) load below.
        BootScene.AddScenes(name => { if (name.StartsWith("Level1_")) TestLevel.Scene(TestLevel.Row, TestLevel.Row); });
        // Start, runes A on row 1, runes B on row 2 and the exit door on row 3, played with no undo
        TestLevel level = TestLevel.Build(TestLevel.Rows(4), new[] { (0, 0), (2, 0), (4, 0) }, l => new Checkpoint[]
        {
            l.RuneCheckpoint("Runes A", (0, 1), (2, 1), (4, 1)), l.RuneCheckpoint("Runes B", (0, 2), (2, 2), (4, 2)), l.DoorCheckpoint((0, 3), (2, 3), (4, 3))
        });
        Run(1f);
        // Each pass puts the three characters on one row's tiles and waits 8 s for the checkpoint
        // to finish. Solving indices 1, 2 and 3 leaves the current checkpoint at 4.
        for (int row = 1; row <= 3; row++)
        {
            level.Move(1, (0, row));
            level.Move(3, (4, row));
            level.Move(2, (2, row));
            Run(8f);
        }
        int[] played = LevelManager.Instance.WorldList[0].LevelList[0].undoCount;
        Assert.Equal(4, GameManager.Instance.CurrentCheckpoint);
        Assert.All(played, count => Assert.Equal(0, count));

        // Every level complete with those counts, one of them holding an undo
        LevelManager.Level[] levels = LevelManager.Instance.WorldList.SelectMany(w => w.LevelList).ToArray();
        foreach (LevelManager.Level l in levels)
        {
            l.complete = true;
            // Cloning gives each level its own array. With one shared array, setting the last
            // level's count two lines down would mark every level.
            l.undoCount = (int[])played.Clone();
        }
        // One undo in a single level is enough to keep achievement 7 locked at the next level
        // start.
        levels[levels.Length - 1].undoCount[1] = 1;
        TestLevel.StartLevel(1, 2);
        Run(1f);
        Assert.False(Unlocked(7));

        levels[levels.Length - 1].undoCount[1] = 0;
        TestLevel.StartLevel(1, 3);
        Run(1f);
        Assert.True(Unlocked(7));
        Assert.True(OnSteam("achievement_07"));
    }

    [Fact]
    public void AMalformedAchievementsFileStartsFromNothing()
    {
        // A truncated JSON document: loading must fall back to every achievement locked instead of
        // failing.
        File.WriteAllText(Path.Combine(dataPath, "Achievements.dat"), "{\"Unlocked\":[true,");
        BootScene.Managers();

        Assert.DoesNotContain(AchievementManager.Instance.Achievements, a => a.Unlocked);
    }

    [Fact]
    public void AnAchievementUnlockedOnSteamOnlyComesBackOnTheNextBoot()
    {
        Boot();
        // These are set on Steam while the game runs, and the running manager is expected not to
        // pick them up.
        SteamUserStats.SetAchievement("achievement_00");
        SteamUserStats.SetAchievement("achievement_14");
        Run(1f);
        Assert.False(Unlocked(0) || Unlocked(14));

        // Steam keeps them; its stand-in is cleared with the engine
        Restart();
        SteamUserStats.SetAchievement("achievement_00");
        SteamUserStats.SetAchievement("achievement_14");
        Boot();
        Assert.True(Unlocked(0) && Unlocked(14));
        Assert.Equal(2, AchievementManager.Instance.Achievements.Count(a => a.Unlocked));
    }

    [Fact]
    public void TheInfoPanelOfALockedHiddenAchievementHidesItsDescription()
    {
        // Achievement 3 is marked hidden while the menu is built, and it is still locked.
        MainMenuManager menu = TestMenu.Build(() => AchievementManager.Instance.Achievements[3].Hidden = true);
        // The achievements page's icon for it, selected through the EventSystem
        AchievementIcon icon = TestLevel.Part<AchievementIcon>(i =>
        {
            i.gameObject.AddComponent<Button>();
            BootScene.SetField(i, "mainMenuManager", menu);
            BootScene.SetField(i, "ID", 3);
        });
        Run(0.1f);
        EventSystem.current.SetSelectedGameObject(icon.gameObject);

        // The shown number is the ID plus one, so 3 gives "4". A locked hidden entry shows the
        // locked sprite at half alpha and the LockedAchievement key in place of its description.
        Assert.Equal("4", menu.Part<TextMeshProUGUI>("selectedAchievementNumber").text);
        Assert.Equal("achievement_03_name", menu.Part<StringReplace>("selectedAchievementName").key);
        Assert.Equal("LockedAchievement", menu.Part<StringReplace>("selectedAchievementInfo").key);
        Image image = menu.Part<Image>("selectedAchievementImage");
        Assert.Same(AchievementManager.Instance.LockedSprite, image.sprite);
        Assert.Equal(new Color(1f, 1f, 1f, 0.5f), image.color);
    }
}
