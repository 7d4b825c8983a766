/*
 * Moves the player on a grid stage whose shared state lives in GameController. PlayerBottom names
 * the floor side: 0 = −y, 1 = +x, 2 = +y, 3 = −x, as SlidePlayer reads it. MovePlayer rolls the
 * player one or two cells around its cell edges for a left (−1) or right (+1) turn, then updates
 * its position, PlayerBottom and eye angle, and hands the animation to GameController coroutines.
 * SlidePlayer then slides the player along any ice under it and re-enters MovePlayer with the same
 * turn, so moves nest until no ice is found or the recursion counter stops them. DropPlayer
 * rotates a copy of the stage so the floor faces −y, resolves the block under the player, maps the
 * results back to real coordinates and has GameController animate them. MovePlayer and DropPlayer
 * both use GameController.IsPlayerMoving as a lock and return at once while it is set.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Holds no board state of its own apart from the recursion counter; every read and write goes
/// through gameController.
/// </summary>
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Holds the StageData and ObjectData grids, the player cell, PlayerBottom, the IsPlayerMoving
    /// and IsUIMoving flags and the animation coroutines; every coroutine here dereferences it, so
    /// it must be assigned before any input arrives.
    /// </summary>
    public GameController gameController;

    //プレイヤー
    public GameObject Player;

    //再帰の限界回数
    public int recursion;

    /// <summary>
    /// This class resets the counter only here, so MovePlayer's limit counts every pass since Awake
    /// unless other code clears the public field.
    /// </summary>
    private void Awake()
    {
        //初期化
        recursion = 0;
    }

    //入力を受け取って移動場所を求める
    public IEnumerator MovePlayer(int dir)
    {
        // Input that arrives while a roll, slide or drop is running is dropped, not queued.
        if(gameController.IsPlayerMoving)yield break;

        // Taken before the recursion check, so the game-over exit below keeps the lock held.
        gameController.IsPlayerMoving = true;


        //回数制限超えたらゲームオーバー
        if (recursion > 20)
        {
            // The counter starts at 0 and rises once per finished pass, so passes 0 to 20 run and
            // the 22nd call lands here; the lock stays set, so later MovePlayer and DropPlayer
            // calls return at their guards.
            StartCoroutine(gameController.GameOver());
            yield break;
        }

        //プレイヤーの座標
        int PlayerPosX = gameController.PlayerX;
        // These are grid indices, not world units; PlayerPosX and PlayerPosY become the landing
        // cell as the roll steps.
        int PlayerPosY = gameController.PlayerY;

        //古い場所を初期化
        gameController.StageData[PlayerPosX, PlayerPosY].type = ObjID.None;
        // Both grids are cleared before the landing cell is known; the tail of the method writes
        // Player back into the landing cell, even when no step is taken.
        gameController.ObjectData[PlayerPosX, PlayerPosY].type = ObjID.None;


        //プレイヤーの初期位置
        float x = -gameController.StageSizeW * gameController.RectSize / 2f + PlayerPosX * gameController.RectSize;
        // Converts the grid cell to world units on a board centred on the origin; with StageSizeW
        // 8, RectSize 1 and PlayerX 2, x = −4 + 2 = −2. The pivot switch below picks x or x +
        // RectSize from this value.
        float y = -gameController.StageSizeH * gameController.RectSize / 2f + PlayerPosY * gameController.RectSize;


        // Any dir other than −1 or 1 skips both roll blocks; the player is written back into its
        // own cell and the slide check still runs.
        if (dir == -1)
        {
            //左回転時 -1

            //目の方向
            int eyeDir;

            // Sent to RotatePlayer as the swing angle: it starts at 30 and each completed step
            // adds 90, giving 30 when the side cell is a wall, 120 after one step and 210 after
            // two.
            int deg = 30;
            float pX = 0, pY = 0;
            // Picks the corner the player swings around for a left turn: bottom 0 uses (x+R, y), 1
            // uses (x+R, y+R), 2 uses (x, y+R) and 3 uses (x, y), where R is RectSize.
            switch (gameController.PlayerBottom)
            {
                case 0:
                    pX = x + gameController.RectSize;
                    pY = y;
                    //回転の中心座標
                    break;
                case 1:
                    pX = x + gameController.RectSize;
                    pY = y + gameController.RectSize;
                    //回転の中心座標
                    break;
                case 2:
                    pX = x;
                    pY = y + gameController.RectSize;
                    //回転の中心座標
                    break;
                case 3:
                    pX = x;
                    pY = y;
                    //回転の中心座標
                    break;
            }
            //回転動作
            switch (gameController.PlayerBottom)
            {
                case 0:
                    x += gameController.RectSize;
                    break;
                case 1:
                    x += gameController.RectSize;
                    y += gameController.RectSize;
                    break;
                case 2:
                    y += gameController.RectSize;
                    break;
                case 3:
                    break;
            }

            //回転後の盤面の傾き
            gameController.PlayerBottom  = (gameController.PlayerBottom + 1 + 4) % 4;

            // PlayerBottom was advanced by one on the line above, so subtracting one here switches
            // on the bottom from before the turn. If the first neighbour is a wall, that advanced
            // value is the result.
            switch ((gameController.PlayerBottom - 1 + 4 ) % 4)
            {
                //左回転前
                case 0:
                    // The first step goes onto the side cell when it is not a wall and keeps the
                    // old bottom. The second step goes around the outer corner when the floor-side
                    // cell of the new position is also open, and turns the bottom one more.
                    // Example, bottom 0: (PX+1, PY) open and (PX+1, PY−1) a wall gives PX+1,
                    // bottom 0, deg 120. The other cases repeat this a quarter turn apart.
                    if (!gameController.StageData[PlayerPosX + 1, PlayerPosY].isWall)
                    {
                        deg += 90;
                        gameController.PlayerBottom = 0;
                        PlayerPosX++;
                        if (!gameController.StageData[PlayerPosX, PlayerPosY - 1].isWall)
                        {
                            gameController.PlayerBottom = 3;
                            PlayerPosY--;
                            deg += 90;
                        }
                    }
                    break;
                case 1:
                    if (!gameController.StageData[PlayerPosX, PlayerPosY + 1].isWall)
                    {
                        deg += 90;
                        gameController.PlayerBottom = 1;
                        PlayerPosY++;
                        if (!gameController.StageData[PlayerPosX + 1, PlayerPosY].isWall)
                        {
                            gameController.PlayerBottom = 0;
                            PlayerPosX++;
                            deg += 90;
                        }
                    }
                    break;
                case 2:
                    if (!gameController.StageData[PlayerPosX - 1, PlayerPosY].isWall)
                    {
                        deg += 90;
                        gameController.PlayerBottom = 2;
                        PlayerPosX--;
                        if (!gameController.StageData[PlayerPosX, PlayerPosY + 1].isWall)
                        {
                            gameController.PlayerBottom = 1;
                            PlayerPosY++;
                            deg += 90;
                        }
                    }
                    break;
                case 3:
                    if (!gameController.StageData[PlayerPosX, PlayerPosY - 1].isWall)
                    {
                        deg += 90;
                        gameController.PlayerBottom = 3;
                        PlayerPosY--;
                        if (!gameController.StageData[PlayerPosX - 1, PlayerPosY].isWall)
                        {
                            gameController.PlayerBottom = 2;
                            PlayerPosX--;
                            deg += 90;
                        }
                    }
                    break;
            }

            //プレイヤーの座標
            x = -gameController.StageSizeW * gameController.RectSize / 2f + PlayerPosX * gameController.RectSize;
            y = -gameController.StageSizeH * gameController.RectSize / 2f + PlayerPosY * gameController.RectSize;

            //回転後のプレイヤーの位置に合わせて初期位置をずらす
            switch (gameController.PlayerBottom)
            {
                case 1:
                    x += gameController.RectSize;
                    break;
                case 2:
                    x += gameController.RectSize;
                    y += gameController.RectSize;
                    break;
                case 3:
                    y += gameController.RectSize;
                    break;
            }

            //左回転後の目の方向
            eyeDir = gameController.PlayerEyeDirection;
            // After a left turn the eye angle is PlayerBottom × 90; the earlier PlayerEyeDirection
            // stays only if PlayerBottom is outside 0–3.
            switch (gameController.PlayerBottom)
            {
                case 0:
                    eyeDir = 0;
                    break;
                case 1:
                    eyeDir = 90;
                    break;
                case 2:
                    eyeDir = 180;
                    break;
                case 3:
                    eyeDir = 270;
                    break;
            }

            // Waits for the body rotation to finish, then starts the eye rotation without waiting
            // for it.
            yield return gameController.RotatePlayer(dir, deg, pX, pY, PlayerPosX, PlayerPosY);
            StartCoroutine(gameController.RotatePlayerEyes(eyeDir));
        }
        
        // Mirrors the left roll: the pivots move one corner the other way, and PlayerBottom is
        // first lowered by one instead of raised.
        if (dir == 1)
        {
            //右回転時 +1

            //目の方向
            int eyeDir;

            int deg = 30;
            float pX = 0, pY = 0;
            // For a right turn the pivot is (x, y) for bottom 0, (x+R, y) for 1, (x+R, y+R) for 2
            // and (x, y+R) for 3.
            switch (gameController.PlayerBottom)
            {
                case 0:
                    pX = x;
                    pY = y;
                    //回転の中心座標
                    break;
                case 1:
                    pX = x + gameController.RectSize;
                    pY = y;
                    //回転の中心座標
                    break;
                case 2:
                    pX = x + gameController.RectSize;
                    pY = y + gameController.RectSize;
                    //回転の中心座標
                    break;
                case 3:
                    pX = x;
                    pY = y + gameController.RectSize;
                    //回転の中心座標
                    break;
            }
            //回転動作
            switch (gameController.PlayerBottom)
            {
                case 1:
                    x += gameController.RectSize;
                    break;
                case 2:
                    x += gameController.RectSize;
                    y += gameController.RectSize;
                    break;
                case 3:
                    y += gameController.RectSize;
                    break;
                case 0:
                    break;
            }

            //回転後の盤面の傾き
            gameController.PlayerBottom  = (gameController.PlayerBottom - 1 + 4) % 4;

            // The line above lowered PlayerBottom by one, so adding one here restores the bottom
            // from before the turn. A blocked first step leaves the lowered value, so bottom 0
            // becomes 3.
            switch ((gameController.PlayerBottom + 1 + 4) % 4)
            {
                //回転前
                case 0:
                    // With bottom 0 the roll tries −x first, keeping bottom 0. It then tries −y
                    // from the new cell, which makes bottom 1. Each step adds 90 to deg, as in the
                    // left roll.
                    if (!gameController.StageData[PlayerPosX - 1, PlayerPosY].isWall)
                    {
                        deg += 90;
                        gameController.PlayerBottom = 0;
                        PlayerPosX--;
                        if (!gameController.StageData[PlayerPosX, PlayerPosY - 1].isWall)
                        {
                            gameController.PlayerBottom = 1;
                            PlayerPosY--;
                            deg += 90;
                        }
                    }
                    break;
                case 1:
                    if (!gameController.StageData[PlayerPosX, PlayerPosY - 1].isWall)
                    {
                        deg += 90;
                        gameController.PlayerBottom = 1;
                        PlayerPosY--;
                        if (!gameController.StageData[PlayerPosX + 1, PlayerPosY].isWall)
                        {
                            gameController.PlayerBottom = 2;
                            PlayerPosX++;
                            deg += 90;
                        }
                    }
                    break;
                case 2:
                    if (!gameController.StageData[PlayerPosX + 1, PlayerPosY].isWall)
                    {
                        deg += 90;
                        gameController.PlayerBottom = 2;
                        PlayerPosX++;
                        if (!gameController.StageData[PlayerPosX, PlayerPosY + 1].isWall)
                        {
                            gameController.PlayerBottom = 3;
                            PlayerPosY++;
                            deg += 90;
                        }
                    }
                    break;
                case 3:
                    if (!gameController.StageData[PlayerPosX, PlayerPosY + 1].isWall)
                    {
                        deg += 90;
                        gameController.PlayerBottom = 3;
                        PlayerPosY++;
                        if (!gameController.StageData[PlayerPosX - 1, PlayerPosY].isWall)
                        {
                            gameController.PlayerBottom = 0;
                            PlayerPosX--;
                            deg += 90;
                        }
                    }
                    break;
            }

            //プレイヤーの座標
            x = -gameController.StageSizeW * gameController.RectSize / 2f + PlayerPosX * gameController.RectSize;
            y = -gameController.StageSizeH * gameController.RectSize / 2f + PlayerPosY * gameController.RectSize;

            //回転後のプレイヤーの位置に合わせて初期位置をずらす
            switch (gameController.PlayerBottom)
            {
                case 0:
                    x += gameController.RectSize;
                    break;
                case 1:
                    x += gameController.RectSize;
                    y += gameController.RectSize;
                    break;
                case 2:
                    y += gameController.RectSize;
                    break;
                case 3:
                    break;
            }

            //回転後の目の方向
            eyeDir = gameController.PlayerEyeDirection;
            // After a right turn the eye angle is (PlayerBottom × 90 + 180) mod 360; for example,
            // bottom 1 gives 270.
            switch (gameController.PlayerBottom)
            {
                case 0:
                    eyeDir = 180;
                    break;
                case 1:
                    eyeDir = 270;
                    break;
                case 2:
                    eyeDir = 0;
                    break;
                case 3:
                    eyeDir = 90;
                    break;
            }

            yield return gameController.RotatePlayer(dir, deg, pX, pY, PlayerPosX, PlayerPosY);
            StartCoroutine(gameController.RotatePlayerEyes(eyeDir));

        }

        //新しい場所に代入
        gameController.StageData[PlayerPosX, PlayerPosY].type = ObjID.Player;
        // Marks the landing cell as the player in StageData and empties it in ObjectData.
        gameController.ObjectData[PlayerPosX, PlayerPosY].type = ObjID.None;//object
        gameController.PlayerX = PlayerPosX;
        gameController.PlayerY = PlayerPosY;

        // Runs after the grid and position writes and before SlidePlayer reads StageData.
        gameController.SetStageData();

        // Counted before the slide, because the slide may start a nested MovePlayer that checks
        // this value.
        recursion++;
        // May not return until a whole chain of nested slides and rolls has finished.
        yield return SlidePlayer(dir);

        //UIの動作が終わるまで待つ
        while (gameController.IsUIMoving)
        {
            yield return null;
        }

        // With nesting, each level reaches this point as the chain unwinds, so the UI wait, the
        // flag clear and CheckGame run once per nested pass.
        gameController.IsPlayerMoving = false;
        gameController.CheckGame();
    }

    /// <summary>
    /// Reads the cell on the floor side; if it is ice, it slides the player along the run of
    /// ice-backed, non-wall cells and then starts another MovePlayer with the same turn direction.
    /// </summary>
    private IEnumerator SlidePlayer(int dir)
    {
        int nextX, nextY;
        // The slide axis is the one parallel to the floor. For bottoms 0 and 1 it moves by −dir;
        // for bottoms 2 and 3 it moves by +dir.
        switch (gameController.PlayerBottom)
        {
            case 0:
                // With no ice underfoot the coroutine returns at once. It skips SetStageData, the
                // flag clear and the nested MovePlayer, which ends the chain, and the calling
                // MovePlayer finishes the move.
                if(gameController.StageData[gameController.PlayerX, gameController.PlayerY - 1].type != ObjID.Ice) yield break;
                nextX = gameController.PlayerX;
                // A cell is entered while it is not a wall and the cell under it is ice. Example:
                // dir 1, PlayerX 5, cells 4 and 3 qualify and 2 does not, so nextX ends at 3 and
                // the slide covers 2 cells.
                while (!gameController.StageData[nextX - dir, gameController.PlayerY].isWall && gameController.StageData[nextX - dir, gameController.PlayerY - 1].type == ObjID.Ice)
                {
                    nextX -= dir;
                }

                // The first argument is the direction sign, then the cell count (0 when the first
                // cell is blocked) and axis 0 for an x slide. PlayerX is updated only after the
                // animation returns.
                yield return gameController.SlidePlayer(-dir, Mathf.Abs(nextX - gameController.PlayerX), 0, 5);
                // Only PlayerX changes; StageData is not written to the new cell here.
                gameController.PlayerX = nextX;
                
                // Debug output of the landing column and the type stored in that cell.
                print(gameController.PlayerX + " " + gameController.StageData[gameController.PlayerX, gameController.PlayerY].type);
                break;
            // With floor +x the slide runs along y, and the ice test looks at column PlayerX + 1.
            case 1:
                if(gameController.StageData[gameController.PlayerX + 1, gameController.PlayerY].type != ObjID.Ice) yield break;
                nextY = gameController.PlayerY;
                while (!gameController.StageData[gameController.PlayerX, nextY - dir].isWall && gameController.StageData[gameController.PlayerX + 1, nextY - dir].type == ObjID.Ice)
                {
                    nextY -= dir;
                }

                yield return gameController.SlidePlayer(-dir, Mathf.Abs(nextY - gameController.PlayerY), 1, 5);
                gameController.PlayerY = nextY;
                break;
            // Bottoms 2 and 3 step by +dir, the opposite sign from bottoms 0 and 1, for the same
            // turn input.
            case 2:
                if(gameController.StageData[gameController.PlayerX, gameController.PlayerY + 1].type != ObjID.Ice) yield break;
                nextX = gameController.PlayerX;
                while (!gameController.StageData[nextX + dir, gameController.PlayerY].isWall && gameController.StageData[nextX + dir, gameController.PlayerY + 1].type == ObjID.Ice)
                {
                    nextX += dir;
                }

                yield return gameController.SlidePlayer(dir, Mathf.Abs(nextX - gameController.PlayerX), 0, 5);
                gameController.PlayerX = nextX;
                break;
            case 3:
                if(gameController.StageData[gameController.PlayerX - 1, gameController.PlayerY].type != ObjID.Ice) yield break;
                nextY = gameController.PlayerY;
                while (!gameController.StageData[gameController.PlayerX, nextY + dir].isWall && gameController.StageData[gameController.PlayerX - 1, nextY + dir].type == ObjID.Ice)
                {
                    nextY += dir;
                }

                yield return gameController.SlidePlayer(dir, Mathf.Abs(nextY - gameController.PlayerY), 1, 5);
                gameController.PlayerY = nextY;
                break; 
        }
        gameController.SetStageData();
        // The nested MovePlayer returns at its guard unless the flag is cleared first.
        gameController.IsPlayerMoving = false;
        // The chain continues until a slide finds no ice under the player or the recursion limit
        // triggers game over.
        yield return MovePlayer(dir);
    }

    /// <summary>
    /// Works in a rotated copy of the stage where the player's floor is always −y, so the block
    /// logic below is written once. It then maps the positions back into StageData and ObjectData
    /// and hands the moves to GameController.MoveObjects.
    /// </summary>
    public IEnumerator DropPlayer()
    {
        // Refused while a roll, slide or another drop is running.
        if(gameController.IsPlayerMoving) yield break;

        // Builds a text dump of the board from the top row down: '@' for the player, '#' for types
        // above 9, otherwise the numeric type.
        string str = "";
        for (int y = gameController.StageSizeH - 1; y >= 0; y--)
        {
            for (int x = 0; x < gameController.StageSizeW; x++)
            {
                if (gameController.PlayerX == x && gameController.PlayerY == y)
                {
                    str += "@";
                    continue;
                }
                // Types above 9 need two digits, so '#' keeps each cell one character wide.
                if (gameController.StageData[x, y].type > 9)
                {
                    str += "#";
                }
                else
                {
                    str += gameController.StageData[x, y].type;
                }
            }
            str += "\n";
        }

        Debug.Log(str);
        
        // Every return path after this point clears the lock, either directly or through
        // BreakProcess.
        gameController.IsPlayerMoving = true;

        //オブジェクトの移動先のデータを保存する
        var moveObjData = new System.Collections.Generic.List<GameController.MoveObjData>();

        //元々あった場所
        var oldObjPos = new System.Collections.Generic.List<GameController.Obj>();

        //オブジェクトの幅と高さの最大値が盤面の高さと幅に到達することはない
        var size = Mathf.Max(gameController.StageSizeW, gameController.StageSizeH);

        //回転後のブロックの情報
        GameController.StageDataUnit[,] rotateData = new GameController.StageDataUnit[size + 10, size + 10];

        // nx and ny become the player's cell in the rotated frame, so (nx, ny − 1) is always the
        // cell under the player.
        int nx = gameController.PlayerX;
        int ny = gameController.PlayerY;
        // Keeps the original bottom, because the tipping branches change PlayerBottom while the
        // final mapping back must invert the rotation that was actually applied.
        int dir = gameController.PlayerBottom;
        // Set when a dropped stone finds no wall beneath it down to row 0; it is passed to
        // MoveObjects.
        bool midairJudge = false;

        //目の回転
        int eyeDir = gameController.PlayerEyeDirection;
        // Eye angle for a drop is (PlayerBottom × 90 + 270) mod 360; for example, bottom 0 gives
        // 270.
        switch (gameController.PlayerBottom)
        {
            case 0:
                eyeDir = 270;
                break;
            case 1:
                eyeDir = 0;
                break;
            case 2:
                eyeDir = 90;
                break;
            case 3:
                eyeDir = 180;
                break;
        }
        // Starts without waiting, so the eye animation runs even if a branch below gives up.
        StartCoroutine(gameController.RotatePlayerEyes(eyeDir));

        //オブジェクトデータの回転と、回転後のプレイヤーの座標を計算
        switch (dir)
        {
            // The floor is already −y, so the cells are copied unchanged.
            case 0:
                for (int x = 0; x < gameController.StageSizeW; x++)
                {
                    for (int y = 0; y < gameController.StageSizeH; y++)
                    {
                        rotateData[x, y] = gameController.StageData[x, y];
                    }
                }

                nx = gameController.PlayerX;
                ny = gameController.PlayerY;
                break;
            case 1:
                //物体を回転
                for (int x = 0; x < gameController.StageSizeW; x++)
                {
                    for (int y = 0; y < gameController.StageSizeH; y++)
                    {
                        // Quarter turn: (x, y) goes to (y, W−1−x), so the rotated frame is H wide
                        // and W tall. With W 8, cell (6, 2) lands at (2, 1).
                        int nX = y;
                        int nY = gameController.StageSizeW - 1 - x;
                        rotateData[nX, nY] = gameController.StageData[x, y];
                        rotateData[nX, nY].switchDirection = Direction.RotateClockwise(rotateData[nX, nY].switchDirection);
                    }
                }

                //プレイヤーの座標
                nx = gameController.PlayerY;
                // The floor cell (PlayerX+1, PlayerY) maps to (nx, ny−1), one row under the
                // player.
                ny = gameController.StageSizeW - 1 - gameController.PlayerX;

                break;
            case 2:
                //物体を反転
                for (int x = 0; x < gameController.StageSizeW; x++)
                {
                    for (int y = 0; y < gameController.StageSizeH; y++)
                    {
                        // Half turn: (x, y) goes to (W−1−x, H−1−y), and switchDirection is turned
                        // clockwise twice.
                        int nX = gameController.StageSizeW - 1 - x;
                        int nY = gameController.StageSizeH - 1 - y;
                        rotateData[nX, nY] = gameController.StageData[x, y];
                        rotateData[nX, nY].switchDirection = Direction.RotateClockwise(rotateData[nX, nY].switchDirection, 2);
                    }
                }

                //プレイヤーの座標
                nx = gameController.StageSizeW - 1 - gameController.PlayerX;
                ny = gameController.StageSizeH - 1 - gameController.PlayerY;
                break;
            case 3:
                //物体を回転
                for (int x = 0; x < gameController.StageSizeW; x++)
                {
                    for (int y = 0; y < gameController.StageSizeH; y++)
                    {
                        // Three-quarter turn: (x, y) goes to (H−1−y, x); the floor cell
                        // (PlayerX−1, PlayerY) again lands at (nx, ny−1).
                        int nX = gameController.StageSizeH - 1 - y;
                        int nY = x;
                        rotateData[nX, nY] = gameController.StageData[x, y];

                        rotateData[nX, nY].switchDirection = Direction.RotateAnticlockwise(rotateData[nX, nY].switchDirection);
                    }
                }

                //プレイヤーの座標
                nx = gameController.StageSizeH - 1 - gameController.PlayerY;
                ny = gameController.PlayerX;

                break;
        }

        // The block type directly under the player in the rotated frame decides the whole drop;
        // any type without a case falls through to the write-back with no moves.
        int next = rotateData[nx, ny - 1].type;
        switch (next)
        {
            case ObjID.Overturn:
                // An overturn cell whose switchDirection is set only releases the lock; the
                // rotated copy is not written back.
                if (rotateData[nx, ny - 1].switchDirection != Direction.None)
                {
                    gameController.IsPlayerMoving = false;
                    yield break;
                }

                //回転を作動させる
                yield return gameController.RotateStage();
                // This path also returns before the write-back, so it keeps none of the rotated
                // copy.
                gameController.SetStageData();
                gameController.IsPlayerMoving = false;
                gameController.CheckGame();
                yield break;
            // Breaks a run of cells on the floor side, working in real coordinates rather than in
            // the rotated copy.
            case ObjID.BreakableStone:
            {
                //落ちていく物体を表すブロックを取得
                int id = rotateData[nx, ny - 1].id;

                //最初に現在の座標を記憶しておく
                nx = gameController.PlayerX;
                // nx and ny now hold real coordinates, replacing the rotated-frame values.
                ny = gameController.PlayerY;

                //連結するブロック数
                int n = 1;

                //破壊した後にずらしどっち方向なのかを表す変数
                int disAdd = 0;

                //破壊方向を表す変数
                int dirX = 0;

                // Steps one cell toward the floor, then keeps stepping while the next cell is not
                // a wall, counting the cells in n. disAdd is the sign of the step, and dirX is 1
                // for y walks and 0 for x walks. Example, bottom 0 at (3, 6): (3, 4) open and (3,
                // 3) a wall gives ny 4 and n 2.
                switch (dir)
                {
                    case 0:
                        dirX = 1;
                        disAdd = -1;
                        ny--;
                        while (!gameController.StageData[nx, ny - 1].isWall)
                        {
                            ny--;
                            n++;
                        }

                        break;
                    case 1:
                        dirX = 0;
                        disAdd = 1;
                        nx++;
                        while (!gameController.StageData[nx + 1, ny].isWall)
                        {
                            nx++;
                            n++;
                        }

                        break;
                    case 2:
                        dirX = 1;
                        disAdd = 1;
                        ny++;
                        while (!gameController.StageData[nx, ny + 1].isWall)
                        {
                            ny++;
                            n++;
                        }

                        break;
                    case 3:
                        dirX = 0;
                        disAdd = -1;
                        nx--;
                        while (!gameController.StageData[nx - 1, ny].isWall)
                        {
                            nx--;
                            n++;
                        }

                        break;
                }

                //判定に現在地を代入する
                gameController.PlayerX = nx;
                // The player is placed at the far end of the walk before BreakObject runs.
                gameController.PlayerY = ny;

                //破壊
                yield return gameController.BreakObject(id, nx, ny, disAdd, n, dirX, 1);
                // Returns before the write-back, so the rotated copy is not used on this path.
                gameController.SetStageData();
                gameController.IsPlayerMoving = false;
                gameController.CheckGame();
                yield break;
            }
            // Stones either fall straight down or, when they are horizontal and supported on one
            // side only, tip around that support.
            case ObjID.Stone:
            {
                // When neither side neighbour of the cell below belongs to the same stone, the
                // stone is treated as one column wide. Otherwise it is a horizontal run.
                if ((rotateData[nx - 1, ny - 1].id != rotateData[nx, ny - 1].id
                     || rotateData[nx - 1, ny - 1].type != ObjID.Stone)
                    && (rotateData[nx + 1, ny - 1].id != rotateData[nx, ny - 1].id
                        || rotateData[nx + 1, ny - 1].type != ObjID.Stone))
                {
                    //Tブロックはない
                    int id = rotateData[nx, ny - 1].id; //Tブロックの固有Id

                    //Tブロックの頂点座標を求める
                    int tNy = ny - 1; //Tブロックの上端を記憶する。
                    // Walks down through the same-id stone cells; after the adjustment, tNy is the
                    // stone's lowest row.
                    while (tNy >= 0 //盤面の外に出ないか調べる
                           && rotateData[nx, tNy].type == ObjID.Stone //Tブロックか調べる
                           && rotateData[nx, tNy].id == id) //Idが一致しているか調べる
                    {
                        tNy--; //上方向に移動する。
                    }

                    tNy++; //上方向に移動そすぎたので調整する

                    //落ちる場所を調べる
                    int notBlock = tNy - 1; //落ちる場所を記憶する。
                    // Walks down through open cells under the stone; after the adjustment,
                    // notBlock is the lowest free row above the next wall, or 0 if there is none.
                    while (notBlock >= 0                             //盤面の外に出ないか調べる
                           && !rotateData[nx, notBlock].isWall //壁でないか調べる
                          )
                    {
                        notBlock--; //上方向に移動する。
                    }

                    notBlock++; //下方向に移動しすぎたので調整する

                    //回転後にz位置が0になったか
                    if (notBlock == 0)
                    {
                        // Reaches row 0 only when no wall was found down to the board edge.
                        midairJudge = true;
                    }

                    // When the rows are equal, the stone already rests on a wall. Otherwise its
                    // length is ny − tNy, length 1 means direction 0, and it and the player both
                    // fall tNy − notBlock rows. Example: ny 5, stone in rows 3–4, wall at row 0:
                    // notBlock is 1, the stone moves to rows 1–2, and ny becomes 3.
                    if (tNy == notBlock)
                    {
                        //行先のブロックが何かしらの理由で存在しない場合
                        Debug.Log("<color=blue>failed...(;_;)</color>");
                        // Only releases the lock; the eye rotation already started keeps running.
                        BreakProcess();
                        yield break;
                    }

                    //オブジェクトの向き (長さが1なら0)
                    int addY = (ny - tNy == 1) ? 0 : 1;

                    //オブジェクトの移動先のデータを保存する
                    moveObjData.Add(new GameController.MoveObjData(
                        new GameController.Obj(ObjID.Stone, id, nx, notBlock, addY, ny - tNy, 0, 0), 0, 0, -1, false));

                    //元々あった場所を記録する
                    oldObjPos.Add(new GameController.Obj(ObjID.Stone, id, nx, tNy, addY, ny - tNy, 0, 0));

                    //落ちた後の新しいプレイヤーの座標
                    ny -= (tNy - notBlock);
                }
                else
                {
                    //Tブロックがあった
                    //2回転して次のブロックがないなら滑らせて次のブロックがあるなら回す

                    bool lHasNext = false; //前方のブロックが左に回転するときにないか
                    // For a horizontal stone: a stone that is supported on neither side falls, one
                    // supported on one side tips around that support, and one supported on both
                    // sides stays.
                    bool rHasNext = false; //前方のブロックが右に回転するときにないか

                    //二回転して調べる座標
                    int lNx = nx;
                    int rNx = nx;
                    int lcNx = nx; //右方向に調べる座標
                    int rcNx = nx; //左方向に調べる座標
                    int id = rotateData[nx, ny - 1].id;

                    // lNx ends at the leftmost cell and rNx at the rightmost cell of the same-id
                    // stone in row ny − 1.
                    while (rotateData[lNx, ny - 1].type == ObjID.Stone
                           && rotateData[lNx, ny - 1].id == id)
                    {
                        lNx--;
                    }

                    lNx++;

                    while (rotateData[rNx, ny - 1].type == ObjID.Stone
                           && rotateData[rNx, ny - 1].id == id)
                    {
                        rNx++;
                    }

                    rNx--;

                    // Scans right from the player's column for a wall under the stone in row ny −
                    // 2. lcNx stops on the first supported column; if no column is supported, lcNx
                    // ends one past rNx.
                    while (rotateData[lcNx, ny - 1].type == ObjID.Stone
                           && rotateData[lcNx, ny - 1].id == id)
                    {
                        if (rotateData[lcNx, ny - 2].isWall)
                        {
                            lHasNext = true;
                            break;
                        }

                        lcNx++;
                    }

                    // Scans the same way to the left; rcNx stops on the first supported column at
                    // or left of nx.
                    while (rotateData[rcNx, ny - 1].type == ObjID.Stone
                           && rotateData[rcNx, ny - 1].id == id)
                    {
                        if (rotateData[rcNx, ny - 2].isWall)
                        {
                            rHasNext = true;
                            break;
                        }

                        rcNx--;
                    }

                    // Support on both sides only logs; none of the three branches below matches,
                    // so the write-back runs with no moves recorded.
                    if ((lHasNext && rHasNext))
                    {
                        Debug.Log("<color=blue>Failed...(;_;)</color>");
                    }

                    // With no support under any stone cell, the whole row falls as a unit.
                    if (!lHasNext && !rHasNext)
                    {
                        int newY = ny - 2; //落ちて行く位置を調べる

                        // Moves down one row at a time and stops at the first row with a wall
                        // anywhere between lNx and rNx.
                        for (; newY >= 0; newY--)
                        {
                            bool hit = false;

                            for (int x = lNx; x <= rNx; x++)
                            {
                                hit = hit || rotateData[x, newY].isWall;
                            }

                            if (hit)
                            {
                                break;
                            }
                        }

                        // After the adjustment, newY is the row just above that wall, or 0 if no
                        // wall was found.
                        newY++; //調整する

                        if (newY == 0)
                        {
                            midairJudge = true;
                        }

                        //オブジェクトの移動先のデータを保存する
                        moveObjData.Add(new GameController.MoveObjData(
                            new GameController.Obj(ObjID.Stone, id, lNx, newY, 0, rNx - lNx + 1, 0, 0), 0, 0, -1, false));

                        //元々あった場所を記録する
                        oldObjPos.Add(new GameController.Obj(ObjID.Stone, id, lNx, ny - 1, 0, rNx - lNx + 1, 0, 0));

                        // ReSharper disable once ConditionIsAlwaysTrueOrFalse
                        if (newY != ny - 1)
                        {
                            // The player rides on top of the fallen row.
                            ny = newY + 1;
                        }
                    }

                    //Lに回転してLしか次のステージが存在しないときRに回転させる
                    if (!lHasNext && rHasNext)
                    {
                        //Lに回転した時に突き出ているか調べる
                        bool isCanLRotate = true;

                        //一回り大きな矩形で調べる
                        int lRotateNx = rcNx + 1;
                        // Supported on the left, the part right of rcNx swings down around the
                        // pivot (rcNx+1, ny−1) and ends vertical in column lRotateNx. Example:
                        // stone 2–5 in row 4, player at 4, support under column 2: rcNx is 2, so
                        // the stone ends in column 3, rows 1–4.
                        int lRotateNy = ny - 1 - (rNx - rcNx);

                        // Offsets to the four corners of a tested cell.
                        int[] searchX = {0, 0, 1, 1};
                        int[] searchY = {0, 1, 1, 0};

                        // The swept arc has radius L = rNx − rcNx; a wall corner closer than
                        // √(1+L²), or closer than L, to the pivot lies in the arc's path.
                        int pulsOfArea = 1 + (rNx - rcNx) * (rNx - rcNx);
                        int notDistribution = (rNx - rcNx) * (rNx - rcNx);

                        // The first region covers the columns from the pivot to one past the
                        // stone's right end and the rows from the stone down to the rows the swung
                        // part will occupy.
                        for (int x = lRotateNx; x <= rNx + 1; x++)
                        {
                            for (int y = ny - 1; y >= lRotateNy; y--)
                            {
                                if (rotateData[x, y].type == ObjID.Stone
                                    && rotateData[x, y].id == id)
                                {
                                    continue;
                                }

                                // Only walls count; cells of this same stone are skipped.
                                if (!rotateData[x, y].isWall) continue;

                                // A single corner inside the arc is enough to clear the flag.
                                for (int i = 0; i < 4; i++)
                                {
                                    if (pulsOfArea > Dis2(lRotateNx, ny - 1, x + searchX[i], y + searchY[i]))
                                    {
                                        isCanLRotate = false;
                                    }

                                    if (notDistribution > Dis2(lRotateNx, ny - 1, x + searchX[i], y + searchY[i]))
                                    {
                                        isCanLRotate = false;
                                    }
                                }
                            }
                        }

                        // The part from lNx to rcNx swings upward on the other side of the pivot,
                        // with radius rcNx − lNx + 1, through rows ny − 1 to ny − 1 + (rcNx −
                        // lNx).
                        pulsOfArea = 1 + (rcNx - lNx + 1) * (rcNx - lNx + 1);
                        notDistribution = (rcNx - lNx + 1) * (rcNx - lNx + 1);

                        //Rに回転して突き出ているブロックを調べる
                        for (int x = lNx; x <= lRotateNx; x++)
                        {
                            for (int y = ny - 1; y <= ny - 1 + (rcNx - lNx); y++)
                            {
                                if (rotateData[x, y].type == ObjID.Stone
                                    && rotateData[x, y].id == id)
                                {
                                    continue;
                                }

                                if (!rotateData[x, y].isWall) continue;
                                for (int i = 0; i < 4; i++)
                                {
                                    if (pulsOfArea > Dis2(lRotateNx, ny - 1, x + searchX[i], y + searchY[i]))
                                    {
                                        isCanLRotate = false;
                                    }

                                    if (notDistribution > Dis2(lRotateNx, ny - 1, x + searchX[i], y + searchY[i]))
                                    {
                                        isCanLRotate = false;
                                    }
                                }
                            }
                        }

                        // A blocked swing records nothing and releases the lock; the stone stays
                        // where it is.
                        if (!isCanLRotate)
                        {
                            Debug.Log("Couldn't Rotate...(;_;)");
                            BreakProcess();
                            yield break;
                        }

                        //オブジェクトの移動先のデータを保存する
                        moveObjData.Add(new GameController.MoveObjData(
                            new GameController.Obj(ObjID.Stone, id, lRotateNx, lRotateNy, 1, rNx - lNx + 1, 0, 0),
                            rcNx + 1, ny - 1, -1, true));

                        //元々あった場所を記録する
                        oldObjPos.Add(new GameController.Obj(ObjID.Stone, id, lNx, ny - 1, 0, rNx - lNx + 1, 0, 0));

                        // The player keeps its distance from the stone's right end: in the
                        // example, ny = 1 + (5 − 4) = 2 and nx = 4.
                        ny = lRotateNy + (rNx - nx);
                        nx = lRotateNx + 1;
                        // The player turns with the stone, so its floor side moves one step the
                        // other way.
                        gameController.PlayerBottom = (gameController.PlayerBottom - 1 + 4) % 4;
                    }

                    //Rに回転してLしか次のステージが存在しないときLに回転させる
                    if (lHasNext && !rHasNext)
                    {
                        //Rに回転した時に突き出ているか調べる
                        bool isCanRRotate = true;

                        //一回り大きな矩形で調べる
                        int rRotateNx = lcNx - 1;
                        // Mirror case: support on the right at lcNx, so the part left of lcNx
                        // swings down around (lcNx, ny−1). The stone ends vertical in column lcNx
                        // − 1 with its lowest cell at ny − 1 − (lcNx − lNx).
                        int rRotateNy = ny - 1 - (lcNx - lNx);

                        int[] searchX = {0, 0, 1, 1};
                        int[] searchY = {0, 1, 1, 0};

                        // Here the arc radius is lcNx − lNx + 1, measured from the pivot at
                        // (rRotateNx + 1, ny − 1).
                        int pulsOfArea = 1 + (lcNx - lNx + 1) * (lcNx - lNx + 1);
                        int notDistribution = (lcNx - lNx + 1) * (lcNx - lNx + 1);

                        for (int x = lNx - 1; x <= rRotateNx; x++)
                        {
                            for (int y = ny - 1; y >= rRotateNy; y--)
                            {
                                if (rotateData[x, y].type == ObjID.Stone
                                    && rotateData[x, y].id == id)
                                {
                                    continue;
                                }

                                if (!rotateData[x, y].isWall) continue;

                                for (int i = 0; i < 4; i++)
                                {
                                    if (pulsOfArea > Dis2(rRotateNx + 1, ny - 1, x + searchX[i], y + searchY[i]))
                                    {
                                        isCanRRotate = false;
                                    }

                                    if (notDistribution > Dis2(rRotateNx + 1, ny - 1, x + searchX[i], y + searchY[i]))
                                    {
                                        isCanRRotate = false;
                                    }
                                }
                            }
                        }

                        // The part from lcNx to rNx swings upward, with radius rNx − lcNx + 1,
                        // through rows ny − 1 to ny − 1 + (rNx − lcNx).
                        pulsOfArea = 1 + (rNx - lcNx + 1) * (rNx - lcNx + 1);
                        notDistribution = (rNx - lcNx + 1) * (rNx - lcNx + 1);
                        //Rに回転して突き出ているブロックを調べる
                        for (int x = rRotateNx; x <= rNx; x++)
                        {
                            for (int y = ny - 1; y <= ny - 1 + (rNx - lcNx); y++)
                            {
                                if (rotateData[x, y].type == ObjID.Stone
                                    && rotateData[x, y].id == id)
                                {
                                    continue;
                                }

                                if (!rotateData[x, y].isWall) continue;
                                for (int i = 0; i < 4; i++)
                                {
                                    if (pulsOfArea > Dis2(rRotateNx + 1, ny - 1, x + searchX[i], y + searchY[i]))
                                    {
                                        isCanRRotate = false;
                                    }

                                    if (notDistribution > Dis2(rRotateNx + 1, ny - 1, x + searchX[i], y + searchY[i]))
                                    {
                                        isCanRRotate = false;
                                    }
                                }
                            }
                        }

                        if (!isCanRRotate)
                        {
                            Debug.Log("Couldn't Rotate...(;_;)");
                            BreakProcess();
                            yield break;
                        }

                        //オブジェクトの移動先のデータを保存する
                        moveObjData.Add(new GameController.MoveObjData(
                            new GameController.Obj(ObjID.Stone, id, rRotateNx, rRotateNy, 1, rNx - lNx + 1, 0, 0),
                            lcNx, ny - 1, 1, true));

                        //元々あった場所を記録する
                        oldObjPos.Add(new GameController.Obj(ObjID.Stone, id, lNx, ny - 1, 0, rNx - lNx + 1, 0, 0));

                        // The player keeps its distance from the stone's left end and ends one
                        // column left of the new column.
                        ny = rRotateNy + (nx - lNx);
                        nx = rRotateNx - 1;
                        // Turns the opposite way from the left-supported case.
                        gameController.PlayerBottom = (gameController.PlayerBottom + 1) % 4;
                    }
                }

                break;
            }
        }

        //回転
        switch (dir)
        {
            // Undoes the rotation chosen by the original bottom, saved in dir. For bottom 0 the
            // recorded moves are already in real coordinates.
            case 0:
                for (int x = 0; x < gameController.StageSizeW; x++)
                {
                    for (int y = 0; y < gameController.StageSizeH; y++)
                    {
                        gameController.StageData[x, y] = rotateData[x, y];
                    }
                }

                gameController.PlayerX = nx;
                gameController.PlayerY = ny;
                break;
            case 1:
                for (int x = 0; x < gameController.StageSizeW; x++)
                {
                    for (int y = 0; y < gameController.StageSizeH; y++)
                    {
                        // Reads each real cell from the rotated index it was copied to, which
                        // inverts the quarter turn.
                        gameController.StageData[x, y] = rotateData[y, gameController.StageSizeW - 1 - x];
                    }
                }

                // Puts each recorded move into real coordinates; the anchor and direction must
                // change along with x and y.
                for (int i = 0; i < moveObjData.Count; i++)
                {
                    //回転させる
                    var newData = moveObjData[i];
                    newData.obj = moveObjData[i].obj;

                    // A quarter turn moves the anchor to the other end of the object, so the far
                    // end is mapped. Example, W 8: vertical at (2, 3), size 3 becomes y 5,
                    // direction 0, then (7−5, 2) = (2, 2), a horizontal run of cells 2–4.
                    if (moveObjData[i].obj.direction == 1)
                    {
                        newData.obj.y += moveObjData[i].obj.size - 1;
                    }

                    // A single cell has no orientation, so its direction stays as recorded.
                    if (newData.obj.size != 1)
                    {
                        newData.obj.direction = 1 - newData.obj.direction;
                    }

                    newData.obj.x = gameController.StageSizeW - 1 - newData.obj.y;
                    newData.obj.y = moveObjData[i].obj.x;

                    // The pivot goes through the same mapping and is then shifted one cell along
                    // +x.
                    if (newData.rotate)
                    {
                        int tmp = gameController.StageSizeW - 1 - newData.y;
                        int tmp2 = newData.x;
                        newData.x = tmp;
                        newData.y = tmp2;
                        newData.x++;
                    }

                    moveObjData[i] = newData;
                }

                // Old positions need the same anchor and direction handling so the ObjectData cell
                // that is cleared below is the real old anchor.
                for (int i = 0; i < oldObjPos.Count; i++)
                {
                    //回転させる
                    var objPos = oldObjPos[i];

                    if (oldObjPos[i].direction == 1)
                    {
                        objPos.y += oldObjPos[i].size - 1;
                    }

                    if (objPos.size != 1)
                    {
                        objPos.direction = 1 - objPos.direction;
                    }

                    objPos.x = gameController.StageSizeW - 1 - objPos.y;
                    objPos.y = oldObjPos[i].x;

                    oldObjPos[i] = objPos;
                }

                // Inverts nx = PlayerY, ny = W−1−PlayerX.
                gameController.PlayerX = gameController.StageSizeW - 1 - ny;
                gameController.PlayerY = nx;
                break;

            case 2:
                for (int x = 0; x < gameController.StageSizeW; x++)
                {
                    for (int y = 0; y < gameController.StageSizeH; y++)
                    {
                        gameController.StageData[gameController.StageSizeW - 1 - x,
                            gameController.StageSizeH - 1 - y] = rotateData[x, y];
                    }
                }

                for (int i = 0; i < moveObjData.Count; i++)
                {
                    //回転させる
                    var newData = moveObjData[i];
                    newData.obj = moveObjData[i].obj;

                    // A half turn keeps the orientation but swaps the ends, so the far end on the
                    // object's own axis becomes the anchor.
                    if (moveObjData[i].obj.direction == 0)
                    {
                        newData.obj.x += moveObjData[i].obj.size - 1;
                    }
                    else
                    {
                        newData.obj.y += moveObjData[i].obj.size - 1;
                    }

                    newData.obj.x = gameController.StageSizeW - 1 - newData.obj.x;
                    newData.obj.y = gameController.StageSizeH - 1 - newData.obj.y;


                    // The mirrored pivot is shifted one cell along both axes.
                    if (newData.rotate)
                    {
                        newData.x = gameController.StageSizeW - 1 - newData.x;
                        newData.y = gameController.StageSizeH - 1 - newData.y;
                        newData.x++;
                        newData.y++;
                    }

                    moveObjData[i] = newData;
                }

                for (int i = 0; i < oldObjPos.Count; i++)
                {
                    //回転させる
                    var objPos = oldObjPos[i];

                    if (oldObjPos[i].direction == 0)
                    {
                        objPos.x += oldObjPos[i].size - 1;
                    }
                    else
                    {
                        objPos.y += oldObjPos[i].size - 1;
                    }

                    objPos.x = gameController.StageSizeW - 1 - objPos.x;
                    objPos.y = gameController.StageSizeH - 1 - objPos.y;

                    oldObjPos[i] = objPos;
                }

                //プレイヤーの座標
                gameController.PlayerX = gameController.StageSizeW - 1 - nx;
                gameController.PlayerY = gameController.StageSizeH - 1 - ny;
                break;
            case 3:
                for (int x = 0; x < gameController.StageSizeW; x++)
                {
                    for (int y = 0; y < gameController.StageSizeH; y++)
                    {
                        // Inverts the (x, y) to (H−1−y, x) copy made at the start.
                        gameController.StageData[x, y] = rotateData[
                            gameController.StageSizeH - 1 - y, x];
                    }
                }

                for (int i = 0; i < moveObjData.Count; i++)
                {
                    //回転させる
                    var newData = moveObjData[i];
                    newData.obj = moveObjData[i].obj;

                    // Here a horizontal object's far x end becomes the anchor. Example, H 6:
                    // horizontal at (1, 2), size 3 becomes x 3, direction 1, then (2, 5−3) = (2,
                    // 2), a vertical run of rows 2–4.
                    if (moveObjData[i].obj.direction == 0)
                    {
                        newData.obj.x += moveObjData[i].obj.size - 1;
                    }

                    if (newData.obj.size != 1)
                    {
                        newData.obj.direction = 1 - newData.obj.direction;
                    }

                    newData.obj.y = gameController.StageSizeH - 1 - newData.obj.x;
                    newData.obj.x = moveObjData[i].obj.y;

                    // The mapped pivot is shifted one cell along +y.
                    if (newData.rotate)
                    {
                        int tmp = newData.y;
                        int tmp2 = gameController.StageSizeH - 1 - newData.x;
                        newData.x = tmp;
                        newData.y = tmp2;

                        newData.y++;
                    }

                    moveObjData[i] = newData;
                }

                for (int i = 0; i < oldObjPos.Count; i++)
                {
                    //回転させる
                    var objPos = oldObjPos[i];

                    if (oldObjPos[i].direction == 0)
                    {
                        objPos.x += oldObjPos[i].size - 1;
                    }

                    if (objPos.size != 1)
                    {
                        objPos.direction = 1 - objPos.direction;
                    }

                    objPos.y = gameController.StageSizeH - 1 - objPos.x;
                    objPos.x = oldObjPos[i].y;

                    oldObjPos[i] = objPos;
                }

                //プレイヤーの座標
                gameController.PlayerX = ny;
                // Inverts nx = H−1−PlayerY, ny = PlayerX.
                gameController.PlayerY = gameController.StageSizeH - 1 - nx;
                break;
        }


        // Each branch adds to both lists together; the loop below pairs the entries by index.
        if (moveObjData.Count != oldObjPos.Count)
        {
            Debug.Log("<color=red>AN ERROR OCCURRED!</color>");
        }

        for (int i = 0; i < moveObjData.Count; i++)
        {
            // Clearing first and then writing means a move whose new anchor is the old cell still
            // leaves the object stored.
            gameController.ObjectData[oldObjPos[i].x, oldObjPos[i].y].type = ObjID.None;
            gameController.ObjectData[moveObjData[i].obj.x, moveObjData[i].obj.y] = moveObjData[i].obj;
        }

        // Animates every recorded move, including tips around a pivot; the list is empty when
        // nothing moved.
        yield return gameController.MoveObjects(moveObjData, midairJudge);

        //UIの動作が終わるまで待つ
        while (gameController.IsUIMoving)
        {
            yield return null;
        }

        // Runs once the object and UI animations are done, then releases the lock and checks the
        // game state.
        gameController.SetStageData();
        gameController.IsPlayerMoving = false;
        gameController.CheckGame();
    }

    /// <summary>
    /// Squared distance, so the arc tests compare integers without square roots; for example,
    /// Dis2(3, 4, 5, 5) = 4 + 1 = 5.
    /// </summary>
    int Dis2(int x1, int y1, int x2, int y2)
    {
        return (x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2);
    }

    /// <summary>
    /// Only releases the lock; callers return right after it, so the rotated copy and the move
    /// lists are discarded.
    /// </summary>
    void BreakProcess()
    {
        gameController.IsPlayerMoving = false;
    }
}
