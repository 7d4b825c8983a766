/*
 * Plays the stage's animations: transitions between title and game, the player and goal appearing,
 * and the frame-by-frame moves and turns of objects, the player and the whole stage.
 * ToGameAnimation and ToTitleAnimation start several coroutines at once and share
 * runningCoroutineNum with them. The counter is set to the number started, each coroutine lowers
 * it when done, and the caller polls until it reaches zero before dropping the player in and
 * handing control to gameController. Moves advance a fixed step or fraction per frame, so their
 * length is counted in frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageViewController : MonoBehaviour
{
    [SerializeField]
    public GameController gameController;
    public Transform GameContainer;
    public Transform ObjectContainer;

    public GameObject Player;
    public GameObject PlayerImageHolder;
    public GameObject[] PlayerImages;
    public GameObject[] PlayerEyes;
    public GameObject Goal;

    /// <summary>
    /// Phase of the goal's pulse; as a field named Time it hides UnityEngine.Time inside this
    /// class, so that class would have to be written out in full here.
    /// </summary>
    private float Time;
    private bool IsAddObjectsEnded = false;
    private bool IsMovePlayerEnded = false;
    private bool IsSwitchGoalEnded = false;
    /// <summary>
    /// Countdown shared by parallel coroutines; AddObjects, DeleteObjects, HidePlayer, ShowPlayer,
    /// ShowGoal, MovePlayer and GameClearAnimation each lower it by one at their end.
    /// </summary>
    private int runningCoroutineNum;
    private bool goalAnimation;
    /// <summary>
    /// Breakable stone that AddObjects dropped onto the goal cell; it keeps its earlier value when
    /// no added object lands there.
    /// </summary>
    private BreakableStoneController goalStone;

    private void Awake()
    {
        Time = 0;
        goalAnimation = false;
    }

    void Update()
    {
        if(goalAnimation)
        {
            // Scale swings between 0.90 and 1.00 of RectSize; at Time 0 the sine is 1, so the
            // pulse starts at full size.
            Goal.transform.localScale = Vector2.one * (gameController.RectSize * (0.95f + Mathf.Sin((Time + 0.5f) * Mathf.PI) * 0.05f));
            // Advancing 0.01 per frame modulo 2 gives one full pulse every 200 frames.
            Time = (Time + 0.01f) % 2;
        }
        else
        {
            Time = 0;
        }
    }

    /// <summary>
    /// The goalAnimation parameter hides the field of the same name: the check below reads the
    /// parameter, and the field is only switched on at the end of ShowGoal.
    /// </summary>
    public IEnumerator ToGameAnimation(bool goalAnimation)
    {
        // Three coroutines are started, so the counter starts at three; ShowPlayer and ShowGoal,
        // awaited afterwards, lower it further, and the next transition's assignment overwrites
        // that.
        runningCoroutineNum = 3;
        StartCoroutine(DeleteObjects());
        StartCoroutine(HidePlayer());
        StartCoroutine(AddObjects());

        while (runningCoroutineNum > 0)
        {
            yield return null;
        }
        yield return ShowPlayer();

        if (goalAnimation)
        {
            yield return new WaitForSeconds(0.1f);
            yield return ShowGoal();
        }

        // Game setup waits until gameController reports that its UI has stopped moving.
        while (gameController.IsUIMoving)
        {
            yield return null;
        }

        gameController.InitGame();
    }

    public IEnumerator ToTitleAnimation()
    {
        // Four coroutines run in parallel here, the extra one hiding the goal.
        runningCoroutineNum = 4;
        StartCoroutine(DeleteObjects());
        StartCoroutine(HidePlayer());
        StartCoroutine(GameClearAnimation());
        StartCoroutine(AddObjects());

        while (runningCoroutineNum > 0)
        {
            yield return null;
        }
        yield return ShowPlayer();

        gameController.InitTitle();
    }

    /// <summary>
    /// Pairs a spawned object with the position it must settle at.
    /// </summary>
    private struct AddObjectData
    {
        public GameObject obj;
        public Vector2 pos;
        public AddObjectData(GameObject Object, Vector2 Position)
        {
            obj = Object;
            pos = Position;
        }
    }

    public IEnumerator AddObjects()
    {
        float stageX = (-gameController.StageSizeW) * gameController.RectSize / 2;
        float stageY = (-gameController.StageSizeH) * gameController.RectSize / 2;

        //１マスずつ上からオブジェクトを追加していく
        //１列ずつ非同期で追加するための配列 index:追加する行番号(上から), value:追加するもののデータ
        List<AddObjectData>[] targetLineObject = new List<AddObjectData>[gameController.StageSizeH + 5];
        //１列ずつ非同期で追加するための配列 index:追加する行番号(上から), value:追加するもののx方向の移動速度
        List<float>[] horizontalSpeed = new List<float>[gameController.StageSizeH + 5];
        //１列ずつ非同期で追加するための配列 index:追加する行番号(上から), value:追加するもののy方向の移動速度
        List<float>[] verticalSpeed = new List<float>[gameController.StageSizeH + 5];

        // Only the first StageSizeH rows get lists and the five extra slots stay null, so every
        // added object's y must lie in 0 to StageSizeH - 1.
        for (int i = 0; i < gameController.StageSizeH; i++)
        {
            targetLineObject[i] = new List<AddObjectData>();
            horizontalSpeed[i] = new List<float>();
            verticalSpeed[i] = new List<float>();
        }

        // Each added entry is spawned through gameController, lifted 15 units above its place with
        // up to 0.3 of random sideways offset, and filed under its row y.
        foreach (GameController.Obj addObjectData in gameController.AddObjectData)
        {
            GameObject Object = gameController.GenerateObject(addObjectData);

            //上の画面外に移動
            Vector2 objpos = Object.transform.localPosition;
            objpos.x += Random.Range(-0.3f, 0.3f);
            objpos.y += 15;
            Object.transform.localPosition = objpos;

            Vector2 targetPos = new Vector2(stageX + addObjectData.x * gameController.RectSize, stageY + addObjectData.y * gameController.RectSize);
            // direction adds that many cells in x, and switchDirection 1, 2 or 3 adds one cell in
            // x, in both, or in y.
            targetPos.x += addObjectData.direction * gameController.RectSize;
            if (addObjectData.switchDirection == 1) targetPos.x += gameController.RectSize;
            if (addObjectData.switchDirection == 2)
            {
                targetPos.x += gameController.RectSize;
                targetPos.y += gameController.RectSize;
            }
            if (addObjectData.switchDirection == 3) targetPos.y += gameController.RectSize;

            targetLineObject[addObjectData.y].Add(new AddObjectData(Object, targetPos));
            horizontalSpeed[addObjectData.y].Add(0);
            verticalSpeed[addObjectData.y].Add(0);

            // The object landing on the goal cell is remembered so ShowGoal can break it;
            // GetComponent gives null if it has no BreakableStoneController.
            if(addObjectData.x == gameController.GoalX && addObjectData.y == gameController.GoalY)
            {
                goalStone = Object.GetComponent<BreakableStoneController>();
            }
        }

        bool isMove = true;
        // Downward acceleration added to each released object's vertical speed every frame.
        float gravity = (-0.01f).M60();
        int wait = 5;
        int c = 0;
        // Counts released rows from row 0 upward, skipping leading empty rows, e.g. with rows 0
        // and 1 empty it goes from 1 to 3, so the first frame already moves row 2; after that a
        // new row is released every wait frames.
        int lineCreating = 1;
        while (lineCreating < gameController.StageSizeH && targetLineObject[lineCreating - 1].Count == 0)
        {
            lineCreating++;
        }

        while (isMove)
        {
            isMove = false;
            for (int i = 0; i < lineCreating; i++)
            {
                for (int j = 0; j < targetLineObject[i].Count; j++)
                {
                    Vector2 objpos = targetLineObject[i][j].obj.transform.localPosition;
                    verticalSpeed[i][j] += gravity;
                    objpos.x += horizontalSpeed[i][j];
                    objpos.y += verticalSpeed[i][j];
                    // On passing below its landing y the object bounces: vertical speed flips and
                    // shrinks, sideways speed is set to close a share of the remaining x gap, and
                    // a wood sound plays.
                    if (objpos.y < targetLineObject[i][j].pos.y)
                    {
                        gameController.PlayWoodSE();
                        verticalSpeed[i][j] = -verticalSpeed[i][j] / 5f.S60();
                        horizontalSpeed[i][j] = (targetLineObject[i][j].pos.x - objpos.x) / 20f.S60();
                        objpos.x += horizontalSpeed[i][j];
                        objpos.y = targetLineObject[i][j].pos.y + verticalSpeed[i][j];
                    }
                    targetLineObject[i][j].obj.transform.localPosition = objpos;

                    // The loop keeps going while any released object is more than 0.1 from its
                    // target this frame.
                    if (Vector2.Distance(objpos, targetLineObject[i][j].pos) > 0.1f) isMove = true;
                }
            }

            c++;
            if (c == wait)
            {
                c = 0;
                // Clamped to StageSizeH, the row bound of the loops above.
                lineCreating = Mathf.Min(lineCreating + 1, gameController.StageSizeH);
                while (lineCreating < gameController.StageSizeH && targetLineObject[lineCreating - 1].Count == 0)
                {
                    lineCreating++;
                }
            }
            yield return null;
        }

        // Settling within 0.1 is not exact, so every object is snapped to its target at the end.
        for (int i = 0; i < gameController.StageSizeH; i++)
        {
            foreach (var AddObjectData in targetLineObject[i])
            {
                AddObjectData.obj.transform.localPosition = AddObjectData.pos;
            }
        }

        runningCoroutineNum--;
    }

    public IEnumerator DeleteObjects()
    {
        List<GameObject> deleteObjects = new List<GameObject>();
        List<float> hSpeed = new List<float>();
        List<float> vSpeed = new List<float>();

        // Ids index AllObjects, so they must come from the current stage's generation.
        foreach (int ID in gameController.DeleteObjectID)
        {
            deleteObjects.Add(gameController.AllObjects[ID]);
            // Each object gets a small random sideways drift and an upward kick of up to 0.05
            // before it falls.
            hSpeed.Add(Random.Range(-0.01f, 0.01f));
            vSpeed.Add(Random.Range(0, 0.05f));
        }

        bool check = true;
        float speed = (-0.01f).M60();

        while (check)
        {
            check = false;
            for (int i = 0; i < deleteObjects.Count; i++)
            {
                var pos = (Vector2)deleteObjects[i].transform.localPosition;
                pos.x += hSpeed[i];
                pos.y += vSpeed[i];
                deleteObjects[i].transform.localPosition = pos;

                // The loop ends only once every object is at or below y = -20; the objects are
                // left there, not destroyed.
                check |= pos.y > -20;

                vSpeed[i] += speed;
            }
            yield return null;
        }
        runningCoroutineNum--;
    }

    public IEnumerator MovePlayer()
    {
        // Hide then show run in sequence; both lower runningCoroutineNum themselves, so with its
        // own decrement MovePlayer lowers it by three.
        yield return HidePlayer();
        yield return ShowPlayer();
        runningCoroutineNum--;
    }

    public IEnumerator ShowPlayer()
    {
        SetPlayerEyes();
        Player.transform.localScale = Vector2.one * gameController.RectSize;
        // This must come before the target is read, since the landing spot is the position
        // gameController.SetPlayer leaves on the player.
        gameController.SetPlayer();

        Vector2 targetPos = Player.transform.localPosition;
        // The player starts at y = 10 with random sideways offset and falls with the same bounce
        // rule as AddObjects, ending within 0.05 of the target.
        Player.transform.localPosition = new Vector2(Player.transform.localPosition.x + Random.Range(-0.3f, 0.3f), 10);

        float hSpeed = 0;
        float vSpeed = 0;
        float speed = (-0.01f).M60();
        while (Vector2.Distance(Player.transform.localPosition, targetPos) > 0.05f)
        {
            Vector2 objpos = Player.transform.localPosition;
            vSpeed += speed;
            objpos.x += hSpeed;
            objpos.y += vSpeed;
            if (objpos.y < targetPos.y)
            {
                gameController.PlayWoodSE();
                vSpeed = -vSpeed / 5f.S60();
                hSpeed = (targetPos.x - objpos.x) / 20f.S60();
                objpos.x += hSpeed;
                objpos.y = targetPos.y + vSpeed;
            }
            Player.transform.localPosition = objpos;
            yield return null;
        }
        Player.transform.localPosition = targetPos;

        runningCoroutineNum--;
    }

    public IEnumerator HidePlayer()
    {
        Vector2 targetPos = Player.transform.localPosition;
        // The aim is y = 11 while the loop stops at 10: a 5% per-frame lerp never reaches its
        // target exactly, so aiming past the threshold lets it end.
        targetPos.y = 11;

        while (Player.transform.localPosition.y < 10)
        {
            Player.transform.localPosition = Vector2.Lerp(Player.transform.localPosition, targetPos, 0.05f);
            yield return null;
        }

        runningCoroutineNum--;
    }

    public IEnumerator ShowGoal()
    {
        SetGoal();
        Goal.transform.localScale = Vector2.one * gameController.RectSize;
        // Sorting order is lowered while the goal stone breaks and raised afterwards.
        Goal.GetComponent<SVGImporter.SVGRenderer>().sortingOrder = -1;

        yield return new WaitForSeconds(0.5f);
        yield return BreakGoalStone();

        Goal.GetComponent<SVGImporter.SVGRenderer>().sortingOrder = 1;
        runningCoroutineNum--;
        goalAnimation = true;

        yield break;
    }

    IEnumerator HideGoal()
    {
        float alpha = 1;
        var col = Goal.GetComponent<SVGImporter.SVGRenderer>().color;

        var rotation = Goal.transform.localRotation.eulerAngles;
        Vector2 position = Goal.transform.localPosition;
        float speed = 0.01f;
        // Each frame spins the goal 5 degrees, raises it by a growing step and cuts alpha by 20%;
        // alpha falls below 0.05 after 14 frames (0.8^14 ≈ 0.044).
        while (alpha > 0.05f)
        {
            rotation.z += 5;
            Goal.transform.localRotation = Quaternion.Euler(rotation);

            position.y += speed;
            speed += 0.01f;
            Goal.transform.localPosition = position;

            alpha = Mathf.Lerp(alpha, 0, 0.2f);
            col.a = alpha;
            Goal.GetComponent<SVGImporter.SVGRenderer>().color = col;
            yield return null;
        }

        // Hidden by zero scale, then alpha is restored to 1 so the next showing is opaque.
        Goal.transform.localScale = Vector2.zero;
        col.a = 1;
        Goal.GetComponent<SVGImporter.SVGRenderer>().color = col;
        yield break;
    }

    public IEnumerator GameClearAnimation()
    {
        // The pulse stops first, or Update would overwrite the zero scale HideGoal leaves behind.
        goalAnimation = false;
        yield return HideGoal();
        runningCoroutineNum--;
        yield break;
    }

    public void SetPlayerEyes()
    {
        int dir = gameController.PlayerBottom;
        // PlayerBottom values other than 0 to 3 leave PlayerEyeDirection unchanged.
        switch (dir)
        {
            case 0: // 上←下
                gameController.PlayerEyeDirection = 0;
                break;
            case 1: // 右←左
                gameController.PlayerEyeDirection = 90;
                break;
            case 2: // 下←上
                gameController.PlayerEyeDirection = 180;
                break;
            case 3: // 左←右
                gameController.PlayerEyeDirection = 270;
                break;
        }
        foreach (GameObject eye in PlayerEyes)
        {
            // World rotation is set, so the eyes face this direction whatever the player's own
            // rotation.
            eye.transform.rotation = Quaternion.Euler(0, 0, gameController.PlayerEyeDirection);
        }
    }

    public void SetPlayer()
    {
        // Resets the image holder, which RotatePlayer shifts when it moves the player's pivot.
        PlayerImageHolder.transform.localPosition = new Vector2(0.5f, 0);
        PlayerImageHolder.transform.localRotation = Quaternion.identity;

        float stageX = (-gameController.StageSizeW) * gameController.RectSize / 2;
        float stageY = (-gameController.StageSizeH) * gameController.RectSize / 2;

        float posX = stageX + gameController.PlayerX * gameController.RectSize;
        float posY = stageY + gameController.PlayerY * gameController.RectSize;
        int angle = 0;
        // The pivot moves to the cell corner matching the turn: PlayerBottom 2 gives 180 degrees
        // with a one-cell shift in x and y, the cell's upper-right corner.
        switch (gameController.PlayerBottom)
        {
            case 0: // 上←下
                break;
            case 1: // 右←左
                posX += gameController.RectSize;
                angle = 90;
                break;
            case 2: // 下←上
                posX += gameController.RectSize;
                posY += gameController.RectSize;
                angle = 180;
                break;
            case 3: // 左←右
                posY += gameController.RectSize;
                angle = 270;
                break;
        }

        Player.transform.localPosition = new Vector2(posX, posY);
        Player.transform.localRotation = Quaternion.Euler(0, 0, angle);
    }

    public IEnumerator SetObject(int id, int posX, int posY, int dir, bool rotate, int rposX, int rposY, int rdir)
    {
        Vector2 position;
        // Only dir 1 shifts the end position a cell right; the end angle is dir times 90 degrees.
        var angle = new Vector3(0, 0, dir * 90);
        position.x = -gameController.StageSizeW * gameController.RectSize / 2 + posX * gameController.RectSize;
        position.y = -gameController.StageSizeH * gameController.RectSize / 2 + posY * gameController.RectSize;
        if (dir == 1) position.x += gameController.RectSize;

        var obj = gameController.AllObjects[id];
        var targetObj = obj.GetComponent<ObjectInfo>().obj;
        // For a turn the object is moved to the pivot cell (rposX, rposY) while its ObjectInfo.obj
        // child is put back at its old world position, so nothing jumps on screen before
        // RotateObject turns it by rdir around the new pivot.
        if (rotate)
        {
            Vector2 targetPos = targetObj.transform.position;
            Vector2 pos;
            pos.x = -gameController.StageSizeW * gameController.RectSize / 2 + rposX * gameController.RectSize;
            pos.y = -gameController.StageSizeH * gameController.RectSize / 2 + rposY * gameController.RectSize;
            obj.transform.localPosition = pos;
            targetObj.transform.position = targetPos;
            yield return RotateObject(obj, targetObj, position, angle, rdir);
        }
        else
        {
            yield return MoveObject(obj, position, angle);
        }
    }

    public IEnumerator RotatePlayer(int dir, int angle, float px, float py, int playerX, int playerY)
    {
        // The player's pivot moves to (px, py) while the image holder keeps its world position, so
        // the sprite stays put and then turns around the new pivot.
        Vector2 root = PlayerImageHolder.transform.position;
        Player.transform.localPosition = new Vector2(px, py);
        PlayerImageHolder.transform.position = root;

        int speed = 15;
        Vector3 playerAngle = Player.transform.localRotation.eulerAngles;
        float endPlayerAngleZ = playerAngle.z + dir * angle;
        // angle / speed is integer division: 90 gives six 15-degree frames, and any remainder is
        // covered by the snap after the loop.
        for (int i = 0; i < angle / speed; i++)
        {
            playerAngle.z += dir * speed;
            Player.transform.localRotation = Quaternion.Euler(playerAngle);
            yield return null;
        }

        playerAngle.z = endPlayerAngleZ;
        Player.transform.localRotation = Quaternion.Euler(playerAngle);
    }

    public IEnumerator SlidePlayer(int dir, int dis, int axis, int speed)
    {
        // Moves dis cells over dis * speed frames at RectSize / speed per frame, e.g. dis 2 and
        // speed 10 take 20 frames.
        int time = dis * speed;
        Vector2 pos = Player.transform.localPosition;
        for (int i = 0; i < time; i++)
        {
            if (axis == 0)
            {
                pos.x += dir * gameController.RectSize / speed;
            }
            else
            {
                pos.y += dir * gameController.RectSize / speed;
            }
            Player.transform.localPosition = pos;
            yield return null;
        }
    }

    public IEnumerator SlidePlayerWithEasing(int targetX, int targetY)
    {
        float stageX = -gameController.StageSizeW * gameController.RectSize / 2;
        float stageY = -gameController.StageSizeH * gameController.RectSize / 2;
        float posX = stageX + gameController.RectSize * targetX;
        float posY = stageY + gameController.RectSize * targetY;

        // Same corner offsets as SetPlayer, so the target matches the player's rotated pivot.
        switch (gameController.PlayerBottom)
        {
            case 0: // 上←下
                break;
            case 1: // 右←左
                posX += gameController.RectSize;
                break;
            case 2: // 下←上
                posX += gameController.RectSize;
                posY += gameController.RectSize;
                break;
            case 3: // 左←右
                posY += gameController.RectSize;
                break;
        }

        Vector2 currentPos = Player.transform.localPosition;
        Vector2 target = new Vector2(posX, posY);

        while (Vector2.Distance(Player.transform.position, target) > 0.1f)
        {
            // Closes 30% of the remaining gap per frame and snaps once within 0.1.
            Player.transform.localPosition = Vector2.Lerp(Player.transform.position, target, 0.3f);
            yield return null;
        }
        Player.transform.localPosition = target;
    }

    IEnumerator MoveObject(GameObject obj, Vector2 endPos, Vector3 angle)
    {
        // The player becomes a child of the moving object, keeping its world position, so it rides
        // along until it is handed back to GameContainer.
        Player.transform.SetParent(obj.transform, true);
        Vector2 pos = obj.transform.localPosition;

        while (Vector2.Distance(pos, endPos) > 0.1f)
        {
            pos = Vector2.Lerp(pos, endPos, 0.3f);
            obj.transform.localPosition = pos;
            yield return null;
        }

        obj.transform.localPosition = endPos;
        obj.transform.localRotation = Quaternion.Euler(angle);
        Player.transform.SetParent(GameContainer, true);
    }

    IEnumerator RotateObject(GameObject obj, GameObject childObj, Vector2 pos, Vector3 endAngle, int direction)
    {
        Player.transform.SetParent(obj.transform, true);

        Vector3 angle = obj.transform.localRotation.eulerAngles;

        Vector3 firstAngle = angle;
        float diff = 0;
        // diff eases toward 90 by 30% per frame and is within 0.1 after 20 frames; direction's
        // sign picks the turn's sense.
        while (90 - diff > 0.1f)
        {
            diff = Mathf.Lerp(diff, 90, 0.3f);
            angle = firstAngle;
            angle.z += diff * direction;
            obj.transform.localRotation = Quaternion.Euler(angle);
            yield return null;
        }

        // The player's world pose is taken before the object's transform is reset, since the reset
        // would otherwise carry the child player with it.
        Vector2 playerPos = Player.transform.position;
        Quaternion playerAngle = Player.transform.rotation;

        obj.transform.localRotation = Quaternion.Euler(endAngle);
        // The child returns to the object's origin and the object to its end cell, so the final
        // layout no longer depends on the temporary pivot.
        childObj.transform.localPosition = Vector2.zero;
        obj.transform.localPosition = pos;
        Player.transform.SetParent(GameContainer, true);
        Player.transform.position = playerPos;
        Player.transform.rotation = playerAngle;
    }

    public void ScrollStage(int dir)
    {
        StartCoroutine(MoveObjectContainer(dir));
    }

    IEnumerator MoveObjectContainer(int dir)
    {
        float speed = 0.1f;

        // GameContainer slides 0.1 per frame for about RectSize / 0.1 frames, one cell opposite
        // dir.
        for (int i = 0; i < gameController.RectSize / speed; i++)
        {
            GameContainer.transform.Translate(-dir * speed, 0, 0);
            yield return null;
        }
        // The container goes back to the origin and the player is moved one cell instead, so the
        // player stays where the slide left it; the rest of the shift is left to ScrollStageData.
        GameContainer.transform.position = Vector2.zero;

        Vector2 playerPos = Player.transform.localPosition;
        playerPos.x += -dir * gameController.RectSize;
        Player.transform.localPosition = playerPos;

        gameController.ScrollStageData(dir);

        yield break;
    }

    public void SetGoal()
    {
        float stageX = (-gameController.StageSizeW) * gameController.RectSize / 2;
        float stageY = (-gameController.StageSizeH) * gameController.RectSize / 2;

        Goal.transform.localPosition = new Vector2(stageX + (gameController.GoalX + 0.5f) * gameController.RectSize, stageY + (gameController.GoalY + 0.5f) * gameController.RectSize);
        Goal.transform.localScale = Vector2.one * gameController.RectSize;
        Goal.transform.localRotation = Quaternion.identity;
    }

    public IEnumerator RotateStage()
    {
        // A temporary parent at the origin lets the goal and all objects turn together around the
        // stage center.
        var container = new GameObject();
        container.transform.position = Vector2.zero;
        container.transform.parent = GameContainer;
        Goal.transform.parent = container.transform;
        ObjectContainer.transform.parent = container.transform;

        Vector3 angle = Vector3.zero;
        Vector3 firstAngle = angle;
        float diff = 0;
        while (180 - diff > 0.1f)
        {
            // Eases toward 180 by 10% per frame, about 72 frames until within 0.1.
            diff = Mathf.Lerp(diff, 180, 0.1f);
            angle = firstAngle;
            angle.z += diff;
            container.transform.localRotation = Quaternion.Euler(angle);
            yield return null;
        }
        // The container's turn is undone before the children are handed back; only the goal keeps
        // a 180-degree turn, added to its own rotation.
        angle.z = 0;
        container.transform.localRotation = Quaternion.Euler(angle);

        Goal.transform.parent = GameContainer.transform;
        Goal.transform.localRotation = Quaternion.Euler(0, 0, 180 + Goal.transform.localRotation.eulerAngles.z);

        ObjectContainer.transform.parent = GameContainer.transform;

        Destroy(container);
        yield break;
    }

    public IEnumerator BreakObject(int id)
    {
        // Objects without BreakableStoneController finish at once.
        var breakableStone = gameController.AllObjects[id].GetComponent<BreakableStoneController>();
        if(breakableStone != null)
        {
            yield return breakableStone.BreakStone();
        }
        yield break;
    }

    public IEnumerator BreakGoalStone()
    {
        if(goalStone != null)
        {
            yield return goalStone.BreakStone();
        }
        yield break;
    }

    public IEnumerator RotatePlayerEyes(int dir)
    {
        // The first eye's rotation is the starting point, and all eyes are then driven together.
        Quaternion angle = PlayerEyes[0].transform.rotation;
        Quaternion secondAngle = Quaternion.Euler(0, 0, dir);

        // Compares Euler z values by their shortest difference, so a turn across the 0/360 seam
        // ends as soon as any other.
        while (Mathf.Abs(Mathf.DeltaAngle(angle.eulerAngles.z, secondAngle.eulerAngles.z)) > 3)
        {
            // Moves 30% of the way per frame toward dir degrees and snaps once within 3 degrees;
            // the final angle is stored as the player's eye direction.
            angle = Quaternion.Lerp(angle, secondAngle, 0.3f);
            foreach (GameObject eye in PlayerEyes)
            {
                eye.transform.rotation = angle;
            }
            yield return null;
        }

        foreach (GameObject eye in PlayerEyes)
        {
            eye.transform.rotation = secondAngle;
        }
        gameController.PlayerEyeDirection = dir;
        yield break;
    }
}
