/*
 * Drives CameraUI's message queue, the tutorials that feed it and the stuck-character undo hint on
 * a small built level, with Rewired input set by hand and time advanced by Run and
 * Application.Step. Each test builds its messages and tutorial components, runs frames, then reads
 * the queue, the popup and undo animators and PlayerManager's move gate. Order matters throughout:
 * a press counts on the frame it is stepped, and each check falls between runs timed against
 * message delays. The second class continues a level from checkpoint 4 and checks that reaching
 * checkpoint 5 empties the queue of a broken pot's messages.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using Xunit;

/// <summary>
/// Messages and tutorials through CameraUI's queue on tiles x 0..4, rows z 0 and 1, with
/// character 1 on (0,1), 2 (active) on (2,1) and 3 on (4,1).
/// </summary>
public class MessageTests : GameTest
{
    readonly TestLevel level;
    readonly Rewired.Player input;
    readonly CameraUI ui;

    public MessageTests()
    {
        // The character tiles are given in order, so (0,1), (2,1) and (4,1) hold characters 1, 2
        // and 3 for every test in the class.
        level = TestLevel.Build(TestLevel.Rows(2), (0, 1), (2, 1), (4, 1));
        // Player 0 is the one whose axes and buttons the tests set directly.
        input = ReInput.players.GetPlayer(0);
        ui = CameraUI.Instance;
    }

    /// <summary>
    /// Holds UIHorizontal for 0.1 s, then zeroes it and steps one more frame so the zeroed axis is
    /// read before the caller's next input.
    /// </summary>
    void Push(float horizontal)
    {
        input.SetAxis("UIHorizontal", horizontal, ControllerType.Joystick);
        Run(0.1f);
        input.SetAxis("UIHorizontal", 0f, ControllerType.Joystick);
        Application.Step(1f / 60f);
    }

    [Fact]
    public void AChatIsTypedOutSkippedAndDismissedThenATutorialGatesMovesUntilDone()
    {
        UIMessage chat = TestLevel.Message(UIMessage.MessageTypes.Chat, "Woo");
        chat.player = 1;
        UIMessage switchHint = TestLevel.Message(UIMessage.MessageTypes.Tutorial, "Switch");
        TutorialMessage helper = TestLevel.Tutorial(switchHint);
        UIMessage moveHint = TestLevel.Message(UIMessage.MessageTypes.Hint, "Hint");
        moveHint.canMovePlayersWhileActive = true;
        TutorialMovement tutorial = new GameObject("Tutorial").AddComponent<TutorialMovement>();
        tutorial.walkInDialogue = new[] { chat };
        tutorial.switchCharMessage = switchHint;
        tutorial.simpleMoveMessage = moveHint;
        // Character 1's GUI colour is set to red so the name text's colour can be checked against
        // a value set here.
        ColorManager.Instance.playerColors[1].CurrentProfile.GUI = Color.red;

        Run(0.5f);
        Assert.Equal("Ash", ui.nameText.text);
        Assert.Equal(Color.red, ui.nameText.color);
        Assert.Equal("Woooo, look at that!", ui.chatText.text);
        // The full line "Woooo, look at that!" has 20 characters, so a count between 1 and 19
        // shows the text part-typed after 0.5 s.
        Assert.InRange(ui.chatText.maxVisibleCharacters, 1, 19);
        Vector3 head = level.camera.WorldToViewportPoint(level.players[1].headJoint.position);
        RectTransform shown = null;
        // Keeps the last active bubble in the pool's first child; its anchor is expected at
        // character 1's head in viewport space, to three decimals.
        foreach (Transform bubble in ui.chatBubblePool.transform.GetChild(0))
            shown = bubble.gameObject.activeSelf ? (RectTransform)bubble : shown;
        Assert.Equal(head.x, shown.anchorMin.x, 3);
        Assert.Equal(head.y, shown.anchorMin.y, 3);
        // While the chat is up, PlayerManager's move gate is expected closed.
        Assert.False(PlayerManager.Instance.popup_canMovePlayers);

        // The first submit skips the typing, so all 20 characters show at once.
        Press("UISubmit");
        Assert.Equal(20, ui.chatText.maxVisibleCharacters);
        Run(0.3f);
        // The second submit dismisses the chat, and a frame later the switch tutorial's helper is
        // expected active.
        Press("UISubmit");
        Application.Step(1f / 60f);
        Assert.True(helper.gameObject.activeSelf);

        // While the tutorial asks for a switch, the gamepad's walk is held back
        Run(0.5f);
        // The check below expects character 2 still on (2,1) a second after this push and submit.
        Push(1f);
        Press("UISubmit");
        Run(1f);
        Assert.Equal(level.tiles[(2, 1)], level.players[2].currentWaypoint);
        // Tabbing left from character 2 selects character 1, the switch the tutorial waits for;
        // its helper's animator then gets Dismiss and the move gate opens.
        Press("UITabLeft");
        Run(0.5f);
        Assert.Equal(1, PlayerManager.Instance.activePlayer);
        Assert.True(helper.GetComponent<Animator>().GetBool("Dismiss"));
        Assert.True(PlayerManager.Instance.popup_canMovePlayers);
        // The Woooo achievement is checked after a further 1.5 s of play.
        Run(1.5f);
        Assert.True(AchievementManager.Instance.AchievementUnlocked((int)AchievementTypes.Woooo));
    }

    [Fact]
    public void WithDialogueOffPlaySoundsChatIsDropped()
    {
        // With dialogue off, a chat sent through PlaySound is expected to be marked as added yet
        // never reach the queue or the popup.
        GameManager.Instance.Dialogue = false;
        UIMessage chat = TestLevel.Message(UIMessage.MessageTypes.Chat, "Woo");
        chat.player = 1;
        PlaySound sound = BootScene.Inactive<PlaySound>("PlaySound");
        // The private uiMessage field is set while the component is inactive, so it already holds
        // the chat when the component is woken.
        BootScene.SetField(sound, "uiMessage", chat);
        BootScene.Wake(sound);
        Run(4.5f);

        Assert.True(chat.addedToMessageList);
        Assert.False(sound.gameObject.activeSelf);
        Assert.Empty(ui.messages);
        Assert.False(ui.popupAnim.GetBool("ShowPopup"));
        Assert.False(chat.OnScreen);
    }

    [Fact]
    public void ATimedHintFromACheckpointStaysItsTime()
    {
        // The level's first start: the camera's glide activates checkpoint 1, whose hint shows a
        // second later for 0.15 s a character of "Tap a tile to walk" plus 0.3 s
        GameManager.Instance.CurrentCheckpoint = 0;
        UIMessage hint = TestLevel.Message(UIMessage.MessageTypes.Hint, "Hint");
        hint.dismissAfterTime = true;
        // Checkpoint 1 carries the timed hint, so it comes up once the camera's glide activates
        // that checkpoint.
        CheckpointManager.Instance.checkpoints[1].messages = new[] { hint };
        Run(2f + 4.5f + 1.1f);
        Assert.True(hint.OnScreen);
        Assert.True(ui.popupAnim.GetBool("ShowPopup"));

        // Worked: 18 characters × 0.15 s = 2.7 s, plus 0.3 s gives 3.0 s; at 2.8 s the hint is
        // still up and moves are held, at 3.3 s it is gone and the gate is open.
        Run(2.8f);
        Assert.True(hint.OnScreen);
        Assert.False(PlayerManager.Instance.popup_canMovePlayers);
        Run(0.5f);
        Assert.False(hint.OnScreen);
        Assert.Empty(ui.messages);
        Assert.True(PlayerManager.Instance.popup_canMovePlayers);
    }

    [Fact]
    public void GettingStuckShowsTheUndoHintUntilTheCharacterMoves()
    {
        // The tutorial gets its checkpoint and the stuck set, character 2 on (2,1), before it is
        // woken; with no other sets, that alone is expected to raise Stuck within a second.
        GettingStuck_Tutorial stuck = BootScene.Inactive<GettingStuck_Tutorial>("GettingStuck");
        BootScene.SetField(stuck, "myCheckpoint", CheckpointManager.Instance.checkpoints[1]);
        BootScene.SetField(stuck, "StuckPlayer", new GettingStuck_Tutorial.PlayerAndWaypoints { Player = 2, Waypoints = new[] { level.tiles[(2, 1)].globals } });
        BootScene.Wake(stuck);
        Animator undo = ui.Part<Animator>("undoAnim");
        Run(1f);
        Assert.True(undo.GetBool("Stuck"));

        // A left click at the screen point of (2,0) walks character 2 off its stuck tile; Stuck is
        // expected cleared and UndoPressed unlocked.
        InputHelper.Instance.mouse.screenPosition = level.ScreenPoint(level.tiles[(2, 0)].transform.position);
        input.SetButton("MouseLeftButton", true, ControllerType.Mouse);
        Run(2f);
        Assert.False(undo.GetBool("Stuck"));
        Assert.True(AchievementManager.Instance.AchievementUnlocked((int)AchievementTypes.UndoPressed));
    }

    /// <summary>
    /// Builds a set of one character and one tile's globals, in the form the stuck tutorial's
    /// fields take.
    /// </summary>
    GettingStuck_Tutorial.PlayerAndWaypoints Set(int player, (int x, int z) tile)
    {
        return new GettingStuck_Tutorial.PlayerAndWaypoints { Player = player, Waypoints = new[] { level.tiles[tile].globals } };
    }

    /// <summary>Must-be sets joined by "or" only add to the cant-be sets: character 3 on its cant-be
    /// tile keeps the hint up though character 1 is on its must-be tile, and with no must-be set and
    /// character 3 off its cant-be tile, nothing brings the hint up.</summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void MustBeSetsJoinedByOrOnlyAddToTheCantBeSets(bool mustBeSet)
    {
        GettingStuck_Tutorial stuck = BootScene.Inactive<GettingStuck_Tutorial>("GettingStuck");
        BootScene.SetField(stuck, "myCheckpoint", CheckpointManager.Instance.checkpoints[1]);
        BootScene.SetField(stuck, "StuckPlayer", Set(2, (2, 1)));
        // With mustBeSet, character 3's cant-be tile is (4,1), where it stands, and character 1
        // must be on (0,1), where it stands; otherwise the cant-be tile is (3,1), which no
        // character holds, and the must-be array is empty.
        BootScene.SetField(stuck, "WhereOtherPlayersCantBe", new[] { Set(3, mustBeSet ? (4, 1) : (3, 1)) });
        BootScene.SetField(stuck, "MustBeOperator", GettingStuck_Tutorial.Operators.or);
        BootScene.SetField(stuck, "WhereOtherPlayersMustBe", mustBeSet ? new[] { Set(1, (0, 1)) } : new GettingStuck_Tutorial.PlayerAndWaypoints[0]);
        BootScene.Wake(stuck);
        Run(1f);

        // Stuck is expected true just in the first case.
        Assert.Equal(mustBeSet, ui.Part<Animator>("undoAnim").GetBool("Stuck"));
    }
}

/// <summary>
/// The breakables tutorial of a level with five checkpoints after the first, continued at checkpoint 4
/// with characters 1, 2 and 3 on (0,1), (2,1) and (4,1), and a pot holding the level's collectable.
/// </summary>
public class TutorialBreakablesTests : GameTest
{
    [Fact]
    public void ReachingCheckpointFiveDismissesTheMessagesOfTheBrokenPot()
    {
        // The same two-row level with three characters, plus five more checkpoints added through
        // the lambda.
        TestLevel level = TestLevel.Build(TestLevel.Rows(2), new[] { (0, 1), (2, 1), (4, 1) }, l => TestLevel.Checkpoints(5));
        Checkpoint[] checkpoints = CheckpointManager.Instance.checkpoints;
        // The characters start on the tiles of the checkpoint the level continues from
        checkpoints[3].waypoints = checkpoints[0].waypoints;
        // The level continues from checkpoint 4, and checkpoints[3] is handed to the tutorial
        // below as its previous checkpoint.
        GameManager.Instance.CurrentCheckpoint = 4;
        // Each call makes a new hint, so the tutorial's four messages are distinct objects.
        UIMessage Hint() { return TestLevel.Message(UIMessage.MessageTypes.Hint, "Hint"); }
        TutorialBreakables tutorial = BootScene.Inactive<TutorialBreakables>("TutorialBreakables");
        tutorial.breakPotsMessage = Hint();
        tutorial.breakableMessages = new[] { Hint(), Hint() };
        tutorial.getToDoor = Hint();
        tutorial.targetBreakable = TestLevel.NewBreakable(new Vector3(6f, 0.5f, 1f), 0);
        tutorial.previousCheckpoint = checkpoints[3];
        BootScene.Wake(tutorial);
        Run(3f);
        // Clicking the pot after 3 s breaks it, and the first breakable message is expected on
        // screen a second later.
        level.Click(tutorial.targetBreakable);
        Run(1f);
        Assert.True(tutorial.targetBreakable.Broken);
        Assert.True(tutorial.breakableMessages[0].OnScreen);

        GameManager.Instance.CurrentCheckpoint = 5; // as the level's next checkpoint is reached
        Run(1f);
        // The queue is expected empty a second after the checkpoint changes.
        Assert.Empty(CameraUI.Instance.messages);
    }
}
