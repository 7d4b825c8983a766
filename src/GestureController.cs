/*
 * Turns a mouse or touch press-and-release into a game action when gesture controls are selected.
 * StartJudge starts one judging coroutine at a time. That coroutine waits for the release and
 * compares the start and end positions. A short movement drops the player. A longer one becomes a
 * turn through GameController.RotatePlayer, with the axis and sign mapped by PlayerBottom so that
 * a drag is read relative to the player's current floor.
 */
using System.Collections;
using UnityEngine;

public class GestureController : MonoBehaviour
{
    public GameController gameController;

    // ドラッグの判定が2重に実行されないように
    // JudgeAction中はBoolをTrueにする
    private bool Judging;

    void Awake()
    {
        Judging = false;
    }

    // ドラッグの判定を始める
    public void StartJudge()
    {
        // Gestures are ignored while the on-screen buttons are the active control method.
        if (gameController.ControllMethod)
        {
            return;
        }
        // Prevents a second judgment from starting before the current one has finished.
        if (Judging)
        {
            return;
        }
        StartCoroutine(JudgeAction());
    }

    // ドラッグで左右回転，スワイプで上下回転
    private IEnumerator JudgeAction()
    {
        Judging = true;
        Vector2 firstPos = Input.mousePosition;
        // Waits until the button is released; only the start and end positions count, not the path
        // between them.
        while (Input.GetMouseButton(0))
        {
            yield return null;
        }
        Vector2 endPos = Input.mousePosition;
        // Each axis counts as moved only beyond 30 pixels, so a drag of 20 pixels right is treated
        // as a tap.
        bool isHorizontal = Mathf.Abs(firstPos[0] - endPos[0]) > 30; // ピクセル精度でドラッグの判定
        bool isVertical = Mathf.Abs(firstPos[1] - endPos[1]) > 30;
        if (!isHorizontal && !isVertical)
        {
            // A tap drops the player, and Judging is reset before the early exit.
            gameController.DropPlayer();
            Judging = false;
            yield break;
        }
        // Direction is +1 for right or up and -1 for left or down.
        int horizontalDirection = firstPos[0] < endPos[0] ? +1 : -1;
        int verticalDirection = firstPos[1] < endPos[1] ? +1 : -1;
        // Cases 0 and 2 take horizontal drags as turns, and cases 1 and 3 take vertical ones.
        // Cases 2 and 3 flip the sign so that the turn stays relative to the player.
        switch (gameController.PlayerBottom)
        {
            case 0:
                if (isHorizontal)
                {
                    // With the floor at the bottom, dragging right gives +1 and so
                    // RotatePlayer(-1), the same call as the TurnRight button.
                    gameController.RotatePlayer(-horizontalDirection);
                }
                else
                {
                    // Only an upward drag is handled here, and only when exactly one side cell is
                    // a wall. The player then turns away from that wall; with walls on both sides
                    // or on neither side, nothing happens.
                    if (isVertical && verticalDirection == 1)
                    {
                        bool isWallRight = gameController.StageData[gameController.PlayerX + 1, gameController.PlayerY].isWall;
                        bool isWallLeft = gameController.StageData[gameController.PlayerX - 1, gameController.PlayerY].isWall;
                        if (!isWallRight || !isWallLeft)
                        {
                            if (isWallRight)
                            {
                                gameController.RotatePlayer(-1);
                            }
                            if (isWallLeft)
                            {
                                gameController.RotatePlayer(+1);
                            }
                        }
                    }
                }
                break;
            case 1:
                // With bottom 1 the vertical axis takes the turn role, and an upward drag gives
                // RotatePlayer(-1).
                if (isVertical)
                {
                    gameController.RotatePlayer(-verticalDirection);
                }
                else
                {
                    // Only a leftward drag is handled here, and only when exactly one of the cells
                    // above or below is a wall.
                    if (isHorizontal && horizontalDirection == -1)
                    {
                        bool isWallTop = gameController.StageData[gameController.PlayerX, gameController.PlayerY + 1].isWall;
                        bool isWallBottom = gameController.StageData[gameController.PlayerX, gameController.PlayerY - 1].isWall;
                        if (!isWallTop || !isWallBottom)
                        {
                            if (isWallTop)
                            {
                                gameController.RotatePlayer(-1);
                            }
                            if (isWallBottom)
                            {
                                gameController.RotatePlayer(+1);
                            }
                        }
                    }
                }
                break;
            case 2:
                if (isHorizontal)
                {
                    // Mirror of case 0, so dragging right gives RotatePlayer(+1).
                    gameController.RotatePlayer(horizontalDirection);
                }
                else
                {
                    // Only a downward drag is handled, with the turn signs reversed from case 0.
                    if (isVertical && verticalDirection == -1)
                    {
                        bool isWallRight = gameController.StageData[gameController.PlayerX + 1, gameController.PlayerY].isWall;
                        bool isWallLeft = gameController.StageData[gameController.PlayerX - 1, gameController.PlayerY].isWall;
                        if (!isWallRight || !isWallLeft)
                        {
                            if (isWallRight)
                            {
                                gameController.RotatePlayer(1);
                            }
                            if (isWallLeft)
                            {
                                gameController.RotatePlayer(-1);
                            }
                        }
                    }
                }
                break;

            case 3:
                if (isVertical)
                {
                    // Mirror of case 1, so dragging up gives RotatePlayer(+1).
                    gameController.RotatePlayer(verticalDirection);
                }
                else
                {
                    // Only a rightward drag is handled, with the turn signs reversed from case 1.
                    if (isHorizontal && horizontalDirection == +1)
                    {
                        bool isWallTop = gameController.StageData[gameController.PlayerX, gameController.PlayerY + 1].isWall;
                        bool isWallBottom = gameController.StageData[gameController.PlayerX, gameController.PlayerY - 1].isWall;
                        if (!isWallTop || !isWallBottom)
                        {
                            if (isWallTop)
                            {
                                gameController.RotatePlayer(1);
                            }
                            if (isWallBottom)
                            {
                                gameController.RotatePlayer(-1);
                            }
                        }
                    }
                }
                break;
        }
        // Judging is cleared so the next press can be judged.
        Judging = false;
    }
}
