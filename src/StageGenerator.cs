/*
 * Builds the visible stage from the grid held by gameController. GenerateStage clears whatever
 * sits under ObjectContainer and places the player and goal. It then walks ObjectData column by
 * column and spawns one object per occupied cell through GenerateObject. Each spawned object is
 * appended to gameController.AllObjects, and its index is written back into the cell's id, so
 * later code reaches a cell's object as AllObjects[id]. Positions use an origin of minus half the
 * grid size times RectSize, which centers the grid on the container's local origin.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageGenerator : MonoBehaviour
{
    [SerializeField]
    public GameController gameController;

    public Transform ObjectContainer;

    public GameObject[] Bricks;
    public GameObject[] Stones;
    public GameObject[] Ices;
    public GameObject BreakableStone;
    public GameObject OverturnSwitch;
    public GameObject Gate;
    public GameObject Stopper;

    public SVGImporter.SVGAsset[] NumberText;

    public GameObject Player;
    public GameObject Goal;

    /// <summary>
    /// Flags indexed directly by ObjID value and filled in Awake for five types; an ObjID of 100 or
    /// more would throw here.
    /// </summary>
    private bool[] supportedType = new bool[100];
    private void Awake()
    {
        supportedType[ObjID.Brick] = true;  // レンガ
        supportedType[ObjID.Stone] = true;  // 石
        supportedType[ObjID.Ice] = true;  // 氷
        supportedType[ObjID.Gate] = true; // ゲート
        supportedType[ObjID.Stopper] = true; // ストッパー
    }

    void Start()
    {
        // The goal stays invisible at zero scale until GenerateStage runs in game mode.
        Goal.transform.localScale = Vector2.zero;
    }

    // 配置してあるオブジェクトを消す
    public void ClearStage()
    {
        foreach (Transform child in ObjectContainer)
        {
            Destroy(child.gameObject);
        }
    }

    public void GenerateStage(bool setPlayer)
    {
        // Sizes 1 to 3 index these arrays as size - 1, so slots 0 to 2 are checked; if any is
        // missing the method returns before ClearStage and the current stage is left as it was.
        for (int i = 0; i < 3; i++)
        {
            if (Bricks.Length <= i || Bricks[i] == null || Stones.Length <= i || Stones[i] == null)
            {
                Debug.Log("<color=red>BricksかStonesの" + i + "番目がnullやで</color>");
                return;
            }
        }

        ClearStage();

        // Emptying AllObjects makes the ids written below start again at 0 and match list
        // positions.
        gameController.AllObjects.Clear();
        // Lower-left corner of the grid in container space, e.g. StageSizeW 10 and RectSize 1 give
        // stageX = -5.
        float stageX = (-gameController.StageSizeW) * gameController.RectSize / 2;
        float stageY = (-gameController.StageSizeH) * gameController.RectSize / 2;

        if (setPlayer)
        {
            gameController.SetPlayer();
        }
        Player.transform.localScale = Vector2.one * gameController.RectSize;

        // The +0.5 centers the goal in its cell: GoalX 3 with the example above gives -5 + 3.5 =
        // -1.5.
        Goal.transform.localPosition = new Vector2(stageX + (gameController.GoalX + 0.5f) * gameController.RectSize, stageY + (gameController.GoalY + 0.5f) * gameController.RectSize);

        if (gameController.IsGameMode)
        {
            Goal.transform.localScale = Vector2.one * gameController.RectSize;
        }
        else
        {
            Goal.transform.localScale = Vector2.zero;
        }

        for (int j = 0; j < gameController.StageSizeW; j++)
        {
            for (int k = 0; k < gameController.StageSizeH; k++)
            {
                if (gameController.ObjectData[j, k].type == ObjID.None) continue; //空のマスはスキップ
                if (gameController.ObjectData[j, k].type == ObjID.Player) continue; //ゴールはスキップ
                if (gameController.ObjectData[j, k].type == ObjID.Goal) continue; //コピペしたものを貼り付けるマスはスキップ

                var Object = GenerateObject(gameController.ObjectData[j, k]);
                if(Object != null)
                {
                    // The id is read before Add, so it equals the object's index in AllObjects.
                    gameController.ObjectData[j, k].id = gameController.AllObjects.Count;
                    gameController.AllObjects.Add(Object);
                }
            }
        }
    }

    public GameObject GenerateObject(GameController.Obj objData)
    {
        GameObject Object = null;
        float stageX = (-gameController.StageSizeW) * gameController.RectSize / 2;
        float stageY = (-gameController.StageSizeH) * gameController.RectSize / 2;

        if (objData.type == ObjID.None) return null;
        if (objData.type == ObjID.Player) return null;
        if (objData.type == ObjID.Goal || objData.type == ObjID.Ban) return null;

        // size picks the prefab as size - 1, so size 1 uses element 0; a size of 0 or past the
        // array's end throws.
        int size = objData.size;
        int direction = objData.direction;
        switch (objData.type)
        {
            case ObjID.Brick: // レンガ
                Object = Instantiate(Bricks[size - 1]);
                break;
            case ObjID.Stone: // 石
                Object = Instantiate(Stones[size - 1]);
                break;
            case ObjID.Ice: // こおり
                Object = Instantiate(Ices[size - 1]);
                break;
            case ObjID.BreakableStone: // 割れる石
                Object = Instantiate(BreakableStone);
                break;
            case ObjID.Overturn: // 反転スイッチ
                Object = Instantiate(OverturnSwitch);
                break;
            case ObjID.Gate: // ゲート
                Object = Instantiate(Gate);
                // gateID picks the number graphic from NumberText and, through the stage-cleared
                // record, whether the gate's star shows.
                Object.GetComponent<ObjectInfo>().text.GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = NumberText[objData.gateID];
                Object.GetComponent<ObjectInfo>().star.SetActive(PlayerPrefsController.IsStageCleared(objData.gateID));
                break;
            case ObjID.Stopper: // ストッパー
                Object = Instantiate(Stopper);
                break;
            default:
                print(objData.type);
                break;
        }
        Object.transform.parent = ObjectContainer;

        // Objects sit at their cell's lower-left corner, not at its center as the goal does.
        float positionX = stageX + objData.x * gameController.RectSize;
        float positionY = stageY + objData.y * gameController.RectSize;
        // With direction 0 the object turns 90 degrees per switchDirection step and its origin
        // moves one cell along the matching axes, e.g. switchDirection 2 turns it 180 degrees and
        // moves its origin from (x, y) to (x + RectSize, y + RectSize), the opposite corner of the
        // cell.
        if (direction == 0)
        {
            Object.transform.localRotation = Quaternion.Euler(0, 0, 90 * objData.switchDirection);
            if (objData.switchDirection == 1) positionX += gameController.RectSize;
            if (objData.switchDirection == 2)
            {
                positionX += gameController.RectSize;
                positionY += gameController.RectSize;
            }
            if (objData.switchDirection == 3) positionY += gameController.RectSize;
        }
        else
        {
            // Any nonzero direction gives a fixed 90-degree turn with a one-cell shift right, and
            // switchDirection is ignored.
            Object.transform.localRotation = Quaternion.Euler(0, 0, 90);
            positionX += gameController.RectSize;
        }

        Object.transform.localPosition = new Vector2(positionX, positionY);
        Object.transform.localScale = Vector2.one * gameController.RectSize;
        return Object;
    }

    /// <summary>
    /// Same id-then-add pattern as GenerateStage: the stored id is the index the object gets in
    /// list.
    /// </summary>
    private void SetObjectID(int i, int j, ref GameObject obj, ref List<GameObject> list)
    {
        gameController.ObjectData[i, j].id = list.Count;
        list.Add(obj);
    }
}
