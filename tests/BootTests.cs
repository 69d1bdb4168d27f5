/*
 * Checks the boot sequence: the splash scene holds for about three seconds and then starts the
 * fade. After that the main menu scene, named LevelManager, loads while every manager singleton
 * survives the scene change.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void SplashFadesAfterThreeSecondsThenTheMainMenuLoadsWithTheManagersKept()
    {
        BootScene.AddScenes();
        SceneManager.LoadScene(0);

        // 2.9 s is just before the three-second mark, and 3.1 s is just after it.
        Run(2.9f);
        Assert.Equal("Boot", ActiveScene);
        Animator fade = InputHelper.Instance.FadeAnimator;
        Assert.False(fade.GetBool("FadeOut"));

        Run(0.2f);
        Assert.True(fade.GetBool("FadeOut"));

        Run(1f);
        Assert.Equal("LevelManager", ActiveScene);
        Assert.True(GameManager.Instance && LevelManager.Instance && LanguageManager.Instance && AudioManager.Instance);
        Assert.True(AchievementManager.Instance && ColorManager.Instance && PlayerManager.Instance && Pathfinder.Instance);
        Assert.True(InputHelper.Instance);
        Assert.Equal(BootScene.Worlds, LevelManager.Instance.WorldList.Count);
    }
}
