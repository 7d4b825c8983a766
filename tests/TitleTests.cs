/*
 * These tests start scenes from PlayerPrefs strings and check the title's status line, gate scroll
 * and settings panel. They also check that settings are written to the file at PLAYERPREFS_PATH
 * and that a new Scene reads the same file after Engine.Quit. Finally they check what GameStart
 * loads: cell types, sounds, the goal's sorting order and the object list. The last check destroys
 * an object and compresses the ids.
 */
using System;
using System.IO;
using System.Linq;
using SVGImporter;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Start, title scroll, settings, persistence and loading a stage.</summary>
public class TitleTests
{
    [Fact]
    public void StartShowsTheTitleWithThePlayerOnTheFirstGate()
    {
        var scene = Start();
        Assert.Equal("title stage 0 | player 12,14 bottom 0 | goal 0,0 | undo 0 | shows title | gates 0@12 1@15 2@18", scene.Status());
        // Bricks make the floor under the player and the ceiling, each with its object.
        Assert.Equal(ObjID.Brick, scene.Game.StageData[12, 13].type);
        Assert.Equal(ObjID.Brick, scene.Game.StageData[12, 26].type);
        // Unity names each instantiated copy with a "(Clone)" suffix.
        Assert.Contains(scene.Game.AllObjects, o => o.name == "Bricks1(Clone)");
    }

    [Fact]
    public void TitleButtonsWalkThePlayerFromGateToGate()
    {
        var scene = Start("ClearedStage=2");
        // The player stays at x 12 while the gates move by TitlePlayerPosX: at 3, every gate reads
        // three cells lower, so 0@12 becomes 0@9.
        Assert.Equal("title stage 1 | player 12,14 bottom 0 | goal 0,0 | undo 2 | shows title | gates 0@9 1@12 2@15", scene.Do("click TitleNextButton"));
        Assert.StartsWith("title stage 0 | player 12,14", scene.Do("click TitlePrevButton"));
        // Nothing lies left of the first gate.
        Assert.Contains("gates 0@12 1@15 2@18", scene.Do("click TitlePrevButton"));
        // An extra Prev keeps TitlePlayerPosX at 0 instead of going negative.
        Assert.Equal(0, scene.Game.TitlePlayerPosX);
    }

    [Fact]
    public void SettingsKeepTheChosenControlMethod()
    {
        var scene = Start();
        var setting = scene.Game.GetComponent<SettingController>();
        (float, float) Highlight() => (setting.ButtonControllButton.GetComponent<SVGImage>().color.a, setting.FlickControllButton.GetComponent<SVGImage>().color.a);

        Assert.EndsWith("shows title settings | gates 0@12 1@15 2@18", scene.Do("click SettingButton"));
        Assert.Equal((1f, 0.5f), Highlight());
        Assert.DoesNotContain("settings", scene.Do("click FlickControllButton", "click CloseButton"));
        // Closing the panel writes the setting to the temporary file that Play.Start created.
        Assert.Contains("ControllMethod=1", File.ReadAllText(Environment.GetEnvironmentVariable("PLAYERPREFS_PATH")));
        scene.Do("click SettingButton");
        Assert.Equal((0.5f, 1f), Highlight());

        scene.Do("click DeleteAllDataButton");
        // After DeleteAll the key is gone, so GetInt returns the default, -1.
        Assert.Equal(-1, PlayerPrefs.GetInt("ControllMethod", -1));
    }

    [Fact]
    public void QuitAndStartAgainOpensAtTheLastGateWithTheControlMethod()
    {
        var scene = Start("ClearedStage=2");
        scene.Do("click TitleNextButton", "click SettingButton", "click FlickControllButton", "click CloseButton", GameStart);
        // PlayerPrefs is written when the player quits, so the new Scene below reads the saved
        // gate and control method.
        Engine.Quit();

        scene = new Scene();
        Assert.StartsWith("title stage 1 | player 12,14", scene.Status());
        // "shows game" without "controls" reflects the saved swipe control.
        Assert.EndsWith("shows game", scene.Do(GameStart));
    }

    [Fact]
    public void GameStartLoadsTheStageFileAndRevealsTheGoal()
    {
        var scene = Start();
        string status = null;
        var heard = Heard(() => status = scene.Do(GameStart));

        Assert.Equal("game stage 0 | player 9,11 bottom 0 | goal 19,6 | undo 0 | shows game controls", status);
        var data = scene.Game.StageData;
        Assert.Equal((ObjID.BreakableStone, ObjID.Ice, ObjID.Brick, ObjID.Ban), (data[11, 10].type, data[16, 6].type, data[20, 5].type, data[4, 5].type));
        // Blocks drop in with the wood sound; the goal is drawn in front once its stone has broken.
        Assert.Contains("sound SE_Wood", heard);
        Assert.Equal(1, scene.Game.GetComponent<StageViewController>().Goal.GetComponent<SVGRenderer>().sortingOrder);
        // Every entry in AllObjects is also a child of the object container.
        Assert.Equal(scene.Game.AllObjects.Count, scene.Game.GetComponent<StageGenerator>().ObjectContainer.Cast<Transform>().Count());

        // Compressing the ids after an object is gone keeps each cell on its own object.
        var game = scene.Game;
        var objects = game.AllObjects;
        // The scan skips Padding cells on each side and maps each cell with an object id above 0
        // to that object; id 0 is left out because that object is destroyed next.
        var cells = Enumerable.Range(game.Padding, game.StageSizeW - 2 * game.Padding)
            .SelectMany(x => Enumerable.Range(game.Padding, game.StageSizeH - 2 * game.Padding).Select(y => (x, y)))
            .Where(c => game.ObjectData[c.x, c.y].type != ObjID.None && game.ObjectData[c.x, c.y].id > 0)
            .ToDictionary(c => c, c => objects[game.ObjectData[c.x, c.y].id]);
        UnityEngine.Object.Destroy(objects[0]);
        // A frame is stepped before compressing, since Unity finishes a Destroy at the end of the
        // frame.
        Engine.Frame();
        game.GetComponent<StageDataController>().CompressObjectID();
        Assert.All(cells, c => Assert.Same(c.Value, objects[game.ObjectData[c.Key.x, c.Key.y].id]));
    }
}
