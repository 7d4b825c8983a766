/*
 * Drives the in-game UI: the pause panel, the enabled state of the Undo and Pause buttons, and the
 * rotation of the turn and drop buttons to match GameController.PlayerBottom. currentPlayerBottom
 * records which side the buttons show now, so RotateGameUI animates only when the player's bottom
 * side has changed and updates it at the end. All state it reads or writes lives on
 * gameController.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameUIController : MonoBehaviour
{
    public GameController gameController;
    /// <summary>
    /// The PlayerBottom value the buttons are currently rotated to.
    /// </summary>
    int currentPlayerBottom;

    void Awake()
    {
        currentPlayerBottom = 0;
    }

    // UIの初期化
    public void InitGameUI()
    {
        gameController.PauseUIGroup.SetActive(false);
        // Snaps all three buttons to the current side with no animation. For example, PlayerBottom
        // 3 gives 270 degrees.
        gameController.TurnRightButton.gameObject.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, gameController.PlayerBottom * 90);
        gameController.TurnLeftButton.gameObject.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, gameController.PlayerBottom * 90);
        gameController.DropButton.gameObject.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, gameController.PlayerBottom * 90);
        currentPlayerBottom = gameController.PlayerBottom;
    }

    public IEnumerator RotateGameUI(bool manageIsPlayerMoving)
    {
        // Returns at once if the buttons already match, so callers can start this after every
        // move.
        if (currentPlayerBottom == gameController.PlayerBottom)
        {
            yield break;
        }
        gameController.IsUIMoving = true;
        if (manageIsPlayerMoving)
        {
            // When true, input is locked during the rotation and released at the end.
            gameController.IsPlayerMoving = true;
        }
        Quaternion angle = Quaternion.Euler(0, 0, currentPlayerBottom * 90);
        Quaternion target = Quaternion.Euler(0, 0, gameController.PlayerBottom * 90);
        // DeltaAngle measures the shortest signed gap, so a turn from 270 to 0 degrees counts as
        // 90. Each step closes about 30% of the remaining angle until less than 0.1 degrees is
        // left.
        while (Mathf.Abs(Mathf.DeltaAngle(angle.eulerAngles.z, target.eulerAngles.z)) > 0.1f)
        {
            angle = Quaternion.Lerp(angle, target, 0.3f);
            gameController.TurnRightButton.gameObject.GetComponent<RectTransform>().rotation = angle;
            gameController.TurnLeftButton.gameObject.GetComponent<RectTransform>().rotation = angle;
            gameController.DropButton.gameObject.GetComponent<RectTransform>().rotation = angle;
            yield return null;
        }
        // Snaps the buttons to the exact target to remove the small leftover gap.
        gameController.TurnRightButton.gameObject.GetComponent<RectTransform>().rotation = target;
        gameController.TurnLeftButton.gameObject.GetComponent<RectTransform>().rotation = target;
        gameController.DropButton.gameObject.GetComponent<RectTransform>().rotation = target;
        currentPlayerBottom = gameController.PlayerBottom;
        gameController.IsUIMoving = false;
        if (manageIsPlayerMoving)
        {
            gameController.IsPlayerMoving = false;
        }
    }

    // ポーズ画面を開く
    public void OpenPause()
    {
        gameController.PauseUIGroup.SetActive(true);
    }

    // ポーズ画面をとじる
    public void ClosePause()
    {
        gameController.PauseUIGroup.SetActive(false);
    }

    // Undoボタンの表示・非表示設定
    public void SetUndoButton()
    {
        // Undo is enabled only while History holds at least one snapshot.
        gameController.UndoButton.interactable = gameController.History.Count > 0;
    }

    // Pauseボタンの表示・非表示設定
    public void SetPauseButton()
    {
        // Pause is disabled while a mode switch is in progress.
        gameController.PauseButton.interactable = !gameController.SwitchingMode;
    }
}
