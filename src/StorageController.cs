using System;
using UnityEngine;

/// <summary>
/// Loads a stage file (Resources/Stages/{index}) into a fresh ObjectData grid. Each line is one
/// object: "type x y direction size [switchDirection]", in ObjectData cell coordinates.
/// </summary>
public class StorageController : MonoBehaviour
{
    public GameController gameController;

    // ステージデータの読み込み
    public void LoadStageData(int stageIndex)
    {
        // The grid on screen becomes PreObjectData, so its objects can be kept or deleted.
        gameController.PreObjectData = gameController.ObjectData;
        gameController.ObjectData = new GameController.Obj[gameController.StageSizeW, gameController.StageSizeH];
        gameController.PlayerBottom = 0;

        var stage = Resources.Load<TextAsset>("Stages/" + stageIndex);
        foreach (var line in stage.text.Split('\n'))
        {
            var v = Array.ConvertAll(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), int.Parse);
            if (v.Length < 5) continue;
            gameController.ObjectData[v[1], v[2]] = new GameController.Obj(v[0], 0, v[1], v[2], v[3], v[4], 0, v.Length > 5 ? v[5] : 0);
        }
    }
}
