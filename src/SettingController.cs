/*
 * Drives the settings panel. Start hides the panel and wires its buttons, and OpenSetting
 * reapplies the stored control method before showing it. Choosing button or flick control stores
 * the choice through GameController and marks it by setting the chosen button's SVGImage alpha to
 * 1 and the other's to 0.5.
 */
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;


public class SettingController : MonoBehaviour
{
    public GameController gameController;
    public GameObject Setting;
    public Button CloseButton;
    public Button ButtonControllButton;
    public Button FlickControllButton;
    public Button DeleteAllDataButton;

    void Start(){
        Setting.SetActive(false);

        CloseButton.onClick.AddListener(() => { CloseSetting(); });
        ButtonControllButton.onClick.AddListener(() => { SetButtonControll(); });
        FlickControllButton.onClick.AddListener(() => { SetFlickControll(); });
        // Clears all stored data through GameController; the panel stays open.
        DeleteAllDataButton.onClick.AddListener(() => { gameController.DeleteAllPrefs(); });
    }

    public void OpenSetting(){
        // Reapplying also writes the same value back to storage.
        InitControllMethodButton();
        Setting.SetActive(true);
    }

    void CloseSetting(){
        Setting.SetActive(false);
    }

    void InitControllMethodButton(){
        if(gameController.GetControllMethod()){
            SetButtonControll();
        }else{
            SetFlickControll();
        }
    }

    void SetButtonControll(){
        gameController.SetControllMethod(true);
        // Color is a value type, so each button's color is read, its alpha changed, and the whole
        // value assigned back.
        Color color = ButtonControllButton.GetComponent<SVGImage>().color;
        color.a = 1f;
        ButtonControllButton.GetComponent<SVGImage>().color = color;
        color = FlickControllButton.GetComponent<SVGImage>().color;
        color.a = 0.5f;
        FlickControllButton.GetComponent<SVGImage>().color = color;
    }

    void SetFlickControll(){
        gameController.SetControllMethod(false);
        Color color = ButtonControllButton.GetComponent<SVGImage>().color;
        color.a = 0.5f;
        ButtonControllButton.GetComponent<SVGImage>().color = color;
        color = FlickControllButton.GetComponent<SVGImage>().color;
        color.a = 1f;
        FlickControllButton.GetComponent<SVGImage>().color = color;
    }
}
