using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the scene the start program builds, with a PlayerPrefs file of the test's own.</summary>
public static class Play
{
    public const string Right = "click TurnRightButton", Left = "click TurnLeftButton", Drop = "click DropButton";
    public const string GameStart = "click GameStartButton", Undo = "click UndoButton";

    /// <summary>Each stage's winning sequence, from its start.</summary>
    public static readonly string[][] Wins = {
        [Right, Right, Drop, .. Times(5, Right)],
        [.. Times(3, Right), Drop, .. Times(10, Right), Drop, .. Times(7, Right)],
        [.. Times(6, Right), Drop, .. Times(9, Right), Drop, Right, Right],
    };

    public static Scene Start(string prefs = "")
    {
        var file = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid());
        File.WriteAllText(file, prefs);
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", file);
        return new Scene();
    }

    /// <summary>A saved game whose title opens at the gate of stage, with the stages before it cleared.</summary>
    public static Scene AtGate(int stage) => Start($"TitlePlayerPosX={3 * stage}\nClearedStage={stage}");

    /// <summary>Runs the commands; returns the last one's output.</summary>
    public static string Do(this Scene scene, params string[] commands)
    {
        string said = null;
        foreach (var command in commands) said = scene.Run(command);
        return said;
    }

    /// <summary>Taps the button and steps frames until the player takes input again; returns the frames.</summary>
    public static int Tap(this Scene scene, UnityEngine.UI.Button button)
    {
        button.onClick.Invoke();
        int frames = 0;
        do UnityEngine.Engine.Frame(); while (scene.Game.IsPlayerMoving && ++frames < 1000);
        return frames;
    }

    public static string[] Times(int n, string command) => Enumerable.Repeat(command, n).ToArray();

    /// <summary>What the program prints on standard output (the sound stand-in) while it runs.</summary>
    public static string Heard(Action run)
    {
        var output = Console.Out;
        var heard = new StringWriter();
        Console.SetOut(heard);
        try { run(); } finally { Console.SetOut(output); }
        return heard.ToString();
    }
}
