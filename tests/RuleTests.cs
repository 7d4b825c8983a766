using Xunit;
using static Play;

/// <summary>The drop, switch and chained-move rules the stages rest on.</summary>
public class RuleTests
{
    [Fact]
    public void DropsActInThePlayersOwnFrame()
    {
        // Bottom 1, beside a fallen stone: it lies in the player's frame and falls flat towards +x,
        // up to the next stone.
        var scene = AtGate(1);
        Assert.Contains("player 13,13 bottom 1", scene.Do([GameStart, .. Times(3, Right), Drop, Left, Drop]));
        Assert.Equal(ObjID.Stone, scene.Game.StageData[14, 13].type);
        // Bottom 3, on its other side: it falls towards -x out of the stage, with the player.
        scene = AtGate(1);
        Assert.Contains("player 10,13 bottom 3", scene.Do([GameStart, .. Times(3, Right), Drop, Right]));
        Assert.Contains("player 6,17 bottom 0 | goal 19,10 | undo 0", scene.Do(Drop));
        // Bottom 1, beside a lying stone: it stands upright in the player's frame and falls out.
        scene = AtGate(2);
        Assert.Contains("player 8,11 bottom 1", scene.Do([GameStart, .. Times(3, Right)]));
        Assert.Contains("player 6,11 bottom 0 | goal 8,24 | undo 0", scene.Do(Drop));
        // Bottom 2, under a breakable stone: the player falls up through it and out.
        scene = Start();
        Assert.Contains("player 11,9 bottom 2", scene.Do([GameStart, .. Times(12, Right)]));
        Assert.Contains("player 9,11 bottom 0 | goal 19,6 | undo 0", scene.Do(Drop));
    }

    [Fact]
    public void ALyingStoneTipsOverOnlyFromItsUnsupportedPart()
    {
        var scene = AtGate(2);
        // Over its support it has support on both sides and stays.
        Assert.Contains("player 9,12 bottom 0 | goal 8,24 | undo 2", scene.Do([GameStart, .. Times(4, Right), Drop]));
        Assert.Equal(ObjID.Stone, scene.Game.StageData[11, 11].type);
        Assert.Contains("player 11,9 bottom 3", scene.Do(Right, Right, Drop));
        Assert.Equal((ObjID.Stone, ObjID.Stone, 0), (scene.Game.StageData[10, 9].type, scene.Game.StageData[10, 11].type, scene.Game.StageData[11, 11].type));
    }

    [Fact]
    public void TheSwitchTurnsTheStageOnlyWhenThePlayerKeepsAFloor()
    {
        var scene = AtGate(2);
        Assert.Contains("player 15,7 bottom 0 | goal 8,24", scene.Do([GameStart, .. Times(6, Right), Drop, .. Times(9, Right)]));
        // Half round, the player stands on what hung from the ceiling; undo turns it back.
        Assert.Contains("player 15,7 bottom 0 | goal 17,7", scene.Do(Drop));
        Assert.Equal(ObjID.Brick, scene.Game.StageData[15, 6].type);
        Assert.Contains("player 15,7 bottom 0 | goal 8,24", scene.Do(Undo));
        Assert.Equal(ObjID.Overturn, scene.Game.StageData[15, 6].type);
        // On the other switch the player would have no floor: the stage turns back.
        var before = scene.Do([.. Times(6, Right), "show"]);
        Assert.Contains("player 19,7 bottom 0 | goal 8,24 | undo 2", scene.Do(Drop));
        Assert.Equal(before, scene.Map());
    }

    [Fact]
    public void MoreThanTwentyChainedMovesRestartTheStage()
    {
        var scene = Start();
        // Through a breakable stone onto a lone ice block, where every roll slides on round it.
        Assert.Contains("player 7,8 bottom 0", scene.Do(GameStart, Left, Left, Drop));
        Assert.Contains("player 9,11 bottom 0 | goal 19,6 | undo 0", scene.Do(Right));
    }
}
