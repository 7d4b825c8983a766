/*
 * Plays a one-shot break effect for a stone. Start shows the intact stone and hides the pieces.
 * BreakStone swaps the intact stone for its pieces and then runs the animation, so a caller that
 * yields on it resumes only after the pieces have fallen away and this GameObject has been
 * destroyed.
 */
using UnityEngine;
using System.Collections;

public class BreakableStoneController : MonoBehaviour
{
    public GameObject Stone;
    public GameObject[] BrokenPieces;
    public GameObject BrokenPiecesHolder;

    void Start()
    {
        Stone.SetActive(true);
        BrokenPiecesHolder.SetActive(false);
    }
    public IEnumerator BreakStone()
    {
        Stone.SetActive(false);
        BrokenPiecesHolder.SetActive(true);
        yield return BreakStoneAnimation();
    }

    IEnumerator BreakStoneAnimation()
    {
        // Each piece has its own speed, indexed in parallel with BrokenPieces and set once before
        // the loop.
        var speedX = new float[BrokenPieces.Length];
        var speedY = new float[BrokenPieces.Length];
        var gravity = -0.01f;
        for (int i = 0; i < BrokenPieces.Length; i++)
        {
            speedX[i] = Random.Range(-0.05f, 0.05f);
            // Every piece starts moving upward. For example, a start speed of 0.12 loses 0.01 per
            // frame, so the piece rises for about 12 frames and then falls faster each frame.
            speedY[i] = Random.Range(0.1f, 0.15f);
        }
        while (true)
        {
            // The loop ends only once every piece is at or below y = -10; a single piece above
            // that keeps the animation running.
            var isAllNotVisible = true;
            for (int i = 0; i < BrokenPieces.Length; i++)
            {
                BrokenPieces[i].transform.Translate(new Vector2(speedX[i], speedY[i]));
                if (BrokenPieces[i].transform.position.y > -10f)
                {
                    isAllNotVisible = false;
                }
                speedY[i] += gravity;
            }
            if (isAllNotVisible)
            {
                break;
            }
            yield return null;
        }
        // This removes the whole stone object, including the pieces, once all of them have fallen.
        Destroy(this.gameObject);
    }
}
