using UnityEngine;

/// <summary>
/// タイトル画面のUI. GameController hands itself over; nothing else is called on it.
/// </summary>
public class TitleUIController : MonoBehaviour
{
    public GameController gameController;
}
