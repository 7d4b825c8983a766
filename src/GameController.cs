/*
 * Central game controller that owns the state the other components share: the ObjectData and
 * StageData grids indexed [x, y], the player and goal cell indices, the undo History and the
 * SwitchingMode, IsPlayerMoving and Playing flags. StartApplication must run after Awake and
 * before anything else, because it fetches the sibling components, gives each one this controller
 * and wires every button. Switching to game mode loads and initializes the chosen stage, and
 * InitGame then releases the locks. Player input goes through DropPlayer and RotatePlayer, which
 * snapshot the grid into History before a move so that Undo can restore it.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Count of stages. The last stage index is StageNum - 1, which GameClear uses to return to the
    /// title.
    /// </summary>
    public int StageNum;
    public int ClearedStageIndex;   // クリア済みの最も進んだステージ
    /// <summary>
    /// When true, the on-screen turn and drop buttons are shown and gestures are ignored; when
    /// false, GestureController handles input.
    /// </summary>
    public bool ControllMethod;
    public bool IsGameMode;         // ゲームステージならTrue
    public bool Playing;
    public bool SwitchingMode;      // タイトルからゲームへの遷移中はFalse
    public int StageIndex;          // 現在のステージ番号
    /// <summary>
    /// Title-screen x index of each stage's gate, filled in InitVariables.
    /// </summary>
    public int[] GameGatePos;
    public Obj[,] ObjectData;
    public Obj[,] PreObjectData;    // StageDataControllerでのみ使用
    public StageDataUnit[,] StageData;
    public bool IsUIMoving;
    public int PlayerX;         // プレイヤーのx座標ではなくx座標のindexを返す
    public int PlayerY;         // プレイヤーのy座標ではなくy座標のindexを返す
    /// <summary>
    /// Side the player rests on, 0 to 3. The game UI rotates its buttons by PlayerBottom * 90
    /// degrees.
    /// </summary>
    public int PlayerBottom;
    public int PlayerEyeDirection;
    /// <summary>
    /// Input lock. ScrollStage, TitleToGameMode, DropPlayer and RotatePlayer all return while it is
    /// true.
    /// </summary>
    public bool IsPlayerMoving;
    public int GoalX;
    public int GoalY;
    public int SelectedStageIndex;  // タイトル画面で選択されているステージ番号
    public int TitlePlayerPosX;     // タイトル画面でのプレイヤーの場所
    public readonly int StartTitlePlayerPosX = 7;
    public readonly int Padding = 5;        // PreObjectDataの余白
    public readonly int StageSizeH = 32;    // ObjectData[]の配列サイズ
    public readonly int StageSizeW = 26;    // ObjectData[]の配列サイズ
    public readonly int DefaultSizeH = 14;
    public readonly int DefaultSizeW = 8;
    public readonly int TitleFloorPosition = 9;
    public static int[] titleData = {
        1,0,0,
        2,0,0,
        3,0,0,
        4,0,0,
        5};
    public List<GameObject> AllObjects = new List<GameObject>();
    public List<Obj> AddObjectData = new List<Obj>();
    public List<int> DeleteObjectID = new List<int>();
    /// <summary>
    /// Undo snapshots with the newest entry last. AddHistry keeps at most two entries.
    /// </summary>
    public List<HistoryData> History = new List<HistoryData>();
    public float RectSize;

    /* UI */
    public GameObject TitleUIGroup;
    public GameObject GameUIGroup;
    public GameObject PauseUIGroup;
    public GameObject GameControllUIGroup;
    public Button TurnRightButton;
    public Button TurnLeftButton;
    public Button DropButton;
    public Button UndoButton;
    public Button PauseButton;
    public Button ClosePauseButton;
    public Button ResetButton;
    public Button ToTitleButton;
    public Button TitleNextButton;
    public Button TitlePrevButton;
    public Button GameStartButton;
    public Button SettingButton;

    /* 外部のスクリプト */
    // These are all fetched from this same GameObject in AttachThisToOtherScript.
    StageGenerator stageGenerator;
    StageDataController stageDataController;
    PlayerController playerController;
    StorageController storageController;
    StageViewController stageViewController;
    GestureController gestureController;
    SettingController settingController;
    GameUIController gameUIController;
    TitleUIController titleUIController;
    PlayerPrefsController prefsController;
    SoundController soundController;

    void Awake()
    {
        // The grids are allocated here so they already exist when StartApplication later wires the
        // other components.
        InitVariables();
    }

    public void StartApplication()
    {
        // This must come first, because SwitchToTitleMode uses the components fetched there.
        InitRelation();
        SwitchToTitleMode(false);
    }

    // タイトル画面からゲーム画面へ
    public void SwitchToGameMode(bool takeOver)
    {
        // A value of -1 means no stage is selected, so the switch is ignored.
        if (SelectedStageIndex == -1)
        {
            return;
        }
        SwitchingMode = true;
        // Stores the title offset for this gate so the title screen can reopen there. For example,
        // stage 2 has its gate at 13, giving 13 - 7 = 6.
        prefsController.SetTitlePlayerPosX(GameGatePos[SelectedStageIndex] - StartTitlePlayerPosX);
        // Clearing History keeps Undo from restoring a snapshot taken in another stage or attempt.
        History.Clear();
        TitleUIGroup.SetActive(false);
        StageIndex = SelectedStageIndex;
        IsGameMode = true;

        gameUIController.SetUndoButton();
        // SwitchingMode is already true at this point, so this disables the pause button until
        // StartGame runs.
        gameUIController.SetPauseButton();

        ControllMethod = prefsController.GetControllMethod();
        ClearedStageIndex = prefsController.GetClearedStage();
        // Both branches clear the old listeners first, so calling this on every switch never
        // stacks duplicate handlers.
        if (ControllMethod)
        {
            ActivateControllButton();
        }
        else
        {
            DeactivateControllButton();
        }
        InitGameData(SelectedStageIndex, takeOver);
        // takeOver is negated before the view animation receives it; GameOver passes true here to
        // restart the current stage.
        StartCoroutine(stageViewController.ToGameAnimation(!takeOver));
        StartCoroutine(gameUIController.RotateGameUI(false));
    }

    // ゲーム画面からタイトル画面へ
    public void SwitchToTitleMode(bool animation)
    {
        // Ignores the request while a switch is already running; InitTitle and StartGame clear the
        // flag.
        if (SwitchingMode)
        {
            return;
        }
        SwitchingMode = true;
        PauseUIGroup.SetActive(false);
        GameUIGroup.SetActive(false);
        IsGameMode = false;
        Playing = false;
        // This locks title scrolling and gate entry until InitTitle clears it.
        IsPlayerMoving = true;
        TitlePlayerPosX = prefsController.GetTitlePlayerPosX();
        ClearedStageIndex = prefsController.GetClearedStage();
        InitTitleData();
        if (animation)
        {
            StartCoroutine(stageViewController.ToTitleAnimation());
        }
        else
        {
            InitTitle();
        }
    }

    // ステージを左右にスクロール
    private void ScrollStage(int dir)
    {
        if (IsGameMode || IsPlayerMoving)
        {
            return;
        }
        if (TitlePlayerPosX + dir < 0)  // 左限界を指定
        {
            return;
        }
        // クリア済みの最も進んだステージに来たら右方向に移動しない
        if (dir > 0 && ObjectData[PlayerX + 2, PlayerY].gateID > ClearedStageIndex)
        {
            return;
        }
        if (StageData[PlayerX + dir, PlayerY].isWall)
        {
            return;
        }
        // On the title screen the player moves by rotating, with the turn direction opposite to
        // the scroll direction.
        RotatePlayer(-dir);
        stageViewController.ScrollStage(dir);
    }

    /// <summary>
    /// Repeats single scroll steps until the player stands on a Gate or the next cell in that
    /// direction is a wall. The entry guards apply only to the first step.
    /// </summary>
    private IEnumerator ScrollStageOnTitle(int dir)
    {
        if (IsGameMode || IsPlayerMoving)
        {
            yield break;
        }
        if (TitlePlayerPosX + dir < 0)  // 左限界を指定
        {
            yield break;
        }
        // クリア済みの最も進んだステージに来たら右方向に移動しない
        if (dir > 0 && ObjectData[PlayerX + 2, PlayerY].gateID > ClearedStageIndex)
        {
            yield break;
        }
        if (StageData[PlayerX + dir, PlayerY].isWall)
        {
            yield break;
        }
        do
        {
            RotatePlayer(-dir);
            stageViewController.ScrollStage(dir);
            // Waits for the current step's animation to clear IsPlayerMoving before the loop
            // condition reads the new position.
            while (IsPlayerMoving)
            {
                yield return null;
            }
        } while (StageData[PlayerX, PlayerY].type != ObjID.Gate && !StageData[PlayerX + dir, PlayerY].isWall);
    }

    private void ToSetting()
    {
        settingController.OpenSetting();
    }

    private void Pause()
    {
        gameUIController.OpenPause();
    }

    // 次にプレイするステージのステージ番号を決定し、タイトル画面からゲーム画面へ移動する
    private void TitleToGameMode()
    {
        // Entering a stage is only possible while standing on a Gate cell.
        if (ObjectData[PlayerX, PlayerY].type != ObjID.Gate)
        {
            return;
        }
        if (IsPlayerMoving)
        {
            return;
        }
        SwitchToGameMode(false);
    }

    // ゲーム画面のためのステージデータを初期化
    private void InitGameData(int stageIndex, bool takeOver)
    {
        IsGameMode = true;
        // The stage must be loaded before InitStageData can initialize from it.
        storageController.LoadStageData(stageIndex);
        stageDataController.InitStageData(takeOver);
    }

    // ゲーム画面の初期化
    public void InitGame()
    {
        stageGenerator.GenerateStage(true);
        stageDataController.SetStageData();
        GameUIGroup.SetActive(true);
        GameControllUIGroup.SetActive(ControllMethod);
        // CompressObjectID runs after SetStageData and before StartGame releases the input locks.
        stageDataController.CompressObjectID();
        StartGame();
    }

    private void StartGame()
    {
        // Releases every lock set during the switch.
        SwitchingMode = false;
        IsPlayerMoving = false;
        IsUIMoving = false;
        Playing = true;
        // This is called again now that SwitchingMode is false, which re-enables the pause button.
        gameUIController.SetPauseButton();
    }

    // タイトル画面のためのステージデータを初期化
    private void InitTitleData()
    {
        stageDataController.InitTitleStageData();
    }

    // タイトル画面の初期化
    public void InitTitle()
    {
        stageGenerator.GenerateStage(true);
        stageDataController.SetStageData();
        TitleUIGroup.SetActive(true);
        stageDataController.CompressObjectID();
        IsPlayerMoving = false;
        SwitchingMode = false;
    }

    public IEnumerator GameClear()  // ステージをクリアしたときの処理
    {
        // クリア演出終了時にリトライ等の操作がされないように、
        // ゲームを停止している
        IsPlayerMoving = true;
        Playing = false;

        // リザルト画面の代わりに次のステージを開始する
        SelectedStageIndex = StageIndex + 1;
        if (ClearedStageIndex == StageIndex)    // クリアしたステージが最も進んだステージだったら，ステージを進める
        {
            // Advances progress by one stage but caps it at the last stage. With StageNum 5 and
            // StageIndex 4, the value stays 4.
            prefsController.SetClearedStage(Mathf.Min(StageIndex + 1, StageNum - 1));
        }
        PlayerPrefsController.SetStageCleared(StageIndex);

        yield return new WaitForSeconds(0.3f);
        soundController.PlayGameClearSE();
        yield return stageViewController.GameClearAnimation();
        yield return new WaitForSeconds(0.5f);
        // After the final stage the game returns to the title at that stage's gate, not to a
        // further stage.
        if (StageIndex + 1 == StageNum) // 最終ステージだったら最終ステージのゲートの位置から，最後のタイトル画面に戻る
        {
            prefsController.SetTitlePlayerPosX(GameGatePos[StageNum - 1] - StartTitlePlayerPosX);
            SwitchToTitleMode(true);
        }
        else
        {
            SwitchToGameMode(false);
        }
        yield break;
    }

    /// <summary>
    /// Also used by the Reset button. It restarts the current stage with takeOver set to true.
    /// </summary>
    public IEnumerator GameOver()   // ステージをクリアできずにゲームオーバーになったときの処理
    {
        PauseUIGroup.SetActive(false);
        IsPlayerMoving = true;
        Playing = false;
        // Resets the player indices to 0 before SetPlayer runs.
        PlayerX = 0;
        PlayerY = 0;
        SetPlayer();
        yield return new WaitForSeconds(0.3f);
        SwitchToGameMode(true);
        yield break;
    }

    // 一手戻る
    private void Undo()
    {
        BackHistry();
    }


    public void CheckGame() // ゲーム内容のステートチェック
    {
        // The goal check and the Ban check are independent, so both run on the same call.
        if (PlayerX == GoalX && PlayerY == GoalY)   // ゴールの判定
        {
            Debug.Log("Goal!");
            StartCoroutine(GameClear());
        }

        if (StageData[PlayerX, PlayerY].type == ObjID.Ban)  // BanにINしたらゲームオーバー
        {
            StartCoroutine(GameOver());
        }
    }

    public void SetPlayer()
    {
        stageViewController.SetPlayer();
    }

    public void ScrollStageData(int dir)
    {
        stageDataController.ScrollStage(dir);
    }

    public void SetStageData()
    {
        stageDataController.SetStageData();
    }

    /// <summary>
    /// Applies each move in list order and waits for every move's animation before starting the
    /// next. GameOver runs only after all the moves.
    /// </summary>
    public IEnumerator MoveObjects(List<MoveObjData> objectList, bool gameOver)
    {
        foreach (MoveObjData od in objectList)
        {
            yield return stageViewController.SetObject(od.obj.id, od.obj.x, od.obj.y, od.obj.direction, od.rotate, od.x, od.y, od.direction);
        }
        if (gameOver)
        {
            StartCoroutine(GameOver());
        }
        yield break;
    }

    public IEnumerator BreakObject(int id, int x, int y, int dir, int dis, int axis, int speed)
    {
        // The break animation runs alongside the slide and is not awaited. The object is removed
        // from the data only after the slide finishes.
        StartCoroutine(stageViewController.BreakObject(id));
        yield return stageViewController.SlidePlayer(dir, dis, axis, speed);
        stageDataController.DeleteObject(id);
        yield break;
    }

    public IEnumerator RotatePlayer(int dir, int angle, float px, float py, int playerX, int playerY)
    {
        yield return stageViewController.RotatePlayer(dir, angle, px, py, playerX, playerY);
        yield break;
    }

    public IEnumerator SlidePlayer(int dir, int dis, int axis, int speed)
    {
        yield return stageViewController.SlidePlayer(dir, dis, axis, speed);
        yield break;
    }

    public IEnumerator RotatePlayerEyes(int dir)
    {
        yield return StartCoroutine(stageViewController.RotatePlayerEyes(dir));
        yield break;
    }

    /// <summary>
    /// The view rotates first. If stageDataController.RotateStage then returns false, the stage is
    /// rebuilt, the view rotates again, and the ObjectData array and goal saved before the rotation
    /// are restored. Otherwise the state captured after the view rotation is added to History.
    /// </summary>
    public IEnumerator RotateStage()
    {
        Obj[,] originalObjectData = ObjectData;
        int originalGoalX = GoalX;
        int originalGoalY = GoalY;
        yield return stageViewController.RotateStage();
        Obj[,] ObjDataOnDroping = ObjectData;
        int playerXOnDroping = PlayerX;
        int playerYOnDroping = PlayerY;
        int playerBottomOnDroping = PlayerBottom;
        int goalXOnDroping = GoalX;
        int goalYOnDroping = GoalY;
        if (!stageDataController.RotateStage())
        {
            GenerateStage(false);
            yield return stageViewController.RotateStage();
            ObjectData = originalObjectData;
            GoalX = originalGoalX;
            GoalY = originalGoalY;
        }
        else
        {
            AddHistry(ObjDataOnDroping, playerXOnDroping, playerYOnDroping, playerBottomOnDroping, goalXOnDroping, goalYOnDroping);
        }
        GenerateStage(false);   // y座標がずれたのを補正
    }

    public GameObject GenerateObject(Obj obj)
    {
        return stageGenerator.GenerateObject(obj);
    }

    public void GenerateStage(bool setPlayer)
    {
        stageGenerator.GenerateStage(setPlayer);
    }

    public void SetGoal()
    {
        stageViewController.SetGoal();
    }

    public void DropPlayer()
    {
        if (IsPlayerMoving)
        {
            return;
        }
        // Obj is a struct, so Clone copies each cell's values, and later moves cannot change this
        // snapshot.
        Obj[,] ObjDataOnDroping = (Obj[,])ObjectData.Clone();
        int playerXOnDroping = PlayerX;
        int playerYOnDroping = PlayerY;
        int playerBottomOnDroping = PlayerBottom;
        // StartCoroutine runs DropPlayer up to its first yield before returning, so the comparison
        // below sees only changes made by then.
        StartCoroutine(playerController.DropPlayer());
        RotateGameUI();
        bool isEqual = true;
        for (int xi = 0; xi < StageSizeW; xi++)
        {
            for (int yi = 0; yi < StageSizeH; yi++)
            {
                if (ObjectData[xi, yi].type != ObjDataOnDroping[xi, yi].type ||
                    ObjectData[xi, yi].direction != ObjDataOnDroping[xi, yi].direction ||
                    ObjectData[xi, yi].size != ObjDataOnDroping[xi, yi].size
                    )
                {
                    isEqual = false;
                }
            }
        }
        // History is recorded only when a cell's type, direction or size differs from the
        // snapshot.
        if (!isEqual)
        {
            AddHistry(ObjDataOnDroping, playerXOnDroping, playerYOnDroping, playerBottomOnDroping, GoalX, GoalY);
        }
    }

    public void RotatePlayer(int dir)
    {
        if (IsPlayerMoving)
        {
            return;
        }
        Obj[,] ObjDataOnDroping = (Obj[,])ObjectData.Clone();
        int playerXOnDroping = PlayerX;
        int playerYOnDroping = PlayerY;
        int playerBottomOnDroping = PlayerBottom;
        // Resets the counter on PlayerController before each new player-initiated move.
        playerController.recursion = 0;
        StartCoroutine(playerController.MovePlayer(dir));
        RotateGameUI();
        // Unlike DropPlayer, a rotation always records History, even if nothing moved.
        AddHistry(ObjDataOnDroping, playerXOnDroping, playerYOnDroping, playerBottomOnDroping, GoalX, GoalY);
    }

    public void MovePlayer(int dir)
    {
        // Unlike RotatePlayer, this checks no lock and records no History.
        StartCoroutine(playerController.MovePlayer(dir));
    }

    public void RotateGameUI()
    {
        StartCoroutine(gameUIController.RotateGameUI(false));
    }

    // 操作ボタンの機能を設定
    public void ActivateControllButton()
    {
        // Clearing first means repeated calls leave exactly one listener on each button.
        DeactivateControllButton();
        TurnRightButton.onClick.AddListener(() => RotatePlayer(-1));
        TurnLeftButton.onClick.AddListener(() => RotatePlayer(1));
        DropButton.onClick.AddListener(() => DropPlayer());
    }

    // 操作ボタンの機能を無効化
    public void DeactivateControllButton()
    {
        TurnRightButton.onClick.RemoveAllListeners();
        TurnLeftButton.onClick.RemoveAllListeners();
        DropButton.onClick.RemoveAllListeners();
    }

    public bool GetControllMethod()
    {
        return prefsController.GetControllMethod();
    }
    public void SetControllMethod(bool method)
    {
        prefsController.SetControllMethod(method);
    }

    public void DeleteAllPrefs()
    {
        prefsController.DeleteAllPrefs();
    }

    public void PlayWoodSE()
    {
        soundController.PlayWoodSE();
    }

    /* 以下，プライベートな関数 */

    // 履歴を追加
    private void AddHistry(Obj[,] currentObjData, int playerX, int playerY, int playerBottom, int goalX, int goalY)
    {
        // Drops the oldest entry, so at most two undo steps are kept.
        if (History.Count >= 2)
        {
            History.RemoveAt(0);
        }
        History.Add(new HistoryData(currentObjData, playerX, playerY, playerBottom, goalX, goalY));
        gameUIController.SetUndoButton();
    }

    // ゲームを一つ前の状態に戻す
    private void BackHistry()
    {
        if (History.Count <= 0)
        {
            return;
        }
        for (var i = 0; i < StageSizeW; i++)
        {
            for (var j = 0; j < StageSizeH; j++)
            {
                // Copies the snapshot's cells into the existing ObjectData array element by
                // element instead of replacing the reference.
                ObjectData[i, j] = History[History.Count - 1].objData[i, j];
            }
        }
        PlayerX = History[History.Count - 1].playerX;
        PlayerY = History[History.Count - 1].playerY;
        PlayerBottom = History[History.Count - 1].playerBottom;
        GoalX = History[History.Count - 1].goalX;
        GoalY = History[History.Count - 1].goalY;
        // The restored snapshot is removed, so the next Undo goes one step further back.
        History.RemoveAt(History.Count - 1);
        SetStageData();
        GenerateStage(true);
        SetPlayer();
        SetStageData();
        gameUIController.SetUndoButton();
        // Passing true locks input while the buttons rotate back to the restored PlayerBottom.
        StartCoroutine(gameUIController.RotateGameUI(true));
    }

    private void InitVariables()
    {
        RectSize = 0.75f;
        Playing = false;
        SwitchingMode = false;
        GameGatePos = new int[100];
        for (var i = 0; i < 100; i++)
        {
            // Gates are spaced three columns apart starting at column 7, for example 7, 10, 13.
            // Because StartTitlePlayerPosX is also 7, stage 0 maps to a title offset of 0.
            GameGatePos[i] = 7 + i * 3;
        }
        StageData = new StageDataUnit[StageSizeW, StageSizeH];
        ObjectData = new Obj[StageSizeW, StageSizeH];
        PreObjectData = new Obj[StageSizeW, StageSizeH];
    }

    private void InitRelation()
    {
        AttachThisToOtherScript();
        SetButton();
        stageGenerator.ClearStage();
        ControllMethod = prefsController.GetControllMethod();
    }

    private void SetButton()
    {
        SetGameButton();
        SetTitleButton();
    }

    private void SetGameButton()
    {
        ActivateControllButton();
        PauseButton.onClick.AddListener(() => Pause());
        UndoButton.onClick.AddListener(() => Undo());
        ToTitleButton.onClick.AddListener(() => SwitchToTitleMode(true));
        // Reset runs the same restart path as a game over.
        ResetButton.onClick.AddListener(() => StartCoroutine(GameOver()));
        ClosePauseButton.onClick.AddListener(() => gameUIController.ClosePause());
    }

    private void SetTitleButton()
    {
        // Title scrolling moves one gate right or left per press.
        TitleNextButton.onClick.AddListener(() => StartCoroutine(ScrollStageOnTitle(1)));
        TitlePrevButton.onClick.AddListener(() => StartCoroutine(ScrollStageOnTitle(-1)));
        GameStartButton.onClick.AddListener(() => TitleToGameMode());
        SettingButton.onClick.AddListener(() => ToSetting());
    }

    private void AttachThisToOtherScript()
    {
        TitleUIGroup.SetActive(true);
        GameUIGroup.SetActive(true);

        stageDataController = GetComponent<StageDataController>();
        // Each fetched component gets this controller so it can read and write the shared state.
        stageDataController.gameController = this;

        stageGenerator = GetComponent<StageGenerator>();
        stageGenerator.gameController = this;

        playerController = GetComponent<PlayerController>();
        playerController.gameController = this;

        storageController = GetComponent<StorageController>();
        storageController.gameController = this;

        stageViewController = GetComponent<StageViewController>();
        stageViewController.gameController = this;

        gestureController = GetComponent<GestureController>();
        gestureController.gameController = this;

        settingController = GetComponent<SettingController>();
        settingController.gameController = this;

        gameUIController = GetComponent<GameUIController>();
        gameUIController.gameController = this;

        titleUIController = GetComponent<TitleUIController>();
        titleUIController.gameController = this;

        // PlayerPrefsController and SoundController are only fetched and get no back-reference.
        prefsController = GetComponent<PlayerPrefsController>();

        soundController = GetComponent<SoundController>();
    }

    /// <summary>
    /// Contents of one grid cell. As a value type, copying it or cloning an array of it copies
    /// every field.
    /// </summary>
    public struct Obj
    {
        public int type;
        public int id;
        public int x;
        public int y;
        public int direction;
        public int size;
        public int gateID;
        public int switchDirection;

        public Obj(int type, int id, int x, int y, int direction, int size, int gateID, int switchDirection)
        {
            this.type = type;
            this.id = id;
            this.x = x;
            this.y = y;
            this.direction = direction;
            this.size = size;
            this.gateID = gateID;
            this.switchDirection = switchDirection;
        }
    }

    /// <summary>
    /// Pairs a source object with its target position and direction, and says whether the move
    /// rotates it; MoveObjects passes both to SetObject.
    /// </summary>
    public struct MoveObjData
    {
        public Obj obj;
        public int x;
        public int y;
        public int direction;
        public bool rotate;

        public MoveObjData(Obj o, int posX, int posY, int d, bool r)
        {
            obj = o;
            x = posX;
            y = posY;
            direction = d;
            rotate = r;
        }
    }

    /// <summary>
    /// Undo snapshot of the grid plus the player and goal state. It keeps whatever array reference
    /// it is given, and DropPlayer and RotatePlayer pass it a clone.
    /// </summary>
    public struct HistoryData
    {
        public Obj[,] objData;
        public int playerX;
        public int playerY;
        public int playerBottom;
        public int goalX;
        public int goalY;

        public HistoryData(Obj[,] ObjData, int PlayerX, int PlayerY, int PlayerButtom, int goalX, int goalY)
        {
            objData = ObjData;
            playerX = PlayerX;
            playerY = PlayerY;
            playerBottom = PlayerButtom;
            this.goalX = goalX;
            this.goalY = goalY;
        }
    }

    /// <summary>
    /// Per-cell data read for wall, Ban and Gate checks.
    /// </summary>
    public struct StageDataUnit
    {
        public int type;
        public bool isWall;
        public int id;
        public int gateId;
        public int switchDirection;
    }
}
