/*
 * Presentation helpers are each built the same way: Helper creates an inactive object named after
 * the type, sets private fields by name, and the test then wakes it with BootScene.Wake after any
 * further setup. Step advances one 1/60 s frame, and Run advances several. Input comes from
 * holding Rewired actions on the first player's gamepad, and global state such as quality, pause
 * or checkpoint is changed through the managers, as the game's own callers do. Each test then
 * checks the visible result, such as active flags, rect values, colours, sprites or animator
 * parameters.
 */
using System;
using System.Linq;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The presentation helpers, each on an object of its own as a scene holds it, started by the
/// engine's messages, a Rewired action or its caller in the game.
/// </summary>
public class HelperTests : GameTest
{
    /// <summary>
    /// This is the player on which tests hold and release actions with SetButton.
    /// </summary>
    static Rewired.Player input { get { return ReInput.players.GetPlayer(0); } }

    static T Helper<T>(params (string field, object value)[] fields) where T : Component
    {
        // The object is left inactive, so the caller can add components and fields before
        // BootScene.Wake starts it.
        T helper = BootScene.Inactive<T>(typeof(T).Name);
        foreach (var (field, value) in fields)
            BootScene.SetField(helper, field, value);
        return helper;
    }

    static void Step()
    {
        Application.Step(1f / 60f);
    }

    [Fact]
    public void QualitySwitchShowsTheObjectsOfTheChosenQuality()
    {
        BootScene.Managers();
        GameObject simple = new GameObject("Simple"), rich = new GameObject("Rich");
        BootScene.Wake(Helper<QualitySwitch>(("LowShow", new[] { simple }), ("LowHide", new[] { rich }),
            ("UltraShow", new[] { rich }), ("UltraHide", new[] { simple })));
        Step();
        // Before any quality change, the objects from the Ultra lists are the ones shown.
        Assert.True(rich.activeSelf && !simple.activeSelf);

        // Quality 0 selects the Low lists, and the swap shows on the next frame.
        GameManager.Instance.Quality = 0; // as the settings' quality dropdown does
        Step();
        Assert.True(simple.activeSelf && !rich.activeSelf);
    }

    [Fact]
    public void OrientationGroupPlacesItsRectForLandscapeThenPortrait()
    {
        Camera camera = new GameObject("Camera").AddComponent<Camera>();
        OrientationGroup group = Helper<OrientationGroup>(("cam", camera), ("adjustAnchoredX", true), ("anchoredXPortrait", 10),
            ("anchoredXLandscape", 40), ("adjustWidth", true), ("widthPortrait", 300f), ("widthLandscape", 500f),
            ("adjustScaleX", true), ("scaleXPortrait", 1f), ("scaleXLandscape", 0.5f));
        RectTransform rect = group.gameObject.AddComponent<RectTransform>();
        BootScene.SetField(group, "orientRect", rect);
        BootScene.Wake(group);
        Step();
        // On the default screen the landscape values apply: x 40, width 500 and scale x 0.5, with
        // y and z scale left at 1.
        Assert.Equal(new Vector2(40f, 500f), new Vector2(rect.anchoredPosition.x, rect.sizeDelta.x));
        Assert.Equal(new Vector3(0.5f, 1f, 1f), rect.localScale);

        // At 1080 by 1920 the screen is taller than wide, so the next frame switches to the
        // portrait values 10, 300 and 1.
        Screen.width = 1080;
        Screen.height = 1920;
        Step();
        Assert.Equal(new Vector2(10f, 300f), new Vector2(rect.anchoredPosition.x, rect.sizeDelta.x));
        Assert.Equal(new Vector3(1f, 1f, 1f), rect.localScale);
    }

    [Fact]
    public void APooledFollowerShownByItsCallerStaysShown()
    {
        TestLevel level = TestLevel.Build(TestLevel.Row, TestLevel.Row);
        var prefab = new GameObject("ChatBubble");
        prefab.SetActive(false);
        prefab.AddComponent<RectTransform>();
        prefab.AddComponent<UIFollowObject>().audioClipName = "event:/SFX/UI/Bubble";
        ObjectPooler pool = Helper<ObjectPooler>(("pooledObject", prefab), ("pooledAmount", 2));
        BootScene.Wake(pool);
        // Half a second lets the pool create its two inactive copies before anything is taken.
        Run(0.5f);

        // As CameraUI hands out a chat bubble over a character's head
        UIFollowObject bubble = pool.GetPooledObject().GetComponent<UIFollowObject>();
        Transform head = level.players[2].headJoint;
        bubble.FollowObject = head;
        bubble.gameObject.SetActive(true);
        // When shown, the bubble is placed at once: its anchorMin is the head's viewport point,
        // and its sound has played once.
        Assert.Equal((Vector2)level.camera.WorldToViewportPoint(head.position), bubble.GetComponent<RectTransform>().anchorMin);
        Assert.Equal(1, TestLevel.Played("event:/SFX/UI/Bubble"));
        Run(0.1f);
        Assert.True(bubble.gameObject.activeInHierarchy);
        // After 0.1 s the bubble is still shown, and because it is in use the pool hands out a
        // different copy.
        Assert.NotEqual(bubble.gameObject, pool.GetPooledObject());
    }

    [Fact]
    public void LevelNameTintsItsTextsAndLinesWithItsAnimatedAlpha()
    {
        BootScene.Managers();
        LevelName title = Helper<LevelName>();
        TextMeshPro text = BootScene.Child(title.gameObject, "Name").AddComponent<TextMeshPro>();
        LineRenderer line = BootScene.Child(title.gameObject, "Line").AddComponent<LineRenderer>();
        BootScene.SetField(title, "texts", new[] { text });
        BootScene.SetField(title, "lines", new[] { line });
        title.color = new Color(1f, 0.5f, 0f, 1f);
        BootScene.Wake(title);
        Step();
        // Until updateAlpha is set, the texts take the title colour with alpha 0.
        Assert.Equal(new Color(1f, 0.5f, 0f, 0f), text.color);

        // As its animator fades it in
        title.updateAlpha = true;
        title.alpha = 0.6f;
        Step();
        Assert.Equal(new Color(1f, 0.5f, 0f, 0.6f), text.color);
        Assert.Equal(text.color, line.startColor);
        Assert.Equal(text.color, line.endColor);
    }

    [Fact]
    public void ParticlesEmitFromTheirFirstCheckpointToTheirLastAndTheirObjectGoesEightSecondsLater()
    {
        BootScene.Managers();
        ParticleController controller = Helper<ParticleController>();
        // The checkpoint range 1 to 2 makes emission start at checkpoint 1 and stop at checkpoint
        // 2.
        controller.ActiveDuration = new Vector2(1f, 2f);
        ParticleSystem particles = controller.gameObject.AddComponent<ParticleSystem>();
        ParticleSystem.EmissionModule emission = particles.emission;
        emission.enabled = false;
        BootScene.Wake(controller);
        Step();
        Assert.False(emission.enabled);

        GameManager.Instance.CurrentCheckpoint = 1; // the level's checkpoints reached, one by one
        Step();
        Assert.True(emission.enabled);

        GameManager.Instance.CurrentCheckpoint = 2;
        // At 7.9 s after checkpoint 2 the object is still active, and by 8.1 s it is gone, so the
        // delay is about eight seconds.
        Run(7.9f);
        Assert.False(emission.enabled);
        Assert.True(controller.gameObject.activeSelf);
        Run(0.2f);
        Assert.False(controller.gameObject.activeSelf);
    }

    [Fact]
    public void ScaleWhenPressedPulsesInAPauseMenu()
    {
        BootScene.Managers();
        // With scaleWhenPaused set, the button keeps reacting to UICancel while the game is
        // paused.
        ScaleWhenPressed button = Helper<ScaleWhenPressed>(("actionName", "UICancel"), ("scaleWhenPaused", true));
        RectTransform rect = button.gameObject.AddComponent<RectTransform>();
        BootScene.Wake(button);
        GameManager.Instance.Pause = true; // as the pause menu does
        Step();

        input.SetButton("UICancel", true, ControllerType.Joystick);
        Run(0.1f);
        // Held for 0.1 s, the button has grown to between 1.05 and 1.1, and half a second after
        // release it is back at scale 1.
        Assert.InRange(rect.localScale.x, 1.05f, 1.1f);
        input.SetButton("UICancel", false, ControllerType.Joystick);
        Run(0.5f);
        Assert.Equal(new Vector3(1f, 1f, 1f), rect.localScale);
    }

    [Fact]
    public void DimDarkensItsImageWhileItsActionIsHeld()
    {
        Image image = new GameObject("Button").AddComponent<Image>();
        image.color = Color.white;
        image.gameObject.AddComponent<Dim>();
        Step();

        input.SetButton("UISubmit", true, ControllerType.Joystick);
        Step();
        // While UISubmit is held, the white image is multiplied to 0.8 grey with alpha kept, and
        // releasing it restores white.
        Assert.Equal(new Color(0.8f, 0.8f, 0.8f, 1f), image.color);
        input.SetButton("UISubmit", false, ControllerType.Joystick);
        Step();
        Assert.Equal(Color.white, image.color);
    }

    [Fact]
    public void FrameCyclerHoldsEachSpriteThenLoops()
    {
        FrameCycler cycler = Helper<FrameCycler>();
        cycler.target = cycler.gameObject.AddComponent<Image>();
        cycler.sprites = new[] { new Sprite(), new Sprite(), new Sprite() };
        cycler.frameHoldTime = 0.25f;
        BootScene.Wake(cycler);

        // With a 0.25 s hold the checks fall at 0.15, 0.40, 0.65 and 0.90 s, which gives frames 0,
        // 1, 2 and then 0 again, because 0.90 / 0.25 floors to 3 and 3 mod 3 is 0.
        Run(0.15f);
        foreach (int frame in new[] { 0, 1, 2, 0 })
        {
            Assert.Same(cycler.sprites[frame], cycler.target.sprite);
            Run(0.25f);
        }
    }

    [Fact]
    public void ALevelsColorManagerWritesItsMaterialsAndPaintsItsMeshesInTheirCharactersColours()
    {
        BootScene.Managers();
        ColorManager level = BootScene.Colors();
        var gradient = new Material();
        var standard = new Material();
        standard.SetFloat("_Metallic", 0f);
        level.colorAdjusters = new[] { new ColorAdjuster { material = gradient, topColor = Color.red, gradientHeight = 30f } };
        level.standardShaderAdjusters = new[] { new StandardShaderAdjuster { material = standard, color = Color.green, metallic = 0.8f } };
        level.simpleColorMaterial = new Material();
        BootScene.Wake(level);

        ChangeVertexColors piece = Helper<ChangeVertexColors>();
        MeshFilter mesh = piece.gameObject.AddComponent<MeshFilter>();
        mesh.mesh = new Mesh { vertices = new Vector3[3] };
        piece.gameObject.AddComponent<MeshRenderer>();
        piece.MatchColor = ColorManager.ColorOptions.Accent;
        piece.FadeWhenUnselected = false;
        BootScene.Wake(piece);
        Step();

        Assert.Same(level, ColorManager.Instance);
        Assert.Equal((Color.red, 30f), (gradient.GetColor("_TopColor"), gradient.GetFloat("_GradientHeight")));
        Assert.Equal((Color.green, 0.8f), (standard.GetColor("_Color"), standard.GetFloat("_Metallic")));
        // The standard material gets only colour and metallic written, so no _Glossiness property
        // is added.
        Assert.False(standard.HasProperty("_Glossiness"));
        Assert.Same(level.simpleColorMaterial, piece.GetComponent<MeshRenderer>().sharedMaterial);
        // The mesh's three vertices are all painted with the accent colour of playerColors[1], and
        // the renderer takes the level's simple colour material.
        Assert.Equal(Enumerable.Repeat(level.playerColors[1].CurrentProfile.accent, 3), mesh.mesh.colors);
    }

    [Fact]
    public void BlendBetweenKeepsItsObjectItsShareOfTheWayBetweenTwoMovingPoints()
    {
        Transform a = new GameObject("A").transform, b = new GameObject("B").transform;
        b.position = new Vector3(4f, 0f, 0f);
        BlendBetween blend = Helper<BlendBetween>(("transformA", a), ("transformB", b), ("blend", 0.25f));
        BootScene.Wake(blend);
        Step();
        // A blend of 0.25 from (0,0,0) to (4,0,0) gives (1,0,0). When B moves to (4,8,0), the next
        // frame gives (1,2,0), so the position is recomputed every frame.
        Assert.Equal(new Vector3(1f, 0f, 0f), blend.transform.position);

        b.position = new Vector3(4f, 8f, 0f);
        Step();
        Assert.Equal(new Vector3(1f, 2f, 0f), blend.transform.position);
    }

    [Fact]
    public void SlideToNextDragsTheMenuWithTheMouseAndSettlesOnItsTarget()
    {
        MainMenuManager menu = TestMenu.Build();
        Animator canvas = menu.Part<Animator>("anim");
        SlideToNext slider = Helper<SlideToNext>();
        slider.mainMenuManager = menu;
        slider.canvasAnimator = canvas;
        slider.targetState = MainMenuManager.MenuStates.LevelSelect;
        slider.animationClipName = "MainToLevels";
        slider.forward = true;
        BootScene.Wake(slider);

        // A drag to the right, away from the target, stays on the main menu and plays the clip back
        Input.mousePosition = new Vector3(1500f, 500f, 0f);
        slider.StartDrag();
        Input.mousePosition = new Vector3(1600f, 500f, 0f);
        slider.Dragging();
        slider.EndDrag();
        Assert.Equal(MainMenuManager.MenuStates.MainMenu, menu.MenuState);
        // A 100 px drag to the right, away from the target, leaves the main menu state unchanged
        // and sets Speed to -1, so the clip plays backwards.
        Assert.Equal(-1f, canvas.GetFloat("Speed"));

        // Its event trigger's begin drag, drag and end drag as the mouse moves left a quarter of the screen
        Input.mousePosition = new Vector3(1500f, 500f, 0f);
        slider.StartDrag();
        Input.mousePosition = new Vector3(1020f, 500f, 0f);
        slider.Dragging();
        Assert.True(canvas.GetBool("Dragging"));
        Assert.True(canvas.GetCurrentAnimatorStateInfo(0).IsName("MainToLevels"));
        // The 480 px drag from 1500 to 1020 is the quarter of the screen described above, so the
        // clip is held at normalizedTime 0.25 while Dragging is true.
        Assert.Equal(0.25f, canvas.GetCurrentAnimatorStateInfo(0).normalizedTime);
        slider.EndDrag();
        Assert.False(canvas.GetBool("Dragging"));
        // Ending that drag commits to LevelSelect and sets the Levels parameter.
        Assert.Equal(MainMenuManager.MenuStates.LevelSelect, menu.MenuState);
        Assert.True(canvas.GetBool("Levels"));
    }

    [Fact]
    public void APoolOfAPrefabSavedActiveHandsOutItsPrewarmedCopies()
    {
        // The prefab stays active, unlike the chat bubble one.
        var prefab = new GameObject("Glow");
        ObjectPooler pool = Helper<ObjectPooler>(("pooledObject", prefab), ("pooledAmount", 2));
        BootScene.Wake(pool);
        Run(0.5f);

        // Two callers each take one and show it
        GameObject first = pool.GetPooledObject();
        first.SetActive(true);
        GameObject second = pool.GetPooledObject();
        second.SetActive(true);

        // Both copies handed out are distinct and sit under the pool's first child, which holds
        // exactly two.
        Assert.Equal(2, pool.transform.GetChild(0).childCount);
        Assert.NotSame(first, second);
    }
}
