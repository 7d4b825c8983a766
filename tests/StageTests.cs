/*
 * Each test builds a fresh scene with Play.Start or Play.AtGate, so each one has its own temporary
 * PlayerPrefs file. It drives the scene with button commands through Do, or through Tap when frame
 * counts matter. It then checks the returned status line, the StageData cells or the state of a
 * button.
 */
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Playing a stage with the control buttons.</summary>
public class StageTests
{
    [Fact]
    public void TurnsRollThePlayerAroundItsBlockAndTurnTheControls()
    {
        var scene = Start();
        scene.Do(GameStart);
        Assert.Contains("player 10,11 bottom 0", scene.Do(Right));
        Assert.Contains("player 9,11 bottom 0", scene.Do(Left));
        // Turned in quick succession, the eyes end on the last turn's side.
        scene.Tap(scene.Game.TurnRightButton);
        scene.Tap(scene.Game.TurnLeftButton);
        scene.Settle();
        Assert.Equal(180, scene.Game.PlayerEyeDirection);
        // Past the platform's end the player rounds the corner onto its side.
        Assert.Contains("player 16,10 bottom 3", scene.Do(Times(7, Right)));
        // With bottom 3 the drop button is turned to 270 degrees about z; the comparison allows
        // 0.01 because eulerAngles is a float.
        Assert.Equal(270f, scene.Game.DropButton.GetComponent<RectTransform>().rotation.eulerAngles.z, 0.01f);
        // Turning back across 0/360 degrees frees the controls as soon as turning away does.
        int back = scene.Tap(scene.Game.TurnLeftButton);
        Assert.Equal(scene.Tap(scene.Game.TurnRightButton), back);
    }

    [Fact]
    public void IceSlidesThePlayerToItsEndThenItRollsOn()
    {
        var scene = Start();
        // Right, Right, Drop breaks the stone at 11,10 and lands the player at 11,6; two more
        // rolls reach 13,6, next to the ice at 16,6.
        Assert.Contains("player 13,6 bottom 0", scene.Do([GameStart, Right, Right, Drop, Right, Right]));
        // A single roll takes the player four cells, from 13,6 to 17,6.
        Assert.Contains("player 17,6 bottom 0", scene.Do(Right));
    }

    [Fact]
    public void DropsMoveTheBlockUnderThePlayer()
    {
        var scene = AtGate(1);
        // A type of 0 marks an empty cell.
        int Cell(int x, int y) => scene.Game.StageData[x, y].type;
        // An upright stone falls straight, carrying the player.
        Assert.Contains("player 9,14 bottom 0", scene.Do([GameStart, .. Times(3, Right), Drop]));
        // The stone now fills 9,11 and 9,13, and the player's own cell 9,14 reads 0.
        Assert.Equal((ObjID.Stone, ObjID.Stone, 0), (Cell(9, 11), Cell(9, 13), Cell(9, 14)));
        // A brick stays.
        Assert.Contains("player 12,11 bottom 0 | goal 19,10 | undo 2", scene.Do([.. Times(6, Right), Drop]));
        // A lying stone with nothing under it falls flat.
        Assert.Contains("player 15,7 bottom 0", scene.Do([.. Times(4, Right), Drop]));
        // The lying stone now rests at row 6, covering x 15 to 17, and cell 15,11, which it left,
        // is empty.
        Assert.Equal((ObjID.Stone, ObjID.Stone, 0), (Cell(15, 6), Cell(17, 6), Cell(15, 11)));
        // A breakable stone breaks and the player falls to the next block.
        scene = Start();
        Assert.Contains("player 11,6 bottom 0", scene.Do(GameStart, Right, Right, Drop));
        // The breakable stone's cell, 11,10, reads 0 once the stone breaks.
        Assert.Equal(0, scene.Game.StageData[11, 10].type);
    }

    [Fact]
    public void UndoRestoresTheLastTwoRecordedMoves()
    {
        var scene = AtGate(1);
        scene.Do(GameStart);
        // No move has been recorded at the start of a stage, so undo starts disabled.
        Assert.False(scene.Game.UndoButton.interactable);
        scene.Do([.. Times(3, Right), Drop]);
        // The first undo puts the fallen stone back at 9,16 and leaves one recorded move.
        Assert.Contains("player 9,17 bottom 0 | goal 19,10 | undo 1", scene.Do(Undo));
        Assert.Equal(ObjID.Stone, scene.Game.StageData[9, 16].type);
        Assert.Contains("player 8,17 bottom 0 | goal 19,10 | undo 0", scene.Do(Undo));
        // Once both moves are undone, clicking the button gives a refusal message instead of a
        // status line.
        Assert.StartsWith("UndoButton is not interactable", scene.Do(Undo));
    }

    [Fact]
    public void PausePanelClosesResetsAndGoesBackToTheTitle()
    {
        var scene = Start();
        scene.Do(GameStart, Right);
        Assert.EndsWith("shows game controls pause", scene.Do("click PauseButton"));
        Assert.EndsWith("shows game controls", scene.Do("click ClosePauseButton"));
        // Reset returns the player to 9,11 with no undo steps, even after the earlier Right.
        Assert.Equal("game stage 0 | player 9,11 bottom 0 | goal 19,6 | undo 0 | shows game controls", scene.Do("click PauseButton", "click ResetButton"));
        Assert.StartsWith("title stage 0 | player 12,14 bottom 0 | goal 0,0 | undo 0 | shows title |", scene.Do("click PauseButton", "click ToTitleButton"));
    }

    [Fact]
    public void TheGoalSavesProgressAndStartsTheNextStageUntilTheLast()
    {
        var scene = Start();
        string status = null;
        // Heard captures standard output while the winning sequence plays, which is where
        // AudioSource.Play prints each sound.
        var heard = Heard(() => status = scene.Do([GameStart, .. Wins[0]]));
        Assert.StartsWith("game stage 1 | player 6,17 bottom 0", status);
        Assert.Contains("sound SE_GameClear volume 1.00", heard);
        Assert.Equal(1, PlayerPrefs.GetInt("ClearedStage"));
        Assert.EndsWith("gates 0@9* 1@12 2@15", scene.Do("click PauseButton", "click ToTitleButton"));

        // AtGate(2) saves TitlePlayerPosX=6 and ClearedStage=2.
        scene = AtGate(2);
        // Winning the last stage returns to the title instead of loading another stage.
        Assert.StartsWith("title stage 2 | player 12,14", scene.Do([GameStart, .. Wins[2]]));
        Assert.EndsWith("gates 0@6 1@9 2@12*", scene.Status());
    }

    [Fact]
    public void RollingIntoTheBanRingRestartsTheStage()
    {
        var scene = Start();
        Assert.Contains("player 5,11 bottom 0", scene.Do([GameStart, .. Times(4, Left)]));
        // The fifth roll to the left enters the ban ring and restarts the stage at 9,11 with no
        // undo steps.
        Assert.Contains("player 9,11 bottom 0 | goal 19,6 | undo 0", scene.Do(Left));
    }

    [Fact]
    public void TheFlagStopsTheTitleBeforeTheFirstUnclearedGate()
    {
        var scene = Start();
        // One step right the flag stands before gate 1; no gate lies under the player.
        var blocked = scene.Do("click TitleNextButton");
        Assert.EndsWith("gates 0@11 1@14 2@17", blocked);
        Assert.Equal(blocked, scene.Do("click TitleNextButton"));
        Assert.Equal(blocked, scene.Do(GameStart));

        // This goes back to gate 0, wins stage 0 and returns to the title; ClearedStage is now 1,
        // so the flag lets the player reach gate 1.
        scene.Do(["click TitlePrevButton", GameStart, .. Wins[0], "click PauseButton", "click ToTitleButton", "click TitlePrevButton"]);
        Assert.StartsWith("title stage 1", scene.Do("click TitleNextButton"));
        Assert.StartsWith("game stage 1", scene.Do(GameStart));
    }
}
