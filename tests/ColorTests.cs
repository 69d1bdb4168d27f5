/*
 * Checks colour profiles: a ColorblindButton picks a profile for character 1, and ColorManager
 * stores it in PlayerPrefs and applies it to the material and to the body mesh's vertex colours.
 * Parts are created inactive, given their fields and then woken, so their start-up code sees every
 * field set. The last test calls LoadColorProfile directly to show the same saving path.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Colour profiles (BootScene: white, red and blue for every character) chosen with the pause
/// menu's colour-blind button of character 1.
/// </summary>
public class ColorTests : GameTest
{
    /// <summary>
    /// Creates count child objects named Image 0, Image 1 and so on, in order, each with an Image
    /// component.
    /// </summary>
    static Image[] Images(Component parent, int count)
    {
        return Enumerable.Range(0, count).Select(i => BootScene.Child(parent.gameObject, "Image " + i).AddComponent<Image>()).ToArray();
    }

    Image picture;
    Image[] highlights;

    /// <summary>
    /// Builds the button for character 1 and keeps its profile picture and highlights for the
    /// assertions.
    /// </summary>
    ColorblindButton Button()
    {
        ColorblindButton button = BootScene.Inactive<ColorblindButton>("Colorblind 1");
        BootScene.SetField(button, "ProfilePicture", picture = Images(button, 1)[0]);
        BootScene.SetField(button, "ButtonColors", Images(button, 3));
        BootScene.SetField(button, "Highlights", highlights = Images(button, 3));
        BootScene.Wake(button);
        return button;
    }

    /// <summary>Character 1's body mesh, in its primary colour.</summary>
    static Mesh Body(TestLevel level)
    {
        ChangeVertexColors body = BootScene.Inactive<ChangeVertexColors>("Body");
        body.Player = 1;
        // Three vertices give three entries in the mesh's colour array, which the assertions
        // compare.
        body.gameObject.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new Vector3[3] };
        body.gameObject.AddComponent<MeshRenderer>();
        body.transform.SetParent(level.players[1].playerMovement);
        BootScene.Wake(body);
        return body.GetComponent<MeshFilter>().mesh;
    }

    [Fact]
    public void AProfileChosenWithTheButtonRecoloursTheCharacterAndIsReadBackAfterARestart()
    {
        Mesh body = null;
        TestLevel.LoadLevelScene(1, 1, level => body = Body(level));
        Run(0.5f);
        // Character 1 is not selected: its colours are faded by MaxFade (0.2) towards black
        Assert.Equal(new Color(0.8f, 0.8f, 0.8f, 1f), body.colors[2]);
        ColorblindButton button = Button();
        // One 60 Hz frame lets the button start before it is pressed, and the frame after the
        // press lets the recolour reach the mesh.
        Application.Step(1f / 60f);

        button.ColorButtonPressed(2);
        Application.Step(1f / 60f);

        PlayerColors colors = ColorManager.Instance.playerColors[1];
        Assert.Equal(2, PlayerPrefs.GetInt("Player1_Colors"));
        Assert.Equal(Color.blue, colors.playerEditorMaterial.GetColor("_Tint"));
        Assert.Same(colors.colorProfiles[2].profilePic, picture.sprite);
        Assert.Equal(new[] { false, false, true }, highlights.Select(h => h.gameObject.activeSelf));
        // Blue faded by 0.2 towards black: (0, 0, 1) times 0.8 gives (0, 0, 0.8) on all three
        // vertices.
        Color faded = new Color(0f, 0f, 0.8f, 1f);
        Assert.Equal(Enumerable.Repeat(faded, 3), body.colors);

        // The restarted level's own ColorManager takes over from the last one
        ColorManager last = ColorManager.Instance;
        TestLevel.PanelEvent("RestartCheckpoint");
        Run(0.5f);
        // A destroyed Unity object compares as false, so this shows the old manager is gone and
        // the new one has read profile 2 back.
        Assert.False(last);
        Assert.Equal(2, ColorManager.Instance.playerColors[1].ActiveProfile);
        Assert.Equal(faded, body.colors[0]);

        Restart();
        // After a full restart, the profile is read back from PlayerPrefs into a new level.
        TestLevel.LoadLevelScene(1, 1, level => body = Body(level));
        Run(0.5f);
        Assert.Equal(2, ColorManager.Instance.playerColors[1].ActiveProfile);
        Assert.Equal(faded, body.colors[0]);
    }

    [Fact]
    public void AProfileIndexPastTheLastWrapsToTheFirst()
    {
        BootScene.Managers();
        ColorblindButton button = Button();
        button.ColorButtonPressed(1);

        // With three profiles the valid indices are 0 to 2. Index 3 wraps to 0, which moves the
        // highlight to the first profile.
        button.ColorButtonPressed(3);

        Assert.Equal(0, ColorManager.Instance.playerColors[1].ActiveProfile);
        Assert.Equal(0, PlayerPrefs.GetInt("Player1_Colors"));
        Assert.True(highlights[0].gameObject.activeSelf);
    }

    [Fact]
    public void LoadColorProfileSetsAndSavesTheProfileAskedFor()
    {
        BootScene.Managers();

        ColorManager.Instance.LoadColorProfile(1, 2);

        Assert.Equal(2, ColorManager.Instance.playerColors[1].ActiveProfile);
        Assert.Equal(2, PlayerPrefs.GetInt("Player1_Colors"));
    }
}
