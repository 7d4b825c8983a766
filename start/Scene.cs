// The start program's scene, built in code where Unity would load a scene file; all art is blank.
// It also does what Unity's player does around the scene: it taps buttons, presses the touch area
// and steps frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using SVGImporter;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Run, Settle, Status and Map all read the one GameController built in the constructor. Find and
/// the wiring pass both look objects up in the named table, so a name must be registered before the
/// wiring pass to reach any field.
/// </summary>
public class Scene
{
    /// <summary>
    /// The most frames Settle steps in one call, so a coroutine that never ends gives a warning
    /// line instead of hanging the command loop.
    /// </summary>
    const int FrameCap = 100000;

    public readonly GameController Game;
    /// <summary>
    /// Filled by Make and by hand with GameObjects, arrays, assets and clips. A later Make under
    /// the same name replaces the entry, so "Image", which every Block creates, ends up naming the
    /// image of the last block made, the Gate.
    /// </summary>
    readonly Dictionary<string, object> named = new Dictionary<string, object>();

    public Scene()
    {
        // Clears the engine's behaviour, coroutine and destroy lists, its frame count and the
        // PlayerPrefs store, so nothing from an earlier scene carries over.
        Engine.Boot();
        var main = new GameObject("GameController");
        // AddComponent wakes a component only when its object is active. Keeping this object off
        // means Awake waits until every field is wired and the object is switched on at the end of
        // the constructor.
        main.SetActive(false);
        // This list sets the order the components are added in, and so the order in which Awake,
        // Start and Update reach them.
        var behaviours = new[] {
            typeof(ProjectController), typeof(GameController), typeof(StageGenerator), typeof(StageDataController),
            typeof(PlayerController), typeof(StorageController), typeof(StageViewController), typeof(GestureController),
            typeof(SettingController), typeof(GameUIController), typeof(TitleUIController), typeof(PlayerPrefsController),
            typeof(SoundController), typeof(AudioSource) }.Select(main.AddComponent).ToArray();
        Game = main.GetComponent<GameController>();
        // The name maps to the whole controller object; the wiring pass turns it into that
        // object's component of the field's type.
        named["projectController"] = main;

        var canvas = Make("Canvas", null);
        Buttons(Make("TitleUIGroup", canvas), "TitleNextButton", "TitlePrevButton", "GameStartButton", "SettingButton");
        var gameUI = Make("GameUIGroup", canvas);
        Make("TouchArea", gameUI);
        Buttons(gameUI, "PauseButton", "UndoButton");
        Buttons(Make("GameControllUIGroup", gameUI), "TurnRightButton", "TurnLeftButton", "DropButton");
        Buttons(Make("PauseUIGroup", canvas), "ClosePauseButton", "ResetButton", "ToTitleButton");
        Buttons(Make("Setting", canvas), "CloseButton", "ButtonControllButton", "FlickControllButton", "DeleteAllDataButton");
        Find("ButtonControllButton").AddComponent<SVGImage>();
        Find("FlickControllButton").AddComponent<SVGImage>();

        var container = Make("GameContainer", null);
        Make("ObjectContainer", container);
        var holder = Make("PlayerImageHolder", Make("Player", container));
        // Arrays are assigned as they are; the wiring pass converts only a lone GameObject into a
        // component.
        named["PlayerImages"] = new[] { Image("PlayerImage", holder) };
        named["PlayerEyes"] = new[] { Make("PlayerEyeLeft", holder), Make("PlayerEyeRight", holder) };
        Make("Goal", container).AddComponent<SVGRenderer>();

        // Prefabs sit under an inactive holder, so they never wake, as assets don't.
        var prefabs = Make("Prefabs", null);
        prefabs.SetActive(false);
        foreach (var kind in new[] { "Bricks", "Stones", "Ices" })
        {
            // Each kind holds three prefabs of size 1 to 3 at index 0 to 2; for example,
            // named["Stones"][1] is Stones2.
            named[kind] = Enumerable.Range(1, 3).Select(size => Block(kind + size, prefabs).gameObject).ToArray();
        }
        // The wiring pass covers only the controller object's behaviours, so fields on prefab
        // components are set here by hand.
        var stone = Make("BreakableStone", prefabs).AddComponent<BreakableStoneController>();
        stone.Stone = Image("Stone", stone.gameObject);
        stone.BrokenPiecesHolder = Make("BrokenPiecesHolder", stone.gameObject);
        stone.BrokenPieces = Enumerable.Range(0, 4).Select(i => Image("Piece" + i, stone.BrokenPiecesHolder)).ToArray();
        Image("OverturnSwitch", prefabs);
        var gate = Block("Gate", prefabs);
        gate.text = Image("Text", gate.gameObject);
        gate.star = Image("Star", gate.gameObject);
        Image("Stopper", prefabs);

        // Counts the files in Resources/Stages beside the built program. NumberText gets one asset
        // per stage, named by its index from "0".
        var stages = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Stages")).Length;
        main.GetComponent<ProjectController>().StageNum = stages;
        named["NumberText"] = Enumerable.Range(0, stages).Select(i => new SVGAsset(i.ToString())).ToArray();
        foreach (var clip in new[] { "SE_Wood", "SE_GameClear", "SE_Unlock" }) named[clip] = new AudioClip(clip);

        // Every field left empty is wired, as the inspector would, to what bears its name.
        foreach (var behaviour in behaviours)
        {
            foreach (var field in behaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                // A value-type field boxes to a non-null value, so it is never wired; a reference
                // field that is already set keeps its value.
                if (field.GetValue(behaviour) != null || !named.TryGetValue(field.Name, out var value)) continue;
                // A field of component type gets that object's component, or null if the object
                // has none; for example, a field named Goal typed SVGRenderer would get the Goal
                // object's renderer.
                if (value is GameObject gameObject && field.FieldType != typeof(GameObject)) value = gameObject.GetComponent(field.FieldType);
                field.SetValue(behaviour, value);
            }
        }
        // Switching the object on wakes each component in list order; Settle's first frame then
        // calls Start on each.
        main.SetActive(true);
        Settle();
    }

    GameObject Make(string name, GameObject parent)
    {
        var gameObject = new GameObject(name, typeof(RectTransform));
        // Passing false keeps the new object's default local position, rotation and scale; a null
        // parent makes a root object.
        gameObject.transform.SetParent(parent?.transform, false);
        named[name] = gameObject;
        return gameObject;
    }

    GameObject Image(string name, GameObject parent)
    {
        var gameObject = Make(name, parent);
        gameObject.AddComponent<SVGRenderer>();
        return gameObject;
    }

    ObjectInfo Block(string name, GameObject parent)
    {
        var info = Make(name, parent).AddComponent<ObjectInfo>();
        info.obj = Image("Image", info.gameObject);
        return info;
    }

    void Buttons(GameObject group, params string[] names)
    {
        foreach (var name in names) Make(name, group).AddComponent<Button>();
    }

    /// <summary>
    /// Gives null for an unknown name and for a name bound to an array, asset or clip.
    /// </summary>
    GameObject Find(string name) => named.TryGetValue(name, out var value) ? value as GameObject : null;

    /// <summary>Runs one typed command and returns what the program prints for it.</summary>
    public string Run(string command)
    {
        // A blank or all-space line splits into nothing, so FirstOrDefault gives null and the
        // command prints an empty line.
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var said = new StringBuilder();
        switch (words.FirstOrDefault())
        {
            case null:
                return "";
            case "show":
                return Map();
            case "click" when words.Length == 2:
                var button = Find(words[1])?.GetComponent<Button>();
                if (button == null) return "no button " + words[1];
                // A hidden or non-interactable button is reported and not clicked, since a player
                // could not press it; the frames and the status line still follow.
                if (!button.gameObject.activeInHierarchy) said.AppendLine(words[1] + " is hidden");
                else if (!button.interactable) said.AppendLine(words[1] + " is not interactable");
                else button.onClick.Invoke();
                break;
            // Needs exactly four numbers: start x and y, then end x and y. Anything else falls
            // through to the unknown-command reply.
            case "swipe" when words.Length == 5 && words.Skip(1).All(w => float.TryParse(w, out _)):
                var p = words.Skip(1).Select(float.Parse).ToArray();
                // The press is held at the start point for one frame, then released at the end
                // point, and Settle steps on from there. For example, "swipe 100 200 300 200"
                // presses at (100,200) and lets go at (300,200).
                Input.mousePosition = new Vector3(p[0], p[1], 0);
                Input.pressed = true;
                // The touch area calls StartJudge when it is pressed.
                if (Find("TouchArea").activeInHierarchy) Game.GetComponent<GestureController>().StartJudge();
                else said.AppendLine("TouchArea is hidden");
                Engine.Frame();
                Input.mousePosition = new Vector3(p[2], p[3], 0);
                Input.pressed = false;
                break;
            default:
                return "unknown command: " + command;
        }
        said.Append(Settle());
        return said.Append(Status()).ToString();
    }

    /// <summary>Steps frames until no coroutine runs.</summary>
    public string Settle()
    {
        int frames = 0;
        // Steps at least one frame even when nothing runs, so every command gets an Update pass.
        // It gives up after FrameCap frames if coroutines are still waiting.
        do Engine.Frame(); while (Engine.Busy && ++frames < FrameCap);
        return Engine.Busy ? $"still running after {FrameCap} frames\n" : "";
    }

    public string Status()
    {
        var g = Game;
        // Names only the groups that are active in the hierarchy, so a group whose parent is
        // hidden is left out.
        var shows = new[] { ("title", "TitleUIGroup"), ("game", "GameUIGroup"), ("controls", "GameControllUIGroup"), ("pause", "PauseUIGroup"), ("settings", "Setting") }
            .Where(ui => Find(ui.Item2).activeInHierarchy).Select(ui => ui.Item1);
        var status = $"{(g.IsGameMode ? "game" : "title")} stage {(g.IsGameMode ? g.StageIndex : g.SelectedStageIndex)}"
            + $" | player {g.PlayerX},{g.PlayerY} bottom {g.PlayerBottom} | goal {g.GoalX},{g.GoalY} | undo {g.History.Count}"
            + $" | shows {string.Join(" ", shows)}";
        // Gates are listed only on the title screen.
        if (g.IsGameMode) return status;
        var gates = new List<string>();
        for (int x = 0; x < g.StageSizeW; x++)
        {
            for (int y = 0; y < g.StageSizeH; y++)
            {
                if (g.ObjectData[x, y].type != ObjID.Gate) continue;
                var info = g.AllObjects[g.ObjectData[x, y].id].GetComponent<ObjectInfo>();
                // Shows the name of the gate's number asset, then its column, then a star if its
                // star image is on. For example, a gate in column 3 showing asset "2" with the
                // star on reads 2@3*. The row is not printed.
                gates.Add($"{info.text.GetComponent<SVGRenderer>().vectorGraphics.name}@{x}{(info.star.activeSelf ? "*" : "")}");
            }
        }
        return status + " | gates " + string.Join(" ", gates);
    }

    /// <summary>The stage map from StageData, top row first.</summary>
    public string Map()
    {
        var g = Game;
        var map = new StringBuilder();
        // Rows run from the top y down to 0, so higher cells print higher up.
        for (int y = g.StageSizeH - 1; y >= 0; y--)
        {
            for (int x = 0; x < g.StageSizeW; x++)
            {
                int type = g.StageData[x, y].type;
                // The player outranks the goal, which outranks the cell. Empty cells print '.',
                // types 1 to 9 print as digits, Ban prints 'x' and any other type above 9 prints
                // '#'. The goal is marked only in game mode.
                map.Append(x == g.PlayerX && y == g.PlayerY ? '@'
                    : g.IsGameMode && x == g.GoalX && y == g.GoalY ? 'G'
                    : type == 0 ? '.' : type <= 9 ? (char)('0' + type) : type == ObjID.Ban ? 'x' : '#');
            }
            map.AppendLine();
        }
        return map.ToString();
    }
}
